/*
 * Runs the start flow end to end through Session: the bootstrap object is gone once the start menu
 * appears, the start button loads the main scene with the typing window closed on the text's first
 * row, and the exit button sets the player's HasQuit flag.
 */
using Code.TypingLogic;
using Player;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void BootstrapOpensTheStartMenu()
        {
            using var session = new Session();

            Assert.NotNull(Session.Find("StartButton"));
            Assert.NotNull(Session.Find("ExitButton"));
            Assert.Null(Session.Find("Bootstrap"));
        }

        [Fact]
        public void StartButtonLoadsMainWithTheTypingWindowClosedOnTheTextsStart()
        {
            using var session = new Session();
            session.Run("click StartButton", "wait 1");

            Assert.Null(Session.Find("StartMenu"));
            Assert.Null(Session.Find("TypingPanel"));
            Assert.NotNull(Session.Find("Hud"));
            var reader = new TextReader(18);
            Assert.Equal(reader.GetRow(0), GamePlayer.Shown(Session.Get<TMPro.TMP_Text>("Row1")));
            // "show Hud" prints each text element in quotes; one second after starting, motivation
            // reads 99%.
            Assert.Contains("MotivationText \"Мотивация: 99%\"", session.Run("show Hud"));
            session.AssertNoErrors();
        }

        [Fact]
        public void ExitButtonQuits()
        {
            using var session = new Session();
            session.Run("click ExitButton");

            Assert.True(session.Player.HasQuit);
        }
    }
}
