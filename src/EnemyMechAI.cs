/*
 * Walking mech enemy steered by a NavMeshAgent. Each Update drives the Animator from the agent's
 * velocity and turns SpawnParent toward the walking direction. AddForce hands the body to
 * Rigidbody physics, and ImpulseUpdate gives it back to the agent once three seconds have passed
 * and the body has slowed down. Health's OnDeath event switches the Animator into its dead state.
 */
using UnityEngine;
using UnityEngine.AI;

public class EnemyMechAI : Enemy
{
    public NavMeshAgent Navigator;
    public Transform GoundPos;
    public LayerMask GoundLayerMask;
    
    protected Health _health;
    public Health Health
    {
        get
        {
            if (_health == null)
            {
                _health = transform.GetComponent<Health>();
            }
            return _health;
        }
    }
    
    protected Animator _animator;
    public Animator Animator
    {
        get
        {
            if (_animator == null)
            {
                // Searched under SpawnParent. Until the model exists this returns null, and the
                // search repeats on later calls.
                _animator = SpawnParent.GetComponentInChildren<Animator>();
            }
            return _animator;
        }
    }
    
    public float AnimSpeedModifier = 10f;
    protected float _smoothAnimDir;
    protected float _smoothLegs;
    
    protected bool gotImpulse;
    protected float impulseTimer;
    
    /// <summary>
    /// Subscribes to death and resets the dead state, so a re-enabled mech animates normally again.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        Health.OnDeath += OnDeath;
        if (Animator != null)
        {
            Animator.SetBool("Dead", false);
            Animator.applyRootMotion = false;
        }
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        Health.OnDeath -= OnDeath;
    }
    
    protected virtual void OnDeath()
    {
        if (Animator != null)
        {
            Animator.SetBool("Dead", true);
            // Root motion is switched on only for the death animation.
            Animator.applyRootMotion = true;
        }
    }
    
    public override void AddForce(Vector3 force, Vector3 position)
    {
        // Without GoundPos, the impulse is ignored entirely.
        if (GoundPos == null)
        {
            return;
        }
        
        
        if (Navigator != null)
        {
            // The agent is disabled so it does not move the body while physics does.
            Navigator.enabled = false;
        }
        
        if (Rigidbody != null)
        {
            Rigidbody.isKinematic = false;
            Rigidbody.useGravity = true;
            Rigidbody.AddForceAtPosition(force, position, ForceMode.Impulse);
        }
        
        impulseTimer = 3f;
        gotImpulse = true;
    }
    
    protected override void Update()
    {
        base.Update();
        
        AnimtionUpdate();
        ImpulseUpdate();
    }
    
    protected void ImpulseUpdate()
    {
        if (gotImpulse)
        {
            impulseTimer -= Time.deltaTime;
            // Both conditions are needed: a mech still moving at 12 after the 3 seconds stays
            // under physics until it drops below 10.
            if (Rigidbody.velocity.magnitude < 10f && impulseTimer < 0f)
            {
                Navigator.enabled = true;
                Rigidbody.isKinematic = true;
                Rigidbody.useGravity = false;
                Navigator.isStopped = false;
                gotImpulse = false;
            }
        }
    }
    
    protected void AnimtionUpdate()
    {
        if (Animator != null && Health.IsAlive())
        {
            Animator.SetFloat("AnimSpeed", 1f);
            
            float move = 0f;
            // The signed angle runs from -180 (left) to 180 (right); the mech walks backward when
            // the gap exceeds 90 either way.
            float targetAngle = Vector3.SignedAngle(Navigator.transform.rotation * Vector3.forward, Navigator.desiredVelocity, Vector3.up);
            // Below 0.2 squared, about 0.45 units per second, the mech counts as standing still.
            if (Navigator.velocity.sqrMagnitude < 0.2f)
            {
                move = 0f;
            }
            else if (targetAngle < -90 || targetAngle > 90)
            {
                move = -1f;
                
            }
            else
            {
                move = 1f;
            }
            // Eases toward 1, 0 or -1 at a rate of 3 per second instead of snapping.
            _smoothAnimDir = Mathf.Lerp(_smoothAnimDir, move, Time.deltaTime * 3f);
            Animator.SetFloat("Movement", _smoothAnimDir);
            
            // Folds the angle into -90..90 when walking backward, so the turn follows the line of
            // travel: -120 becomes 60 and 150 becomes -30.
            if (targetAngle < -90)
            {
                targetAngle = Mathf.Repeat(targetAngle + 180f, 180f);
            }
            else if (targetAngle > 90)
            {
                targetAngle = targetAngle - 180f;
            }
            
            _smoothLegs = Mathf.Lerp(_smoothLegs, targetAngle, Time.deltaTime * 2);
            SpawnParent.localEulerAngles = new Vector3(0, _smoothLegs, 0);
        }
    }
}
