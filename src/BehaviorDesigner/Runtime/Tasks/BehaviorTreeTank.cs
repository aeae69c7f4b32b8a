/*
 * A behavior-tree reference task that exposes shared variables for targets, the player, a
 * waypoint, a sight flag, speeds and a move radius as task fields. Its OnAwake does nothing, so
 * the base class's awake step runs at start instead, just ahead of the base start step.
 */
namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("Behavior Tree Reference for enemy wanderer.")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=53")]
    [TaskIcon("BehaviorTreeReferenceIcon.png")]
    public class BehaviorTreeTank : BehaviorReference
    {

        public SharedGameObject Target;

        public SharedGameObject AttackTarget;

        public SharedGameObject Player;

        public SharedGameObjectList Targets;

        public SharedGameObject WayPoint;

        public SharedBool TargetInSight;

        public SharedFloat Speed;

        public SharedFloat rotationSpeed;

        public SharedInt MoveRadius;

        public override void OnAwake()
        {
        }

        public override void OnStart()
        {
            // The base awake work runs here, before base.OnStart, because the OnAwake override
            // above skips it.
            base.OnAwake();
            base.OnStart();
        }
    }
}
