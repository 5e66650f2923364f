// Stand-in for Unity's UI (UnityEngine.UI), event system (UnityEngine.EventSystems) and events
// (UnityEngine.Events): state the game sets and reads back, and the pointer and click callbacks.
// Nothing is drawn. Unity is not on these machines.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke()
        {
            foreach (var l in listeners.ToArray())
                l();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0)
        {
            foreach (var l in listeners.ToArray())
                l(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public bool used { get; private set; }
        public void Use() { used = true; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    /// <summary>
    /// Only disabledColor exists here, whereas Unity's ColorBlock also holds the normal,
    /// highlighted and pressed colours, a multiplier and a fade time.
    /// </summary>
    public struct ColorBlock
    {
        public Color disabledColor;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public ColorBlock colors;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();

        internal override void OnCloned() { onClick = new UnityEvent(); }
    }

    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool value = true;

        /// <summary>A change of value calls onValueChanged, as in Unity.</summary>
        public bool isOn
        {
            get { return value; }
            set
            {
                if (this.value == value)
                    return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }

        internal override void OnCloned() { onValueChanged = new UnityEvent<bool>(); }
    }
}
