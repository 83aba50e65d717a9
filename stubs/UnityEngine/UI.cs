// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems: Text, Image, Button (onClick and the pointer
// click that ExecuteEvents sends), Slider (clamped), InputField (focus and typed text). Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { MiddleCenter = 4, MiddleRight = 5 }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) => listeners.Add(a);
        public void Invoke() { foreach (var l in listeners.ToList()) Engine.Call(() => l()); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public class BaseEventData { public BaseEventData(EventSystem es) { } }
    public class PointerEventData : BaseEventData { public PointerEventData(EventSystem es) : base(es) { } }
    /// <summary>
    /// current is always null here, whereas Unity returns the active EventSystem; the event data
    /// constructors also drop the argument Unity would keep.
    /// </summary>
    public class EventSystem : Behaviour { public static EventSystem current => null; }
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, e) => h.OnPointerClick(e as PointerEventData);
        /// <summary>Sends the event to the first component of the object that handles it, as Unity does.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData data, EventFunction<T> f) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var h = target.components.OfType<T>().FirstOrDefault(c => !(c as Object).destroyed && (!(c is Behaviour b) || b.enabled));
            if (h == null) h = target.GetComponent<UI.Button>() is T t ? t : default;
            if (h == null) return false;
            Engine.Call(() => f(h, data));
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : Behaviour { public Color color = Color.white; }
    public class Text : Graphic
    {
        public string text = "";
        public TextAnchor alignment;
    }
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
    public class Selectable : Behaviour { public bool interactable = true; }
    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData e) { if (interactable && enabled && gameObject.activeInHierarchy) onClick.Invoke(); }
    }
    public class Slider : Selectable
    {
        float v;
        public float minValue = 0, maxValue = 1;
        public float value { get => v; set => v = Mathf.Clamp(value, minValue, maxValue); }
    }
    public class InputField : Selectable
    {
        internal static InputField focused;
        public string text = "";
        public void ActivateInputField() => focused = this;
    }
}
