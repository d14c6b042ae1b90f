/*
 * Stand-in for UnityEngine.UI.ScrollRect: a drag moves the content inside the viewport along the
 * enabled axes (kept within its bounds, no inertia), and the normalized positions are read and set
 * from the content's and viewport's rects as in Unity.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;

        RectTransform viewRect { get { return m_Viewport ? m_Viewport : transform as RectTransform; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        // Content bounds in the viewport's space: the content is taken as the viewport's child.
        void Bounds(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
        {
            var view = viewRect.rect;
            var c = m_Content.rect;
            var scale = m_Content.localScale[axis];
            contentMin = m_Content.localPosition[axis] + c.min[axis] * scale;
            contentSize = c.size[axis] * scale;
            viewMin = view.min[axis];
            viewSize = view.size[axis];
        }

        float GetNormalized(int axis)
        {
            if (!m_Content) return 0f;
            Bounds(axis, out var contentMin, out var contentSize, out var viewMin, out var viewSize);
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
                return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        void SetNormalized(float value, int axis)
        {
            if (!m_Content) return;
            Bounds(axis, out var contentMin, out var contentSize, out var viewMin, out var viewSize);
            var target = viewMin - value * (contentSize - viewSize);
            Shift(axis, target - contentMin);
        }

        void Shift(int axis, float offset)
        {
            if (Mathf.Approximately(offset, 0f)) return;
            var p = m_Content.anchoredPosition;
            p[axis] += offset;
            m_Content.anchoredPosition = p;
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }

        /// <summary>Moves the content by the pointer's delta, kept so the viewport stays within the content.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            // Any pointer button drags here, unlike Unity's ScrollRect, which ignores drags that
            // are not made with the left button.
            if (!IsActive() || !m_Content) return;
            for (int axis = 0; axis < 2; axis++)
            {
                if (!(axis == 0 ? horizontal : vertical)) continue;
                Bounds(axis, out var contentMin, out var contentSize, out var viewMin, out var viewSize);
                // The pointer's delta is added as-is in the content's local units, unlike Unity,
                // which maps the pointer position into the viewport's rect through the event
                // camera before moving the content.
                var target = contentMin + eventData.delta[axis];
                var low = Mathf.Min(viewMin + viewSize - contentSize, viewMin);
                var high = Mathf.Max(viewMin + viewSize - contentSize, viewMin);
                Shift(axis, Mathf.Clamp(target, low, high) - contentMin);
            }
        }
    }
}
