/*
 * Moves an ingredient image with the pointer that started the drag, making it visible only while
 * dragging. isEmpty marks a used ingredient: it blocks new drags, and when the current drag ends
 * the object is deactivated. CancelDrag releases the event system's hold on this object and is
 * called on end, reset and disable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A Draggable Ingredient + opacity handler.
/// </summary>
public class Draggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private Image _image;

    [SerializeField]
    private RectTransform _rectTransform;

    private PointerEventData _dragEvent;
    public bool isEmpty;
    public bool IsDragging { get; private set; }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!isActiveAndEnabled || isEmpty || IsDragging)
            return;

        // Kept so OnDrag and OnEndDrag ignore events from any other pointer.
        _dragEvent = eventData;
        IsDragging = true;
        _rectTransform.position = eventData.position;
        SetImageVisible(true);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Only the pointer that began the drag moves it.
        if (!isActiveAndEnabled || !IsDragging || isEmpty || eventData != _dragEvent)
            return;

        _rectTransform.position = eventData.position;
    }

    // drag ends; a used ingredient is hidden.
    public void OnEndDrag(PointerEventData eventData)
    {
        // A rejected drag's end, from another pointer, leaves this drag alone.
        if (eventData != _dragEvent)
            return;

        CancelDrag();

        if (isEmpty)
            gameObject.SetActive(false);
    }

    public void ResetIngredient()
    {
        CancelDrag();
        isEmpty = false;
        gameObject.SetActive(true);
    }

    public void CancelDrag()
    {
        // Clearing pointerDrag stops the event system from sending further drag events here; it is
        // cleared only while it still points to this object.
        if (_dragEvent != null && _dragEvent.pointerDrag == gameObject)
        {
            _dragEvent.pointerDrag = null;
            _dragEvent.dragging = false;
            _dragEvent.eligibleForClick = false;
        }

        _dragEvent = null;
        IsDragging = false;
        SetImageVisible(false);
    }

    private void OnDisable() => CancelDrag();

    private void SetImageVisible(bool visible)
    {
        if (_image == null)
            return;

        Color color = _image.color;
        // Only the alpha changes, so the configured tint is kept between drags.
        color.a = visible ? 1f : 0f;
        _image.color = color;
    }
}
