/*
 * Static publish/subscribe hub. Gameplay, AI and UI code attach handlers to the public static
 * events, and senders call the matching static method to broadcast, so neither side holds a
 * reference to the other. Some methods are queries: they either return the subscriber's answer,
 * falling back to a default when nobody listens, or pass a callback that subscribers are expected
 * to call with the answer. Because the events are static, subscriptions outlive any one scene or
 * object, so every subscriber must remove its handler; GameManager, PickupManager and GameStats do
 * this in OnDisable or OnDestroy.
 */
using UnityEngine;

/// <summary>
/// Every event and method is static, so the class is used without an instance and its subscriber
/// lists are shared by the whole program.
/// </summary>
public class EventManager
{
    /// <summary>
    /// Parameterless signature for plain notifications, such as fire input, player death or mission
    /// results.
    /// </summary>
    public delegate void Event();

    /// <summary>
    /// One-argument notification whose type argument sets the payload; for example,
    /// GenericDelegate&lt;float&gt; carries a single input axis value.
    /// </summary>
    public delegate void GenericDelegate<T>(T item);

    /// <summary>
    /// Two-argument notification, used for pairs such as pickup type with value or ship Transform
    /// with size.
    /// </summary>
    public delegate void GenericDoubleDelegate<T,Y>(T item1, Y item2);

    /// <summary>
    /// Three-argument notification; in this class only OnSetObjectiveTimeLimit uses it.
    /// </summary>
    public delegate void GenericTripleDelegate<T, Y, Z>(T item1, Y item2, Z item3);

    /// <summary>
    /// Argument-free query: the request method returns whatever the subscriber returns.
    /// </summary>
    public delegate T GenericReturn<T>();

    /// <summary>
    /// Takes and returns the same type; RequestSpawnProjectile, for example, passes a prefab
    /// GameObject and receives a GameObject back.
    /// </summary>
    public delegate T ReturnDelegate<T>(T item);

    /// <summary>
    /// The return type comes first: ReturnDelegate&lt;float,SpecialType&gt; takes a SpecialType and
    /// returns a float.
    /// </summary>
    public delegate T ReturnDelegate<T,Y>(Y item);

    /// <summary>
    /// Indicates that the input has changed.
    /// </summary>
    public static event GenericDelegate<Vector2> OnInputChanged;
    /// <summary>
    /// Forwards the two-axis input vector unchanged to every subscriber.
    /// </summary>
    public static void UpdateInput(Vector2 input)
    {
        // The null check is what makes raising safe with no listeners, since invoking a null event
        // throws NullReferenceException; every raiser below repeats this pattern.
        if (OnInputChanged != null)
            OnInputChanged(input);
    }

    /// <summary>
    /// Message the steering input has changed, used to trigger animations.
    /// </summary>
    public static event GenericDelegate<float> OnSteeringInputChanged;
    public static void UpdateSteeringInput(float input)
    {
        if (OnSteeringInputChanged != null)
            OnSteeringInputChanged(input);
    }

    /// <summary>
    /// Message the throttle input has changed, used to trigger animations.
    /// </summary>
    public static event GenericDelegate<float> OnThrottleInputChanged;
    public static void UpdateThrottleInput(float input)
    {
        if (OnThrottleInputChanged != null)
            OnThrottleInputChanged(input);
    }

    /// <summary>
    /// Message the brake input has changed, used to trigger the chrome effect.
    /// </summary>
    public static event GenericDelegate<float> OnBrakeInputChanged;
    public static void UpdateBrakeInput(float input)
    {
        if (OnBrakeInputChanged != null)
            OnBrakeInputChanged(input);
    }

    /// <summary>
    /// Fire input
    /// </summary>
    public static event Event OnFireInput;
    public static void FireInput()
    {
        if (OnFireInput != null)
            OnFireInput();
    }

    /// <summary>
    /// Fire the special turret if available
    /// </summary>
    public static event Event OnSpecialTurretFire;
    public static void SpecialTurreFire()
    {
        if (OnSpecialTurretFire != null)
            OnSpecialTurretFire();
    }

    public static event GenericDelegate<Vector3> OnCameraForward;
    public static void CameraForward(Vector3 pos)
    {
        if (OnCameraForward != null)
            OnCameraForward(pos);
    }

