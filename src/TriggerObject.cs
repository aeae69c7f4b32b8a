/*
 * Tracks which colliders are inside a trigger collider and reports entries, exits and the moment
 * it empties. Awake reuses the object's collider or adds a sphere, and forces it to be a trigger.
 * Entries are added on enter and removed on exit, or in Update once their object is destroyed or
 * its Health reports it dead. IsEmpty follows the list, and SpawnerObjective reads it to find free
 * spawn points.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A generic trigger which can handle any collider type
/// </summary>
public class TriggerObject : MonoBehaviour
{
    enum TriggerType
    {
        SphereCollider,
        BoxCollider,
        OtherCollider
    }

    class CollisionData
    {
        public readonly Transform Transform;
        public readonly Health Health;

        public CollisionData(Transform transform, Health health)
        {
            Transform = transform;
            this.Health = health;
        }
    }

    private Collider trigger;
    public System.Action OnTriggerEnterEvent;
    public System.Action OnTriggerExitEvent;
    public System.Action OnTriggerEmptyEvent;
    public System.Action<Transform> OnTransformEnterEvent;
    public System.Action<Transform> OnTransformExitEvent;
    TriggerType triggerType;
    /// <summary>
    /// One entry per enter event. Health is looked up in the parent chain and may be null, in which
    /// case only destruction or exit removes the entry.
    /// </summary>
    List<CollisionData> collisions = new List<CollisionData>(0);
    public bool IsEmpty = true;

    void Awake()
    {
        trigger = GetComponent<Collider>();

        if (trigger != null)
        {
            if (trigger is BoxCollider) { triggerType = TriggerType.BoxCollider; }
            else if (trigger is SphereCollider) { triggerType = TriggerType.SphereCollider; }
            else triggerType = TriggerType.OtherCollider;
        }
        else
        {
            // With no collider present, a SphereCollider is added so SetRadius can size it.
            trigger = gameObject.AddComponent<SphereCollider>();
            triggerType = TriggerType.SphereCollider;
        }

        trigger.isTrigger = true;
    }

    /// <summary>
    /// Sets the layer of the trigger, used for detecting player or enemies
    /// </summary>
    /// <param name="triggerLayer"></param>
    public void SetLayer(int triggerLayer)
    {
        gameObject.layer = triggerLayer;
    }

    /// <summary>
    /// Sets the radius of the trigger
    /// </summary>
    /// <param name="radius"></param>
    public void SetRadius(float radius)
    {
        if (triggerType != TriggerType.SphereCollider)
        {
            Debug.LogError("Attempting to modify radius of a collider that is not of type SphereCollider");
        }
        ((SphereCollider)trigger).radius = radius;
    }

    void OnTriggerEnter(Collider col)
    {
        collisions.Add(new CollisionData(col.transform, col.gameObject.GetComponentInParent<Health>()));

        IsEmpty = false;

        if (OnTriggerEnterEvent != null)
        {
            OnTriggerEnterEvent();
        }

        if (OnTransformEnterEvent != null)
        {
            // The enter and exit transform events pass the root of the collider's hierarchy, not
            // the collider's own transform.
            OnTransformEnterEvent(col.transform.root);
        }
    }

    void OnTriggerExit(Collider col)
    {
        // remove it
        for (int i = 0; i < collisions.Count; i++)
        {
            // Only the first matching entry is removed; the exit events fire even when nothing
            // matched.
            if (col.transform == collisions[i].Transform.transform)
            {
                collisions.RemoveAt(i);

                break;
            }
        }

        if (OnTriggerExitEvent != null)
        {
            OnTriggerExitEvent();
        }

        if (OnTransformExitEvent != null)
        {
            OnTransformExitEvent(col.transform.root);
        }

        if (collisions.Count == 0)
        {
            IsEmpty = true;

            if (OnTriggerEmptyEvent != null)
            {
                OnTriggerEmptyEvent();
            }
        }
    }

    void Update()
    {
        // There is nothing to poll while empty, so idle triggers skip the loop.
        if (IsEmpty)
        {
            return;
        }

        // Walks backwards so RemoveAt does not skip the next entry. These removals fire
        // OnTriggerExitEvent but not OnTransformExitEvent.
        for (int i = collisions.Count - 1; i >= 0; i--)
        {
            // if the object has been destroyed or is no longer alive
            if (collisions[i].Transform == null
            || (collisions[i].Health != null && !collisions[i].Health.IsAlive()))
            {
                collisions.RemoveAt(i);

                if (OnTriggerExitEvent != null)
                {
                    OnTriggerExitEvent();
                }
            }
        }

        // Becoming empty here sets IsEmpty, so later frames return early and the empty event fires
        // once per transition.
        if (collisions.Count == 0)
        {
            IsEmpty = true;

            if (OnTriggerEmptyEvent != null)
            {
                OnTriggerEmptyEvent();
            }
        }
    }
}
