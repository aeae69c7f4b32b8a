// Small working replacement of Behavior Designer's behavior tree component, its runner and variable stores (third-party asset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// Runs its RootTask (set in code, or a copy of the ExternalBehavior's root) one tick per
    /// Update while enabled. Loading binds the tasks' named shared variables and calls OnAwake.
    /// </summary>
    public abstract class Behavior : MonoBehaviour
    {
        [SerializeField]
        private BehaviorSource source;
        [SerializeField]
        private ExternalBehavior externalBehavior;
        [SerializeField]
        private bool startWhenEnabled = true;
        [SerializeField]
        private bool restartWhenComplete;
        [NonSerialized]
        private bool loaded, running, started;
        [NonSerialized]
        private TaskStatus executionStatus = TaskStatus.Inactive;

        public Task RootTask
        {
            get { return Source.root; }
            set
            {
                bool wasRunning = Unload();
                Source.root = value;
                if (wasRunning) EnableBehavior();
            }
        }
        public TaskStatus ExecutionStatus { get { return executionStatus; } }

        /// <summary>
        /// Takes a copy of the asset's root; the asset's variables are added unless the tree
        /// already holds one of that name. A running tree restarts.
        /// </summary>
        public ExternalBehavior ExternalBehavior
        {
            get { return externalBehavior; }
            set
            {
                bool wasRunning = Unload();
                externalBehavior = value;
                Source.root = value == null ? null : (Task)TaskRunner.Copy(value.RootTask, new Dictionary<object, object>());
                if (value != null)
                {
                    foreach (SharedVariable v in value.Variables)
                    {
                        if (GetVariable(v.Name) == null) Source.variables.Add((SharedVariable)TaskRunner.Copy(v, new Dictionary<object, object>()));
                    }
                }
                if (wasRunning) EnableBehavior();
            }
        }

        internal List<SharedVariable> Variables { get { return Source.variables; } }

        /// <summary>
        /// The tree and variables of this behavior. A copy of the component (Instantiate) shares
        /// its original's, and takes its own copy of them on first use.
        /// </summary>
        BehaviorSource Source
        {
            get
            {
                if (source == null) source = new BehaviorSource { owner = this };
                else if (source.owner != this)
                {
                    Dictionary<object, object> map = new Dictionary<object, object>();
                    source = new BehaviorSource
                    {
                        owner = this,
                        root = (Task)TaskRunner.Copy(source.root, map),
                        variables = (List<SharedVariable>)TaskRunner.Copy(source.variables, map)
                    };
                }
                return source;
            }
        }

        public SharedVariable GetVariable(string name) { return TaskRunner.Find(Variables, name); }

        public void SetVariable(string name, SharedVariable item)
        {
            if (TaskRunner.Set(Variables, name, item) && loaded) TaskRunner.Each(RootTask, t => TaskRunner.Bind(t, Variables));
        }

        public void SetVariableValue(string name, object value)
        {
            SharedVariable v = GetVariable(name);
            if (v != null) v.SetValue(value);
        }

        /// <summary>
        /// No task here registers for events, so nothing receives it.
        /// </summary>
        public void SendEvent(string name)
        {
        }

        public void EnableBehavior()
        {
            if (running) return;
            if (!loaded) Load();
            running = true;
            executionStatus = TaskStatus.Running;
            BehaviorManager.instance.Add(this);
        }

        /// <summary>
        /// Ends the running tasks (OnEnd) and tells every task that the behavior completed.
        /// </summary>
        public void DisableBehavior()
        {
            if (!running) return;
            TaskRunner.Abort(RootTask);
            Finish(TaskStatus.Inactive);
        }

        protected virtual void Start()
        {
            started = true;
            if (startWhenEnabled) EnableBehavior();
        }

        protected virtual void OnEnable()
        {
            if (started && startWhenEnabled) EnableBehavior();
        }

        /// <summary>
        /// Disabling the component always stops the tree and ends its running tasks in this stub,
        /// whereas Behavior Designer also offers a pause-when-disabled option that keeps the tree's
        /// state for re-enabling.
        /// </summary>
        protected virtual void OnDisable() { DisableBehavior(); }

        protected virtual void OnDestroy() { DisableBehavior(); }

        /// <summary>
        /// Each behavior ticks its own tree once per Update here, whereas in Behavior Designer the
        /// BehaviorManager drives the ticking of all trees.
        /// </summary>
        protected virtual void Update()
        {
            if (!running || RootTask == null) return;
            TaskStatus status = TaskRunner.Run(RootTask);
            if (status != TaskStatus.Running && !restartWhenComplete) Finish(status);
        }

        void Finish(TaskStatus status)
        {
            running = false;
            executionStatus = status;
            if (BehaviorManager.Current != null) BehaviorManager.Current.Remove(this);
            TaskRunner.Each(RootTask, t => t.OnBehaviorComplete());
        }

        void Load()
        {
            loaded = true;
            TaskRunner.Load(RootTask, this, Variables);
        }

        bool Unload()
        {
            bool wasRunning = running;
            DisableBehavior();
            loaded = false;
            return wasRunning;
        }
    }

    public class BehaviorTree : Behavior { }

    internal sealed class BehaviorSource : UnityEngine.Object
    {
        internal Behavior owner;
        internal Task root;
        internal List<SharedVariable> variables = new List<SharedVariable>();
    }

    /// <summary>
    /// An asset holding a tree built in code; every BehaviorTree given it runs its own copy.
    /// </summary>
    public abstract class ExternalBehavior : ScriptableObject
    {
        [SerializeField]
        private Task rootTask;
        [SerializeField]
        private List<SharedVariable> variables = new List<SharedVariable>();

        public Task RootTask { get { return rootTask; } set { rootTask = value; } }

        internal List<SharedVariable> Variables { get { return variables; } }

        public void SetVariable(string name, SharedVariable item) { TaskRunner.Set(variables, name, item); }
    }

    public class ExternalBehaviorTree : ExternalBehavior { }

    public class GlobalVariables : ScriptableObject
    {
        private static GlobalVariables instance;

        static GlobalVariables()
        {
            EngineLoop.OnReset += () => instance = null;
        }

        [SerializeField]
        private List<SharedVariable> variables = new List<SharedVariable>();

        public static GlobalVariables Instance
        {
            // In this stub, a fresh empty instance is created on first use, so named lookups find
            // only variables set in code, whereas Behavior Designer loads its global variables
            // asset from Resources.
            get
            {
                if (instance == null) instance = CreateInstance<GlobalVariables>();
                return instance;
            }
        }

        public SharedVariable GetVariable(string name) { return TaskRunner.Find(variables, name); }

        public void SetVariable(string name, SharedVariable item) { TaskRunner.Set(variables, name, item); }
    }

    /// <summary>
    /// Keeps the list of running behaviors.
    /// </summary>
    public class BehaviorManager : MonoBehaviour
    {
        public class BehaviorTree
        {
            public Behavior behavior;
        }

        private static BehaviorManager current;
        private List<BehaviorTree> behaviorTrees = new List<BehaviorTree>();

        /// <summary>
        /// In this stub, the manager created here only keeps the list that Add and Remove maintain
        /// and ticks nothing itself; Behavior.Update does the ticking.
        /// </summary>
        public static BehaviorManager instance
        {
            get
            {
                if (current == null) current = new GameObject("Behavior Manager").AddComponent<BehaviorManager>();
                return current;
            }
        }

        internal static BehaviorManager Current { get { return current; } }

        public List<BehaviorTree> BehaviorTrees { get { return behaviorTrees; } }

        internal void Add(Behavior behavior)
        {
            behaviorTrees.Add(new BehaviorTree { behavior = behavior });
        }

        internal void Remove(Behavior behavior)
        {
            behaviorTrees.RemoveAll(t => t.behavior == behavior);
        }
    }

    /// <summary>
    /// Ticks tasks, walks and copies task trees, and binds shared variable fields.
    /// </summary>
    internal static class TaskRunner
    {
        public static TaskStatus Run(Task task)
        {
            if (task.status != TaskStatus.Running)
            {
                task.status = TaskStatus.Running;
                ParentTask parent = task as ParentTask;
                if (parent != null)
                {
                    parent.runningChild = -1;
                    parent.lastChildStatus = TaskStatus.Success;
                }
                task.OnStart();
            }
            TaskStatus status = task is ParentTask ? RunChildren((ParentTask)task) : task.OnUpdate();
            if (status != TaskStatus.Running) task.OnEnd();
            task.status = status;
            return status;
        }

        static TaskStatus RunChildren(ParentTask parent)
        {
            List<int> finished = new List<int>();
            while (true)
            {
                int index = parent.CurrentChildIndex();
                if (parent.runningChild >= 0 && parent.runningChild != index)
                {
                    Abort(parent.Children[parent.runningChild]);
                    parent.runningChild = -1;
                }
                if (parent.runningChild < 0)
                {
                    if (finished.Contains(index)) return TaskStatus.Running;
                    if (!parent.CanExecute() || index < 0 || index >= parent.Children.Count) return parent.lastChildStatus;
                    parent.runningChild = index;
                }
                TaskStatus status = Run(parent.Children[index]);
                if (status == TaskStatus.Running) return status;
                parent.runningChild = -1;
                parent.lastChildStatus = status;
                finished.Add(index);
                parent.OnChildExecuted(status);
            }
        }

        public static void Abort(Task task)
        {
            if (task == null || task.status != TaskStatus.Running) return;
            ParentTask parent = task as ParentTask;
            if (parent != null && parent.runningChild >= 0) Abort(parent.Children[parent.runningChild]);
            task.OnEnd();
            task.status = TaskStatus.Inactive;
        }

        /// <summary>
        /// Attaches the tasks to the tree, binds their shared fields, then calls OnAwake on each.
        /// </summary>
        public static void Load(Task root, Behavior owner, params List<SharedVariable>[] scopes)
        {
            List<Task> tasks = new List<Task>();
            Each(root, tasks.Add);
            foreach (Task t in tasks)
            {
                t.Attach(owner);
                Bind(t, scopes);
            }
            foreach (Task t in tasks) t.OnAwake();
        }

        public static void Each(Task task, Action<Task> action)
        {
            if (task == null) return;
            action(task);
            ParentTask parent = task as ParentTask;
            if (parent != null) foreach (Task child in parent.Children) Each(child, action);
            BehaviorReference reference = task as BehaviorReference;
            if (reference != null && reference.roots != null) foreach (Task root in reference.roots) Each(root, action);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false)) yield return f;
                }
            }
        }

        /// <summary>
        /// Copies tasks and shared variables as a fresh instance with the serialized fields copied
        /// (lists and arrays copied, engine objects kept), like a deserialized editor tree.
        /// </summary>
        public static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null || value is UnityEngine.Object || value is string || value.GetType().IsValueType) return value;
            object copy;
            if (map.TryGetValue(value, out copy)) return copy;
            Type type = value.GetType();
            if (type.IsArray)
            {
                Array array = (Array)((Array)value).Clone();
                map[value] = array;
                for (int i = 0; i < array.Length; i++) array.SetValue(Copy(array.GetValue(i), map), i);
                return array;
            }
            if (value is IList)
            {
                IList list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (object item in (IList)value) list.Add(Copy(item, map));
                return list;
            }
            if (!(value is Task) && !(value is SharedVariable)) return value;
            copy = Activator.CreateInstance(type);
            map[value] = copy;
            foreach (FieldInfo f in Fields(type)) f.SetValue(copy, Copy(f.GetValue(value), map));
            return copy;
        }

        /// <summary>
        /// Gives empty shared fields a new variable and points named ones at the first variable of
        /// that name in the scopes, then in the global variables.
        /// </summary>
        public static void Bind(Task task, params List<SharedVariable>[] scopes)
        {
            foreach (FieldInfo f in Fields(task.GetType()))
            {
                if (!typeof(SharedVariable).IsAssignableFrom(f.FieldType)) continue;
                SharedVariable field = (SharedVariable)f.GetValue(task);
                if (field == null)
                {
                    if (!f.FieldType.IsAbstract) f.SetValue(task, Activator.CreateInstance(f.FieldType));
                    continue;
                }
                if (!field.IsShared) continue;
                SharedVariable found = null;
                foreach (List<SharedVariable> scope in scopes)
                {
                    found = Find(scope, field.Name);
                    if (found != null) break;
                }
                if (found == null) found = GlobalVariables.Instance.GetVariable(field.Name);
                if (found != null && f.FieldType.IsInstanceOfType(found)) f.SetValue(task, found);
            }
        }

        public static SharedVariable Find(List<SharedVariable> variables, string name)
        {
            return variables.Find(v => v.Name == name);
        }

        /// <summary>
        /// Copies the value into the variable of that name, or adds the item under that name.
        /// Returns true when added.
        /// </summary>
        public static bool Set(List<SharedVariable> variables, string name, SharedVariable item)
        {
            SharedVariable existing = Find(variables, name);
            if (existing != null)
            {
                existing.SetValue(item.GetValue());
                return false;
            }
            item.Name = name;
            variables.Add(item);
            return true;
        }
    }
}
