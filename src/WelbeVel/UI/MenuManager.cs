// The game's menu system: menus known by id, the current menu with its history, message boxes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    public enum MessageType
    {
        Okay,
        OkayCancel
    }

    /// <summary>
    /// Menus are registered by id (the Menus list a scene fills, or RegisterMenu). OpenMenu(id,
    /// disableCurrent, addToHistory): disableCurrent hides the current menu with its disable effects;
    /// addToHistory makes the opened menu the current one and keeps the old one in the history,
    /// so closing the new menu goes back to it. Without addToHistory the menu opens on its own over
    /// the others and the current menu does not change.
    /// The message box is the menu "MessageBox": its Text children named "Title" and "Message" show
    /// the texts, its UIButton children "Okay" and "Cancel" close it and call the callbacks.
    /// </summary>
    public class MenuManager : Singleton<MenuManager>
    {
        public const string MessageBoxMenu = "MessageBox";

        public List<MenuInfo> Menus = new List<MenuInfo>();

        public event Action<MenuInfo> OnMenuChanged;

        public MenuInfo CurrentMenu { get; protected set; }

        protected List<MenuInfo> history = new List<MenuInfo>();
        protected Action messageOkay;
        protected Action messageCancel;

        protected static string pendingMenu;
        protected static string pendingScene;

        protected override void Ini()
        {
            base.Ini();
            SceneManager.sceneLoaded += OnSceneLoaded;
            OpenPendingMenu();
        }

        protected virtual void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        /// <summary>
        /// Adds the menu under its id, or points the known id at the new rect (a scene loaded again).
        /// </summary>
        public virtual MenuInfo RegisterMenu(string id, RectTransform menuRect)
        {
            MenuInfo info = GetMenuInfo(id);
            if (info == null)
            {
                info = new MenuInfo();
                info.Id = id;
                Menus.Add(info);
            }
            info.MenuRect = menuRect;
            OpenPendingMenu();
            return info;
        }

        public MenuInfo GetMenuInfo(string id)
        {
            return Menus.Find(x => x != null && x.Id == id);
        }

        public virtual MenuInfo OpenMenu(string id, bool disableCurrent, bool addToHistory)
        {
            MenuInfo info = GetMenuInfo(id);
            if (info == null)
            {
                Debug.LogWarning("MenuManager: no menu with id " + id);
                return null;
            }

            MenuInfo current = CurrentMenu;
            if (current != null && current != info)
            {
                if (disableCurrent)
                    current.Disable();
                if (addToHistory)
                    history.Add(current);
            }

            info.Open();

            if (addToHistory)
            {
                history.Remove(info);
                SetCurrentMenu(info);
            }
            return info;
        }

        public virtual void CloseMenu(string id)
        {
            MenuInfo info = GetMenuInfo(id);
            if (info == null)
                return;

            if (info == CurrentMenu)
            {
                CloseCurrentMenu(true);
                return;
            }
            info.Close();
            history.Remove(info);
        }

        /// <summary>
        /// With openPrevious the menu before it in the history is shown again and becomes current;
        /// without, the history is left behind and no menu is current.
        /// </summary>
        public virtual void CloseCurrentMenu(bool openPrevious)
        {
            if (CurrentMenu != null)
                CurrentMenu.Close();

            MenuInfo previous = null;
            // Menus of an unloaded scene (rect destroyed) are passed over.
            while (openPrevious && previous == null && history.Count > 0)
            {
                previous = history[history.Count - 1];
                history.RemoveAt(history.Count - 1);
                if (previous.MenuRect == null)
                    previous = null;
            }
            if (previous == null)
                history.Clear();
            else if (previous.State != MenuState.Open)
                previous.Open();
            SetCurrentMenu(previous);
        }

        protected virtual void SetCurrentMenu(MenuInfo info)
        {
            CurrentMenu = info;
            if (OnMenuChanged != null)
                OnMenuChanged(info);
        }

        /// <summary>
        /// Opens the menu once the named scene is loaded (the menu is registered by then).
        /// </summary>
        public static void OpenMenuInScene(string menu, string scene)
        {
            pendingMenu = menu;
            pendingScene = scene;
        }

        protected virtual void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            OpenPendingMenu();
        }

        protected virtual void OpenPendingMenu()
        {
            if (pendingMenu == null || !SceneManager.GetSceneByName(pendingScene).isLoaded)
                return;

            MenuInfo info = GetMenuInfo(pendingMenu);
            if (info == null || info.MenuRect == null)
                return;

            pendingMenu = null;
            OpenMenu(info.Id, true, true);
        }

        public virtual void MessageBox(string text, string title, MessageType messageType, Action onOkay = null, Action onCancel = null)
        {
            MenuInfo info = GetMenuInfo(MessageBoxMenu);
            if (info == null || info.MenuRect == null)
            {
                Debug.Log("MessageBox (no menu to show it): " + title + ": " + text);
                return;
            }

            messageOkay = onOkay;
            messageCancel = onCancel;

            foreach (Text label in info.MenuRect.GetComponentsInChildren<Text>(true))
            {
                if (label.name == "Title")
                    label.text = title;
                else if (label.name == "Message")
                    label.text = text;
            }
            foreach (UIButton button in info.MenuRect.GetComponentsInChildren<UIButton>(true))
            {
                if (button.name == "Okay")
                {
                    button.onClick.RemoveListener(MessageOkay);
                    button.onClick.AddListener(MessageOkay);
                }
                else if (button.name == "Cancel")
                {
                    button.gameObject.SetActive(messageType == MessageType.OkayCancel);
                    button.onClick.RemoveListener(MessageCancel);
                    button.onClick.AddListener(MessageCancel);
                }
            }

            OpenMenu(MessageBoxMenu, false, true);
        }

        protected virtual void MessageOkay()
        {
            Action callback = messageOkay;
            CloseMessageBox();
            if (callback != null)
                callback();
        }

        protected virtual void MessageCancel()
        {
            Action callback = messageCancel;
            CloseMessageBox();
            if (callback != null)
                callback();
        }

        protected void CloseMessageBox()
        {
            messageOkay = null;
            messageCancel = null;
            CloseMenu(MessageBoxMenu);
        }
    }
}
