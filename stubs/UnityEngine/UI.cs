// Stand-in for the Unity engine's UI (Graphic, Image, RawImage, Text, InputField, Button,
// AspectRatioFitter, Mask), its events (UnityEvent, UnityAction) and the drag events of EventTrigger.
// Nothing is drawn: the components hold what they would show, and the host invokes the events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        // A listener that throws is reported, as the event system does, and the others still run.
        internal static void Call(Action call)
        {
            try { call(); }
            catch (Exception e) { EngineHost.Report(e); }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) Call(() => call());
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray()) Call(() => call(arg0));
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only the three drag kinds exist here, with BeginDrag first; Unity's EventTriggerType also
    /// has pointer, scroll, select, submit and cancel kinds, and Entry there defaults to
    /// PointerClick.
    /// </summary>
    public enum EventTriggerType { BeginDrag, Drag, EndDrag }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
    }

    public class EventTrigger : Behaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.BeginDrag;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers { get; set; } = new List<Entry>();

        public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
                if (entry.eventID == id) entry.callback.Invoke(eventData);
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        float fill = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0, 1); }
        public bool preserveAspect { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class InputField : Behaviour
    {
        public class OnChangeEvent : UnityEvent<string> { }

        string value = "";
        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();

        public string text
        {
            get => value;
            set
            {
                if ((value ?? "") == this.value) return;
                this.value = value ?? "";
                onValueChanged.Invoke(this.value);
            }
        }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white };
    }

    public class AspectRatioFitter : Behaviour
    {
        /// <summary>
        /// Unity's AspectMode also has WidthControlsHeight and HeightControlsWidth at 1 and 2; this
        /// stub leaves them out but keeps the other values' numbers.
        /// </summary>
        public enum AspectMode { None, FitInParent = 3, EnvelopeParent }

        public float aspectRatio { get; set; } = 1;
        public AspectMode aspectMode { get; set; }
    }

    /// <summary>
    /// An empty body, so nothing is clipped here, unlike Unity, where a Mask limits the drawing of
    /// its children to its own shape.
    /// </summary>
    public class Mask : Behaviour { }
}
