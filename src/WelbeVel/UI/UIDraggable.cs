/*
 * A UIButton whose target follows the pointer while it is held down. On pointer down it records
 * the gap between pointer and target, and a coroutine then moves the target every frame until
 * release. ScreenType chooses between placing the target directly at screen coordinates and
 * converting through UICamera between screen and world space at the target's original depth. Awake
 * and the editor Reset fill in a missing target, RectTransform, disabled BoxCollider2D and
 * Graphic. Subclasses hook into the drag through DragInitiate, DragUpdate and DragEnd.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    public class UIDraggable : UIButton
    {
        public ScreenType ScreenType;
        public bool SnapToCursor = false;
        public BoxCollider2D myColl;

        [HideInInspector]
        public bool pointerDown = false;
        [HideInInspector]
        public bool Dragging = false;
        public bool useParent = false;
        public Camera UICamera;
        public Canvas ParentCanvas;

        /// <summary>
        /// Shared by every instance, and it counts interactable clicks only.
        /// </summary>
        public static int S_Clicks = 0;

        protected Vector2 _startPosition;
        protected Vector3 offset = new Vector3();

        public bool UseDragControls = true;

        public override void Reset()
        {
            base.Reset();
            AutoSetup();
        }

        protected override void Awake()
        {
            // base.Awake runs first so the Target and Graphic defaults exist before AutoSetup
            // reads them.
            base.Awake();
            if (UICamera == null)
                UICamera = Camera.main;
            AutoSetup();
        }

        protected virtual void AutoSetup()
        {
            SetTarget();
            SetRect();
            SetColliders();
            SetImage();
        }

        protected virtual void SetTarget()
        {
            if (Target != null)
                return;
            Target = this.transform;
        }

        protected virtual void SetRect()
        {
            Rect = Target.transform as RectTransform;
            if (Rect == null)
                return;
        }

        protected virtual void SetColliders()
        {
            if (myColl != null)
                return;

            var go = Target.gameObject;
            myColl = go.GetComponent<BoxCollider2D>();
            if (myColl == null)
                myColl = go.AddComponent<BoxCollider2D>();

            // The collider copies the RectTransform's sizeDelta and starts disabled; Target must
            // be a RectTransform at this point.
            var rect = Target as RectTransform;
            myColl.size = rect.sizeDelta;
            myColl.enabled = false;
        }

        protected virtual void SetImage()
        {
            if (Graphic != null)
                return;
            var go = Target.gameObject;
            Graphic = go.GetComponent<Image>();
            if (Graphic == null)
                Graphic = go.AddComponent<Image>();
        }

        protected virtual void OnEnable()
        {
            if (Target == null)
                Target = this.transform;
        }

        protected virtual void OnDisable()
        {
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (!Interactable)
                return;

            S_Clicks++;

            base.OnPointerClick(eventData);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!Interactable || Target == null)
                return;

            base.OnPointerDown(eventData);

            if (Target == null)
                return;
            pointerDown = true;

            switch (ScreenType)
            {
                case ScreenType.Local:
                    // Local mode stores the offset in raw screen units, e.g. a target at (100,200)
                    // pressed at (110,205) gives (10,5).
                    offset.x = eventData.position.x - Target.position.x;
                    offset.y = eventData.position.y - Target.position.y;
                    offset.z = 0;
                    break;

                case ScreenType.WorldToScreen:
                    var cameraPos = UICamera.WorldToScreenPoint(Target.transform.position);
                    offset.x = eventData.position.x - cameraPos.x;
                    offset.y = eventData.position.y - cameraPos.y;
                    // Storing minus the camera depth lets the drag loop rebuild a screen point at
                    // the same depth, because subtracting the offset adds it back to z.
                    offset.z = -cameraPos.z;
                    break;
            }

            // The same eventData object from the press is read on every frame of the drag.
            StartCoroutine(SetDraggedPosition(eventData, SnapToCursor));
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (!Interactable)
                return;
            base.OnPointerEnter(eventData);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            if (!Interactable)
                return;
            base.OnPointerExit(eventData);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            // Cleared before the Interactable check so that a release always ends a running drag
            // loop.
            pointerDown = false;
            if (!Interactable)
                return;

            base.OnPointerUp(eventData);
        }

        public virtual IEnumerator SetDraggedPosition(PointerEventData eventData, bool p_snapToCursor = false)
        {
            DragInitiate();

            // Clearing UseDragControls during a drag also stops the loop and calls DragEnd.
            while (pointerDown && UseDragControls)
            {
                DragUpdate(eventData);

                switch (ScreenType)
                {
                    case ScreenType.Local:
                        // Snapping puts the target's pivot on the pointer; otherwise the press
                        // offset is kept, e.g. offset (10,5) with the pointer at (150,250) gives
                        // (140,245).
                        if (p_snapToCursor)
                            Target.position = eventData.position;
                        if (!p_snapToCursor)
                        {
                            Vector3 localPosition = new Vector3(eventData.position.x - offset.x, eventData.position.y - offset.y, Target.position.z);
                            Target.position = new Vector3(eventData.position.x - offset.x, eventData.position.y - offset.y, Target.position.z);
                        }
                        break;

                    case ScreenType.WorldToScreen:
                        if (p_snapToCursor)
                            Target.position = UICamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, -offset.z));
                        if (!p_snapToCursor)
                        {
                            // With offset (10,5,-10), pointer (150,250) becomes screen point
                            // (140,245,10) before conversion.
                            Vector3 screenPosition = new Vector3(eventData.position.x, eventData.position.y, 0) - offset;
                            Vector3 worldPosition = UICamera.ScreenToWorldPoint(screenPosition);
                            Target.position = worldPosition;

                        }
                        break;
                }
                // The position updates once per frame, after rendering.
                yield return new WaitForEndOfFrame();
            }

            DragEnd();
            yield return null;
        }

        public virtual void DragInitiate()
        {
        }

        public virtual void DragStart()
        {
        }

        public virtual void DragUpdate(PointerEventData eventData)
        {
        }

        public virtual void DragEnd()
        {
        }
    }
}