    /// <summary>
    /// The Set pair is separate from the Changed pair: GameManager.Start raises SetXAcceleration
    /// and SetYAcceleration once with the device acceleration, and handlers of
    /// OnXAccelerationChanged are not called by it.
    /// </summary>
    public static event GenericDelegate<float> OnXAccelerationSet;
    public static void SetXAcceleration(float input)
    {
        if (OnXAccelerationSet != null)
            OnXAccelerationSet(input);
    }

    public static event GenericDelegate<float> OnYAccelerationSet;
    public static void SetYAcceleration(float input)
    {
        if (OnYAccelerationSet != null)
            OnYAccelerationSet(input);
    }

    public static event GenericDelegate<float> OnXAccelerationChanged;
    public static void UpdateXAcceleration(float input)
    {
        if (OnXAccelerationChanged != null)
            OnXAccelerationChanged(input);
    }

    public static event GenericDelegate<float> OnYAccelerationChanged;
    public static void UpdateYAcceleration(float input)
    {
        if (OnYAccelerationChanged != null)
            OnYAccelerationChanged(input);
    }

    public static event GenericDelegate<Transform> OnRegisterPlayer;
    public static void RegisterPlayer(Transform tr)
    {
        if (OnRegisterPlayer != null)
            OnRegisterPlayer(tr);
    }

    /// <summary>
    /// With several handlers, a multicast call returns only the last handler's result, so one
    /// provider should answer this query.
    /// </summary>
    public static event GenericReturn<Transform> OnRequestPlayer;
    public static Transform RequestPlayer()
    {
        if (OnRequestPlayer != null)
            return OnRequestPlayer();
        // With no provider subscribed, callers get null and must check for it.
        return null;
    }

    public static event GenericDelegate<Transform> OnRegisterEnemy;
    public static void RegisterEnemy(Transform tr)
    {
        if (OnRegisterEnemy != null)
            OnRegisterEnemy(tr);
    }

    /// <summary>
    /// The Transform argument is forwarded to the handler; GameManager's handler answers with a
    /// random live enemy or with null.
    /// </summary>
    public static event ReturnDelegate<Transform> OnRequestRandomEnemy;
    public static Transform RequestRandomEnemy(Transform tr)
    {
        if (OnRequestRandomEnemy != null) 
            return OnRequestRandomEnemy(tr);
        return null;
    }

    public static event GenericDelegate<Transform> OnRegisterTargetEnemy;

    public static void RegisterTargetEnemy(Transform tr)
    {
        if (OnRegisterTargetEnemy != null)
            OnRegisterTargetEnemy(tr);
    }

    public static event GenericDelegate<Transform> OnRegisterAlly;
    public static void RegisterAlly(Transform tr)
    {
        if (OnRegisterAlly != null)
            OnRegisterAlly(tr);
    }

    public static event GenericDelegate<Transform> OnRegisterNavAgent;
    public static void RegisterNavAgent(Transform tr)
    {
        if (OnRegisterNavAgent != null)
            OnRegisterNavAgent(tr);
    }


    public static event GenericDelegate<Transform> OnRegisterDestination;
    public static void RegisterDestination(Transform tr)
    {
        if (OnRegisterDestination != null)
            OnRegisterDestination(tr);
    }

    public static event GenericDelegate<Transform> OnUnregisterDestination;
    public static void UnregisterDestination(Transform tr)
    {
        if (OnUnregisterDestination != null)
            OnUnregisterDestination(tr);
    }

    /// <summary>
    /// Carries a ship's Transform together with its float size in one notification.
    /// </summary>
    public static event GenericDoubleDelegate<Transform,float> OnRegisterShipSize;
    public static void RegisterShipSize(Transform tr, float size)
    {
        if (OnRegisterShipSize != null)
            OnRegisterShipSize(tr, size);
    }

    /// <summary>
    /// Callback-style query: subscribers are expected to call the supplied action with a Vector2.
    /// With no subscriber the callback is never invoked, so callers must not depend on receiving an
    /// answer.
    /// </summary>
    public static event GenericDelegate<System.Action<Vector2>> OnRequestTargettingLocation;
    public static void RequestTargettingPosition(System.Action<Vector2> callback)
    {
        if (OnRequestTargettingLocation != null)
            OnRequestTargettingLocation(callback);
    }

    public static event GenericDelegate<Transform> OnTargetChanged;
    public static void TargetChanged(Transform target)
    {
        if (OnTargetChanged != null)
            OnTargetChanged(target);
    }

    public static event GenericDelegate<Transform> OnTargetLocked;
    public static void TargetLocked(Transform target)
    {
        if (OnTargetLocked != null)
            OnTargetLocked(target);
    }

