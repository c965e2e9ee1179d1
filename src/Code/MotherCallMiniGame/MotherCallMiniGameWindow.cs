/*
 * Runs a phone call mini-game: each showing resets the bubble conversation and shows the call
 * buttons; accepting starts the conversation, and the bubble controller's finish event completes
 * the window. SetInteractionEnabled, driven by the input component, gives input to the call
 * buttons before acceptance and to the bubbles afterwards.
 */
using System;
using Code.MiniGames;
using UnityEngine;
using UnityEngine.UI;

namespace Code.MotherCallMiniGame
{
    public class MotherCallMiniGameWindow : MiniGameWindow
    {
        [SerializeField] private BubbleController _bubbles;
        [SerializeField] private GameObject _callButtons;
        [SerializeField] private Button _acceptButton;
        [SerializeField] private Button _declineButton;
        [SerializeField] private CallButtonFeedback _acceptFeedback;
        [SerializeField] private CallButtonFeedback _declineFeedback;

        /// <summary>
        /// Last value given to SetInteractionEnabled; AcceptCall ignores clicks while it is false.
        /// </summary>
        private bool _inputEnabled;
        
        public bool IsCallAccepted { get; private set; }

        public event Action CallAccepted;

        protected override void OnEnable()
        {
            base.OnEnable();
            _bubbles.OnGameFinished += OnGameFinished;
            _acceptButton.onClick.AddListener(AcceptCall);
        }

        protected override void OnDisable()
        {
            if(_bubbles != null) _bubbles.OnGameFinished -= OnGameFinished;
            if(_acceptButton != null) _acceptButton.onClick.RemoveListener(AcceptCall);
            base.OnDisable();
        }

        protected override void OnBeforeShow()
        {
            IsCallAccepted = false;
            // Show enables the input component after this hook, and that calls
            // SetInteractionEnabled(true).
            _inputEnabled = false;
            _bubbles.ResetGame();
            _callButtons.SetActive(true);
        }

        private void AcceptCall()
        {
            if(!IsOpen || !_inputEnabled || IsCallAccepted) return;

            IsCallAccepted = true;
            CallAccepted?.Invoke();
            _callButtons.SetActive(false);
            _bubbles.StartConversation();
            // Called again so that, with IsCallAccepted now true, the call buttons and their
            // feedback turn off and the bubbles get input.
            SetInteractionEnabled(true);
        }

        public void SetInteractionEnabled(bool enabled)
        {
            _inputEnabled = enabled;
            if(_bubbles != null) _bubbles.SetInputEnabled(enabled && IsCallAccepted);
            if(_acceptButton != null) _acceptButton.interactable = enabled && !IsCallAccepted;
            if(_declineButton != null) _declineButton.interactable = enabled && !IsCallAccepted;
            if(_acceptFeedback != null) _acceptFeedback.enabled = enabled && !IsCallAccepted;
            if(_declineFeedback != null) _declineFeedback.enabled = enabled && !IsCallAccepted;
        }

        private void OnGameFinished() =>
            CompleteWindow();
    }
}
