// Stand-in for UnityEngine.UI's controls: Selectable, Button, Toggle, ToggleGroup, Slider, Dropdown, InputField.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        // Interactable unless switched off here or by an enabled CanvasGroup on this object or a parent.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Every CanvasGroup up to the root counts here; Unity stops climbing at a group with
            // ignoreParentGroups set.
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }

        /// <summary>
        /// Press and release do nothing here; Unity's Selectable selects the object on press and
        /// updates its transition state.
        /// </summary>
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) { }
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                // In an active group, turning on turns the others off; the last one on stays on.
                if (m_Group != null && m_Group.IsActive() && m_Group.Has(this) &&
                    (m_IsOn || !m_Group.AnyTogglesOn()))
                {
                    // This acts as a group with allowSwitchOff off; Unity's ToggleGroup can be set
                    // to let its last toggle go off.
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.Unregister(this);
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    m_Group.Register(this);
                    if (m_IsOn) m_Group.NotifyToggleOn(this);
                }
            }
        }

        void OnEnable() { if (m_Group != null) m_Group.Register(this); }
        void OnDisable() { if (m_Group != null) m_Group.Unregister(this); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        List<Toggle> Toggles
        {
            get
            {
                m_Toggles.RemoveAll(t => t == null);
                return m_Toggles;
            }
        }

        internal void Register(Toggle t) { if (!Has(t)) Toggles.Add(t); }
        internal void Unregister(Toggle t) { Toggles.RemoveAll(x => ReferenceEquals(x, t)); }
        internal bool Has(Toggle t) { return Toggles.Exists(x => ReferenceEquals(x, t)); }
        internal bool AnyTogglesOn() { return Toggles.Exists(x => x.isOn); }

        internal void NotifyToggleOn(Toggle on)
        {
            foreach (Toggle t in Toggles.ToArray())
                if (!ReferenceEquals(t, on)) t.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

        public float minValue { get { return m_MinValue; } set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value); } } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); } } }
        public float value { get { return m_Value; } set { Set(value); } }
        public UnityEvent<float> onValueChanged { get { return m_OnValueChanged; } }

        void Set(float v)
        {
            // No wholeNumbers rounding exists here; Unity's Slider rounds the value when
            // wholeNumbers is set.
            if (v < m_MinValue) v = m_MinValue;
            else if (v > m_MaxValue) v = m_MaxValue;
            if (v == m_Value) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] UnityEvent<int> m_OnValueChanged = new UnityEvent<int>();

        public List<OptionData> options { get { return m_Options; } }
        public UnityEvent<int> onValueChanged { get { return m_OnValueChanged; } }

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                // No caption is refreshed here; Unity's Dropdown shows the chosen option's text in
                // its captionText.
                m_Value = Math.Max(0, Math.Min(value, m_Options.Count - 1));
                m_OnValueChanged.Invoke(m_Value);
            }
        }
    }

    // The text typed shows in its textComponent; onEndEdit is raised when the typing ends.
    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Text m_TextComponent;
        [SerializeField] UnityEvent<string> m_OnEndEdit = new UnityEvent<string>();

        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? "";
                // Unity's InputField also applies its character limit and validation and raises
                // onValueChanged when text is set; this setter does neither.
                if (m_TextComponent != null) m_TextComponent.text = m_Text;
            }
        }

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public UnityEvent<string> onEndEdit { get { return m_OnEndEdit; } }
    }
}
