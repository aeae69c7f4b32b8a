/*
 * Wires a UI button to ask the IAPManager singleton to restore purchases when clicked.
 */
namespace WelbeVel.IAP
{
    using UnityEngine;
    using WelbeVel.UI;

    public class IAPButtonRestorePurchases : MonoBehaviour
    {
        public UIButton Button;
        public bool DisableIfNotIOS = true;

        protected virtual void Start()
        {
            // Falls back to a UIButton on this GameObject; if there is none, no click listener is
            // added.
            if (Button == null)
                Button = GetComponent<UIButton>();

            if (Button != null)
                Button.onClick.AddListener(OnPointerClick);

            if (DisableIfNotIOS)
                gameObject.SetActive(false);
        }

        public void OnPointerClick()
        {
            Singleton<IAPManager>.Instance.RestorePurchases();
        }
    }
}
