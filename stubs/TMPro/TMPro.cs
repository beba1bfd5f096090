// Stand-in for TextMesh Pro's UI types (TMP_Text, TextMeshProUGUI, TMP_InputField, TMP_Dropdown,
// TMP_InputValidator): only the members SchoolApp's scripts call, holding their state for real.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text = "";
        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public bool readOnly;
        string current = "";
        int caret;

        /// <summary>Setting a different text raises onValueChanged; the caret stays, clamped to the text.</summary>
        public string text
        {
            get => current;
            set
            {
                value = value ?? "";
                if (current == value) return;
                current = value;
                caret = Math.Min(caret, current.Length);
                onValueChanged.Invoke(current);
            }
        }

        public int caretPosition { get => caret; set => caret = Math.Max(0, Math.Min(value, current.Length)); }

        public bool isFocused => EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;

        public void ActivateInputField() => EventSystem.current?.SetSelectedGameObject(gameObject);

        public void ForceLabelUpdate() { }

        /// <summary>What typing does: the new text with the caret at its end, then the end of the edit.</summary>
        public void Type(string typed)
        {
            ActivateInputField();
            caret = (typed ?? "").Length;
            text = typed;
            onEndEdit.Invoke(current);
        }
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
        }

        public class DropdownEvent : UnityEvent<int> { }

        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        int current;

        /// <summary>A different value, clamped to the options, raises onValueChanged.</summary>
        public int value
        {
            get => current;
            set
            {
                value = Math.Max(0, Math.Min(value, options.Count - 1));
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions() { options.Clear(); current = 0; }
        public void AddOptions(List<OptionData> newOptions) => options.AddRange(newOptions);
    }
}
