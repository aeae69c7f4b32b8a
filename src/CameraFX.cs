/*
 * Turns game events into camera effects: gunfire and footstep events shake this transform's
 * position, and a boost event pulses the required Camera's field of view. Handlers are attached in
 * OnEnable and detached in OnDisable. Each effect keeps its running tween in a field, so a new
 * trigger kills the previous tween before starting its own.
 */
using System;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraFx : MonoBehaviour
{
    [Serializable]
    public class ShakeSettings
    {
        public float Duration = 0.5f;
        public float Intensity = 5f;
        public int Vibrato = 20;
        public float Randomness = 40f;
    }

    public ShakeSettings FiredShake;
    public ShakeSettings WalkShake;



    public float FovBoostDuration = 1f;
    public float FovMax = 90f;
    public float FovMin = 60f;
    public AnimationCurve BoostCurve;

    private Tween _shake;
    private Camera _camera;
    private Tween _boostTween;

    void Start()
    {
        _camera = GetComponent<Camera>();
    }

    void OnEnable()
    {
        EventManager.OnFootHitTheFloor += EventManager_FootHitTheFloor;
        EventManager.OnGunsFired += EventManager_OnGunsFired;
        EventManager.OnBoost += EventManager_OnBoost;
    }

    void OnDisable()
    {
        EventManager.OnGunsFired -= EventManager_OnGunsFired;
        EventManager.OnFootHitTheFloor -= EventManager_FootHitTheFloor;
        EventManager.OnBoost -= EventManager_OnBoost;
    }

    void EventManager_OnGunsFired(float intensity)
    {
        DoShake(FiredShake);
    }

    void EventManager_FootHitTheFloor()
    {
        DoShake(WalkShake);
    }

    protected void EventManager_OnBoost(float duration)
    {
        // Killing a tween does not run its OnComplete, so an interrupted boost never snaps back to
        // FovMin; the new tween restarts from 0 instead. Its length comes from FovBoostDuration,
        // not from the duration argument.
        if (_boostTween != null)
        {
            _boostTween.Kill();
        }

        _boostTween = DOVirtual.Float(0, 1, FovBoostDuration, UpdateBoost);
        _boostTween.OnComplete(OnBoostComplete);
    }

    protected void UpdateBoost(float value)
    {
        float evalValue = BoostCurve.Evaluate(value);
        // BoostCurve reshapes the 0–1 progress; with the defaults, a curve value of 0.5 gives
        // Lerp(60, 90, 0.5) = 75 degrees.
        _camera.fieldOfView = Mathf.Lerp(FovMin, FovMax, evalValue);
    }

    protected void OnBoostComplete()
    {
        _camera.fieldOfView = FovMin;
    }

    protected void DoShake(ShakeSettings settings)
    {
        if (_shake != null)
        {
            _shake.Kill();
            // The shake offsets from wherever the transform currently is, so after a kill
            // mid-shake the local position goes back to the origin first; otherwise the leftover
            // offset would become the new rest point.
            transform.localPosition = Vector3.zero;
        }

        _shake = transform.DOShakePosition(settings.Duration, settings.Intensity, settings.Vibrato, settings.Randomness, false);
    }
}
