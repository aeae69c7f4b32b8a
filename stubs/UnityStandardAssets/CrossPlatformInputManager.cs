// Small replacement of Unity's Standard Assets CrossPlatformInputManager: a register of named virtual buttons; nothing reads their press state.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, VirtualButton> s_Buttons = new Dictionary<string, VirtualButton>();

        static CrossPlatformInputManager()
        {
            EngineLoop.OnReset += s_Buttons.Clear;
        }

        public static bool ButtonExists(string name)
        {
            return s_Buttons.ContainsKey(name);
        }

        public static void RegisterVirtualButton(VirtualButton button)
        {
            if (ButtonExists(button.name))
            {
                Debug.LogError("There is already a virtual button named " + button.name + " registered.");
                return;
            }
            s_Buttons.Add(button.name, button);
        }

        public static VirtualButton VirtualButtonReference(string name)
        {
            VirtualButton button;
            return s_Buttons.TryGetValue(name, out button) ? button : null;
        }

        /// <summary>
        /// This does nothing here. The Standard Assets version marks the named button as pressed.
        /// </summary>
        public static void SetButtonDown(string name)
        {
        }

        public class VirtualButton
        {
            public VirtualButton(string name)
            {
                this.name = name;
            }

            public string name { get; private set; }

            public void Pressed() { }

            public void Released() { }
        }

        public class VirtualAxis
        {
        }
    }
}
