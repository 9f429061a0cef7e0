// Stand-in for the Unity engine: UI components (plain, nothing drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class Text : Graphic
    {
        private string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Image : Graphic
    {
        private Sprite m_Sprite;

        /// <summary>
        /// This property has only a setter, so the sprite cannot be read back through it; Unity's
        /// Image.sprite also has a getter.
        /// </summary>
        public Sprite sprite
        {
            set { m_Sprite = value; }
        }
    }

    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }
    }

    public class Toggle : MonoBehaviour
    {
        private bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            // Here the setter only stores the value; Unity's Toggle also invokes onValueChanged
            // when isOn changes.
            set { m_IsOn = value; }
        }
    }

    public class Slider : MonoBehaviour
    {
        private float m_MinValue = 0f;
        private float m_MaxValue = 1f;
        private float m_Value;

        /// <summary>
        /// The range is fixed at 0 to 1 because this stub has no minValue or maxValue, and setting
        /// the value raises no onValueChanged, unlike Unity's Slider.
        /// </summary>
        public virtual float value
        {
            get { return m_Value; }
            set { m_Value = Clamp(value); }
        }

        private float Clamp(float v)
        {
            float lo = Math.Min(m_MinValue, m_MaxValue);
            float hi = Math.Max(m_MinValue, m_MaxValue);
            return v < lo ? lo : (v > hi ? hi : v);
        }
    }

    public class Dropdown : MonoBehaviour
    {
        [Serializable]
        public class OptionData
        {
            private string m_Text;

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get { return m_Text; }
            }
        }

        private Text m_CaptionText;
        private List<OptionData> m_Options = new List<OptionData>();
        private int m_Value;

        // A dropdown made from the editor's menu comes with a "Label" child holding its caption.
        internal override void OnAdded()
        {
            base.OnAdded();
            if (m_CaptionText == null)
            {
                GameObject label = new GameObject("Label", typeof(RectTransform));
                label.transform.parent = transform;
                m_CaptionText = label.AddComponent<Text>();
            }
        }

        public List<OptionData> options
        {
            get { return m_Options; }
        }

        public Text captionText
        {
            get { return m_CaptionText; }
        }

        // Kept within the options; with no options there is nothing to choose and the value stays.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (m_Options.Count == 0)
                {
                    return;
                }
                m_Value = Math.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
            }
        }

        internal void RefreshShownValue()
        {
            if (m_CaptionText == null)
            {
                return;
            }
            OptionData data = m_Options.Count > 0 ? m_Options[Math.Clamp(m_Value, 0, m_Options.Count - 1)] : null;
            m_CaptionText.text = data != null && data.text != null ? data.text : "";
        }
    }

    public class InputField : MonoBehaviour
    {
        private string m_Text = "";
        private bool m_AllowInput;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        // True while the field takes typed keys: from ActivateInputField (clicking into it) until
        // DeactivateInputField (leaving it).
        public bool isFocused
        {
            get { return m_AllowInput; }
        }

        public void ActivateInputField()
        {
            m_AllowInput = true;
        }

        public void DeactivateInputField()
        {
            m_AllowInput = false;
        }
    }
}
