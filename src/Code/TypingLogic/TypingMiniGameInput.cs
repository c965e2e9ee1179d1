/*
 * Feeds characters from the current keyboard's onTextInput to TextComparer while the base
 * MiniGameInput keeps input subscribed.
 */
using Code.MiniGames;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

namespace Code.TypingLogic
{
    public class TypingMiniGameInput : MiniGameInput
    {
        private TextComparer _textComparer;
        private Keyboard _keyboard;

        [Inject]
        public void Construct(TextComparer textComparer) => _textComparer = textComparer;

        protected override void Subscribe()
        {
            // Prevents a second handler when Subscribe is called again. If no keyboard exists,
            // nothing subscribes and the next call tries again.
            if (_keyboard != null) return;
            _keyboard = Keyboard.current;
            if (_keyboard != null) _keyboard.onTextInput += CheckInputSymbol;
        }

        protected override void Unsubscribe()
        {
            if (_keyboard != null) _keyboard.onTextInput -= CheckInputSymbol;
            _keyboard = null;
        }

        private void CheckInputSymbol(char symbol)
        {
            // Drops characters while the application is unfocused, and drops control characters
            // such as backspace or enter.
            if (!Application.isFocused || char.IsControl(symbol)) return;
            _textComparer.Compare(symbol);
        }
    }
}
