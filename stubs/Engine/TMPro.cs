// Plain stand-in for TextMeshPro, not TextMeshPro: text widgets hold their text and colour; the input
// field raises onValueChanged when its text changes and onSelect when it takes the focus, and keeps one
// focused field.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        [SerializeField] string m_text = "";
        public virtual string text { get => m_text; set => m_text = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        static TMP_InputField focused;
        [SerializeField] string m_Text = "";
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onSelect = new UnityEvent<string>();

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (value == m_Text) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }

        public bool isFocused => focused == this && isActiveAndEnabled;
        // Selecting raises onSelect, unless the field is selected already.
        public override void Select()
        {
            if (focused == this) return;
            focused = this;
            onSelect.Invoke(m_Text);
        }
    }
}
