// Stand-in for Unity UI's selectables: Button (onClick runs on a click while interactable),
// InputField (its text shown in its Text), Slider and ScrollRect (a base class with virtual drag
// handlers). Not Unity's code; only the members the game calls.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        public bool interactable = true;

        public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (interactable) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public Text textComponent;
        string value = "";

        Text Shown { get { return textComponent != null ? textComponent : GetComponentInChildren<Text>(true); } }

        public string text
        {
            get { return value; }
            set
            {
                this.value = value ?? "";
                Text shown = Shown;
                if (shown != null) shown.text = this.value;
            }
        }
    }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        float current;

        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        // The content follows the pointer along the directions the list scrolls in.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0f, vertical ? eventData.delta.y : 0f);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

}
