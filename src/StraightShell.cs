/*
 * Moves a shell in a straight line by setting its Rigidbody velocity every physics step. A tween
 * lowers the speed from CompleteSpeed to half of it over five seconds.
 */
using UnityEngine;
using DG.Tweening;

public class StraightShell : Projectile
{
    public float CompleteSpeed = 25;
    Rigidbody rbody;
    Tween tween;
    public Ease EaseType;
    float speed;
    Vector3 startpos;

    protected override void Awake()
    {
        base.Awake();
        speed = CompleteSpeed;
        rbody = GetComponent<Rigidbody>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Clears motion left over from the pooled object's last flight.
        rbody.velocity = Vector3.zero;
        rbody.angularVelocity = Vector3.zero;
        speed = CompleteSpeed;
    }

    public override void SetProjectile(Transform start, Vector3 target, float dam, bool useDamageRadius, System.Action<Vector3> onHitCallback = null)
    {
        base.SetProjectile(start, target, dam, useDamageRadius, onHitCallback);
        startpos = start.position;
        // Kills the previous speed tween, so two tweens never drive speed at once.
        if (tween != null)
            tween.Kill();
        transform.LookAt(target);
        tween = DOTween.To(() => speed, x => speed = x, CompleteSpeed / 2, 5);
    }

    void FixedUpdate()
    {
        rbody.velocity = transform.forward * speed;
        Vector3 diff = startpos - transform.position;
        float distance = diff.sqrMagnitude;
        // A squared distance of 1,000,000 equals 1000 units from startpos; beyond that, the shell
        // pitches 2.5 degrees per second about its local x axis.
        if (distance > 1000000)
            transform.Rotate(Vector3.right * Time.deltaTime * 2.5f);
    }

    void Complete()
    {
        tween.Kill();
        SelfDestruct();
    }
}
