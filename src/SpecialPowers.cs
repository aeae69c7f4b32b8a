/*
 * Runs the in-game special power buttons; each Power entry pairs a type with a button, a count
 * label and an infinity marker. Clicks go to EventManager.SpecialClicked with an amount of 1.
 * Labels redraw from Account.SpecialPowerAmounts on each enable and whenever the account reports a
 * change.
 */
using UnityEngine;
using WelbeVel.UI;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using WelbeVel;

public class SpecialPowers : MonoBehaviour
{
    public Color NormalColor = Color.white;
    public Color EmptyColor = Color.red;
    public List<Power> Specials = new List<Power>();

    [Serializable]
    public class Power
    {
        public SpecialType Type;
        public UIButton Button;
        public Text Label;
        public GameObject Infinity;
        [HideInInspector]
        public int Amount;
    }

    private void Start()
    {
        foreach (Power pow in Specials)
        {
            SpecialType temptype = pow.Type;

            // Each listener captures this entry's type, so every button reports its own power.
            pow.Button.onClick.AddListener(() => Onclick(temptype));

            // The infinity marker turns on for the flamethrower only when the current ship's
            // database entry has this tank ID.
            if (pow.Type == SpecialType.Flamethrower && Singleton<Database>.Instance.Tanks[Account.Instance.CurrentShipIndex].ID == "UK_Crocodile")
            {
                pow.Infinity.SetActive(true);
            }
        }
    }

    protected void OnEnable()
    {
        Account.Instance.OnChanged += OnChanged;
        OnChanged();
    }

    protected void OnDisable()
    {
        Account.Instance.OnChanged -= OnChanged;
    }

    private void Onclick(SpecialType type)
    {
        EventManager.SpecialClicked(type, 1);
    }

    private void OnSpecialAmountReceived(SpecialType type, int amount)
    {
        Debug.Log("Special recieved: " + type);
        Power p = Specials.Find(x => x.Type == type);
        if (p != null)
        {
            p.Amount = amount;
            p.Label.text = amount.ToString();
            p.Label.color = amount == 0 ? Color.red : Color.white;

            Account.Instance.AccountChanged();
        }
    }

    private void OnChanged()
    {
        foreach (var power in Specials)
        {
            // A type absent from the account counts as 0 and uses EmptyColor, the same as a zero
            // amount.
            if (Account.Instance.SpecialPowerAmounts.ContainsKey(power.Type))
            {
                int amount = Account.Instance.SpecialPowerAmounts[power.Type];
                power.Label.text = amount.ToString();
                power.Label.color = amount > 0 ? NormalColor : EmptyColor;
            }
            else
            {
                power.Label.text = "0";
                power.Label.color = EmptyColor;
            }
        }
    }
}
