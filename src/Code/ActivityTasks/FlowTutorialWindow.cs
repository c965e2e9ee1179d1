/*
 * Shows a tutorial panel when ActivityTaskService reports that the player has first entered flow,
 * and pauses the game until the confirm button is pressed. The panel is not shown if the game is
 * already paused or the session has ended. A resume from anywhere else, or the end of the session,
 * also hides it. Subscriptions are made from injection or from OnEnable, whichever comes later,
 * and are released in OnDisable.
 */
using Code.Pause;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Code.ActivityTasks
{
    public class FlowTutorialWindow : MonoBehaviour
    {
        [SerializeField] private PauseService _pauseService;
        [SerializeField] private GameObject _panel;
        [SerializeField] private Button _confirmButton;

        private ActivityTaskService _tasks;
        private bool _subscribed;
        private bool _isOpen;

        private void Awake()
        {
            // The panel starts hidden until FlowEntered fires.
            _panel.SetActive(false);
        }

        [Inject]
        public void Construct(ActivityTaskService tasks)
        {
            _tasks = tasks;
            if (isActiveAndEnabled) Subscribe();
        }

        private void OnEnable()
        {
            Subscribe();
        }

        private void Subscribe()
        {
            if (_tasks == null || _subscribed) return;

            _tasks.FlowEntered += Show;
            _pauseService.PauseChanged += OnPauseChanged;
            _confirmButton.onClick.AddListener(Confirm);
            _subscribed = true;
        }

        private void Show()
        {
            // The _isOpen flag stops a second show while the panel is up.
            if (_isOpen || _pauseService.IsPaused || _pauseService.IsSessionEnded) return;

            _isOpen = true;
            _pauseService.Pause(false);
            _panel.SetActive(true);
            // Clears any selected UI element so that it does not keep focus behind the panel.
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
        }

        private void Confirm()
        {
            if (!_isOpen) return;

            // _isOpen is cleared before resuming, so Confirm cannot act twice.
            Hide();
            _pauseService.Resume();
        }

        private void OnPauseChanged(bool paused)
        {
            // Hides the panel on any resume, including one not caused by the confirm button, and
            // whenever the session has ended.
            if (!paused || _pauseService.IsSessionEnded) Hide();
        }

        private void Hide()
        {
            _isOpen = false;
            if (_panel != null) _panel.SetActive(false);
        }

        private void OnDisable()
        {
            if (_subscribed)
            {
                if (_tasks != null) _tasks.FlowEntered -= Show;
                if (_pauseService != null) _pauseService.PauseChanged -= OnPauseChanged;
                if (_confirmButton != null) _confirmButton.onClick.RemoveListener(Confirm);
                _subscribed = false;
            }

            // The panel is hidden whenever the component is disabled.
            Hide();
        }
    }
}
