// Stand-in for the Unity engine's UI ScrollRect and LayoutElement (engine host, not rebuilt).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Keeps the scroll position as normalized values per axis; no layout, content movement or inertia is simulated.
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_NormalizedPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool vertical { get { return m_Vertical; } }
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } }

        public Vector2 normalizedPosition
        {
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { SetNormalizedPosition(value, 1); }
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            Vector2 position = m_NormalizedPosition;
            if (axis == 0) position.x = value; else position.y = value;
            if (position == m_NormalizedPosition)
            {
                return;
            }
            m_NormalizedPosition = position;
            // The event fires at once here; Unity fires onValueChanged from LateUpdate after the
            // content has moved.
            m_OnValueChanged.Invoke(position);
        }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float m_MinHeight = -1f;

        /// <summary>
        /// This starts at 0 here, while Unity's LayoutElement starts minWidth at -1, as minHeight
        /// does below.
        /// </summary>
        public virtual float minWidth { get; set; }
        public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
    }
}
