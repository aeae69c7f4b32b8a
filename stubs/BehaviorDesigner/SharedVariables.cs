// Small working replacement of Behavior Designer's shared variables (third-party asset).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// A named variable is shared: task fields with the same Name are bound to the tree's (then
    /// the global) variable of that name when the tree loads.
    /// </summary>
    [Serializable]
    public abstract class SharedVariable
    {
        [SerializeField]
        private string mName;

        public string Name { get { return mName; } set { mName = value; } }
        /// <summary>
        /// IsShared here is read-only and follows from a non-empty name, unlike Behavior Designer,
        /// where it is a separate flag that can be set on its own.
        /// </summary>
        public bool IsShared { get { return !string.IsNullOrEmpty(mName); } }

        public abstract object GetValue();
        public abstract void SetValue(object value);
    }

    [Serializable]
    public abstract class SharedVariable<T> : SharedVariable
    {
        [SerializeField]
        protected T mValue;

        public T Value { get { return mValue; } set { mValue = value; } }

        public override object GetValue() { return mValue; }
        public override void SetValue(object value) { mValue = (T)value; }
    }

    [Serializable]
    public class SharedBool : SharedVariable<bool>
    {
        public static implicit operator SharedBool(bool value) { return new SharedBool { mValue = value }; }
    }

    [Serializable]
    public class SharedInt : SharedVariable<int>
    {
        public static implicit operator SharedInt(int value) { return new SharedInt { mValue = value }; }
    }

    [Serializable]
    public class SharedFloat : SharedVariable<float>
    {
        public static implicit operator SharedFloat(float value) { return new SharedFloat { mValue = value }; }
    }

    [Serializable]
    public class SharedString : SharedVariable<string>
    {
        public static implicit operator SharedString(string value) { return new SharedString { mValue = value }; }
    }

    /// <summary>
    /// No implicit conversion from Vector3 is given, unlike Behavior Designer's SharedVector3.
    /// </summary>
    [Serializable]
    public class SharedVector3 : SharedVariable<Vector3> { }

    [Serializable]
    public class SharedGameObject : SharedVariable<GameObject>
    {
        public static implicit operator SharedGameObject(GameObject value) { return new SharedGameObject { mValue = value }; }
    }

    [Serializable]
    public class SharedTransform : SharedVariable<Transform>
    {
        public static implicit operator SharedTransform(Transform value) { return new SharedTransform { mValue = value }; }
    }

    [Serializable]
    public class SharedGameObjectList : SharedVariable<List<GameObject>>
    {
        public SharedGameObjectList() { mValue = new List<GameObject>(); }

        public static implicit operator SharedGameObjectList(List<GameObject> value) { return new SharedGameObjectList { mValue = value }; }
    }

    [Serializable]
    public class SharedTransformList : SharedVariable<List<Transform>>
    {
        public SharedTransformList() { mValue = new List<Transform>(); }

        public static implicit operator SharedTransformList(List<Transform> value) { return new SharedTransformList { mValue = value }; }
    }
}
