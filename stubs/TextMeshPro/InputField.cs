// Stand-in for TextMeshPro's controls (TMPro TMP_InputField, TMP_Dropdown): they keep their text, options and value and
// fire their events; `type <path> <text>` fills an input field (or picks a dropdown option by its text or index).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, ITextInput
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected ContentType m_ContentType;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] private bool focused;

        public TMP_Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public Graphic placeholder { get => m_Placeholder; set => m_Placeholder = value; }
        /// <summary>
        /// Setting the content type changes only the password masking in SetText here;
        /// TextMeshPro's setter also sets the character validation, line type and keyboard type to
        /// match.
        /// </summary>
        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }
        public bool isFocused => focused;
        public int caretPosition { get; set; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public virtual float preferredHeight => m_TextComponent != null ? m_TextComponent.preferredHeight : 0;

        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);

        private void SetText(string value, bool sendCallback)
        {
            value ??= "";
            if (m_Text == value) return;
            m_Text = value;
            caretPosition = Math.Min(caretPosition, value.Length);
            if (m_TextComponent != null) m_TextComponent.text = m_ContentType == ContentType.Password ? new string('*', value.Length) : value;
            if (m_Placeholder != null) m_Placeholder.enabled = value.Length == 0;
            if (sendCallback) m_OnValueChanged.Invoke(value);
        }

        /// <summary>
        /// Focus takes hold at once here; TextMeshPro's input field activates on its next update,
        /// so isFocused turns true a frame later there.
        /// </summary>
        public void ActivateInputField() { if (IsActive() && IsInteractable()) focused = true; }
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!focused) return;
            focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); m_OnSelect.Invoke(m_Text); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }

        /// <summary>As the player types it and presses Enter: onValueChanged, onSubmit, then onEndEdit.</summary>
        void ITextInput.Type(string input)
        {
            if (!IsActive() || !IsInteractable()) { Console.WriteLine($"type: {name} does not take input"); return; }
            focused = true;
            text = input;
            caretPosition = m_Text.Length;
            m_OnSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        public override string Shows() => WithInteractable("input=" + (TextSize.Show(m_Text) ?? "\"\""));
    }

    public class TMP_Dropdown : Selectable, ITextInput
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public int value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool sendCallback)
        {
            input = Mathf.Clamp(input, 0, Math.Max(0, m_Options.Count - 1));
            if (m_Value == input) return;
            m_Value = input;
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        public void AddOptions(List<OptionData> options) => m_Options.AddRange(options);
        public void AddOptions(List<string> options) => AddOptions(options.Select(o => new OptionData(o)).ToList());
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; }

        /// <summary>Picks the option with that text (or, failing that, at that index), as a click on the option does.</summary>
        void ITextInput.Type(string input)
        {
            if (!IsActive() || !IsInteractable()) { Console.WriteLine($"type: {name} does not take input"); return; }
            var index = m_Options.FindIndex(o => o.text == input);
            if (index < 0 && (!int.TryParse(input, out index) || index < 0 || index >= m_Options.Count)) { Console.WriteLine($"type: {name} has no option {input}"); return; }
            value = index;
        }

        public override string Shows() => WithInteractable(m_Value < m_Options.Count ? $"value={m_Value} " + TextSize.Show(m_Options[m_Value].text) : $"value={m_Value}");
    }
}
