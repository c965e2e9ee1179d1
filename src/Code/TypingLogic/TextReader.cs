/*
 * Loads the typing text from a Resources text asset, collapses every run of whitespace to one
 * space, and splits the result into rows that each end with a space. CharacterCount is the trimmed
 * length plus the one trailing space added so the last row also ends with a space, which equals
 * the summed length of all rows.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Code.TypingLogic
{
    public class TextReader
    {
        private const string TextPath = "TypingMiniGame/Textes/text900";
        private readonly List<string> _rows = new();
        public int RowCount => _rows.Count;
        public int CharacterCount { get; }

        public TextReader(int rowMaxLength) : this (LoadText(), rowMaxLength) { }

        public TextReader(string originalText, int rowMaxLength)
        {
            if (rowMaxLength < 1) throw new ArgumentOutOfRangeException(nameof(rowMaxLength));

            string text = Regex.Replace(originalText ?? string.Empty, @"\s+", " ").Trim();
            // Empty or whitespace-only text gives zero rows and zero characters.
            CharacterCount = text.Length > 0 ? text.Length + 1 : 0;
            if (text.Length > 0) SplitTextOnRows(text + " ", rowMaxLength);
        }

        public string GetRow(int rowIndex)
        {
            // Out-of-range indexes return an empty row instead of throwing.
            if (rowIndex < 0 || rowIndex >= _rows.Count) return string.Empty;
            return _rows[rowIndex];
        }

        private static string LoadText()
        {
            var text = Resources.Load<TextAsset>(TextPath);
            if (text == null) throw new InvalidOperationException($"Typing text resource not found: {TextPath}");
            return text.text;
        }

        /// <summary>
        /// Each row ends at the last space within rowMaxLength characters, keeping that space at
        /// the row's end. Example: 'ab cd ef ' with a max of 5 gives 'ab ', 'cd ' and 'ef '. A word
        /// longer than the limit has no space in range, so the row extends forward to the next
        /// space and goes over the limit. That search ends because the text always ends with a
        /// space.
        /// </summary>
        private void SplitTextOnRows(string text, int rowMaxLength)
        {
            int startIndex = 0;
            while (startIndex < text.Length)
            {
                int tentativeEndIndex = Math.Min(startIndex + rowMaxLength - 1, text.Length - 1);
                int endIndex = tentativeEndIndex;
                for (; endIndex >= startIndex; endIndex--)
                    if (text[endIndex] == ' ') break;
                if (endIndex < startIndex)
                    for (endIndex = tentativeEndIndex; text[endIndex] != ' '; endIndex++) { }
                _rows.Add(text.Substring(startIndex, endIndex - startIndex + 1));
                startIndex = endIndex + 1;
            }
        }
    }
}