    /// <summary>
    /// Same callback pattern as the targeting request, answering with a Transform; without
    /// subscribers the callback never runs.
    /// </summary>
    public static event GenericDelegate<System.Action<Transform>> OnRequestTarget;
    public static void RequestTarget(System.Action<Transform> callback)
    {
        if (OnRequestTarget != null)
            OnRequestTarget(callback);
    }

    public static event GenericDelegate<float> OnGunsFired;
    public static void GunsFired(float intensity)
    {
        if (OnGunsFired != null)
            OnGunsFired(intensity);
    }

    public static event Event OnFootHitTheFloor;
    public static void FootHitTheFloor()
    {
        if (OnFootHitTheFloor != null)
            OnFootHitTheFloor();
    }

    /// <summary>
    /// Listens for the rotation of the camera around the Y axis (turning right, left)
    /// </summary>
    public static event GenericDelegate<float> OnCameraYawChanged;
    public static void CameraYawChanged(float yaw)
    {
        if (OnCameraYawChanged != null)
            OnCameraYawChanged(yaw);
    }

    /// <summary>
    /// Listens for rotation of the camera around the X axis (up and down)
    /// </summary>
    public static event GenericDelegate<float> OnCameraPitchChanged;
    public static void CameraPitchChanged(float pitch  )
    {
        if (OnCameraPitchChanged != null)
            OnCameraPitchChanged(pitch);
    }

    /// <summary>
    /// Project must have an object pool to use this.
    /// </summary>
    public static event ReturnDelegate<GameObject> OnRequestSpawnProjectile;
    public static GameObject RequestSpawnProjectile(GameObject projectile)
    {
        if (OnRequestSpawnProjectile != null)
            return OnRequestSpawnProjectile(projectile);
        return null;
    }
    
    /// <summary>
    /// Project must have an object pool to use this.
    /// </summary>
    public static event GenericDelegate<GameObject> OnDespawnProjectile;
    /// <summary>
    /// Hands the object to the pool's handler; with no subscriber nothing is done with the object.
    /// </summary>
    public static void DespawnProjectile(GameObject projectile)
    {
        if (OnDespawnProjectile != null)
            OnDespawnProjectile(projectile);
    }

    /// <summary>
    /// Arguments arrive as the total limit, then the remaining time, then the description;
    /// OnHideObjectiveTimeLimit is the separate parameterless counterpart.
    /// </summary>
    public static event GenericTripleDelegate<float,float,string> OnSetObjectiveTimeLimit;
    public static void SetObjectiveTimeLimit(float timeLimit, float remainingTime, string objectiveDescription)
    {
        if (OnSetObjectiveTimeLimit != null)
            OnSetObjectiveTimeLimit(timeLimit, remainingTime, objectiveDescription);
    }

    public static event Event OnHideObjectiveTimeLimit;
    public static void HideObjectiveTimeLimit()
    {
        if (OnHideObjectiveTimeLimit != null)
            OnHideObjectiveTimeLimit();
    }

    public static event EventManager.GenericDelegate<float> OnPlayerHealthChanged;
    public static void PlayerHealthChanged(float amount)
    {
        if(OnPlayerHealthChanged != null)
            OnPlayerHealthChanged(amount);
    }

    public static event EventManager.GenericDelegate<float> OnPlayerSpeedChanged;
    public static void PlayerSpeedChanged(float amount)
    {
        if(OnPlayerSpeedChanged != null)
            OnPlayerSpeedChanged(amount);
    }

    public static event GenericDelegate<Vector3> OnDropPickup;
    public static void DropPickup(Vector3 position)
    {
        if (OnDropPickup != null)
            OnDropPickup(position);
    }

    /// <summary>
    /// GameStats adds the value to its gold or cash total for those two types.
    /// </summary>
    public static event GenericDoubleDelegate<PickupType, float> OnPickup;
    public static void Pickup(PickupType type, float value)
    {
        if (OnPickup != null)
            OnPickup(type, value);
    }

    /// <summary>
    /// Callback query answered with a SpecialType and an int; it is not called if nobody
    /// subscribes.
    /// </summary>
    public static event GenericDelegate<System.Action<SpecialType,int>> OnRequestSpecialAmount;
    public static void RequestSpecialAmount(System.Action<SpecialType, int> action)
    {
        if (OnRequestSpecialAmount != null)
            OnRequestSpecialAmount(action);
    }

