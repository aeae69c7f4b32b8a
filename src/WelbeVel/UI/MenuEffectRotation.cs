/*
 * A rotation effect whose open, close and disable calls all do nothing and never reach PlayEffect.
 */
using DG.Tweening;
using UnityEngine;

namespace WelbeVel.UI
{
    public class MenuEffectRotation : MenuEffectTransform
    {
        public override void MenuOpen()
        {

        }
        public override void MenuClose()
        {

        }
        public override void MenuDisable()
        {

        }
    }
}
