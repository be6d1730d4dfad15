// Stand-in for the Unity engine's ScrollRect (UnityEngine.UI). Nothing is drawn: the content's position
// against the viewport gives the normalized positions, setting one moves the content, drags and
// scroll-wheel events move it as Unity's do, and a movement since the last frame raises onValueChanged
// in LateUpdate and moves the linked scrollbars. The overridable members are virtual as in Unity.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler, ILayoutElement
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollbarVisibility m_HorizontalScrollbarVisibility;
        [SerializeField] ScrollbarVisibility m_VerticalScrollbarVisibility;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        Vector2 m_Velocity;
        bool m_Dragging;
        Vector2 m_PointerStartCursor, m_ContentStartPosition;
        Vector2 m_PrevPosition;
        bool m_hasPrev;

        protected ScrollRect() { }

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public ScrollbarVisibility horizontalScrollbarVisibility { get { return m_HorizontalScrollbarVisibility; } set { m_HorizontalScrollbarVisibility = value; } }
        public ScrollbarVisibility verticalScrollbarVisibility { get { return m_VerticalScrollbarVisibility; } set { m_VerticalScrollbarVisibility = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        public Scrollbar horizontalScrollbar
        {
            get { return m_HorizontalScrollbar; }
            set
            {
                if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
                m_HorizontalScrollbar = value;
                if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            }
        }
        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set
            {
                if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
                m_VerticalScrollbar = value;
                if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
            }
        }

        // ---- bounds: the content's box in the view's space ----

        static float At(Vector2 v, int axis) { return axis == 0 ? v.x : v.y; }
        static Vector2 With(Vector2 v, int axis, float value) { if (axis == 0) v.x = value; else v.y = value; return v; }

        Vector2 ContentMin { get { return (Vector2)(m_Content.position - viewRect.position) + m_Content.rect.position; } }
        Vector2 ContentSize { get { return m_Content.rect.size; } }
        Vector2 ViewMin { get { return viewRect.rect.position; } }
        Vector2 ViewSize { get { return viewRect.rect.size; } }

        float Normalized(int axis)
        {
            if (m_Content == null) return 0f;
            float hidden = At(ContentSize, axis) - At(ViewSize, axis);
            float offset = At(ViewMin, axis) - At(ContentMin, axis);
            if (hidden <= 0f) return offset > 0.001f ? 1f : 0f;
            return offset / hidden;
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return Normalized(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return Normalized(1); } set { SetNormalizedPosition(value, 1); } }
        protected virtual void SetHorizontalNormalizedPosition(float value) { SetNormalizedPosition(value, 0); }
        protected virtual void SetVerticalNormalizedPosition(float value) { SetNormalizedPosition(value, 1); }

        /// <summary>Moves the content so that its hidden part lies at the given fraction on the axis.</summary>
        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            float hidden = At(ContentSize, axis) - At(ViewSize, axis);
            float wantedMin = At(ViewMin, axis) - value * hidden;
            Vector3 local = m_Content.localPosition;
            float moved = local[axis] + wantedMin - At(ContentMin, axis);
            if (Mathf.Abs(local[axis] - moved) > 0.01f)
            {
                local[axis] = moved;
                m_Content.localPosition = local;
                m_Velocity = With(m_Velocity, axis, 0f);
            }
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            if (position != m_Content.anchoredPosition) m_Content.anchoredPosition = position;
        }

        /// <summary>How far the content must move to stay within the view when it is clamped.</summary>
        Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted) return offset;
            for (int axis = 0; axis < 2; axis++)
            {
                float min = At(ContentMin, axis) + At(delta, axis), max = min + At(ContentSize, axis);
                float viewMin = At(ViewMin, axis), viewMax = viewMin + At(ViewSize, axis);
                float move = 0f;
                if (At(ContentSize, axis) <= At(ViewSize, axis)) move = axis == 1 ? viewMax - max : viewMin - min;
                else if (min > viewMin) move = viewMin - min;
                else if (max < viewMax) move = viewMax - max;
                offset = With(offset, axis, move);
            }
            return offset;
        }

        // ---- pointer events ----

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Velocity = Vector2.zero;
        }
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            m_PointerStartCursor = eventData.position;
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !m_Dragging) return;
            Vector2 position = m_ContentStartPosition + (eventData.position - m_PointerStartCursor);
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            if (m_MovementType == MovementType.Clamped) position += offset;
            SetContentAnchoredPosition(position);
        }
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive()) return;
            Vector2 delta = data.scrollDelta;
            delta.y *= -1;
            if (m_Vertical && !m_Horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0; }
            if (m_Horizontal && !m_Vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0; }
            Vector2 position = m_Content.anchoredPosition + delta * m_ScrollSensitivity;
            if (m_MovementType == MovementType.Clamped) position += CalculateOffset(position - m_Content.anchoredPosition);
            SetContentAnchoredPosition(position);
        }
        public virtual void StopMovement() { m_Velocity = Vector2.zero; }

        // ---- the frame ----

        /// <summary>Carries on a flick, pulls the content back within bounds, then reports a move.</summary>
        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                Vector2 position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    float p = At(position, axis), v = At(m_Velocity, axis);
                    if (m_MovementType == MovementType.Elastic && At(offset, axis) != 0)
                    {
                        p += At(offset, axis) * Mathf.Min(1f, dt / Mathf.Max(m_Elasticity, dt));
                        v = 0;
                    }
                    else if (m_Inertia)
                    {
                        v *= Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(v) < 1) v = 0;
                        p += v * dt;
                    }
                    else v = 0;
                    position = With(position, axis, p);
                    m_Velocity = With(m_Velocity, axis, v);
                }
                if (m_MovementType == MovementType.Clamped) position += CalculateOffset(position - m_Content.anchoredPosition);
                SetContentAnchoredPosition(position);
            }
            Vector2 now = normalizedPosition;
            if (!m_hasPrev || now != m_PrevPosition)
            {
                if (m_hasPrev) { UpdateScrollbars(now); m_OnValueChanged.Invoke(now); }
                m_PrevPosition = now;
                m_hasPrev = true;
            }
        }

        void UpdateScrollbars(Vector2 now)
        {
            if (m_HorizontalScrollbar != null)
            {
                m_HorizontalScrollbar.size = ContentSize.x > 0 ? Mathf.Clamp01(ViewSize.x / ContentSize.x) : 1f;
                m_HorizontalScrollbar.value = now.x;
            }
            if (m_VerticalScrollbar != null)
            {
                m_VerticalScrollbar.size = ContentSize.y > 0 ? Mathf.Clamp01(ViewSize.y / ContentSize.y) : 1f;
                m_VerticalScrollbar.value = now.y;
            }
        }

        public virtual void Rebuild() { }
        public override bool IsActive() { return base.IsActive() && m_Content != null; }
        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
        }
        protected override void OnDisable()
        {
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth { get { return -1f; } }
        public virtual float preferredWidth { get { return -1f; } }
        public virtual float flexibleWidth { get { return -1f; } }
        public virtual float minHeight { get { return -1f; } }
        public virtual float preferredHeight { get { return -1f; } }
        public virtual float flexibleHeight { get { return -1f; } }
        public virtual int layoutPriority { get { return -1; } }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }
}
