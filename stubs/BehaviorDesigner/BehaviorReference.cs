// Small working replacement of Behavior Designer's behavior reference task (third-party asset).
using System.Collections.Generic;
using System.Reflection;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Runs a copy of each external behavior's root, one after the other, inside its own tree.
    /// Their named shared fields bind to this task's named shared fields, then the owner tree's
    /// variables, then the external behavior's own variables, then the global variables.
    /// </summary>
    public class BehaviorReference : Action
    {
        public ExternalBehavior[] externalBehaviors;
        internal Task[] roots;
        private int current;

        public virtual ExternalBehavior[] GetExternalBehaviors()
        {
            return externalBehaviors;
        }

        public override void OnAwake()
        {
            List<SharedVariable> own = new List<SharedVariable>();
            foreach (FieldInfo f in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                SharedVariable v = f.GetValue(this) as SharedVariable;
                if (v != null && v.IsShared) own.Add(v);
            }
            ExternalBehavior[] behaviors = GetExternalBehaviors() ?? new ExternalBehavior[0];
            roots = new Task[behaviors.Length];
            for (int i = 0; i < behaviors.Length; i++)
            {
                Dictionary<object, object> map = new Dictionary<object, object>();
                List<SharedVariable> variables = (List<SharedVariable>)TaskRunner.Copy(behaviors[i].Variables, map);
                roots[i] = (Task)TaskRunner.Copy(behaviors[i].RootTask, map);
                TaskRunner.Load(roots[i], Owner, own, Owner.Variables, variables);
            }
        }

        public override void OnStart()
        {
            current = 0;
        }

        public override TaskStatus OnUpdate()
        {
            while (current < roots.Length)
            {
                TaskStatus status = TaskRunner.Run(roots[current]);
                if (status != TaskStatus.Success) return status;
                current++;
            }
            return TaskStatus.Success;
        }

        public override void OnEnd()
        {
            foreach (Task root in roots) TaskRunner.Abort(root);
        }
    }
}
