/*
 * Moves the menu's transform with a DOTween tween to the coordinate of the open, close or disable
 * effect. On registration it snaps the object to the close coordinate, so the menu starts in its
 * closed position.
 */
using DG.Tweening;
using UnityEngine;

namespace WelbeVel.UI
{
    public class MenuEffectLocation : MenuEffectTransform
    {
        protected Tweener tweener;



        protected override void IniEffect()
        {
            base.IniEffect();
            if (CloseEffect.enable)
            {
                if (CloseEffect.CoordinateType == CoordinateType.Local)
                {
                    myTransform.localPosition = CloseEffect.Coordinate;
                }
                else
                    myTransform.position = CloseEffect.Coordinate;
            }
        }

        public override void PlayEffect(TransformEffect transformEffect)
        {
            // A disabled effect returns before anything else, so it neither changes the active
            // state nor raises OnEffectFinish.
            if (!transformEffect.enable)
            {
                return;
            }
            SetActiveState(transformEffect.BeginState);

            // Killing the previous tween stops two moves from fighting and drops its pending
            // OnComplete, so only the latest effect finishes.
            if (tweener != null)
            {
                tweener.Kill();
            }

            if (transformEffect.CoordinateType == CoordinateType.Local)
            {
                tweener = myTransform.DOLocalMove(transformEffect.Coordinate, transformEffect.Duration);
            }
            else
            {
                tweener = myTransform.DOMove(transformEffect.Coordinate, transformEffect.Duration);
            }

            tweener.SetEase(transformEffect.Ease);
            // Runs on unscaled time, delay included, so menus animate while Time.timeScale is 0.
            tweener.SetUpdate(UpdateType.Normal, true);
            tweener.SetDelay(transformEffect.Delay);
            tweener.OnComplete(() => TransformEffectFinish(transformEffect));

            waitforEffectToFinish = transformEffect.WaitToFinish;
        }
    }
}
