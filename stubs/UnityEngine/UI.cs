// Stand-in for Unity UI (UnityEngine.UI), UnityEngine.Events and UnityEngine.EventSystems: components that
// keep their state and raise their events when the console player presses, toggles, picks or slides them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Runtime listeners (AddListener) and persistent calls (a scene's wiring: a target object, a
    /// method name and an optional fixed argument). Instantiate copies only the persistent calls, pointing
    /// their targets into the clone.</summary>
    public abstract class UnityEventBase
    {
        internal List<(Object target, string method, object[] args)> persistent = new List<(Object, string, object[])>();
        public void AddPersistentListener(Object target, string method, params object[] args) => persistent.Add((target, method, args));
        internal UnityEventBase CloneWith(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.persistent = persistent.Select(p => (remap(p.target), p.method, p.args)).ToList();
            return copy;
        }
        protected void InvokePersistent(object dynamicArg, bool hasArg)
        {
            foreach (var (target, method, args) in persistent.ToArray())
            {
                if (target == null) continue;
                var callArgs = args.Length > 0 ? args : hasArg ? new[] { dynamicArg } : new object[0];
                var m = Engine.FindMethod(target.GetType(), method, callArgs.Length);
                // A method without parameters can be wired to an event that has one, as in the editor.
                if (m == null && args.Length == 0 && hasArg && (m = Engine.FindMethod(target.GetType(), method, 0)) != null) callArgs = new object[0];
                if (m == null) { Debug.LogError($"{target.GetType().Name} has no method {method}"); continue; }
                Engine.Call(target, m, callArgs.Select((a, i) => a == null ? null : Convert(a, m.GetParameters()[i].ParameterType)).ToArray());
            }
        }
        static object Convert(object a, Type t) => t.IsInstanceOfType(a) ? a : t.IsEnum ? Enum.ToObject(t, a) : System.Convert.ChangeType(a, t);
    }

    public class UnityEvent : UnityEventBase
    {
        event UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke()
        {
            InvokePersistent(null, false);
            calls?.Invoke();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        event UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg)
        {
            InvokePersistent(arg, true);
            calls?.Invoke(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static EventSystem fallback;
        /// <summary>
        /// With no EventSystem in the scene this gives one made with new, unlike Unity, where
        /// current is then null.
        /// </summary>
        public static EventSystem current => FindObjectOfType<EventSystem>() ?? (fallback ??= new EventSystem());
        /// <summary>No UI is drawn, so a screen point hits no UI element.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { }
    }
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }
    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public bool IsInteractable() => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>The player's click: only an interactable, active button reacts.</summary>
        public bool Press()
        {
            if (!IsInteractable()) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group?.toggles.Remove(this); m_Group = value; value?.toggles.Add(this); }
        }
        void Awake() { if (m_Group != null && !m_Group.toggles.Contains(this)) m_Group.toggles.Add(this); }
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                // the last toggle on in a group stays on unless the group allows switching off
                if (!value && m_Group != null && !m_Group.allowSwitchOff && !m_Group.toggles.Any(t => t != this && t.isOn)) return;
                m_IsOn = value;
                if (value && m_Group != null)
                    foreach (var other in m_Group.toggles.Where(t => t != this && t.isOn).ToArray()) other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        [SerializeField] float m_Value;
        public float size { get; set; } = 0.2f;
        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp01(value);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1;
        [SerializeField] float m_Value;
        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public Text captionText;
        public List<OptionData> options = new List<OptionData>();
        [SerializeField] int m_Value;
        public int value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                // An unchanged value still refreshes the caption here, while Unity returns early
                // without refreshing.
                if (m_Value == value) { RefreshShownValue(); return; }
                m_Value = value;
                RefreshShownValue();
                onValueChanged.Invoke(value);
            }
        }
        public void AddOptions(List<string> items) { options.AddRange(items.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> items) { options.AddRange(items); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = m_Value < options.Count ? options[m_Value].text : "";
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        [SerializeField] string m_Text = "";
        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? "";
                if (textComponent != null) textComponent.text = m_Text;
                // Fires even when the text is unchanged, unlike Unity's InputField, which returns
                // early on the same text.
                onValueChanged.Invoke(m_Text);
            }
        }
        /// <summary>The player's typing: sets the text and ends the edit.</summary>
        public void Type(string value) { text = value; onEndEdit.Invoke(m_Text); }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing, unlike Unity, which queues the layout to be recomputed.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
