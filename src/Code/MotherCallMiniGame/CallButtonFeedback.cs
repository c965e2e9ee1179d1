/*
 * Animates a call button with DOTween: while enabled its canvas group alpha blinks between full
 * and a minimum brightness, and hovering an interactable button stops the blink, scales the visual
 * up and shakes it in a loop until the pointer leaves. Base scale and rotation are captured in
 * Awake and restored on exit and on disable, and each tween is killed before it is replaced.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Code.MotherCallMiniGame
{
    public class CallButtonFeedback : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Button _button;
        [SerializeField] private RectTransform _visual;
        [SerializeField] private CanvasGroup _brightness;
        [SerializeField, Range(0.1f, 1f)] private float _minimumBrightness = 0.35f;
        [SerializeField, Min(0.05f)] private float _blinkDuration = 0.45f;
        [SerializeField, Min(1f)] private float _hoverScale = 1.12f;
        [SerializeField, Min(0)] private float _shakeAngle = 4f;

        private Vector3 _baseScale;
        private Quaternion _baseRotation;
        private Tween _blink;
        private Tween _scale;
        private Tween _shake;

        private void Awake()
        {
            _baseScale = _visual.localScale;
            _baseRotation = _visual.localRotation;
        }

        private void OnEnable() =>
            StartBlink();

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover is ignored while disabled or when the button is not interactable.
            if(!isActiveAndEnabled || !_button.IsInteractable()) return;
            _blink?.Kill();
            _brightness.alpha = 1;
            _scale?.Kill(); _shake?.Kill();
            // Rotation is reset before a new shake so it never starts from an angle left by a
            // killed one.
            _visual.localRotation = _baseRotation;
            _scale = _visual.DOScale(_baseScale * _hoverScale, 0.15f).SetEase(Ease.OutQuad);
            // Shakes about the z axis for 0.6 seconds with 12 vibrations and 90 randomness,
            // without fade, looping until killed.
            _shake = _visual.DOShakeRotation(0.6f, new Vector3(0, 0, _shakeAngle), 12, 90, false)
                .SetLoops(-1);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // No interactable check here, so leaving always restores scale and blink even if the
            // button stopped being interactable during the hover.
            if(!isActiveAndEnabled) return;

            _scale?.Kill();
            _shake?.Kill();
            _visual.localRotation = _baseRotation;
            _scale = _visual.DOScale(_baseScale, 0.12f).SetEase(Ease.OutQuad);
            StartBlink();
        }

        private void StartBlink()
        {
            _blink?.Kill();
            _brightness.alpha = 1;
            // Infinite yoyo loops fade alpha down to _minimumBrightness and back, each half taking
            // _blinkDuration; with defaults, 1 to 0.35 in 0.45 s and back.
            _blink = _brightness.DOFade(_minimumBrightness, _blinkDuration)
                .SetEase(Ease.InOutSine)
                .SetLoops(-1, LoopType.Yoyo);
        }

        private void OnDisable()
        {
            _blink?.Kill();
            _scale?.Kill(); _shake?.Kill();
            // Full alpha, base scale and base rotation are restored so a re-enabled button starts
            // from its resting look.
            _brightness.alpha = 1;
            _visual.localScale = _baseScale;
            _visual.localRotation = _baseRotation;
        }
    }
}
