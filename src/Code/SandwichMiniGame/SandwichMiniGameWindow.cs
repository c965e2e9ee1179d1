/*
 * Connects the sandwich mini-game to the base MiniGameWindow. Before the window shows, it resets
 * the drop area and every ingredient, and when the drop area raises OnGameFinished it completes
 * the window. The handler is attached in OnEnable after the base setup and detached in OnDisable
 * before the base teardown.
 */
using Code.MiniGames;
using UnityEngine;

namespace Code.SandwichMiniGame
{
    public class SandwichMiniGameWindow : MiniGameWindow
    {
        [SerializeField]
        private DropArea _dropArea;

        [SerializeField]
        private Draggable[] _ingredients;

        protected override void OnEnable()
        {
            base.OnEnable();
            _dropArea.OnGameFinished += OnGameFinished;
        }

        protected override void OnDisable()
        {
            // The null check allows disabling after the drop area has been destroyed.
            if (_dropArea != null)
                _dropArea.OnGameFinished -= OnGameFinished;

            base.OnDisable();
        }

        protected override void OnBeforeShow()
        {
            _dropArea.ResetGame();

            foreach (Draggable ingredient in _ingredients)
                ingredient.ResetIngredient();
        }

        private void OnGameFinished()
        {
            CompleteWindow();
        }
    }
}
