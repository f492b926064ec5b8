// Stands in for the Unity engine: UI controls. Each holds its value and fires its event when the value changes;
// nothing is drawn and no pointer presses them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public Graphic targetGraphic { get; set; }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool on = true;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float current;
        private float min;
        private float max = 1f;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get { return min; }
            set
            {
                min = value;
                this.value = current;
            }
        }

        public float maxValue
        {
            get { return max; }
            set
            {
                max = value;
                this.value = current;
            }
        }

        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, min, max);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string textValue = "";

        public int characterLimit { get; set; }

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public OnValidateInput onValidateInput { get; set; }

        // As Unity sets it: each character passes the validator, the character limit holds, and a change is told.
        public string text
        {
            get { return textValue; }
            set
            {
                string given = value ?? "";
                if (given == textValue) return;
                string result;
                if (onValidateInput != null)
                {
                    result = "";
                    int count = characterLimit > 0 ? Math.Min(characterLimit, given.Length) : given.Length;
                    for (int i = 0; i < count; i++)
                    {
                        char c = onValidateInput(result, result.Length, given[i]);
                        if (c != 0) result += c;
                    }
                }
                else
                {
                    result = characterLimit > 0 && given.Length > characterLimit ? given.Substring(0, characterLimit) : given;
                }
                textValue = result;
                onValueChanged.Invoke(result);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }

            public Sprite image { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int current;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get { return current; }
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>
        /// Empty in this stub, unlike Unity, which updates the shown caption text and image to the
        /// selected option.
        /// </summary>
        public void RefreshShownValue()
        {
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }

        public RectTransform viewport { get; set; }

        public bool vertical { get; set; } = true;

        public Vector2 velocity { get; set; }

        /// <summary>
        /// Only stored in this stub, unlike Unity, where setting it moves the content and reading
        /// it is worked out from where the content sits.
        /// </summary>
        public float verticalNormalizedPosition { get; set; }
    }
}
