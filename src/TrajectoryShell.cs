/*
 * Moves a shell along an arc with three DOTween tweens. X and z ease toward the target with
 * OutCubic. Y tweens toward a point above the target, and an AnimationCurve shapes its timing. The
 * y tween turns the shell every frame and despawns it when it ends.
 */
using UnityEngine;
using DG.Tweening;

public class TrajectoryShell : Projectile
{
    public AnimationCurve TrajectoryCurve;

    public AnimationCurve CloseDistanceTrajectory;

    float angle;

    Rigidbody rbody;

    Vector3 _target;

    float speed;

    float targetY;

    float startY;

    Tween trajTween;

    Vector3 step;

    Vector3 lastPos;

    protected override void Awake()
    {
        base.Awake();
        rbody = GetComponent<Rigidbody>();
    }

    public override void SetProjectile(Transform start, Vector3 target, float dam, bool useDamageRadius, System.Action<Vector3> onHitCallback = null)
    {
        base.SetProjectile(start, target, dam, useDamageRadius, onHitCallback);
        _target = target;
        float distance = Vector3.Distance(transform.position, target);
        // The speed field actually holds a duration: one second per 300 units. For example, 600
        // units gives 2 seconds.
        speed = distance / 300;
        // Above 400 units the long-range curve is used; for example, 600 uses TrajectoryCurve.
        AnimationCurve curve = distance > 400 ? TrajectoryCurve : CloseDistanceTrajectory;
        // The peak offset is distance divided by 8, held between 20 and 80; for 600 units that
        // gives 75.
        float height = Mathf.Clamp(distance / 8, 20, 80);
        targetY = target.y + height;
        step = (target - transform.position).normalized * speed;
        transform.DOMoveX(_target.x, speed).SetEase(Ease.OutCubic);
        transform.DOMoveZ(_target.z, speed).SetEase(Ease.OutCubic);
        startY = transform.position.y;
        lastPos = transform.position;
        trajTween = transform.DOMoveY(targetY, speed).SetEase(curve).OnUpdate(TrajectoryUpdate).OnComplete(OnComplete);
    }

    void TrajectoryUpdate()
    {
        float ratio = trajTween.Elapsed(true) / speed;
        float targetRatio = ratio + Time.fixedDeltaTime;

        Vector3 movement = transform.position - lastPos;

        // Faces the shell against its last frame's movement, so the model's forward axis points
        // back along its path.
        transform.rotation = Quaternion.LookRotation(-movement);
        lastPos = transform.position;
    }

    void OnComplete()
    {
        SelfDestruct();
    }
}
