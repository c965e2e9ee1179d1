using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Image))]
public class Bubble : MonoBehaviour, IPointerDownHandler
{
    private Image _image;
    private Color _answerColor;
    private bool _inputEnabled;

    public int Type { get; private set; }
    public bool IsAnswered { get; private set; }
    public bool IsRevealed { get; private set; }
    public event Action<Bubble> OnBubbleSelect;

    /// <summary>
    /// Rebuilds visible answer type and hides it until appearance.
    /// </summary>
    public void ResetBubble(int answerType, Color answerColor)
    {
        // The Image is fetched on the first reset; Reveal depends on ResetBubble having run before
        // it.
        if (_image == null)
            _image = GetComponent<Image>();

        Type = answerType;
        _answerColor = answerColor;

        // keep the answer color hidden until the bubble is revealed
        _image.color = Color.white;
        IsAnswered = false;
        IsRevealed = false;
        _inputEnabled = false;

        // The bubble stays hidden until Appear is called.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Enables or disables bubble touch selection independently from its visibility.
    /// </summary>
    public void SetInputEnabled(bool enabled)
    {
        _inputEnabled = enabled;
    }

    public void Appear()
    {
        // An answered bubble never shows again, even if the appearance sequence reaches it later.
        if (!IsAnswered)
            gameObject.SetActive(true);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!_inputEnabled || !isActiveAndEnabled || IsAnswered
            || eventData.button != PointerEventData.InputButton.Left)
            return;

        // The controller decides whether the selection is accepted.
        OnBubbleSelect?.Invoke(this);
    }

    /// <summary>
    /// Reveals the hidden answer color after player selects the bubble.
    /// </summary>
    public void Reveal()
    {
        _image.color = _answerColor;
        IsRevealed = true;
    }

    public void Vanish()
    {
        IsAnswered = true;
        _inputEnabled = false;
        gameObject.SetActive(false);
    }
}

/// <summary>
/// Controls the mother-call bubbles. Bubbles appear one by one, each with a random answer color.
/// </summary>
public class BubbleController : MonoBehaviour
{
    [Header("Answer colors")]
    [SerializeField]
    private Color _answerOneColor = Color.red;

    [SerializeField]
    private Color _answerTwoColor = new Color(1f, 0.70f, 0.38f);

    [SerializeField]
    private Color _answerThreeColor = Color.green;

    [SerializeField]
    private List<Bubble> bubbles;

    private Bubble _selectedBubble;
    private Coroutine _appearance;
    private bool _inputEnabled;
    private bool _conversationStarted;

    public int RemainingBubbles { get; private set; }
    public bool IsFinished { get; private set; }
    public event Action OnGameFinished;

    /// <summary>
    /// Resets bubbles with random answers and subscribes to their selection.
    /// </summary>
    public void ResetGame()
    {
        StopAppearance();
        Unsubscribe();

        if (bubbles == null || bubbles.Count == 0)
            throw new InvalidOperationException(
                "Assign bubbles to the mother call game.");

        // A duplicate entry would be subscribed twice and counted twice in RemainingBubbles, but
        // it can be answered only once, so the count could never reach 0.
        var assignedBubbles = new HashSet<Bubble>();

        foreach (Bubble bubble in bubbles)
        {
            if (bubble == null || !assignedBubbles.Add(bubble))
                throw new InvalidOperationException(
                    "Mother call requires distinct, assigned bubbles.");

            // Each bubble gets a random answer type and its color.
            var answerType = Random.Range(1, 4);
            bubble.ResetBubble(answerType, GetAnswerColor(answerType));
            bubble.OnBubbleSelect += SelectBubble;
        }

        _selectedBubble = null;
        _inputEnabled = false;
        RemainingBubbles = bubbles.Count;
        IsFinished = false;
        _conversationStarted = false;
    }

    /// <summary>
    /// Starts showing the bubbles one after another.
    /// </summary>
    public void StartConversation()
    {
        if (_conversationStarted || IsFinished)
            return;

        _conversationStarted = true;
        _appearance = StartCoroutine(AppearBubbles());
    }

    /// <summary>
    /// Enables bubble selection only once the conversation has started.
    /// </summary>
    public void SetInputEnabled(bool enabled)
    {
        // Input stays off until StartConversation has run.
        _inputEnabled = enabled && _conversationStarted && !IsFinished;

        if (bubbles == null)
            return;

        foreach (Bubble bubble in bubbles)
        {
            if (bubble != null)
                bubble.SetInputEnabled(_inputEnabled);
        }
    }

    /// <summary>
    /// Resolves the last selected bubble as right or wrong.
    /// </summary>
    /// <returns><see langword="true"/> if the chosen answer matched the selected bubble.</returns>
    public bool Answer(int answerType)
    {
        if (!_inputEnabled || IsFinished || _selectedBubble == null
            || !_selectedBubble.isActiveAndEnabled
            || _selectedBubble.IsAnswered)
            return false;

        // A wrong answer keeps the selection in place, so the player must answer that same bubble
        // before another can be chosen.
        if (_selectedBubble.Type != answerType)
            return false;

        Bubble correctBubble = _selectedBubble;
        _selectedBubble = null;
        correctBubble.Vanish();
        RemainingBubbles--;

        // On the last correct answer the game locks, stops spawning and raises OnGameFinished.
        if (RemainingBubbles != 0)
            return true;

        IsFinished = true;
        StopAppearance();
        SetInputEnabled(false);
        OnGameFinished?.Invoke();
        return true;
    }

    private IEnumerator AppearBubbles()
    {
        foreach (Bubble bubble in bubbles)
        {
            bubble.Appear();
            // user has some time to answer to previous bubble before
            // next comes.
            yield return new WaitForSeconds(
                Random.Range(1, 5) / 5f);
        }

        _appearance = null;
    }

    /// <summary>
    /// Maps an answer id to its configured highlight color.
    /// </summary>
    private Color GetAnswerColor(int answerType) => answerType switch
    {
        1 => _answerOneColor,
        2 => _answerTwoColor,
        3 => _answerThreeColor,
        _ => throw new ArgumentOutOfRangeException(nameof(answerType)),
    };

    private void SelectBubble(Bubble bubble)
    {
        // Only one selection
        if (!_inputEnabled || IsFinished
            || _selectedBubble != null
            || bubble.IsAnswered
            || !bubble.isActiveAndEnabled)
            return;

        _selectedBubble = bubble;
        bubble.Reveal();
    }

    /// <summary>
    /// Stops waiting to appear
    /// </summary>
    private void StopAppearance()
    {
        if (_appearance == null)
            return;

        StopCoroutine(_appearance);
        _appearance = null;
    }

    private void Unsubscribe()
    {
        if (bubbles == null)
            return;

        foreach (Bubble bubble in bubbles)
        {
            if (bubble != null)
                bubble.OnBubbleSelect -= SelectBubble;
        }
    }

    /// <summary>
    /// Stops the conversation when the game is disabled.
    /// </summary>
    private void OnDisable()
    {
        StopAppearance();
        SetInputEnabled(false);
        // _conversationStarted stays true here, so after the game is re-enabled, ResetGame must
        // run before StartConversation has any effect.
        Unsubscribe();
    }
}
