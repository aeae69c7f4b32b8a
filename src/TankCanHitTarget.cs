/*
 * Reports whether an enemy gun in SlotType (or any gun with AllGuns) on the ship can hit Target,
 * testing with LayerMask. It fails when the ship or target is missing.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Movement;


[TaskCategory("Tank Action")]
[TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
public class TankCanHitTarget : Action
{

    public bool AllGuns;
    public SlotType SlotType;
    public LayerMask LayerMask;
    public bool CanFail = true;
    public SharedGameObject Target;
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
        // Guns are tested in order. A gun that can hit gives Success. With CanFail set, the first
        // enemy gun that cannot hit gives Failure, so with two guns where only the second can hit
        // the result is Failure. With CanFail off, misses fall through to later guns, and Running
        // is returned if none can hit.
        foreach(Fireable fireable in _characterShip.Fireables)
        {
            if(fireable.SlotType!= SlotType && AllGuns==false)
            {
                continue;
            }
            if(fireable!= null && fireable is EnemyFireable)
            {
                EnemyFireable tankShellFireable = (EnemyFireable)fireable;
                if (tankShellFireable.CanHitTarget(Target.Value.transform, LayerMask))
                {
                    return TaskStatus.Success;
                } else if (CanFail)
                {
                    return TaskStatus.Failure;
                }
            }
        }
        

        return TaskStatus.Running;
    }
    
}
