/*
 * Tests the typing rules one class at a time: how TextReader breaks text into rows, which rows
 * TextForPlayer shows in DisplayText, how TypingTextMask hides letters, and the deadlines of
 * ActivityTaskState. The TextForPlayer tests open a main-scene Session only to borrow its
 * DisplayText; the other tests build their objects directly.
 */
using System;
using System.Text.RegularExpressions;
using Code.ActivityTasks;
using Code.TypingLogic;
using Player;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TypingRulesTests
    {
        [Fact]
        public void TextReaderBreaksRowsAtTheLastSpaceAndKeepsLongWordsWhole()
        {
            // At width 6 the double space and the newline fold away, "abcdefgh" stays whole, and
            // each row ends in a space. That gives 6+6+9+3 = 24 characters. A row past the end is
            // empty, and a width of 0 throws.
            var reader = new TextReader("hello  world\n abcdefgh ij", 6);

            Assert.Equal(new[] { "hello ", "world ", "abcdefgh ", "ij " }, new[] { reader.GetRow(0), reader.GetRow(1), reader.GetRow(2), reader.GetRow(3) });
            Assert.Equal(4, reader.RowCount);
            Assert.Equal(24, reader.CharacterCount);
            Assert.Equal(string.Empty, reader.GetRow(4));
            Assert.Throws<ArgumentOutOfRangeException>(() => new TextReader("text", 0));
        }

        [Fact]
        public void TextForPlayerKeepsTheCurrentRowInTheSecondToLastSlotUntilTheLastPage()
        {
            using var session = new Session(inMain: true);
            DisplayText display = Session.Get<DisplayText>("DisplayText");
            // The text gives ten two-character rows. After 3 rows the current row "d " is third of
            // the four shown. After 8 rows the view stops moving and shows the last page, g to j.
            var text = new TextForPlayer(display, new TextReader("a b c d e f g h i j", 2));

            TypeRows(text, 3);
            Assert.Equal(new[] { "b ", "c ", "d ", "e " }, Shown(display));
            TypeRows(text, 5);
            Assert.Equal(new[] { "g ", "h ", "i ", "j " }, Shown(display));
            TypeRows(text, 2);
            Assert.True(text.IsCompleted);
            Assert.Equal(1f, text.NormalizedProgress);
        }

        [Fact]
        public void TextForPlayerShowsOnlyTheRowAfterTheCurrentOne()
        {
            using var session = new Session(inMain: true);
            DisplayText display = Session.Get<DisplayText>("DisplayText");
            // Shows the current row and the next one, with the last two slots empty.
            var text = new TextForPlayer(display, new TextReader("a b c d e f", 2));

            Assert.Equal(new[] { "a ", "b ", "", "" }, Shown(display));
            Assert.Equal('a', text.GetCurrentSymbol());
        }

        [Fact]
        public void TypingTextMaskHidesUntypedLettersByVisibilityOnly()
        {
            // Of the six letters, 50% visibility hides 3 and 0% hides all 6. Typing four
            // characters passes "ab, " and leaves 4 letters to hide. The comma is wrapped in
            // noparse, and the same arguments always give the same string.
            var mask = new TypingTextMask();
            string Build(int typed, float visible) =>
                mask.Build("ab, cd ef", 0, typed, visible, "<sprite>", 0.65f, Color.black, Color.white, -1, Color.red);
            int Sprites(string text) => Regex.Matches(text, "<sprite>").Count;

            Assert.Equal(0, Sprites(Build(0, 100f)));
            Assert.Equal(3, Sprites(Build(0, 50f)));
            Assert.Equal(6, Sprites(Build(0, 0f)));
            Assert.Equal(4, Sprites(Build(4, 0f)));
            Assert.Contains("<noparse>,</noparse>", Build(0, 0f));
            Assert.Equal(Build(0, 50f), Build(0, 50f));
        }

        [Fact]
        public void ActivityTaskStateTurnsOverdueOnceAfterItsDeadline()
        {
            // With a 2 s deadline, a negative step is ignored and leaves 0.5 s. The step that
            // reaches the deadline returns true, and the steps after it return false.
            var task = new ActivityTaskState(new ActivityTaskDefinition().Set("_startDeadline", 2f));

            Assert.False(task.Advance(1.5f));
            Assert.False(task.Advance(-5f));
            Assert.Equal(0.5f, task.Remaining, 3);
            Assert.True(task.Advance(0.5f));
            Assert.True(task.IsOverdue);
            Assert.False(task.Advance(1f));
        }

        [Fact]
        public void ActivityTaskStateStopsForStartedAndForcedTasks()
        {
            var started = new ActivityTaskState(new ActivityTaskDefinition().Set("_startDeadline", 1f));
            started.MarkStarted();
            var forced = new ActivityTaskState(new ActivityTaskDefinition().Set("_startDeadline", 1f).Set("_forceStart", true));

            Assert.False(started.Advance(5f));
            Assert.False(forced.Advance(5f));
            Assert.False(started.IsOverdue || forced.IsOverdue);
        }

        /// <summary>
        /// Each row in these tests is a letter and a space, so two symbols move to the next row.
        /// </summary>
        private static void TypeRows(TextForPlayer text, int rows)
        {
            for (int row = 0; row < rows; row++)
                for (int index = 0; index < 2; index++) text.MoveToNextSymbol();
        }

        private static string[] Shown(DisplayText display) => Array.ConvertAll(display.Rows, (TMP_Text row) => GamePlayer.Shown(row));
    }
}
