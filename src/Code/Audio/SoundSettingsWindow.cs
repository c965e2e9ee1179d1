/*
 * Runs a settings panel whose sound and music sliders are bound to AudioService. Opening the panel
 * with the button pauses the game unless it was already paused, and records that this window owns
 * the pause. Closing with the button then resumes only a pause this window started. Pause changes
 * from elsewhere close the panel on resume or session end and update whether the button is shown
 * and usable.
 */
using Code.Pause;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Code.Audio
{
    public class SoundSettingsWindow : MonoBehaviour
    {
        [SerializeField] private PauseService _pauseService;
        [SerializeField] private PauseWindow _pauseWindow;
        [SerializeField] private GameObject _panel;
        [SerializeField] private Button _settingsButton;
        [SerializeField] private Slider _soundSlider;
        [SerializeField] private Slider _musicSlider;
        private AudioService _audio;
        private bool _subscribed;
        private bool _ownsPause;
        public bool IsOpen { get; private set; }

        /// <summary>
        /// The panel always starts hidden, whatever its state in the scene.
        /// </summary>
        private void Awake() { _panel.SetActive(false); }

        [Inject]
        public void Construct(AudioService audio)
        {
            _audio = audio;
            if (isActiveAndEnabled) Subscribe();
        }
        private void OnEnable() { Subscribe(); }

        private void Subscribe()
        {
            if (_audio == null || _subscribed) return;
            _subscribed = true;
            _settingsButton.onClick.AddListener(Toggle);
            _soundSlider.onValueChanged.AddListener(SetSoundVolume);
            _musicSlider.onValueChanged.AddListener(SetMusicVolume);
            _pauseService.PauseChanged += OnPauseChanged;
            RefreshSliders();
            // The current pause state is applied immediately so the button is correct before the
            // first PauseChanged event.
            OnPauseChanged(_pauseService.IsPaused);
        }

        private void Toggle()
        {
            if (IsOpen) { Close(true); return; }
            // Opening is refused after the session ends, and during a pause that does not show the
            // pause menu.
            if (_pauseService.IsSessionEnded || (_pauseService.IsPaused && !_pauseService.ShowPauseMenu)) return;
            IsOpen = true;
            _ownsPause = !_pauseService.IsPaused;
            RefreshSliders();
            _pauseWindow.SetSettingsOpen(true);
            if (_ownsPause) _pauseService.Pause(false);
            _panel.SetActive(true);
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
        }
        private void Close(bool resume)
        {
            if (!IsOpen) return;
            // This is computed before the flags are cleared. With resume false, which is passed on
            // external resume, session end and disable, the pause state is left as it is.
            bool shouldResume = resume && _ownsPause && !_pauseService.IsSessionEnded;
            IsOpen = false; _ownsPause = false;
            if (_panel != null) _panel.SetActive(false);
            if (_pauseWindow != null) _pauseWindow.SetSettingsOpen(false);
            if (shouldResume) _pauseService.Resume();
        }
        private void RefreshSliders()
        {
            // SetValueWithoutNotify keeps this refresh from firing the listeners and writing the
            // same values back to AudioService.
            _soundSlider.SetValueWithoutNotify(_audio.SoundVolume);
            _musicSlider.SetValueWithoutNotify(_audio.MusicVolume);
        }
        private void SetSoundVolume(float value) { _audio.SetSoundVolume(value); }
        private void SetMusicVolume(float value) { _audio.SetMusicVolume(value); }
        private void OnPauseChanged(bool paused)
        {
            // If the game is resumed elsewhere while the panel is open, the panel closes without
            // calling Resume a second time.
            if (_pauseService.IsSessionEnded || (!paused && IsOpen)) Close(false);
            _settingsButton.gameObject.SetActive(!_pauseService.IsSessionEnded);
            // The button stays usable while the panel is open so it can close it. During a pause
            // it is usable only if the pause menu is shown.
            _settingsButton.interactable = IsOpen || !paused || _pauseService.ShowPauseMenu;
        }
        private void OnDisable()
        {
            if (_subscribed)
            {
                if (_settingsButton != null) _settingsButton.onClick.RemoveListener(Toggle);
                if (_soundSlider != null) _soundSlider.onValueChanged.RemoveListener(SetSoundVolume);
                if (_musicSlider != null) _musicSlider.onValueChanged.RemoveListener(SetMusicVolume);
                if (_pauseService != null) _pauseService.PauseChanged -= OnPauseChanged;
                _subscribed = false;
            }
            // Closing on disable never resumes, so a pause this window started stays in effect.
            Close(false);
        }
    }
}
