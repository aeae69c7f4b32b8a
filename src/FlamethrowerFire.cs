/*
 * Runs the flamethrower special on a gun. Awake clones the Database's flamethrower shell at each
 * of the Gun's fire positions and gathers their particle systems and audio sources. When the
 * special-used event reports the Flamethrower type, a coroutine plays all effects for ten seconds.
 * During that time Update aims each clone along the camera ray through the last targeting screen
 * position. A use that arrives while the flame burns is put back into the account's stock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

public class FlamethrowerFire : MonoBehaviour
{
    const float FLAMETHROWER_DURATION = 10f;

    ParticleSystem[] flamethrowerEffects;
    bool flameActive = false;
    AudioSource[] flameSounds;
    GameObject[] flamethrowerInstances;

    /// <summary>
    /// Only written by SetTargettingPosition; it stays at the screen origin until that is called.
    /// </summary>
    Vector2 screenPos = Vector2.zero;

    void Awake()
    {
        EventManager.RequestTargettingPosition(SetTargettingPosition);

        var gun = GetComponent<Gun>();
        flamethrowerInstances = new GameObject[gun.FirePositions.Length];
        var efxList = new List<ParticleSystem>();
        for (int i = 0; i < gun.FirePositions.Length; i++)
        {
            // Each clone is parented to its fire position, so it moves with the gun as it turns.
            var flamethrowerInstance = Instantiate(Singleton<Database>.Instance.GetProjectile(ProjectileType.Flamethrower).Shell, 
                gun.FirePositions[i].position, gun.FirePositions[i].rotation, gun.FirePositions[i]);
            flamethrowerInstances[i] = flamethrowerInstance;
            var psList = flamethrowerInstance.GetComponentsInChildren<ParticleSystem>();
            for (int j = 0; j < psList.Length; j++)
            {
                efxList.Add(psList[j]);
            }
        }

        flamethrowerEffects = efxList.ToArray();
        flameSounds = new AudioSource[flamethrowerInstances.Length];
        for (int i = 0; i < flamethrowerInstances.Length; i++)
        {
            flameSounds[i] = flamethrowerInstances[i].GetComponent<AudioSource>();
        }
    }

    void OnEnable()
    {
        EventManager.OnSpecialUsed += OnSpecialUsed;
    }

    void OnDisable()
    {
        EventManager.OnSpecialUsed -= OnSpecialUsed;
    }

    void OnSpecialUsed(SpecialType specialType, int amount)
    {
        if (specialType != SpecialType.Flamethrower)
        {
            return;
        }
        if (!flameActive)
        {
            StartCoroutine(StartFlamethrower());
        }
        else
        {
            // Adds one back to the stored Flamethrower count, so a use while burning costs nothing
            // and does not restart or extend the timer.
            Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Flamethrower]++;
        }
    }

    void SetTargettingPosition(Vector2 pos)
    {
        screenPos = pos;
    }

    void Update()
    {
        if (flameActive)
        {
            Ray camRay = Camera.main.ScreenPointToRay(screenPos);
            for (int i = 0; i < flamethrowerInstances.Length; i++)
            {
                // Points each clone at a spot 1000 units along the camera ray from this object's
                // position, so the flame follows the on-screen aim rather than the gun's own
                // facing.
                flamethrowerInstances[i].transform.LookAt(transform.position + camRay.direction * 1000f);
            }
        }
    }

    IEnumerator StartFlamethrower()
    {
        flameActive = true;
        for (int i = 0; i < flamethrowerEffects.Length; i++)
        {
            flamethrowerEffects[i].Play();
        }
        for (int i = 0; i < flameSounds.Length; i++)
        {
            flameSounds[i].Play();
        }
        yield return new WaitForSeconds(FLAMETHROWER_DURATION);
        for (int i = 0; i < flamethrowerEffects.Length; i++)
        {
            flamethrowerEffects[i].Stop();
        }
        // Cleared only after the effects stop, so Update keeps aiming and further uses keep being
        // refunded for the full ten seconds.
        flameActive = false;
    }
}
