// Stand-in for Unity's UI parts (images, texts, buttons), UnityEvent and the pointer/drag event
// interfaces; nothing is drawn, the host calls the handlers and invokes the buttons itself.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        /// <summary>
        /// A plain field accepts any value here, while Unity clamps fillAmount to the range 0 to 1.
        /// </summary>
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
