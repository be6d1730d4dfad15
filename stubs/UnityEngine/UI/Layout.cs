// Stand-in for the Unity engine's UI layout (UnityEngine.UI): ILayoutElement, LayoutUtility's preferred
// width and the vertical layout group. The preferred width is worked out when asked for, from the
// layout elements on an object (Text measures itself). A group keeps its padding and alignment;
// children are not moved: nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Right;
        public int right { get { return m_Right; } set { m_Right = value; } }
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        int layoutPriority { get; }
    }

    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect)
        {
            return Mathf.Max(GetLayoutProperty(rect, e => e.minWidth, 0f), GetLayoutProperty(rect, e => e.preferredWidth, 0f));
        }

        /// <summary>Among the enabled layout elements on the object, the largest value of those with the highest priority; negative values are ignored.</summary>
        static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null) return 0f;
            float result = defaultValue;
            int priority = int.MinValue;
            foreach (ILayoutElement e in rect.GetComponents<ILayoutElement>())
            {
                if (e is Behaviour b && !b.isActiveAndEnabled) continue;
                float value = property(e);
                if (value < 0f) continue;
                if (e.layoutPriority > priority) { priority = e.layoutPriority; result = value; }
                else if (e.layoutPriority == priority && value > result) result = value;
            }
            return result;
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
    }
}
