// Stand-in for the Unity engine's UI controls (UnityEngine.UI): Selectable with its ColorBlock and
// SpriteState, Button, Toggle and ToggleGroup, Slider and Dropdown. Nothing is drawn and no pointer is
// tracked; a toggle's OnPointerClick does what Unity's does when a host or test calls it, and a toggle
// of a group that turns on turns the group's others off. Values are
// kept as Unity keeps them (a slider clamps to its range) and each change raises onValueChanged.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] Color m_NormalColor, m_PressedColor;

        public Color normalColor { get { return m_NormalColor; } }
        public Color pressedColor { get { return m_PressedColor; } }
        public static ColorBlock defaultColorBlock
        {
            get { return new ColorBlock { m_NormalColor = new Color32(255, 255, 255, 255), m_PressedColor = new Color32(200, 200, 200, 255) }; }
        }
    }

    [Serializable]
    public struct SpriteState
    {
        [SerializeField] Sprite m_HighlightedSprite;
        public Sprite highlightedSprite { get { return m_HighlightedSprite; } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] SpriteState m_SpriteState;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public ColorBlock colors { get { return m_Colors; } }
        public SpriteState spriteState { get { return m_SpriteState; } }
        /// <summary>The target graphic as an Image; when none was given, the Graphic on the same object (as the editor sets it).</summary>
        public Image image
        {
            get { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); return m_TargetGraphic as Image; }
        }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        /// <summary>Interactable, and no enabled CanvasGroup above it forbids interaction.</summary>
        public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.AllowsInteraction(gameObject); }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        [SerializeField] internal ToggleGroup m_Group;

        protected Toggle() { }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_IsOn && m_Group != null && m_Group.isActiveAndEnabled && IsActive()) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        /// <summary>Switches off the group's other active toggles as one of them turns on.</summary>
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in Engine.Behaviours().OfType<Toggle>())
                if (other != toggle && other.m_Group == this && other.IsActive()) other.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public float maxValue { get { return m_MaxValue; } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } }

        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value); } }

        float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            return m_WholeNumbers ? Mathf.Round(v) : v;
        }
        protected virtual void Set(float input, bool sendCallback = true)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue) return;
            m_Value = newValue;
            if (sendCallback) m_OnValueChanged.Invoke(newValue);
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            public OptionData(string text) { m_Text = text; }
            public string text { get { return m_Text; } }
        }

        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        /// <summary>The chosen option's index.</summary>
        public int value { get { return m_Value; } }
    }
}
