// Small working replacement of Behavior Designer's task base types and task attributes (third-party asset).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }

    public abstract class Task
    {
        protected GameObject gameObject;
        protected Transform transform;
        internal TaskStatus status = TaskStatus.Inactive;

        public Behavior Owner { get; set; }

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnEnd() { }
        public virtual void OnReset() { }
        public virtual void OnBehaviorComplete() { }

        internal void Attach(Behavior owner)
        {
            Owner = owner;
            gameObject = owner.gameObject;
            transform = owner.transform;
        }

        protected T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        protected Coroutine StartCoroutine(IEnumerator routine)
        {
            return Owner.StartCoroutine(routine);
        }

        protected static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : UnityEngine.Object
        {
            return UnityEngine.Object.Instantiate(original, position, rotation, parent);
        }

        protected static void Destroy(UnityEngine.Object obj)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    public abstract class Action : Task { }

    public abstract class Conditional : Task { }

    /// <summary>
    /// The runner asks CurrentChildIndex which child to run (again each tick, so a changed index
    /// switches branch), runs children while CanExecute, and reports each finished child through
    /// OnChildExecuted. The parent ends with the status of its last finished child.
    /// </summary>
    public abstract class ParentTask : Task
    {
        [SerializeField]
        private List<Task> children = new List<Task>();
        internal int runningChild = -1;
        internal TaskStatus lastChildStatus;

        public List<Task> Children { get { return children; } }

        public virtual int CurrentChildIndex() { return 0; }
        public virtual bool CanExecute() { return true; }
        public virtual void OnChildExecuted(TaskStatus childStatus) { }
        public virtual void OnConditionalAbort(int childIndex) { }
    }

    public abstract class Composite : ParentTask { }

    /// <summary>
    /// Each of these four attributes drops its argument and exposes no property, unlike Behavior
    /// Designer's, which keep the category, description, icon path or link for the editor to read.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TaskCategoryAttribute : Attribute
    {
        public TaskCategoryAttribute(string category) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskDescriptionAttribute : Attribute
    {
        public TaskDescriptionAttribute(string description) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskIconAttribute : Attribute
    {
        public TaskIconAttribute(string iconPath) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class HelpURLAttribute : Attribute
    {
        public HelpURLAttribute(string url) { }
    }
}
