/*
 * Draws the motivation value as a horizontal fill and a percentage label, and redraws them on each
 * ValueChanged while enabled. Subscription can start from Construct or from OnEnable, whichever
 * runs second once the service is set. _isSubscribed keeps Refresh from being attached twice.
 */
using Code.Motivation;
using UnityEngine;
using Zenject;

namespace Code.UI
{
    public class MotivationView : MonoBehaviour
    {
        [SerializeField] private RectTransform _fillMask;
        [SerializeField] private TMPro.TMP_Text _valueText;

        private MotivationService _motivationService;
        /// <summary>
        /// True while Refresh is attached to ValueChanged; OnDisable detaches only when it is set.
        /// </summary>
        private bool _isSubscribed;

        [Inject]
        public void Construct(MotivationService motivationService)
        {
            _motivationService = motivationService;
            if (isActiveAndEnabled)
            {
                Subscribe();
            }
        }

        private void OnEnable()
        {
            Subscribe();
        }

        private void Start()
        {
            Refresh(_motivationService.Value);
        }

        private void OnDisable()
        {
            if (!_isSubscribed)
            {
                return;
            }

            if (_motivationService != null)
            {
                _motivationService.ValueChanged -= Refresh;
            }

            _isSubscribed = false;
        }

        private void Subscribe()
        {
            if (_motivationService == null || _isSubscribed)
            {
                return;
            }

            _motivationService.ValueChanged += Refresh;
            _isSubscribed = true;
            Refresh(_motivationService.Value);
        }

        private void Refresh(float value)
        {
            // Value is read as 0–100. For example, 42.3 gives an anchorMax.x of 0.423 and a label
            // of 43. Out-of-range values are clamped for the fill but not for the text.
            _fillMask.anchorMax = new Vector2(Mathf.Clamp01(value / 100f), 1f);
            _valueText.SetText("Мотивация: {0}%", Mathf.CeilToInt(value));
        }
    }
}
