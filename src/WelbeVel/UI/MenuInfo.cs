// The game's menu entry: a menu's id, its rect, its state and the effects that play as it opens and closes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.UI
{
    public enum MenuState
    {
        Open,
        Closed,
        Disabled
    }

    public enum ActiveState
    {
        None,
        Enable,
        Disable
    }

    public enum CoordinateType
    {
        Local,
        World
    }

    /// <summary>
    /// Marks a string field that holds a menu id (the editor shows a list of the menus).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MenuNameAttribute : PropertyAttribute
    {
    }

    public interface IMenuEffect
    {
        bool WaitforEffectToFinish { get; }
        event Action<IMenuEffect> OnEffectFinish;
        void MenuOpen();
        void MenuClose();
        void MenuDisable();
    }

    public static class MenuUtilitys
    {
        /// <summary>
        /// Tells every active menu effect under the menu that it opened, closed or was disabled.
        /// </summary>
        public static void InterfaceFunctionCall(RectTransform menu, MenuState state)
        {
            foreach (IMenuEffect effect in menu.GetComponentsInChildren<IMenuEffect>())
            {
                Call(effect, state);
            }
        }

        internal static void Call(IMenuEffect effect, MenuState state)
        {
            switch (state)
            {
                case MenuState.Open:
                    effect.MenuOpen();
                    break;
                case MenuState.Closed:
                    effect.MenuClose();
                    break;
                case MenuState.Disabled:
                    effect.MenuDisable();
                    break;
            }
        }
    }

    /// <summary>
    /// Opening shows the rect and plays the open effects. Closing and disabling play their effects
    /// and hide the rect, after the effects that ask to be waited for have finished.
    /// </summary>
    [Serializable]
    public class MenuInfo
    {
        public string Id;
        public RectTransform MenuRect;

        protected MenuState state = MenuState.Closed;
        protected List<IMenuEffect> effects = new List<IMenuEffect>();
        protected List<IMenuEffect> waiting = new List<IMenuEffect>();

        public MenuState State
        {
            get { return state; }
        }

        public void AddEffect(IMenuEffect effect)
        {
            if (effects.Contains(effect))
                return;
            effects.Add(effect);
            effect.OnEffectFinish += EffectFinish;
        }

        public void RemoveEffect(IMenuEffect effect)
        {
            if (effects.Remove(effect))
                effect.OnEffectFinish -= EffectFinish;
            waiting.Remove(effect);
        }

        public virtual void Open()
        {
            state = MenuState.Open;
            waiting.Clear();
            if (MenuRect == null)
                return;

            // Activated first, so effects waking with the menu register before they are played.
            MenuRect.gameObject.SetActive(true);
            foreach (IMenuEffect effect in effects.ToArray())
            {
                effect.MenuOpen();
            }
        }

        public virtual void Close()
        {
            Hide(MenuState.Closed);
        }

        public virtual void Disable()
        {
            Hide(MenuState.Disabled);
        }

        protected virtual void Hide(MenuState newState)
        {
            state = newState;
            waiting.Clear();
            if (MenuRect == null)
                return;

            foreach (IMenuEffect effect in effects.ToArray())
            {
                MenuUtilitys.Call(effect, newState);
                if (effect.WaitforEffectToFinish)
                    waiting.Add(effect);
            }
            if (waiting.Count == 0)
                MenuRect.gameObject.SetActive(false);
        }

        protected virtual void EffectFinish(IMenuEffect effect)
        {
            // A menu opened again before its effects finished stays shown.
            if (waiting.Remove(effect) && waiting.Count == 0 && state != MenuState.Open && MenuRect != null)
                MenuRect.gameObject.SetActive(false);
        }
    }
}
