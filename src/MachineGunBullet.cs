/*
 * Moves a bullet along its nose under physics, at a speed that a DOTween tween eases down to half
 * of CompleteSpeed over five seconds after firing. A child muzzle flash is reparented once in
 * Awake, then moved onto the firing transform and played for each shot. SelfDestruct only
 * deactivates the bullet and raises OnDestroy, which MachineGunFire counts.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class MachineGunBullet : Projectile
{

    private Rigidbody rbody;
    private Tween tween;
    private Transform muzzleTransform;
    private ParticleSystem muzzleFlash;

    public Action OnDestroy;
	public Ease EaseType;
    public float CompleteSpeed = 25;
    private float speed;

    protected override void Awake()
    {
        base.Awake();
        speed = CompleteSpeed;
        rbody = GetComponent<Rigidbody>();
        muzzleFlash = GetComponentInChildren<ParticleSystem>();
        muzzleTransform = muzzleFlash.transform;
        muzzleTransform.SetParent(GameObject.FindGameObjectWithTag( "ParticlePool" ).transform);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        rbody.velocity = Vector3.zero;
        rbody.angularVelocity = Vector3.zero;
        speed = CompleteSpeed;
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        Debug.Log("Collision with: " + collision.transform.root.name);
        base.OnCollisionEnter(collision);
    }

    public override void SetProjectile( Transform start, Vector3 target, float dam, bool useDamageRadius, Action<Vector3> onHitCallback = null)
	{
		base.SetProjectile( start, target, dam, useDamageRadius, onHitCallback );

		if( tween != null )
			tween.Kill();

        muzzleTransform.position = start.position;
        muzzleTransform.SetParent(start);
        muzzleFlash.Play();
        // From a CompleteSpeed of 25, the speed falls to 12.5 over 5 seconds; OnEnable resets it
        // to 25 for the next use.
        tween = DOTween.To(() => speed, x => speed = x, CompleteSpeed / 2, 5);
    }

    void FixedUpdate()
    {
   
        rbody.velocity = transform.forward * speed; 
    }

	protected override void SelfDestruct()
	{	
        gameObject.SetActive (false);
        if (OnDestroy != null)
        {
            OnDestroy();
        }
	}	
}
