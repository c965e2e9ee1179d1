// Stand-in for UnityEngine.UI: Graphic, Image, Button, Slider and LayoutRebuilder. They keep the
// state the game sets; nothing is drawn or laid out.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private bool _raycastTarget = true;

        public Color color { get => _color; set => _color = value; }
        public bool raycastTarget { get => _raycastTarget; set => _raycastTarget = value; }
        public RectTransform rectTransform => (RectTransform)transform;

        /// <summary>
        /// Does nothing, as nothing is drawn, while Unity's Graphic marks layout, vertices and
        /// material to rebuild.
        /// </summary>
        public virtual void SetAllDirty()
        {
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private float _fillAmount = 1f;
        [SerializeField] private float _alphaHitTestMinimumThreshold;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
        public float alphaHitTestMinimumThreshold { get => _alphaHitTestMinimumThreshold; set => _alphaHitTestMinimumThreshold = value; }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool _interactable = true;

        public bool interactable { get => _interactable; set => _interactable = value; }

        public virtual bool IsInteractable() => _interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private readonly ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => _onClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || !IsInteractable()) return;
            _onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private readonly SliderEvent _onValueChanged = new SliderEvent();
        [SerializeField] private float _value;

        public SliderEvent onValueChanged => _onValueChanged;

        public float value
        {
            get => _value;
            set
            {
                // The range is fixed at 0 to 1 with no whole-number rounding, unlike Unity's
                // Slider, which clamps to its minValue and maxValue.
                float clamped = Mathf.Clamp01(value);
                if (clamped == _value) return;
                _value = clamped;
                _onValueChanged.Invoke(clamped);
            }
        }

        public void SetValueWithoutNotify(float input) => _value = Mathf.Clamp01(input);
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// No layout groups run here, so sizes stay as they were set.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
