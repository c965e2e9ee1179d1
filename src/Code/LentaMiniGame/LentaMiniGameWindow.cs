/*
 * Resets the content game before each showing and completes the window through the coordinator
 * when the content reports its game finished; the finish event is subscribed only while enabled.
 */
using Code.MiniGames;
using UnityEngine;

namespace Code.LentaMiniGame
{
    public class LentaMiniGameWindow : MiniGameWindow
    {
        [SerializeField] private ContentController _content;

        protected override void OnEnable()
        {
            base.OnEnable();
            _content.GameFinished += OnGameFinished;
        }

        protected override void OnDisable()
        {
            if(_content != null) _content.GameFinished -= OnGameFinished;
            base.OnDisable();
        }

        protected override void OnBeforeShow() =>
            _content.ResetGame();

        private void OnGameFinished() =>
            CompleteWindow();
    }
}
