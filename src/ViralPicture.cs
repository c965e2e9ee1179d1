using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Feed picture with a local “Like” feedback. Any picture can be liked once;
/// liking a target picture also reports success.
/// </summary>
public class ViralPicture : MonoBehaviour, IPointerDownHandler
{
    // Hidden at start and activated after the first like action.
    [SerializeField]
    private GameObject likeView;

    private bool isTarget;
    private bool _inputEnabled;
    private bool _hasLiked;

    public bool IsTarget => isTarget;
    /// <summary>
    /// The Image component is read on every access, so the prefab must have one.
    /// </summary>
    public Sprite Sprite => GetComponent<Image>().sprite;
    public event Action OnTargetLiked;

    private void Awake()
    {
        GetComponent<Image>().color = Color.white;

        if (likeView != null)
            likeView.SetActive(false);
    }

    public void MakeTarget() => isTarget = true;

    public void SetInputEnabled(bool enabled)
    {
        _inputEnabled = enabled;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Each picture can be liked once, and only with the left button.
        if (!_inputEnabled || !isActiveAndEnabled || _hasLiked
            || eventData.button != PointerEventData.InputButton.Left)
            return;

        _hasLiked = true;
        likeView?.SetActive(true);

        // target-only event
        if (!isTarget)
            return;

        // The flag is cleared before notifying, so a target reports at most once and the
        // controller can read it as found.
        isTarget = false;
        OnTargetLiked?.Invoke();
    }
}
