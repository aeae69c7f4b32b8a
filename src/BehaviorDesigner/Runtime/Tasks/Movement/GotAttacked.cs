using UnityEngine;
using UnityEngine.AI;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
	[TaskCategory("Movement")]
	[TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}CanSeeObjectIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=11")]	

	public class GotAttacked : Conditional
	{
		public SharedGameObject returnedObject;
		private bool gotHealth;
		public Health health;
		public Transform attacker;
		private float lastHealth;
		private float currentHealth;

		private NavMeshAgent navAgent;

		public bool goTowardsAttacker;
		public SharedFloat searchTime = 10f;
		private float attackTime = -1;
		private bool canSetTime=true;

		public bool ResetReturnedObject = true;

		public override void OnAwake()
		{
			navAgent = GetComponent<NavMeshAgent>();

		}

		public override TaskStatus OnUpdate()
		{
			if(!gotHealth){GetHealth();}
			else if(gotHealth && attacker == null){GetAttacker();}
			
			if(health != null){
			currentHealth = health.CurrentHealth;
				// Only a drop counts, and lastHealth follows every change. After 100 falls to 80
				// and heals back to 100, a fall to 90 is seen. Each drop opens a new window.
				if(lastHealth > currentHealth){
					GetAttacker();
					lastHealth = currentHealth;
					goTowardsAttacker = true;
					canSetTime = true;
					return TaskStatus.Success;
				}
				lastHealth = currentHealth;
			}
			
			if(goTowardsAttacker && attacker != null){
				// The window is stamped once per attack; searchTime 10 at time 30 ends it at 40.
				// canSetTime re-arms on the next drop in health or on a Failure return.
				SetTime();
				if(attackTime<Time.time){
					// Clearing attacker lets the next update fetch health.lastAttacker again.
					if(ResetReturnedObject)
					{
						attacker = null;
					}
					attackTime= -1;
					return TaskStatus.Failure;
					
				}
				
			}

			if(!ResetReturnedObject)
			{
				// Keeps reporting the attacker on each update while the window is open.
				if(goTowardsAttacker && attacker != null)
				{
					returnedObject.Value = attacker.gameObject;
					return TaskStatus.Success;
				}else
				{
				canSetTime = true;
				return TaskStatus.Failure;
				}

			}
			else
			{
				if(goTowardsAttacker && attacker != null && attackTime>Time.time)
				{
                    returnedObject.Value = attacker.gameObject;
					return TaskStatus.Success;
				}else
				{
				canSetTime = true;
				return TaskStatus.Failure;
				}
			}
            
		}

		void GetHealth()
		{
			health = transform.root.GetComponent<Health>();
			if(health != null){
				gotHealth = true;
                lastHealth = health.CurrentHealth;
			}
		}

		void GetAttacker()
		{
			if(health.lastAttacker!= null)
			{attacker = health.lastAttacker;}
		}

		void SetTime()
		{
			if(canSetTime)
				attackTime = searchTime.Value + Time.time;
			canSetTime=false;
		}
	}
}
