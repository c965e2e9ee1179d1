/*
 * Shows typing progress as a fill bar and a whole-number percent label. It refreshes after each
 * correct character from TextComparer and once when it subscribes. Construct and OnEnable may come
 * in either order, so both try to subscribe, and _isSubscribed keeps it to one handler.
 */
using TMPro;
using UnityEngine;
using Zenject;

namespace Code.TypingLogic
{
    public class TypingProgressView : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _fillMask;

        [SerializeField]
        private TMP_Text _valueText;

        private TextComparer _textComparer;
        private bool _isSubscribed;

        [Inject]
        public void Construct(TextComparer textComparer)
        {
            _textComparer = textComparer;
            if (isActiveAndEnabled) Subscribe();
        }

        private void OnEnable() => Subscribe();

        private void Subscribe()
        {
            if (_textComparer == null || _isSubscribed) return;
            _textComparer.CorrectSymbolTyped += Refresh;
            _isSubscribed = true;
            Refresh();
        }

        private void OnDisable()
        {
            if (!_isSubscribed) return;
            _textComparer.CorrectSymbolTyped -= Refresh;
            _isSubscribed = false;
        }

        private void Refresh()
        {
            float normalizedProgress = Mathf.Clamp01(_textComparer.NormalizedProgress);

            // The fill is a mask whose right anchor follows progress, so 0.5 fills half the width.
            _fillMask.anchorMax = new Vector2(normalizedProgress, 1f);
            // Flooring keeps the label below 100% until the last character; for example, 199 of
            // 200 shows 99%.
            _valueText.SetText("{0}%", Mathf.FloorToInt(normalizedProgress * 100f));
        }
    }
}
