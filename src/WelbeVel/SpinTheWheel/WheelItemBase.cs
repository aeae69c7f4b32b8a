using UnityEngine;

namespace WelbeVel.SpinTheWheel
{
    /// <summary>
    /// One slice of the wheel: its weight in the draw, its message and the currency it pays.
    /// </summary>
    public class WheelItemBase : MonoBehaviour
    {
        public float ChancesOfWinning = 1;
        public string PopupMessage;
        public CurrencyType Currency = CurrencyType.SoftCurrency;
        public int Amount;
        public GameObject WinningEffect;

        public virtual void PlayWinningEffect()
        {
            if (WinningEffect != null)
                WinningEffect.SetActive(true);
        }

        public virtual void ResetEffect()
        {
            if (WinningEffect != null)
                WinningEffect.SetActive(false);
        }

        /// <summary>
        /// Pays the prize into the account; currencies other than hard and soft pay nothing.
        /// </summary>
        public virtual void GetReward()
        {
            switch (Currency)
            {
                case CurrencyType.HardCurrency:
                    Account.Instance.HardCurrency += Amount;
                    break;
                case CurrencyType.SoftCurrency:
                    Account.Instance.SoftCurrency += Amount;
                    break;
            }
        }
    }
}
