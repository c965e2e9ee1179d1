/*
 * Tracks the player's position in the typing text as a row and symbol index, plus a running typed
 * count, and tells DisplayText what to draw. Each accepted symbol updates the typed count on
 * screen; finishing a row moves to the next one, scrolls the row window and re-renders. The text
 * is complete once the row index passes the last row. The constructor validates the DisplayText
 * rows before its first render.
 */
using System;

namespace Code.TypingLogic
{
    public class TextForPlayer
    {
        private readonly DisplayText _displayText;
        private readonly TextReader _textReader;
        private int _currentRowIndex;
        private int _currentSymbolIndex;
        private int _firstVisibleRowIndex;

        public bool IsCompleted => _currentRowIndex >= _textReader.RowCount;
        public int TypedCharacterCount { get; private set; }
        public int TotalCharacterCount => _textReader.CharacterCount;
        public float NormalizedProgress => TotalCharacterCount == 0 ? 1f : (float)TypedCharacterCount / TotalCharacterCount;

        public TextForPlayer(DisplayText displayText, int rowMaxLength) : this(displayText, new TextReader(rowMaxLength)) { }

        public TextForPlayer(DisplayText displayText, TextReader textReader)
        {
            _displayText = displayText;
            _textReader = textReader;
            _displayText.ValidateRows();
            RefreshDisplay();
        }

        public char GetCurrentSymbol()
        {
            // Callers must check IsCompleted first, since there is no symbol past the end.
            if (IsCompleted) throw new InvalidOperationException("The typing text is complete.");
            return _textReader.GetRow(_currentRowIndex)[_currentSymbolIndex];
        }

        public void MoveToNextSymbol()
        {
            if (IsCompleted) return;

            _currentSymbolIndex++;
            TypedCharacterCount++;
            _displayText.SetTypedCharacterCount(_currentSymbolIndex);
            // Stays on the row until every character, including its trailing space, is typed.
            if (_currentSymbolIndex < _textReader.GetRow(_currentRowIndex).Length) return;

            _currentRowIndex++;
            _currentSymbolIndex = 0;
            // Keeps the current row second from the bottom when possible, without scrolling past
            // the last full window. Example: 4 slots, 10 rows and current row 5 gives min(max(0,
            // 3), 6) = 3, so rows 3 to 6 are shown. At row 9 it gives min(7, 6) = 6. On completion
            // the window stays where it was.
            if (!IsCompleted)
                _firstVisibleRowIndex = Math.Min(
                    Math.Max(0, _currentRowIndex - _displayText.RowCapacity + 2),
                    Math.Max(0, _textReader.RowCount - _displayText.RowCapacity));
            RefreshDisplay();
        }

        private void RefreshDisplay()
        {
            _displayText.Render(
                _textReader,
                _firstVisibleRowIndex,
                _currentRowIndex,
                IsCompleted);
        }
    }
}
