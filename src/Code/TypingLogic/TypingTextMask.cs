/*
 * Builds TextMeshPro rich-text markup for one row. Typed characters use one color and untyped ones
 * another, a share of untyped letters and digits is replaced by animated sprite tags, and one
 * letter can carry an error color. Which characters become sprites is decided by a shuffled rank
 * for each letter or digit. These ranks are cached per row index, so the pattern stays stable
 * between redraws and changes only when the row text changes. The shuffle seed is the tick count
 * at construction, so patterns differ between instances but stay fixed within one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Code.TypingLogic
{
    public class TypingTextMask
    {
        /// <summary>
        /// Cached ranks for one row. Ranks holds -1 for characters that are never masked, and a
        /// shuffled rank starting at 0 for each letter or digit; CharacterCount is the number of
        /// ranked characters.
        /// </summary>
        private class RowOrder
        {
            public readonly string Original;
            public readonly int[] Ranks;
            public readonly int CharacterCount;

            public RowOrder(string original, int[] ranks, int characterCount)
            {
                Original = original;
                Ranks = ranks;
                CharacterCount = characterCount;
            }
        }

        private readonly int _seed = Environment.TickCount;
        private readonly Dictionary<int, RowOrder> _orders = new();

        public string Build(string original, int rowIndex, int typedCount, float visiblePercent,
            string spriteTag, float characterWidth, Color typedColor, Color untypedColor,
            int errorIndex, Color errorColor)
        {
            var order = GetOrder(original, rowIndex);
            // Characters ranked below readableCount stay readable text. Example: 7 letters or
            // digits at 50% gives ceil(3.5) = 4 shown as text and 3 as sprites.
            int readableCount = Mathf.CeilToInt(order.CharacterCount * Mathf.Clamp01(visiblePercent / 100f));
            // Clamping lets callers pass counts beyond the row's end.
            typedCount = Mathf.Clamp(typedCount, 0, original.Length);
            var result = new StringBuilder();
            // mspace gives every character and sprite the same fixed width.
            result.Append("<mspace=");
            result.Append(characterWidth.ToString(CultureInfo.InvariantCulture));
            result.Append("em><color=#");
            result.Append(ColorUtility.ToHtmlStringRGBA(typedColor));
            result.Append('>');
            bool openedUntyped = false;
            for (int index = 0; index < original.Length; index++)
            {
                int length = char.IsHighSurrogate(original[index]) && index + 1 < original.Length &&
                    char.IsLowSurrogate(original[index + 1]) ? 2 : 1;
                // A surrogate pair counts as typed only when both of its units fall within
                // typedCount.
                bool typed = index + length <= typedCount;
                // The color switches once, so everything from the first untyped character onward
                // uses the untyped color.
                if (!typed && !openedUntyped)
                {
                    result.Append("</color><color=#");
                    result.Append(ColorUtility.ToHtmlStringRGBA(untypedColor));
                    result.Append('>');
                    openedUntyped = true;
                }
                // Typed characters always stay text, and non-letters have rank -1, so they never
                // become sprites.
                bool marked = !typed && order.Ranks[index] >= readableCount;
                // Only letters get the error color; DisplayText draws a box for other characters.
                bool highlightedError = !typed && index == errorIndex && char.IsLetter(original, index);
                if (highlightedError) result.Append($"<color=#{ColorUtility.ToHtmlStringRGBA(errorColor)}>");
                if (marked)
                    result.Append(highlightedError
                        ? spriteTag.Replace("<sprite ", "<sprite tint=1 color=#" + ColorUtility.ToHtmlStringRGBA(errorColor) + " ")
                        : spriteTag);
                else
                {
                    // noparse keeps characters such as < from being read as tags.
                    result.Append("<noparse>");
                    result.Append(original, index, length);
                    result.Append("</noparse>");
                }
                if (highlightedError) result.Append("</color>");
                // Skips the low half of a pair that was already appended.
                index += length - 1;
            }
            result.Append("</color></mspace>");
            return result.ToString();
        }

        private RowOrder GetOrder(string original, int rowIndex)
        {
            // Reuses the cached order only when the text stored for that row index is unchanged.
            if (_orders.TryGetValue(rowIndex, out var existing) && existing.Original == original) return existing;
            var masked = new List<int>();
            var ranks = new int[original.Length];
            for (int index = 0; index < original.Length; index++)
            {
                ranks[index] = -1;
                if (char.IsLetterOrDigit(original[index])) masked.Add(index);
            }
            // A Fisher–Yates shuffle with a seed mixed from the row index, so each row gets its
            // own order.
            var random = new System.Random(_seed ^ rowIndex * 397);
            for (int index = masked.Count - 1; index > 0; index--)
            {
                int otherIndex = random.Next(index + 1);
                (masked[index], masked[otherIndex]) = (masked[otherIndex], masked[index]);
            }
            // A character's rank is its position in the shuffled list, so ranks below
            // readableCount stay readable. Example: for 'cat' shuffled to indexes 2, 0, 1, the
            // ranks become t=0, c=1 and a=2.
            for (int rank = 0; rank < masked.Count; rank++)
                ranks[masked[rank]] = rank;
            var order = new RowOrder(original, ranks, masked.Count);
            _orders[rowIndex] = order;
            return order;
        }
    }
}
