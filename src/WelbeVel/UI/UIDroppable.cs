/*
 * A UIButton used as a drop zone. Instead of handling the pointer, it uses a trigger collider to
 * remember which UIDraggable currently overlaps it, and it can animate a transform onto itself and
 * adopt it as a child. Awake sizes a trigger BoxCollider2D to Target's rect and makes the required
 * Rigidbody2D kinematic, so trigger callbacks fire without physics moving the zone.
 */
using System.Collections;

using UnityEngine;

namespace WelbeVel.UI
{
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(Collider2D))]
    public class UIDroppable : UIButton
    {
        private BoxCollider2D myColl;

        private bool colliderStay = false;

        public UIDraggable curDragable;

        protected override void Awake()
        {
            base.Awake();
            if (myColl == null)
                myColl = GetComponent<BoxCollider2D>();
            if (myColl == null)
                myColl = gameObject.AddComponent<BoxCollider2D>();

            RectTransform rect = Target as RectTransform;
            myColl.size = rect.sizeDelta;

            myColl.isTrigger = true;

            Rigidbody2D myRigid = GetComponent<Rigidbody2D>();
            if (myRigid == null)
            {
                Debug.LogError("No rigidbody2D found on : " + gameObject.name);
                return;
            }
            myRigid.isKinematic = true;
            myRigid.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
            myRigid.constraints = RigidbodyConstraints2D.None;
        }

        /// <summary>
        /// Every pointer handler is empty, so behaviours and pointer events set on this button
        /// never fire.
        /// </summary>
        public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public void OnTriggerEnter2D(Collider2D col)
        {
            // Becomes null when the entering collider has no UIDraggable, and any exit clears it,
            // even one by another collider.
            curDragable = col.GetComponent<UIDraggable>();
        }

        public void OnTriggerExit2D(Collider2D col)
        {
            curDragable = null;
        }

        public IEnumerator MoveToPosition(Transform moveTarget)
        {
            Vector2 lastPosition = transform.position;
            Vector2 startPosition = moveTarget.transform.position;
            float startTime = Time.time;
            float journeyLength = Vector2.Distance(startPosition, lastPosition);

            while ((Vector2)moveTarget.transform.position != lastPosition)
            {
                float distCovered = Time.time - startTime;
                // Elapsed seconds divided by distance gives a speed of one unit per second, e.g. a
                // 3-unit gap takes 3 seconds; Lerp clamps values past 1, so the target lands on
                // the end point.
                float fracJourney = distCovered / journeyLength;
                // Both ends are Vector2, so z is set to 0 while moving.
                moveTarget.transform.position = Vector3.Lerp(startPosition, lastPosition, fracJourney);

                yield return new WaitForEndOfFrame();
            }
            Debug.Log("transition complete");
            moveTarget.transform.parent = transform;
            moveTarget.SetAsLastSibling();
        }

        private int Order()
        {
            return 1;
        }
    }
}
