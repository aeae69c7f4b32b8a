// Small working replacement of I2 Localization's Localize component (third-party asset).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace I2.Loc
{
    /// <summary>When enabled, writes the English text of Term into this GameObject's Text and then raises LocalizeEvent.</summary>
    public class Localize : MonoBehaviour
    {
        public string Term;
        public UnityEvent LocalizeEvent = new UnityEvent();

        void OnEnable()
        {
            OnLocalize();
        }

        public void OnLocalize()
        {
            string text = ScriptLocalization.Get(Term);
            Text label = GetComponent<Text>();
            if (text == null || label == null)
                return;
            label.text = text;
            LocalizeEvent.Invoke();
        }
    }
}
