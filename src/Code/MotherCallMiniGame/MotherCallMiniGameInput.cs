/*
 * Enables the call window's interaction while this component is enabled and, once the call is
 * accepted, reads keys 1 to 3 from the top row or numpad each frame and passes the number to the
 * bubble controller as an answer.
 */
using Code.MiniGames;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Code.MotherCallMiniGame
{
    public class MotherCallMiniGameInput : MiniGameInput
    {
        [SerializeField] private MotherCallMiniGameWindow _window;
        [SerializeField] private BubbleController _bubbles;

        protected override void Subscribe() =>
            _window.SetInteractionEnabled(true);

        protected override void Unsubscribe()
        {
            if(_window != null) _window.SetInteractionEnabled(false);
        }

        private void Update()
        {
            Keyboard keyboard = Keyboard.current;
            if(!Application.isFocused || keyboard == null || !_window.IsCallAccepted) return;

            // The else-if chain sends at most one answer per frame, preferring the lowest number.
            if(keyboard.digit1Key.wasPressedThisFrame || keyboard.numpad1Key.wasPressedThisFrame) _bubbles.Answer(1);
            else if(keyboard.digit2Key.wasPressedThisFrame || keyboard.numpad2Key.wasPressedThisFrame) _bubbles.Answer(2);
            else if(keyboard.digit3Key.wasPressedThisFrame || keyboard.numpad3Key.wasPressedThisFrame) _bubbles.Answer(3);
        }
    }
}
