// The game's small UI types: button states, page texts, bool events and input names.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    public enum ButtonState
    {
        DisableButton,
        SelectButton,
        HideButton
    }

    public enum State
    {
        NA,
        Active,
        InActive,
        Selected
    }

    public enum ScreenType
    {
        Local,
        WorldToScreen
    }

    /// <summary>
    /// Names of the virtual input buttons a CrossPlatformButton drives; Null drives none.
    /// </summary>
    public enum ButtonInputs
    {
        Null
    }

    /// <summary>
    /// A text and the expression its owner fills in (e.g. "{Current}/{Total}").
    /// </summary>
    [Serializable]
    public class PageExpressionInfo
    {
        public Text PageText;
        public string PageExpression = string.Empty;
    }

    [Serializable]
    public class BoolEvent : UnityEvent<bool>
    {
    }
}
