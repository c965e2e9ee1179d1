/*
 * Builds a picture feed, picks some of its pictures as targets, and finishes once every target has
 * been liked. ResetGame must run first: it destroys the previous pictures, spawns every prefab
 * once in random order across two columns, draws the targets and fills a preview for each.
 * SetInputEnabled passes one input flag down to every picture, and Scroll and Update only act
 * while it is on. Each ViralPicture raises OnTargetLiked, which lowers the remaining count and
 * lights the matching found marker. The scroll limit is measured lazily, after a layout pass,
 * because freshly spawned pictures have no size yet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Picture feed gameplay. Players scroll through pictures and like
/// the ones shown in the target previews.
/// </summary>
public class ContentController : MonoBehaviour
{
    /// <summary>
    /// ResetGame caps this at the number of pictures, so 3 with only 2 prefabs gives 2 targets.
    /// </summary>
    [SerializeField]
    [Min(1)]
    private int likesToFinish = 3;

    [SerializeField]
    [Min(0f)]
    private float scrollSpeed = 1f;

    [SerializeField]
    private List<GameObject> viralImagePrefabs;

    [SerializeField]
    private RectTransform container;

    [SerializeField]
    private RectTransform leftColumn;

    [SerializeField]
    private RectTransform rightColumn;

    [SerializeField]
    private Image[] targetPreviews;

    [SerializeField]
    private GameObject[] foundMarkers;

    /// <summary>
    /// Owns the spawned instances; ClearPictures destroys them before each new reset.
    /// </summary>
    private readonly List<ViralPicture> _pictures = new List<ViralPicture>();
    /// <summary>
    /// Index i here matches targetPreviews[i] and foundMarkers[i].
    /// </summary>
    private readonly List<ViralPicture> _targets = new List<ViralPicture>();

    private Vector2 _initialPosition;
    private float _maximumScroll;
    /// <summary>
    /// Captured on the first reset only, so later resets return to the same top position even if
    /// the feed was scrolled.
    /// </summary>
    private bool _hasInitialPosition;
    /// <summary>
    /// Set after spawning because the new children are measured only after a layout pass, which
    /// runs in the next Update or Scroll while the container is active.
    /// </summary>
    private bool _layoutPending;
    private bool _inputEnabled;

    public int RemainingLikes { get; private set; }
    public bool IsFinished { get; private set; }
    public event Action GameFinished;

    public void ResetGame()
    {
        SetInputEnabled(false);
        ClearPictures();

        if (viralImagePrefabs == null || viralImagePrefabs.Count == 0)
            throw new InvalidOperationException(
                "Assign picture prefabs to the lenta content.");

        if (!_hasInitialPosition)
        {
            _initialPosition = container.anchoredPosition;
            _hasInitialPosition = true;
        }

        container.anchoredPosition = _initialPosition;
        IsFinished = false;

        // Prefab list shuffles and split into each column.
        var prefabs = new List<GameObject>(viralImagePrefabs);
        // Integer division sends the odd picture right: 5 prefabs give 2 left and 3 right.
        var leftAmount = prefabs.Count / 2;
        var prefabCount = prefabs.Count;

        for (var i = 0; i < prefabCount; i++)
        {
            // Draws from a copy without replacement, so each prefab spawns exactly once and the
            // serialized list keeps its order.
            var prefabIndex = Random.Range(0, prefabs.Count);
            GameObject prefab = prefabs[prefabIndex];
            prefabs.RemoveAt(prefabIndex);

            Transform parent = i < leftAmount ? leftColumn : rightColumn;
            GameObject instance = Instantiate(prefab, parent, false);
            var picture = instance.GetComponent<ViralPicture>();

            if (picture == null)
                throw new InvalidOperationException(
                    $"Picture prefab '{prefab.name}' requires ViralPicture.");

            picture.SetInputEnabled(false);
            _pictures.Add(picture);
        }

        // Target preview marker pair logic.
        RemainingLikes = Mathf.Min(likesToFinish, _pictures.Count);
        // Both arrays need at least RemainingLikes entries; any extra previews are hidden below.
        if (targetPreviews == null || targetPreviews.Length < RemainingLikes
            || foundMarkers == null || foundMarkers.Length < RemainingLikes)
            throw new InvalidOperationException(
                "Assign a preview and found marker for each lenta target.");

        for (var i = 0; i < targetPreviews.Length; i++)
            targetPreviews[i].gameObject.SetActive(i < RemainingLikes);

        foreach (GameObject marker in foundMarkers)
            marker.SetActive(false);

        var candidates = new List<ViralPicture>(_pictures);
        for (var i = 0; i < RemainingLikes; i++)
        {
            // Removing each pick keeps any picture from being chosen twice, and target i is shown
            // in preview i.
            var candidateIndex = Random.Range(0, candidates.Count);
            ViralPicture target = candidates[candidateIndex];
            candidates.RemoveAt(candidateIndex);

            target.MakeTarget();
            target.OnTargetLiked += TargetLiked;
            _targets.Add(target);

            targetPreviews[i].sprite = target.Sprite;
            targetPreviews[i].color = Color.white;
        }

        _layoutPending = true;
    }

    /// <summary>
    /// Enables or disables liking and scrolling until the game is finished.
    /// </summary>
    public void SetInputEnabled(bool enabled)
    {
        // Once the game is finished, this stays off even when called with true.
        _inputEnabled = enabled && !IsFinished;

        foreach (ViralPicture picture in _pictures)
        {
            if (picture != null)
                picture.SetInputEnabled(_inputEnabled);
        }
    }

    /// <summary>
    /// Moves the scrollable picture feed without leaving its visible window.
    /// </summary>
    public void Scroll(float amount)
    {
        if (!_inputEnabled || IsFinished || !container.gameObject.activeInHierarchy)
            return;

        if (_layoutPending)
            RefreshLayout();

        // Scrolling is limited to the content height beyond the viewport.
        Vector2 position = container.anchoredPosition;
        // With an initial y of 0, content 1500 high and a viewport 600 high, the limit is 900, so
        // a scroll of 50 at y 880 stops at 900.
        position.y = Mathf.Clamp(
            position.y + amount,
            _initialPosition.y,
            _initialPosition.y + _maximumScroll);
        container.anchoredPosition = position;
    }
        
    // track the mouse wheel
    private void Update()
    {
        if (_layoutPending && container.gameObject.activeInHierarchy)
            RefreshLayout();

        // Mouse.current is null when no mouse is present; wheel input is also ignored while the
        // application is unfocused.
        if (!_inputEnabled || !Application.isFocused || Mouse.current == null)
            return;

        Scroll(Mouse.current.scroll.ReadValue().y * scrollSpeed);
    }

    private void RefreshLayout()
    {
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(container);

        // The container's parent must be a RectTransform, as this cast throws otherwise.
        var viewport = (RectTransform)container.parent;
        // Clamped at zero so content shorter than the viewport cannot scroll at all.
        _maximumScroll = Mathf.Max(0f, container.rect.height - viewport.rect.height);
        _layoutPending = false;
    }

    /// <summary>
    /// Handles a liked target: updates the found markers and finishes the game.
    /// </summary>
    private void TargetLiked()
    {
        if (!_inputEnabled || IsFinished)
            return;

        RemainingLikes--;

        // update the like list
        for (var i = 0; i < _targets.Count; i++)
            foundMarkers[i].SetActive(!_targets[i].IsTarget);

        if (RemainingLikes > 0)
            return;

        // The flag is set before SetInputEnabled so input stays off, and listeners are told only
        // after that.
        IsFinished = true;
        SetInputEnabled(false);
        GameFinished?.Invoke();
    }

    /// <summary>
    /// Unsubscribes from the targets and destroys the pictures.
    /// </summary>
    private void ClearPictures()
    {
        foreach (ViralPicture target in _targets)
        {
            if (target != null)
                target.OnTargetLiked -= TargetLiked;
        }

        _targets.Clear();

        foreach (ViralPicture picture in _pictures)
        {
            if (picture == null)
                continue;

            // Destroy waits until the end of the frame, so deactivating first hides the picture
            // and stops its input at once.
            picture.gameObject.SetActive(false);
            Destroy(picture.gameObject);
        }

        _pictures.Clear();
    }

    private void OnDestroy() => ClearPictures();
}
