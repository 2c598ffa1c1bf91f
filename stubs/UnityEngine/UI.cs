// Stand-in for Unity's UI package (UnityEngine.UI, UnityEvent) and TextMeshPro (TMPro): components
// that hold their state; nothing is drawn, and the host reads the texts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToList())
                Engine.Guard(() => a());
        }

        internal override UnityEventBase Copy()
        {
            var copy = (UnityEvent)MemberwiseClone();
            copy.listeners = listeners.ToList();
            return copy;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in listeners.ToList())
                Engine.Guard(() => a(arg0));
        }

        internal override UnityEventBase Copy()
        {
            var copy = (UnityEvent<T0>)MemberwiseClone();
            copy.listeners = listeners.ToList();
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>Setting isOn to a new value calls onValueChanged, as in Unity.</summary>
    public class Toggle : Selectable
    {
        public class ToggleEvent : Events.UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool on;

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                    return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
        private bool focused;

        /// <summary>Host-facing: the field that has the keyboard.</summary>
        public static InputField focusedField;

        public bool isFocused { get { return focused && focusedField == this; } }

        public void Select()
        {
            focused = true;
            focusedField = this;
        }

        /// <summary>
        /// This is empty in this stub, while Unity moves the caret to the end of the text and
        /// selects up to there when shift is true.
        /// </summary>
        public void MoveTextEnd(bool shift)
        {
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }

    /// <summary>
    /// This stub does no layout, while Unity arranges the children in a row.
    /// </summary>
    public class HorizontalLayoutGroup : UIBehaviour
    {
    }
}

namespace TMPro
{
    using UnityEngine;

    public enum TextAlignmentOptions
    {
        Left,
        Right,
        MidlineLeft
    }

    public class TMP_FontAsset : Object
    {
        public TMP_FontAsset(string name) { this.name = name; }
    }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = string.Empty;
        public TMP_FontAsset font;
        public bool isRightToLeftText;
        public TextAlignmentOptions alignment = TextAlignmentOptions.Left;
        public float lineSpacing;
    }
}
