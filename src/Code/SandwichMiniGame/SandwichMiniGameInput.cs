/*
 * Turns the sandwich mini-game's drag and drop on and off by enabling or disabling the drop area
 * and every ingredient Draggable when the base MiniGameInput subscribes or unsubscribes.
 */
using Code.MiniGames;
using UnityEngine;

namespace Code.SandwichMiniGame
{
    public class SandwichMiniGameInput : MiniGameInput
    {
        [SerializeField]
        private DropArea _dropArea;

        [SerializeField]
        private Draggable[] _ingredients;

        protected override void Subscribe()
        {
            foreach (var ingredient in _ingredients)
                ingredient.enabled = true;
            _dropArea.enabled = true;
        }

        protected override void Unsubscribe()
        {
            // Unlike Subscribe, this checks for null so it can run after the referenced components
            // have been destroyed.
            if (_dropArea != null)
                _dropArea.enabled = false;
            foreach (var ingredient in _ingredients)
                if (ingredient != null)
                    ingredient.enabled = false;
        }
    }
}