    public static event GenericDoubleDelegate<SpecialType, int> OnSpecialClick;
    public static void SpecialClicked(SpecialType type, int amount)
    {
        if (OnSpecialClick != null)
            OnSpecialClick(type, amount);
    }

    public static event GenericDoubleDelegate<SpecialType,int> OnSpecialUsed;
    public static void SpecialUsed(SpecialType type, int amount)
    {
        if (OnSpecialUsed != null)
            OnSpecialUsed(type, amount);
    }

    /// <summary>
    /// Query taking a SpecialType and returning a float damage value.
    /// </summary>
    public static event ReturnDelegate<float,SpecialType> OnRequestSpecialDamage;

    public static float RequestSpecialDamage(SpecialType type)
    {
        if (OnRequestSpecialDamage != null)
            return OnRequestSpecialDamage(type);
        // Falls back to 0 when no handler answers.
        return 0;
    }

    public static event ReturnDelegate<GameObject> OnRequestEnemy;
    public static GameObject RequestEnemy(GameObject enemy)
    {
        if (OnRequestEnemy != null)
            return OnRequestEnemy(enemy);
        return null;
    }

    public static event GenericDelegate<Transform> OnShipRecycle;
    public static void ShipRecycle(Transform ship)
    {
        if(OnShipRecycle != null)
            OnShipRecycle(ship);
    }

    public static event Event OnPlayerKilled;
    public static void PlayerKilled()
    {
        if (OnPlayerKilled != null)
            OnPlayerKilled();
    }

    /// <summary>
    /// Both GameManager and GameStats handle this; handlers run in the order they subscribed.
    /// </summary>
    public static event GenericDelegate<Transform> OnEnemyKilled;
    public static void EnemyKilled(Transform tr)
    {
        if (OnEnemyKilled != null)
            OnEnemyKilled(tr);
    }

    public static event GenericDelegate<Transform> OnAllyKilled;
    public static void AllyKilled(Transform tr)
    {
        if (OnAllyKilled != null)
            OnAllyKilled(tr);
    }

    public static event GenericDelegate<Transform> OnAgentKilled;
    public static void AgentKilled(Transform tr)
    {
        if (OnAgentKilled != null)
            OnAgentKilled(tr);
    }

    /// <summary>
    /// The wave events carry the wave index as their int payload.
    /// </summary>
    public static event GenericDelegate<int> OnWaveStart;
    public static void WaveStart(int index)
    {
        if (OnWaveStart != null)
            OnWaveStart(index);
    }

    public static event GenericDelegate<int> OnWaveClear;
    public static void WaveClear(int index)
    {
        if (OnWaveClear != null)
            OnWaveClear(index);
    }

    public static event GenericDelegate<int> OnWaveFailed;
    public static void WaveFailed(int index)
    {
        if (OnWaveFailed != null)
            OnWaveFailed(index);
    }

    public static event Event OnWaveClearAnimationFinished;
    public static void WaveClearAnimationFinished()
    {
        if (OnWaveClearAnimationFinished != null)
            OnWaveClearAnimationFinished();
    }

    public static event Event OnWaveFailAnimationFinished;
    public static void WaveFailAnimationFinished()
    {
        if (OnWaveFailAnimationFinished != null)
            OnWaveFailAnimationFinished();
    }

    public static event Event OnEmergencyRepairShip;
    public static void EmergencyRepairShip()
    {
        if (OnEmergencyRepairShip != null)
            OnEmergencyRepairShip();
    }

    public static event Event OnRestartEndless;
    public static void RestartEndless()
    {
        if (OnRestartEndless != null)
            OnRestartEndless();
    }

    public static event Event OnMissionComplete;
    public static void MissionComplete()
    {
        if (OnMissionComplete != null)
            OnMissionComplete();
    }

    public static event Event OnMissionFail;
    public static void MissionFail()
    {
        if (OnMissionFail != null)
            OnMissionFail();
    }

    public static event GenericDelegate<int> OnSetCampaign;
    public static void SetCampain(int value)
    {
        if (OnSetCampaign != null)
            OnSetCampaign(value);
    }

    public static event GenericDelegate<int> OnSetMission;
    public static void SetMission(int value)
    {
        if (OnSetMission != null)
            OnSetMission(value);
    }

    /// <summary>
    /// The handler type takes a BehaviorDesigner SharedInt while SetDifficulty takes an int;
    /// passing the int compiles through SharedInt's implicit conversion from int.
    /// </summary>
    public static event EventManager.GenericDelegate<BehaviorDesigner.Runtime.SharedInt> OnSetDifficulty;
    public static void SetDifficulty(int value)
    {
        if (OnSetDifficulty != null)
            OnSetDifficulty(value);
    }

