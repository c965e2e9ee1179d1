/*
 * Drives the pause button and pause panel from the pause service: the button toggles pause, and
 * each pause change, or a change of the settings-open flag, recomputes panel visibility, button
 * visibility and interactability, and the button's animator controller.
 */
using Code.Audio;
using Code.MiniGames;
using Code.Pause;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Pause
{
    public class PauseWindow : MonoBehaviour
    {
        [SerializeField] private PauseService _pauseService;
        [SerializeField] private GameObject _panel;
        [SerializeField] private Button _pauseButton;
        [SerializeField] private Animator _buttonAnimator;
        [SerializeField] private RuntimeAnimatorController _pauseAnimation;
        [SerializeField] private RuntimeAnimatorController _playAnimation;

        private bool _settingsOpen;

        public void SetSettingsOpen(bool open)
        {
            _settingsOpen = open;
            OnPauseChanged(_pauseService.IsPaused);
        }

        private void OnEnable()
        {
            _pauseButton.onClick.AddListener(TogglePause);
            _pauseService.PauseChanged += OnPauseChanged;
            OnPauseChanged(_pauseService.IsPaused);
        }

        private void OnDisable()
        {
            if(_pauseButton != null) _pauseButton.onClick.RemoveListener(TogglePause);
            if(_pauseService != null) _pauseService.PauseChanged -= OnPauseChanged;
            if(_panel != null) _panel.SetActive(false);
        }

        private void TogglePause()
        {
            // Blocked while settings are open, after the session ends, or during a pause without
            // the pause menu, so such a pause cannot be resumed from this button.
            if(_settingsOpen || _pauseService.IsSessionEnded || (_pauseService.IsPaused && !_pauseService.ShowPauseMenu)) return;

            if(_pauseService.IsPaused) _pauseService.Resume();
            else _pauseService.Pause(true);
        }

        private void OnPauseChanged(bool isPaused)
        {
            bool sessionEnded = _pauseService.IsSessionEnded;
            _panel.SetActive(isPaused && _pauseService.ShowPauseMenu && !sessionEnded && !_settingsOpen);
            _pauseButton.gameObject.SetActive(!sessionEnded);
            // While paused the button is interactable only if the pause shows the menu, matching
            // the check in TogglePause.
            _pauseButton.interactable = !_settingsOpen && (!isPaused || _pauseService.ShowPauseMenu);
            // A paused game shows the play animation; a running one shows the pause animation.
            _buttonAnimator.runtimeAnimatorController = isPaused ? _playAnimation : _pauseAnimation;
        }
    }
}
