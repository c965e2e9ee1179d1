/*
 * Shows a defeat or victory panel when the motivation service reports depletion or completed
 * typing. Before either panel appears, the active mini-game and the gameplay HUD are shut down.
 * Either panel's button restarts the game through scene navigation. Event and button handlers are
 * attached in OnEnable and detached in OnDisable, and both panels are hidden on every enable and
 * disable.
 */
using Code.Infrastructure;
using Code.MiniGames;
using Code.Motivation;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Code.UI
{
    public class GameOverWindow : MonoBehaviour
    {
        [SerializeField] private MotivationService _motivationService;
        [SerializeField] private GameObject _panel;
        [SerializeField] private GameObject _victoryPanel;
        [SerializeField] private MiniGameCoordinator _coordinator;
        [SerializeField] private GameObject _gameplayHud;
        [SerializeField] private Button _loseRestartButton;
        [SerializeField] private Button _winRestartButton;

        /// <summary>
        /// Set by Zenject through Construct; Restart uses it, so injection has to happen before a
        /// button can be clicked.
        /// </summary>
        private SceneNavigationService _navigation;

        [Inject]
        public void Construct(SceneNavigationService navigation)
        {
            _navigation = navigation;
        }

        private void OnEnable()
        {
            _motivationService.Depleted += ShowDefeat;
            _motivationService.TypingCompleted += ShowVictory;
            _loseRestartButton.onClick.AddListener(Restart);
            _winRestartButton.onClick.AddListener(Restart);
            _panel.SetActive(false);
            _victoryPanel.SetActive(false);

            if (_motivationService.IsDepleted)
            {
                ShowDefeat();
            }
            else if (_motivationService.IsTypingCompleted)
            {
                ShowVictory();
            }
        }

        private void OnDisable()
        {
            if (_motivationService != null)
            {
                _motivationService.Depleted -= ShowDefeat;
                _motivationService.TypingCompleted -= ShowVictory;
            }

            if (_loseRestartButton != null)
            {
                _loseRestartButton.onClick.RemoveListener(Restart);
            }

            if (_winRestartButton != null)
            {
                _winRestartButton.onClick.RemoveListener(Restart);
            }

            if (_panel != null)
            {
                _panel.SetActive(false);
            }

            if (_victoryPanel != null)
            {
                _victoryPanel.SetActive(false);
            }
        }

        private void ShowDefeat()
        {
            // The other panel is hidden each time, so only one result panel is visible even if
            // both events fire.
            CloseActivity();
            _victoryPanel.SetActive(false);
            _panel.SetActive(true);
        }

        private void ShowVictory()
        {
            CloseActivity();
            _panel.SetActive(false);
            _victoryPanel.SetActive(true);
        }

        /// <summary>
        /// Cancels any forced opening, closes the current mini-game and hides the HUD, so play
        /// stops behind the result panel.
        /// </summary>
        private void CloseActivity()
        {
            _coordinator.CancelForcedOpen();
            _coordinator.CloseCurrent();
            _gameplayHud.SetActive(false);
        }

        private void Restart()
        {
            _navigation.StartGame();
        }
    }
}
