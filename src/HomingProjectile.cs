/*
 * Flies a missile through two eased DOTween moves up and to the right, then lets it home on an
 * enemy under physics. SetProjectile starts the first move and asks EventManager for a target.
 * WaterComplete chains the second move, and AirComplete sets airComplete, which gates the steering
 * in Update. FixedUpdate drives the Rigidbody along the nose whenever a target is set. When the
 * target's Health reports it dead, FindTarget picks another Enemy or self-destructs.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;

	public class HomingProjectile : Projectile
	{
		private Tween tween;

		public Rigidbody Rigidbody { get; protected set; }

		public Ease EaseType;

		public float Speed;
		public float Acceleration;
		public float RotationSpeed;

		private Transform target;
		private Health targetHealth;
		
		private float startSpeed;
        private Quaternion targetRotation;
        
        bool airComplete;

        protected override void Awake()
		{
			base.Awake();
            Rigidbody = GetComponent<Rigidbody>();
        }

		protected override void OnEnable()
		{
			base.OnEnable();
			startSpeed = Speed;
            
        }

        public override void SetProjectile( Transform start, Vector3 target, float dam, bool useDamageRadius, Action<Vector3> onHitCallback = null )
        {
			
			base.SetProjectile( start, target, dam, useDamageRadius, onHitCallback );
            // Both moves go diagonally: first 24 units along right and up from the launcher, then
            // 100 more from wherever the missile is at that point.
            Vector3 origin = start.position + (Vector3.right + Vector3.up) * 24;
            tween = transform.DOMove( origin, 1f ).SetEase( Ease.InQuad ).OnComplete( WaterComplete );
            transform.LookAt( origin );

            EventManager.RequestTarget(SetTarget);
            airComplete = false;
        }

		private void WaterComplete()
		{
            tween = transform.DOMove( transform.position + (Vector3.right + Vector3.up) * 100, 1.2f ).SetEase( Ease.InQuad ).OnComplete( AirComplete );
        }
        
		private void AirComplete()
		{
			if( target == null )
			{
				EventManager.RequestTarget(SetTarget);
			    if (target == null)
			    {
			        FindTarget();
			    }
            }
			
			airComplete = true;

        }

		void FixedUpdate()
		{
			if( target != null )
			{
				Rigidbody.velocity = transform.forward * Speed;
			}
		}

		void Update()
		{
			if( target != null && airComplete)
			{
				// A target without a Health component is never treated as dead, so it is chased
				// for as long as it exists.
				if (targetHealth != null)
				{
					if (!targetHealth.IsAlive())
					{						
						FindTarget();
						if (target == null)
						{
							return;
						}
					}
				}


				if (startSpeed * 2 != Speed)
				{
					// Speed climbs 10 per second toward double its start value; for example, 15
					// reaches 30 in 1.5 seconds.
					Speed = Mathf.MoveTowards(Speed, startSpeed * 2, Time.deltaTime * 10);
				}


				Vector3 direction = target.position - transform.position;
					targetRotation = Quaternion.LookRotation( direction );


					transform.rotation = Quaternion.Slerp( transform.rotation, targetRotation, Time.deltaTime * RotationSpeed );
			}
		}

		private void FindTarget()
		{
			if( target != null )
			{
				Enemy[] others = GameObject.FindObjectsOfType<Enemy>();
				// Takes the first Enemy that is not the current target, in whatever order
				// FindObjectsOfType returns them.
				Enemy newTarget = others.Where( (e) => e.transform != target ).FirstOrDefault();
				if( newTarget != null )
				{
					SetTarget( newTarget.transform );
				}
                else
                {
                    SelfDestruct();
                }
				
			}
			else
			{
				// With no Enemy in the scene there is nothing to home on, so the missile goes.
				Enemy first = FindObjectOfType<Enemy>();
				if( first != null )
				{
					SetTarget( first.transform );
				}
				else
				{
					SelfDestruct();
				}
			}
		}

		private void SetTarget( Transform t )
		{
			target = t;
			if( target != null )
			{
				// The Health is cached for the alive check in Update; a null t leaves the previous
				// Health in place.
				targetHealth = target.GetComponent<Health>();
				Vector3 direction = t.position - transform.position;
				targetRotation = Quaternion.LookRotation( direction );
			}
		}

		protected override void SelfDestruct()
		{
			target = null;
			Rigidbody.velocity = Vector3.zero;
			Rigidbody.angularVelocity = Vector3.zero;
			targetRotation = Quaternion.identity;
			Speed = startSpeed;
			// Kill(false) stops a running move without jumping to its end, so AirComplete does not
			// run afterwards.
			tween.Kill( false );
			base.SelfDestruct();
		}
	}
