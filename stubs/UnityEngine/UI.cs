/*
 * Stand-in for Unity's UI and event system (UnityEngine.Events, UnityEngine.UI,
 * UnityEngine.EventSystems): buttons keep their listeners, a scroll rect moves its scrollbar when
 * dragged, and the host sends pointer and drag events to the handlers of an object.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CloneWith(Func<object, object> map);

        // A listener bound to a script of a copied hierarchy is bound to the copy, as Unity's Instantiate does.
        internal static D Rebind<D>(D call, Func<object, object> map) where D : Delegate
        {
            object target = call.Target == null ? null : map(call.Target);
            return target == call.Target ? call : (D)Delegate.CreateDelegate(typeof(D), target, call.Method);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }

        internal override UnityEventBase CloneWith(Func<object, object> map)
        {
            UnityEvent copy = (UnityEvent)MemberwiseClone();
            copy.calls = calls.ConvertAll(c => Rebind(c, map));
            return copy;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }

        internal override UnityEventBase CloneWith(Func<object, object> map)
        {
            UnityEvent<T0> copy = (UnityEvent<T0>)MemberwiseClone();
            copy.calls = calls.ConvertAll(c => Rebind(c, map));
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Scrollbar : Selectable
    {
        float current;

        public float value { get { return current; } set { current = Mathf.Clamp01(value); } }
    }

    public class ScrollRect : Behaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public bool horizontal = true;
        /// <summary>
        /// vertical starts false in this stub, while Unity's ScrollRect starts with both horizontal
        /// and vertical scrolling on.
        /// </summary>
        public bool vertical;
        public Scrollbar horizontalScrollbar;
        public Scrollbar verticalScrollbar;
        public Vector2 velocity;

        public void OnBeginDrag(PointerEventData eventData) { velocity = Vector2.zero; }

        // Dragging the content towards the start of the list (a positive delta) moves the scrollbar back.
        public void OnDrag(PointerEventData eventData)
        {
            // Unity's ScrollRect moves the content on drag and lets the scrollbars follow it; this
            // stub changes only the scrollbar values and never moves the content.
            RectTransform view = (RectTransform)transform;
            if (horizontal && horizontalScrollbar != null)
                horizontalScrollbar.value -= eventData.delta.x / Mathf.Max(1f, (content == null ? 0f : content.sizeDelta.x) - view.sizeDelta.x);
            if (vertical && verticalScrollbar != null)
                verticalScrollbar.value -= eventData.delta.y / Mathf.Max(1f, (content == null ? 0f : content.sizeDelta.y) - view.sizeDelta.y);
            velocity = new Vector2(horizontal ? eventData.delta.x : 0f, vertical ? eventData.delta.y : 0f) / Mathf.Max(Time.deltaTime, 0.001f);
        }

        /// <summary>
        /// This does nothing in the stub, whereas Unity's ScrollRect leaves its dragging state
        /// here.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData) { }
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.Events;

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;

        /// <summary>
        /// The event system argument is ignored here, while Unity's event data keeps it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : Behaviour
    {
        public GameObject currentSelectedGameObject;

        /// <summary>
        /// Only the field is set in this stub; Unity also sends deselect and select events to the
        /// old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        /// <summary>Nothing is drawn here, so no pointer is over a UI element.</summary>
        public bool IsPointerOverGameObject() { return false; }

        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }

    public enum EventTriggerType { PointerDown, Drag, BeginDrag, EndDrag }

    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
                if (entry.eventID == id) entry.callback.Invoke(eventData);
        }

        public void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
        public void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }

        internal override void Remap(Func<object, object> map)
        {
            base.Remap(map);
            triggers = triggers.ConvertAll(e => new Entry { eventID = e.eventID, callback = (TriggerEvent)e.callback.CloneWith(map) });
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);

        /// <summary>Sends an event to every component of the target that handles it; false when none does.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            // Unity skips a target that is inactive in the hierarchy and any Behaviour that is not
            // isActiveAndEnabled; this stub checks neither the target's active state nor anything
            // beyond enabled.
            bool handled = false;
            foreach (Component c in target.components.ToArray())
                if (c is T handler && (!(c is Behaviour b) || b.enabled))
                {
                    handled = true;
                    functor(handler, eventData);
                }
            return handled;
        }
    }
}
