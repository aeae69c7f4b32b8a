/*
 * Turns the ship's enemy guns to a fixed Euler rotation. Each update it passes Rotation to every
 * enemy fireable in SlotType, or to all of them when AllGuns is set, in local or world space
 * according to LocalRotation. It succeeds only when every such gun accepts in the same update;
 * otherwise it stays Running and retries.
 */
using UnityEngine;



    namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskCategory("Tank Action")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class TankGunRotate : Action
    {
        public bool LocalRotation = true;
        public SharedVector3 Rotation;
        public SharedGameObject player;
        public bool AllGuns;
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
        }
        public override TaskStatus OnUpdate()
        {
            
            if(_characterShip == null)
            {
                return TaskStatus.Failure;
            }
            // Starts true, so with no matching gun the task succeeds at once.
            bool canRotateAll = true;
            foreach(Fireable fireable in _characterShip.Fireables)
            {
                if (fireable.SlotType != SlotType && AllGuns == false)
                {
                    continue;
                }
                if (fireable != null && fireable is EnemyFireable)
                {
                    
                    EnemyFireable tankShellFireable = (EnemyFireable)fireable;
                    // A Rotation of (0, 90, 0) asks for a 90-degree yaw. Any gun returning false
                    // keeps the task Running, but the remaining guns still get the call this
                    // update.
                    if(tankShellFireable.SetGunRotation(Quaternion.Euler(Rotation.Value), LocalRotation)==false)
                    {
                        canRotateAll = false;
                    }
                }
                
            }
            if(canRotateAll)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }
       
    }
}
