/*
 * Feeds the base radar from global game events. Registration events add blips with the matching
 * prefab, and kill and unregister events remove them. Player registration supplies the centre and
 * starts the updates. Handlers are attached in OnEnable and detached in OnDisable, so only
 * entities announced while the radar is enabled are tracked. The radar's rotation comes from the
 * last camera yaw event, not from the player's own heading.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameRadar : Radar {

    RectTransform target;
    float yaw;

    public Image TargetSprite;

    void OnEnable()
    {
        EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
        EventManager.OnRegisterEnemy += EventManager_OnRegisterEnemy;
        EventManager.OnRegisterAlly += EventManager_OnRegisterAlly;
        EventManager.OnRegisterTargetEnemy += EventManager_OnRegisterTargetEnemy;
        EventManager.OnAllyKilled += EventManager_OnAllyKilled;
        EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;
        EventManager.OnRegisterDestination += EventManager_OnRegisterDestination;
        EventManager.OnUnregisterDestination += EventManager_OnUnregisterDestination;
        EventManager.OnCameraYawChanged += EventManager_OnCameraYawChanged;
        // Cached so a retargeted blip can copy the target marker's size.
        target = TargetSprite.GetComponent<RectTransform>();
    }

    void OnDisable()
    {
        EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
        EventManager.OnRegisterEnemy -= EventManager_OnRegisterEnemy;
        EventManager.OnRegisterAlly -= EventManager_OnRegisterAlly;
        EventManager.OnRegisterTargetEnemy -= EventManager_OnRegisterTargetEnemy;
        EventManager.OnAllyKilled -= EventManager_OnAllyKilled;
        EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
        EventManager.OnRegisterDestination -= EventManager_OnRegisterDestination;
        EventManager.OnUnregisterDestination -= EventManager_OnUnregisterDestination;
        EventManager.OnCameraYawChanged -= EventManager_OnCameraYawChanged;
    }

    /// <summary>
    /// An entity already on the radar keeps its blip and only swaps its sprite and size to the
    /// target marker. An unknown entity gets a new blip built from TargetSprite.
    /// </summary>
    void EventManager_OnRegisterTargetEnemy(Transform item)
    {
        Blip b = Blips.Find(x => x.target == item);
        if (b != null)
        {
            b.image.sprite = TargetSprite.sprite;
            b.image.GetComponent<RectTransform>().sizeDelta = target.sizeDelta;
        }
        else
            SetEntitiy(item, TargetSprite);
    }

    void EventManager_OnRegisterAlly(Transform item)
    {
        SetEntitiy(item, AllyPrefab);
    }

    void EventManager_OnAllyKilled(Transform item)
    {
        RemoveEntity(item);
    }

    void EventManager_OnRegisterDestination(Transform item)
    {
        SetEntitiy(item, DestinationPrefab);
    }

    void EventManager_OnUnregisterDestination(Transform item)
    {
        RemoveEntity(item);
    }

    /// <summary>
    /// Until this runs the base radar has no player and skips its updates.
    /// </summary>
    void EventManager_OnRegisterPlayer(Transform item)
    {
        player = item;
        Initialize();
    }

    void EventManager_OnRegisterEnemy(Transform item)
    {
        SetEntitiy(item, EnemyPrefab);
    }

    void EventManager_OnEnemyKilled(Transform item)
    {
        RemoveEntity(item);
    }

    void EventManager_OnCameraYawChanged(float item)
    {
        yaw = item;
    }

    /// <summary>
    /// Returns the yaw from the camera event, which stays 0 until the first event arrives.
    /// </summary>
    protected override float GetPlayerRotation()
    {
        return yaw;
    }
}
