// Small working replacement of UFPS's player event handler and its value events (third-party asset).
using System;
using System.Reflection;
using UnityEngine;

public abstract class vp_Event
{
    internal object owner;

    internal abstract void Bind(object target, PropertyInfo property);

    internal abstract void Unbind();
}

/// <summary>A value event: Get and Set go to the OnValue_ property of the object registered for it.</summary>
public class vp_Value<T> : vp_Event
{
    Func<T> getter;
    Action<T> setter;

    public T Get()
    {
        return getter != null ? getter() : default(T);
    }

    public void Set(T value)
    {
        if (setter != null)
            setter(value);
    }

    internal override void Bind(object target, PropertyInfo property)
    {
        MethodInfo get = property.GetGetMethod(true), set = property.GetSetMethod(true);
        owner = target;
        getter = get != null ? (Func<T>)Delegate.CreateDelegate(typeof(Func<T>), target, get) : null;
        setter = set != null ? (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), target, set) : null;
    }

    internal override void Unbind()
    {
        owner = null;
        getter = null;
        setter = null;
    }
}

public class vp_FPPlayerEventHandler : MonoBehaviour
{
    public vp_Value<Vector2> InputMoveVector = new vp_Value<Vector2>();

    /// <summary>Binds each value event of this handler to the target's property named OnValue_ and the event's name.</summary>
    public void Register(object target)
    {
        foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            vp_Event e = field.GetValue(this) as vp_Event;
            PropertyInfo property = target.GetType().GetProperty("OnValue_" + field.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (e != null && property != null)
                e.Bind(target, property);
        }
    }

    /// <summary>Unbinds the value events that are bound to the target.</summary>
    public void Unregister(object target)
    {
        foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            vp_Event e = field.GetValue(this) as vp_Event;
            if (e != null && e.owner == target)
                e.Unbind();
        }
    }
}
