/*
 * Extends the toggle group so each selection also shows the matching entry of Menus and hides the
 * rest, records CurrentMenu, raises OnIndexChanged and rewrites the page texts. Next and Previous
 * can step through whichever of UIButtons and Menus is longer.
 */
namespace WelbeVel.UI
{
    using UnityEngine;
    using System;
    using UnityEngine.Events;
    using UnityEngine.UI;
    ///<summary>
    ///Switches a menu based on the properties set on the MenuButtons.
    ///</summary>
    public class UISwitchMenu : UIToggleGroup
    {
        [Header("UI Text")]
        public PageExpressionInfo[] PageExpressions;
        [Header("Menus")]
        //The menu's to contain the Content.
        public RectTransform[] Menus;
        [HideInInspector]
        public RectTransform CurrentMenu;

        [Serializable]
        public class IndexEvent : UnityEvent<int> { }

        [Space]
        public IndexEvent OnIndexChanged;

        protected override int MaxSelection
        {
            get
            {
                var a = UIButtons.Length;
                var b = Menus.Length;
                return a > b ? a : b;
            }
        }

        public virtual void DisableAllMenus()
        {
            // Hides menus only; SelectedIndex and CurrentMenu keep their values.
            foreach (var item in Menus)
            {
                if (item != null)
                {
                    item.gameObject.SetActive(false);
                }
            }
        }

        public override void SetSelection(int index)
        {
            base.SetSelection(index);
            if (Menus == null)
                return;

            for (int i = 0; i < Menus.Length; i++)
            {
                var m = Menus[i];
                if (m == null)
                    continue;
                // SelectedIndex already holds index here, since base.SetSelection stored it; each
                // menu is also passed MenuState.Open or MenuState.Closed.
                m.gameObject.SetActive(i == SelectedIndex);
                MenuUtilitys.InterfaceFunctionCall(m, i == SelectedIndex ? MenuState.Open : MenuState.Closed);
            }
            // An index outside Menus, such as -1 after switching off, leaves CurrentMenu on the
            // previous menu, whose name {CurrentName} then keeps showing.
            if (index >= 0 && index < Menus.Length)
            {
                CurrentMenu = Menus[index];
            }
              
            if(OnIndexChanged != null)
            {
                OnIndexChanged.Invoke(index);
            }
            SetPageText(index, PageExpressions);
        }

        public virtual void SetPageText(int index, PageExpressionInfo pageExpressionInfo)
        {
            if (pageExpressionInfo == null || pageExpressionInfo.PageText == null)
                return;
            // {Current} is one-based: with index 1 and four pages, Page {Current} of {Total}
            // becomes Page 2 of 4.
            string s = pageExpressionInfo.PageExpression.Replace("{Current}", (index + 1).ToString());
            s = s.Replace("{Total}", MaxSelection.ToString());
            s = s.Replace("{CurrentName}", CurrentMenu.name);
            pageExpressionInfo.PageText.text = s;
        }

        public virtual void SetPageText(int index, PageExpressionInfo[] pageExpressionInfo)
        {
            foreach (var item in pageExpressionInfo)
            {
               SetPageText(index, item);
            }
        }
    }
}
