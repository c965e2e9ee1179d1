/*
 * Base for a mini-game panel that asks the coordinator to open it when its open button is clicked
 * and is shown or hidden by the coordinator. Show runs the OnBeforeShow hook, activates the panel
 * and activity visuals, marks the window open and enables its input component; Hide reverses this.
 * Close and complete requests go through the coordinator instead of hiding directly, so its
 * current window stays in step.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Code.MiniGames
{
    public abstract class MiniGameWindow : MonoBehaviour
    {
        [SerializeField] private GameObject _panel;
        [SerializeField] private GameObject[] _activityVisuals = {};
        [SerializeField] private MiniGameInput _input;
        [SerializeField] private MiniGameCoordinator _coordinator;
        [SerializeField] private Button _openButton;
        [SerializeField] private Button _closeButton;
        
        public bool IsOpen { get; private set; }

        protected virtual void Awake()
        {
            // IsOpen is still false here, so the input component ends up disabled.
            SetInputEnabled(false);
            _panel.SetActive(false);
            SetActivityVisuals(false);
        }

        protected virtual void OnEnable()
        {
            _openButton.onClick.AddListener(RequestOpen);
            if(_closeButton != null) _closeButton.onClick.AddListener(RequestClose);
        }

        protected virtual void OnDisable()
        {
            if(_openButton != null) _openButton.onClick.RemoveListener(RequestOpen);
            if(_closeButton != null) _closeButton.onClick.RemoveListener(RequestClose);
            // Disabling an open window closes it through the coordinator.
            CloseWindow();
        }

        public void Show()
        {
            // A second Show on an open window returns early, so OnBeforeShow runs once per
            // opening.
            if(IsOpen) return;

            OnBeforeShow();
            _panel.SetActive(true);
            SetActivityVisuals(true);
            IsOpen = true;
            // Comes after IsOpen is set, because SetInputEnabled enables input only for an open
            // window.
            SetInputEnabled(true);
        }

        public void Hide()
        {
            SetInputEnabled(false);
            IsOpen = false;
            SetActivityVisuals(false);
            if(_panel != null) _panel.SetActive(false);
        }

        public void SetInputEnabled(bool enabled)
        {
            // Input is on only when the window is open and the caller asks for it.
            if(_input != null) _input.enabled = IsOpen && enabled;
        }

        private void SetActivityVisuals(bool visible)
        {
            foreach(GameObject visual in _activityVisuals)
            {
                if(visual != null) visual.SetActive(visible);
            }
        }

        private void RequestOpen() =>
            _coordinator.Open(this);

        private void RequestClose() =>
            CloseWindow();

        protected virtual void OnBeforeShow()
        {
        }

        protected void CloseWindow()
        {
            if(IsOpen && _coordinator != null) _coordinator.CloseCurrent();
        }

        protected void CompleteWindow()
        {
            if(IsOpen && _coordinator != null) _coordinator.CompleteCurrent(this);
        }
    }
}
