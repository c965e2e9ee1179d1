using Code.Motivation;
using Code.TypingLogic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GameplayTests
    {
        private static readonly TextReader Reader = new TextReader(18);

        [Fact]
        public void TypingTheFirstRowsRaisesProgressScrollsAndMovesTheCursor()
        {
            using var session = new Session(inMain: true);
            session.Run("click LaptopButton", "type " + Reader.GetRow(0));

            Assert.NotEmpty(Session.Playing("TypingAudioCue"));
            Assert.Equal(Mathf.FloorToInt(100f * Reader.GetRow(0).Length / Reader.CharacterCount) + "%", Session.Text("ProgressText"));
            Assert.Equal(Reader.GetRow(0), Session.Text("Row1"));
            string next = Reader.GetRow(1) + Reader.GetRow(2) + Reader.GetRow(3).Substring(0, 2);
            int streak = 40 - Reader.GetRow(0).Length;
            session.Run("type " + next.Substring(0, streak), "click FlowConfirmButton", "type " + next.Substring(streak));
            Assert.Equal(Reader.GetRow(1), Session.Text("Row1"));
            RectTransform cursor = Session.Get<RectTransform>("Cursor");
            Assert.Equal("Row3", cursor.parent.name);
            Assert.Equal(2.5f * 0.65f * 36f, cursor.anchoredPosition.x, 3);
            session.AssertNoErrors();
        }

        [Fact]
        public void AWrongCharacterSoundsShowsTheErrorForAMomentAndKeepsProgress()
        {
            using var session = new Session(inMain: true);
            session.Run("click LaptopButton", "type Утр", "type !");

            Assert.NotEmpty(Session.Playing("OnTypeError"));
            Assert.NotNull(Session.Find("ErrorHighlight"));
            Assert.False(Session.Get<Image>("ErrorHighlight").enabled);
            Assert.Equal(3, Session.Resolve<TextComparer>().TypedCharacterCount);
            session.Run("wait 0.5");
            Assert.Null(Session.Find("ErrorHighlight"));
            Assert.NotNull(Session.Find("Cursor"));
            session.Run("type о", "type !");
            Assert.True(Session.Get<Image>("ErrorHighlight").enabled);
        }

        [Fact]
        public void ClosingTheLaptopStopsTyping()
        {
            using var session = new Session(inMain: true);
            session.Run("click LaptopButton", "click TypingCloseButton", "type Утро");

            Assert.Null(Session.Find("TypingPanel"));
            Assert.Equal(0, Session.Resolve<TextComparer>().TypedCharacterCount);
            Assert.Empty(Session.Playing("TypingAudioCue"));
        }

        [Fact]
        public void TypingTheWholeTextWinsAndRestartLoadsAFreshMain()
        {
            using var session = new Session(inMain: true);
            session.TypeWholeText();

            Assert.NotNull(Session.Find("VictoryPanel"));
            Assert.Null(Session.Find("Hud"));
            session.Run("click WinRestartButton");
            Assert.Null(Session.Find("VictoryPanel"));
            Assert.Equal("0%", Session.Text("ProgressText"));
            session.AssertNoErrors();
        }

        [Fact]
        public void MotivationFallsWithTheLaptopClosedAndRisesWithItOpen()
        {
            using var session = new Session(inMain: true);
            session.Run("wait 10");
            Assert.Equal("Мотивация: 90%", Session.Text("MotivationText"));

            session.Run("click LaptopButton", "wait 2");
            float open = Session.Get<MotivationService>("MotivationService").Value;
            Assert.InRange(open, 93.9f, 94.1f);
            session.Run("type Утро");
            Assert.InRange(Session.Get<MotivationService>("MotivationService").Value - open, 0.4f + 5 * 2f / 60f - 0.01f, 0.4f + 5 * 2f / 60f + 0.01f);
        }

        [Fact]
        public void FallingMotivationMasksLettersAndAtZeroLosesUntilRestart()
        {
            using var session = new Session(inMain: true);
            session.Run("wait 60", "click LaptopButton");
            Assert.Contains("#", Session.Text("Row1"));

            session.Run("click TypingCloseButton", "wait 45");
            Assert.NotNull(Session.Find("DefeatPanel"));
            Assert.Null(Session.Find("Hud"));
            Assert.Equal(0f, Time.timeScale);
            session.Run("click LoseRestartButton");
            Assert.Null(Session.Find("DefeatPanel"));
            Assert.Equal("Мотивация: 100%", Session.Text("MotivationText"));
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void PauseFreezesMotivationAndSoundsUntilResumed()
        {
            using var session = new Session(inMain: true);
            session.Run("click PauseButton", "wait 3");

            Assert.NotNull(Session.Find("PausePanel"));
            Assert.Equal("PlayIcon", Session.Get<Animator>("PauseButton").runtimeAnimatorController.name);
            Assert.Equal("Мотивация: 100%", Session.Text("MotivationText"));
            Assert.True(Session.Get<AudioSource>("Background").isPaused);
            session.Run("click PauseButton", "wait 3");
            Assert.Null(Session.Find("PausePanel"));
            Assert.Equal("PauseIcon", Session.Get<Animator>("PauseButton").runtimeAnimatorController.name);
            Assert.Equal("Мотивация: 97%", Session.Text("MotivationText"));
            Assert.True(Session.Get<AudioSource>("Background").isPlaying);
        }

        [Fact]
        public void SoundSettingsPauseLockPauseAndSetVolumes()
        {
            using var session = new Session(inMain: true);
            session.Run("click SettingsButton");

            Assert.NotNull(Session.Find("SettingsPanel"));
            Assert.True(Session.Get<AudioSource>("Background").isPaused);
            Assert.False(Session.Get<Button>("PauseButton").interactable);
            session.Run("click PauseButton");
            Assert.Null(Session.Find("PausePanel"));
            session.Run("slide SoundSlider 0.5", "slide MusicSlider 0.2");
            Assert.Equal(0.6f * 0.2f, Session.Get<AudioSource>("Background").volume, 3);
            session.Run("click SettingsButton", "click LaptopButton", "type У");
            Assert.Null(Session.Find("SettingsPanel"));
            Assert.Equal(0.8f * 0.5f, Session.Playing("TypingAudioCue")[0].volume, 3);
            Assert.True(Session.Get<AudioSource>("Background").isPlaying);
        }

        [Fact]
        public void TheWalkSwapsTheBackgroundMusicForTheStreetAndBack()
        {
            using var session = new Session(inMain: true);
            Assert.NotEmpty(Session.Playing("Background"));

            session.Run("click DoorButton");
            Assert.NotEmpty(Session.Playing("Street"));
            Assert.Empty(Session.Playing("Background"));
            session.Run("click WalkingCloseButton");
            Assert.Empty(Session.Playing("Street"));
            Assert.NotEmpty(Session.Playing("Background"));
        }
    }
}
