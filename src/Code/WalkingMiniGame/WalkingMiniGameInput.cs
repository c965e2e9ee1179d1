/*
 * Polls the keyboard each frame while the application has focus and turns up/W and down/S presses
 * into lane moves. Subscribe and Unsubscribe switch the game's input on and off. While it is off,
 * MoveLane ignores the presses.
 */
using Code.MiniGames;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Code.WalkingMiniGame
{
    public class WalkingMiniGameInput : MiniGameInput
    {
        [SerializeField] private WalkingGame _game;

        protected override void Subscribe()
        {
            _game.SetInputEnabled(true);
        }

        protected override void Unsubscribe()
        {
            if (_game != null)
            {
                _game.SetInputEnabled(false);
            }
        }

        private void Update()
        {
            Keyboard keyboard = Keyboard.current;
            if (!Application.isFocused || keyboard == null)
            {
                return;
            }

            // Up is checked first, so pressing both in one frame moves up only; -1 targets the
            // lane nearer the top.
            if (keyboard.upArrowKey.wasPressedThisFrame || keyboard.wKey.wasPressedThisFrame)
            {
                _game.MoveLane(-1);
            }
            else if (keyboard.downArrowKey.wasPressedThisFrame || keyboard.sKey.wasPressedThisFrame)
            {
                _game.MoveLane(1);
            }
        }
    }
}
