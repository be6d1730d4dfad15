// Stand-in for the Unity engine's ScrollRect (UnityEngine.UI). Nothing is drawn and nothing is
// dragged: the content's position against the viewport gives the vertical normalized position, and
// setting it moves the content. The content moves only when told to, so there is no movement to stop.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;

        protected ScrollRect() { }

        RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        // ---- bounds: the content's box in the view's space ----

        float ContentMin { get { return (m_Content.position - viewRect.position).y + m_Content.rect.y; } }
        float Hidden { get { return m_Content.rect.height - viewRect.rect.height; } }

        public float verticalNormalizedPosition
        {
            get
            {
                if (m_Content == null) return 0f;
                float offset = viewRect.rect.y - ContentMin;
                if (Hidden <= 0f) return offset > 0.001f ? 1f : 0f;
                return offset / Hidden;
            }
            set
            {
                // Moves the content so that its hidden part lies at the given fraction.
                if (m_Content == null) return;
                Vector3 local = m_Content.localPosition;
                float moved = local.y + viewRect.rect.y - value * Hidden - ContentMin;
                if (Mathf.Abs(local.y - moved) > 0.01f)
                {
                    local.y = moved;
                    m_Content.localPosition = local;
                }
            }
        }

        public virtual void StopMovement() { }
    }
}
