/*
 * Sends the named Event to every registered behavior tree when this object's Health reports death,
 * listening only while the component is enabled.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;


public class NotifyEntityDeath : MonoBehaviour
    {
    public string Event="OnPlayerDeath";
  
    void OnEnable()
    {
        {
            Health health = GetComponent<Health>();
            if (health != null)
            {
                health.OnDeath += Notify;
            }
             
        }
       
       
    }
       

    /// <summary>
    /// Unsubscribing on disable stops repeated enable cycles from stacking handlers.
    /// </summary>
    void OnDisable()
    {
        {
            Health health = GetComponent<Health>();
            if (health != null)
            {
                health.OnDeath -= Notify;
            }
        }
    }
    void Notify()
    {
        foreach (var behaviorTree in BehaviorManager.instance.BehaviorTrees)
        {
            behaviorTree.behavior.SendEvent(Event);
        }
    }
}
