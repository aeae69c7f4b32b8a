/*
 * A behavior-tree action that turns the ship's guns toward the shared target on every tick. It
 * succeeds once every selected gun reports a lock and the sight flag is true. Guns are chosen by
 * SlotType, or every one when AllGuns is set, and only EnemyFireable components take part. OnAwake
 * finds the ship through BehaviorHelper; without it, OnUpdate fails on every tick.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskCategory("Tank Action")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class TankLockOnTarget : Action
    {
        [Tooltip("Works in combination with CanSeeObject (attach the same bool to both)")]
        public SharedBool TargetInSight;
        public SharedGameObject Target;
        public bool AllGuns = false;
        public SlotType SlotType;

        protected CharacterShip _characterShip;
        protected BehaviorHelper _behaviorHelper;

        public override void OnAwake()
        {
            _behaviorHelper = GetComponent<BehaviorHelper>();
            if (_behaviorHelper != null)
            {
                _characterShip = _behaviorHelper.RootGameObject.GetComponent<CharacterShip>();
            }
            else
            {
                Debug.LogError("There is no BehaviorHelper in the behavior tree");
            }
            // An unbound sight flag is forced true, so sight never holds back success for this
            // task.
            if (!TargetInSight.IsShared)
            {
                TargetInSight.Value = true;
                Debug.Log("shooting limit not set, object can shoot as far as it can");
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (_characterShip == null || Target.Value == null)
            {
                return TaskStatus.Failure;
            }

            // Starts true, so a ship with no matching EnemyFireable succeeds as soon as the target
            // is in sight.
            bool allGunsOnTarget=true;

            foreach (Fireable fireable in _characterShip.Fireables)
            {
                if (fireable.SlotType != SlotType && !AllGuns)
                { continue; }

                if (fireable != null && fireable is EnemyFireable)
                {
                    EnemyFireable enemyFireable = (EnemyFireable)fireable;
                    // Each matching group is still asked to lock even after another has failed, so
                    // every gun keeps turning on this tick.
                    if (!enemyFireable.LockOnTarget(Target.Value.transform))
                    {
                        allGunsOnTarget = false;
                    }
                }


            }

            if (allGunsOnTarget && TargetInSight.Value)
            {
                return TaskStatus.Success;
            }
            else
            {
                // Running rather than Failure keeps the task ticking while any gun has not yet
                // reported a lock.
                return TaskStatus.Running;
            }

        }
    }

}
