/*
 * Gathers a mission's destructible targets by difficulty and counts how many get killed. Awake
 * finds the children Easy, Normal and Hard, always takes Easy, adds Normal at difficulty 1 or
 * above and Hard at 2 or above, and deactivates the groups left out. Each child with Health is
 * unparented and kept in DestructibleItems. Enemy and ally kill events raise DestroyedItems when
 * the killed transform is one of them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class MissionDestructibles : MonoBehaviour
{
    public string Description;
    public string LocalisedID;
    [NonSerialized] public string LocalisedDescription;
    public bool IncludeLowerDifficulties = true;
    GameObject easyParent, normalParent, hardParent;
    Transform[] _destructibleItems;
    uint _destroyedItems;

    public Transform[] DestructibleItems { get { return _destructibleItems; } }
    public uint DestroyedItems { get { return _destroyedItems; } }

    protected virtual void OnEnable()
    {
        EventManager.OnEnemyKilled += DestructibleKilled;
        EventManager.OnAllyKilled += DestructibleKilled;
    }

    protected virtual void OnDisable()
    {
        EventManager.OnEnemyKilled -= DestructibleKilled;
        EventManager.OnAllyKilled -= DestructibleKilled;
    }

    void Start()
    {
        if (!string.IsNullOrEmpty(LocalisedID))
        {
            LocalisedDescription = I2.Loc.ScriptLocalization.Get(LocalisedID);
            
        }
    }

    void DestructibleKilled(Transform item)
    {
        // FirstOrDefault yields null when there is no match, and Unity's bool conversion for
        // objects turns that into false.
        if (_destructibleItems.FirstOrDefault(x => x == item))
        {
            _destroyedItems++;
        }
    }

    void Awake()
    {
        // All three child objects must exist, because a failed Find returns null before
        // .gameObject is read.
        easyParent = transform.Find("Easy").gameObject;
        normalParent = transform.Find("Normal").gameObject;
        hardParent = transform.Find("Hard").gameObject;

        _destroyedItems = 0;
        SetDestructibles();
    }
    void SetDestructibles()
    {
        List<Transform> items = new List<Transform>();
        items.AddRange(SetChildrenAsDestructibles(easyParent.transform));
        if (WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty >= 1)
        {
            normalParent.SetActive(true);
            items.AddRange(SetChildrenAsDestructibles(normalParent.transform));
        }
        else
        {
            normalParent.SetActive(false);
        }
        if (WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty >= 2)
        {
            hardParent.SetActive(true);
            items.AddRange(SetChildrenAsDestructibles(hardParent.transform));
        }
        else
        {
            hardParent.SetActive(false);
        }

        _destructibleItems = items.ToArray();
    }

    List<Transform> SetChildrenAsDestructibles(Transform parent)
    {
        List<Transform> items = new List<Transform>();
        // Counts down because SetParent(null) takes the child out of the parent and shifts later
        // indices. Children without Health stay in place.
        for (int i = parent.childCount - 1; i > -1; i--)
        {
            Transform child = parent.GetChild(i);
            if (child.GetComponent<Health>() != null)
            {
                items.Add(child);
                child.SetParent(null);
            }
        }
        return items;
    }

}