    public static event GenericReturn<float> OnRequestDifficulty;
    public static float RequestDifficulty()
    {
        if (OnRequestDifficulty != null)
            return OnRequestDifficulty();
        // Default of 1 when unanswered, unlike the other queries, which fall back to null or 0.
        return 1;
    }

    public static event Event OnLoadNextMission;
    public static void LoadNextMission()
    {
        if (OnLoadNextMission != null)
            OnLoadNextMission();
    }

    public static event Event OnRestartMission;
    public static void RestartMission()
    {
        if (OnRestartMission != null)
            OnRestartMission();
    }

    public static event Event OnLoadMenu;
    public static void LoadMenu()
    {
        if (OnLoadMenu != null)
            OnLoadMenu();
    }

    public static event Event OnDifficultyCompleted;
    public static void DifficultyCompleted()
    {
        if (OnDifficultyCompleted != null)
            OnDifficultyCompleted();
    }

    public static event Event OnShowWinScreen;

    public static void ShowWinScreen()
    {
        if (OnShowWinScreen != null)
            OnShowWinScreen();
    }

    public static event Event OnShowFailScreen;
    public static void ShowFailScreen()
    {
        if (OnShowFailScreen != null)
            OnShowFailScreen();
    }

    public static event EventManager.GenericDelegate<int> OnFactionChanged;
    public static void FactionChanged(int index)
    {
        if (OnFactionChanged != null)
            OnFactionChanged(index);
    }


    public static event EventManager.GenericDelegate<float> OnBoost;
    public static void DoBoost(float duration)
    {
        if (OnBoost != null)
            OnBoost(duration);
    }


    public static event EventManager.GenericDelegate<System.Action<int>> OnRequestRotateControlSetup;
    /// <summary>
    /// Despite the Get name, this raises OnRequestRotateControlSetup with the callback; without a
    /// subscriber the callback is never invoked.
    /// </summary>
    public static void GetCameraControl(System.Action<int> callback)
    {
        if (OnRequestRotateControlSetup != null)
            OnRequestRotateControlSetup(callback);

    }

    public static event EventManager.GenericDelegate<int> OnRotateControlSetupChanged;
    public static void SetCameraControl(int controls)
    {
        if (OnRotateControlSetupChanged != null)
            OnRotateControlSetupChanged(controls);

    }

    public static event EventManager.GenericDelegate<System.Action<int>> OnMovementControlSetup;
    /// <summary>
    /// Unlike the other callback queries, this one answers the callback itself with 1 when nobody
    /// subscribes, so callers get a value even without a provider.
    /// </summary>
    public static void GetMovementControl(System.Action<int> callback)
    {
        if (OnMovementControlSetup != null)
            OnMovementControlSetup(callback);
        else
            callback(1);
    }

    public static event EventManager.GenericDelegate<int> OnMovementSetupChanged;
    public static void SetMovementControl(int controls)
    {
        if(OnMovementSetupChanged != null)
            OnMovementSetupChanged(controls);
    }

    /// <summary>
    /// Cooldown, duration, availability and range updates for the special turret are four
    /// independent events with separate subscriber lists.
    /// </summary>
    public static event EventManager.GenericDelegate<float> OnUpdateSpecialTurretCooldown;
    public static void UpdateSpecialTurretCooldown(float cooldown)
    {
        if (OnUpdateSpecialTurretCooldown != null)
            OnUpdateSpecialTurretCooldown(cooldown);
    }
    public static event EventManager.GenericDelegate<float> OnUpdateSpecialTurretDuration;
    public static void UpdateSpecialTurretDuration(float duration)
    {
        if (OnUpdateSpecialTurretDuration != null)
            OnUpdateSpecialTurretDuration(duration);
    }
    public static event EventManager.GenericDelegate<TurretType> OnSpecialTurretAvailable;
    public static void SpecialTurretAvailable(TurretType turretType)
    {
        if (OnSpecialTurretAvailable != null)
            OnSpecialTurretAvailable(turretType);
    }
    public static event EventManager.GenericDelegate<bool> OnSpecialTurretInRange;
    public static void SpecialTurretInRange(bool inRange)
    {
        if (OnSpecialTurretInRange != null)
            OnSpecialTurretInRange(inRange);
    }
}
