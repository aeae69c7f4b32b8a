/*
 * Orders the ship's enemy guns to fire at Target. It reaches the ship through BehaviorHelper's
 * root object, walks the ship's fireables and keeps those in SlotType, or all of them when AllGuns
 * is set. Each enemy fireable gets an aim point and the target's transform. The task fails without
 * a ship or target, succeeds once a fire order has gone out, and stays Running when no gun
 * matched.
 */
using UnityEngine;

    namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskCategory("Tank Action")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class TankFire : Action
    {

        public bool AllGuns;
        public SlotType SlotType;
        public SharedGameObject Target;
        public bool UseSpread;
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
        }
        public override TaskStatus OnUpdate()
        {

            if (_characterShip == null || Target.Value == null)
            {
                return TaskStatus.Failure;
            }
            bool fired = false;
            foreach (Fireable fireable in _characterShip.Fireables)
            {
                if (fireable.SlotType != SlotType && AllGuns == false)
                {
                    continue;
                }
                if (fireable != null && fireable is EnemyFireable)
                {
                    EnemyFireable tankShellFireable = (EnemyFireable)fireable;
                    
                    Transform target = Target.Value.transform;
                    // Aims at the point on the target's bounds box closest to the target's pivot,
                    // or at the pivot when there is no bounds box.
                    WelbeVel.BoundsBox.BoundsBox boundsBox = target.GetComponent<WelbeVel.BoundsBox.BoundsBox>();
                    Vector3 lockedTarget = (boundsBox != null)
                        ? boundsBox.ClosestPoint(target.position)
                        : target.position;
                    // The third argument is the inverse of UseSpread.
                    tankShellFireable.Attack(lockedTarget, Target.Value.transform, !UseSpread);
                    fired = true;
                }
                // Every fireable that passes the slot filter is handled, all of them with AllGuns
                // set; Success once an enemy fireable was told to attack.


            }


            return fired ? TaskStatus.Success : TaskStatus.Running;
        }

    }
}
