/*
 * Base types for effects that a menu plays when it opens, closes or is disabled. During Awake,
 * MenuEffectBase finds its MenuInfo by MenuId through MenuManager, registers itself with that
 * menu, and unregisters on destroy. Subclasses raise OnEffectFinish through EffectFinish.
 * MenuEffectTransform adds three TransformEffect settings and routes each menu call to PlayEffect,
 * which subclasses override. When an effect finishes, it applies that effect's FinishState before
 * raising the event.
 */
using DG.Tweening;
using UnityEngine;

namespace WelbeVel.UI
{
    public abstract class MenuEffectBase : MonoBehaviour, IMenuEffect
    {
        [MenuNameAttribute]
        public string MenuId;
        public MenuInfo Menu { get; private set; }

        public abstract void MenuOpen();
        public abstract void MenuClose();
        public abstract void MenuDisable();

        protected Transform myTransform;

        public virtual bool WaitforEffectToFinish => false;

        public event System.Action<IMenuEffect> OnEffectFinish;

        protected virtual void Awake()
        {
            myTransform = transform;

            // MenuManager.Instance must exist before this Awake. When no menu matches MenuId, the
            // effect is never registered and IniEffect is skipped.
            Menu = MenuManager.Instance.GetMenuInfo(MenuId);

            if (Menu == null)
            {
                return;
            }

            IniEffect();
        }

        protected virtual void IniEffect()
        {
            Menu.AddEffect(this);
        }

        protected virtual void OnDestroy()
        {
            if (Menu != null)
            {
                Menu.RemoveEffect(this);
            }
        }

        protected virtual void EffectFinish()
        {
            OnEffectFinish?.Invoke(this);
        }

        /// <summary>
        /// Other values, such as None, leave the active state unchanged.
        /// </summary>
        protected virtual void SetActiveState(ActiveState state)
        {
            switch (state)
            {
                case ActiveState.Enable:
                    gameObject.SetActive(true);
                    break;
                case ActiveState.Disable:
                    gameObject.SetActive(false);
                    break;
            }
        }
    }

    public abstract class MenuEffectTransform : MenuEffectBase
    {

        [System.Serializable]
        public class TransformEffect
        {

            public float Delay;
            public bool WaitToFinish;
            public CoordinateType CoordinateType;
            public Vector3 Coordinate;

            public bool enable = true;
            public Ease Ease = Ease.Linear;
            public float Duration = 1f;
            public ActiveState BeginState = ActiveState.Enable;
            public ActiveState FinishState = ActiveState.Disable;

            public TransformEffect()
            {

            }
            public TransformEffect(ActiveState finishState)
            {
                FinishState = finishState;
            }
        }

        /// <summary>
        /// OpenEffect defaults to a FinishState of None, so the object stays as it is after
        /// opening; a TransformEffect built with the parameterless constructor finishes in Disable.
        /// </summary>
        public MenuEffectTransform.TransformEffect OpenEffect = new MenuEffectTransform.TransformEffect(ActiveState.None);

        public TransformEffect DisableEffect;
        public TransformEffect CloseEffect;

        /// <summary>
        /// Subclasses such as MenuEffectLocation set this from the played effect's WaitToFinish.
        /// </summary>
        protected bool waitforEffectToFinish;

        public override bool WaitforEffectToFinish => waitforEffectToFinish;

        public override void MenuOpen()
        {
            PlayEffect(OpenEffect);
        }

        public override void MenuClose()
        {
            PlayEffect(CloseEffect);
        }

        public override void MenuDisable()
        {
            PlayEffect(DisableEffect);
        }

        /// <summary>
        /// Empty here, so a subclass that does not override it plays nothing and never raises
        /// OnEffectFinish.
        /// </summary>
        public virtual void PlayEffect(TransformEffect transformEffect)
        {

        }

        protected virtual void TransformEffectFinish(TransformEffect Effect)
        {
            SetActiveState(Effect.FinishState);
            EffectFinish();
        }

    }

}
