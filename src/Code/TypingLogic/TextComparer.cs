/*
 * Checks each typed character against the expected one from TextForPlayer. On a match it advances
 * and rewards motivation; on a mismatch it plays an error sound and triggers DisplayText's error
 * pulse. It builds its own TextForPlayer, which loads the text and renders the first rows.
 * CorrectSymbolTyped fires after each accepted character, once progress and completion are
 * updated, so listeners read fresh values.
 */
using Code.Audio;
using Code.Motivation;

namespace Code.TypingLogic
{
    public class TextComparer
    {
        private readonly TextForPlayer _textForPlayer;
        private readonly MotivationService _motivationService;
        private readonly DisplayText _displayText;
        private readonly AudioService _audio;

        public event System.Action CorrectSymbolTyped;

        public int TypedCharacterCount => _textForPlayer.TypedCharacterCount;
        public int TotalCharacterCount => _textForPlayer.TotalCharacterCount;
        public float NormalizedProgress => _textForPlayer.NormalizedProgress;

        public TextComparer(DisplayText displayText, int rowMaxLength, MotivationService motivationService, AudioService audio)
        {
            _motivationService = motivationService;
            _displayText = displayText;
            _audio = audio;
            _textForPlayer = new TextForPlayer(displayText, rowMaxLength);
            // An empty text is complete at once, so completion is reported here; Compare would
            // never see it.
            if (_textForPlayer.IsCompleted) _motivationService.CompleteTyping();
        }

        public void Compare(char symbol)
        {
            // Input is ignored, with no sound, after completion or while motivation is depleted.
            if (_textForPlayer.IsCompleted || _motivationService.IsDepleted) return;

            // The key sound plays on every checked attempt, right or wrong.
            _audio.Play("SFX/TypingAudioCue");

            var currentSymbol = _textForPlayer.GetCurrentSymbol();
            // The comparison is an exact char match, so case matters and each UTF-16 unit must
            // match.
            if (symbol == currentSymbol)
            {
                _textForPlayer.MoveToNextSymbol();
                _motivationService.RewardCorrectSymbol();
                if (_textForPlayer.IsCompleted) _motivationService.CompleteTyping();
                CorrectSymbolTyped?.Invoke();

                return;
            }

            _audio.Play("SFX/OnTypeError");
            _displayText.ShowInputError();
        }
    }
}
