/*
 * Collectible that acts on its first trigger contact. If its type is a special power, it credits
 * that power to the account. It then reports the pickup with its value, moves its first child to
 * the collector and destroys itself. Special, cash and gold types get a fixed value by type; other
 * types keep the value from SetPickup.
 */
using UnityEngine;
using DG.Tweening;
using WelbeVel;
using WelbeVel.Audio;

public class Pickup : MonoBehaviour {

    public PickupType Type;
    SpecialType special;
    bool isSpecial;
    public AudioClip PickupSound;
    public float Value;
    bool pickedUp = false;

    /// <summary>
    /// Clears the collected flag so the pickup can trigger again.
    /// </summary>
    public void SetPickup(float value)
    {
        Value = value;
        pickedUp = false;
    }

    void OnTriggerEnter(Collider other)
    {
        // Blocks a second trigger contact while the fly-in tween runs.
        if (pickedUp)
            return;

        IsPickupSpecial();

        if (isSpecial) {
            Singleton<Account>.Instance.SpecialPowerAmounts[special]++;
            Singleton<Account>.Instance.AccountChanged();
        }

        EventManager.Pickup(Type, Value);

        pickedUp = true;

        // Aims at the collider's parent when it has one, otherwise at the collider itself.
        if (other.transform.parent != null)
            TweenToPosition(other.transform.parent.position);
        else
            TweenToPosition(other.transform.position);
    }

    void TweenToPosition(Vector3 pos)
    {
        // The first child must exist; it moves for 0.35 seconds before the sound plays and the
        // object is destroyed.
        transform.GetChild(0).DOMove(pos, 0.35f).SetEase(Ease.Linear).OnComplete(CompleteTween);
    }

    void CompleteTween()
    {
        if (PickupSound != null)
            Singleton<AudioManager>.Instance.PlayOneShot(PickupSound);

        Destroy(gameObject);
    }

    /// <summary>
    /// Overwrites Value for known types; for example, Cash reports 200 whatever SetPickup passed.
    /// </summary>
    void IsPickupSpecial() {
        isSpecial = false;

        switch (Type) {
            case PickupType.Airstrike:
                special = SpecialType.Airstrike;
                isSpecial = true;
                Value = 1;
                break;

            case PickupType.Repair:
                special = SpecialType.Repair;
                isSpecial = true;
                Value = 1;
                break;

            case PickupType.Torpedo:
                special = SpecialType.Torpedo;
                isSpecial = true;
                Value = 1;
                break;

            case PickupType.Flamethrower:
                special = SpecialType.Flamethrower;
                isSpecial = true;
                Value = 1;
                break;

            case PickupType.Cash:
                Value = 200;
                break;
            case PickupType.Gold:
                Value = 5;
                break;
        }
    }

    void OnSpecialAmountReceived(SpecialType type, int amount) {
        type = special;
        amount = 1;
    }

}
