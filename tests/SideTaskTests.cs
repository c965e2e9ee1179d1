/*
 * Drives the game the way a player would, through a Session started in the main scene, and checks
 * the side tasks: when they spawn, their timers, their sounds, the extra motivation loss while
 * overdue, and which windows may open. The seed passed to Session fixes UnityEngine.Random, so
 * each test can rely on a known task arriving at a known time. Time moves forward only through
 * "wait" commands, and each test reads the game's state between commands. Session replaces
 * Console.Out and the global random state, so its assembly attribute turns off parallel test runs.
 */
using System.Linq;
using Code.ActivityTasks;
using Code.Motivation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SideTaskTests
    {
        /// <summary>
        /// Looked up again on every access through Session.Get, which prefers an active object and
        /// then an inactive one, so it always reads the service in the current scene.
        /// </summary>
        private static ActivityTaskService Tasks => Session.Get<ActivityTaskService>("ActivityTaskService");
        /// <summary>
        /// Reads 2 while a task is overdue and 0 once it is done, as the first test checks.
        /// </summary>
        private static float ExtraLoss => Session.Get<MotivationService>("MotivationService").AdditionalLossPerSecond;

        [Fact]
        public void ATaskAppearsCountsDownTurnsOverdueStartsAndGoesWhenItsWindowCompletes()
        {
            // With this seed the sandwich comes first, after about 34 s.
            using var session = new Session(inMain: true, seed: 12);
            // Waiting 33 s and then 1 s more places the spawn between 33 and 34 s; an empty list
            // at 33 s shows that nothing arrived earlier.
            session.Run("wait 33");
            Assert.Empty(Tasks.ActiveTasks);
            session.Run("wait 1");
            Assert.NotNull(Session.Find("Task_Бутерброд"));
            Assert.NotEmpty(Session.Playing("TaskNotification"));
            session.Run("wait 10");
            // Ten seconds after the spawn the timer fill should be about half; it counts down from
            // 1.
            Assert.InRange(Session.Get<Image>("TimerFill").fillAmount, 0.45f, 0.55f);

            // This check falls about 20.5 s after the spawn. By then the task must be overdue: a
            // red fill, 2 extra loss per second and a reminder that is playing. The reminder must
            // also end within 1.5 s instead of looping.
            session.Run("wait 10.5");
            Assert.Equal(new Color(1f, .3f, .25f), Session.Get<Image>("TimerFill").color);
            Assert.Equal(2f, ExtraLoss);
            Assert.NotEmpty(Session.Playing("OverdueReminder"));
            session.Run("wait 1.5");
            Assert.Empty(Session.Playing("OverdueReminder"));

            // Clicking the fridge only marks the task as started and does not bring back the
            // reminder. The five drags onto the Plate finish it: the task leaves ActiveTasks, its
            // Task_ object is destroyed and the extra loss drops back to 0.
            session.Run("click FridgeButton");
            Assert.True(Tasks.ActiveTasks.Single().HasStarted);
            Assert.Empty(Session.Playing("OverdueReminder"));
            session.Run("drag Bread Plate", "drag Butter Plate", "drag Cheese Plate", "drag Ham Plate", "drag Lettuce Plate");
            Assert.Empty(Tasks.ActiveTasks);
            Assert.Null(Session.Find("Task_Бутерброд"));
            Assert.Equal(0f, ExtraLoss);
        }

        [Fact]
        public void AStartedTaskShowsGreenAndEachActivityComesOnceBeforeAnyRepeats()
        {
            using var session = new Session(inMain: true, seed: 12);
            // The task spawns while the laptop is open. Opening the fridge and closing the
            // sandwich window without finishing starts the task, and a started task shows a green
            // fill.
            session.Run("click LaptopButton", "wait 34", "click TypingCloseButton", "click FridgeButton", "click SandwichCloseButton");
            Assert.Equal(new Color(.45f, .9f, .6f), Session.Get<Image>("TimerFill").color);

            session.Run("click LaptopButton");

            // Waits in 30 s steps, at most six times, until three tasks are active; if three never
            // arrive, the distinct-title check fails.
            for (int spawn = 0; spawn < 6 && Tasks.ActiveTasks.Count < 3; spawn++) session.Run("wait 30");
            Assert.Equal(3, Tasks.ActiveTasks.Select(task => task.Definition.Title).Distinct().Count());
        }

        [Fact]
        public void TheMotherCallOpensByItselfOverTheLaptopAndRingsUntilAccepted()
        {
            // With this seed the mother call comes first, after about 38 s.
            using var session = new Session(inMain: true, seed: 8);
            // The call arrives while the laptop is open. It first shows up as an enlarged icon
            // with a ringtone, while TransitionBlocker holds input. After 1.5 s the call window
            // has replaced the typing window, the blocker is gone and the task object has been
            // removed.
            session.Run("click LaptopButton", "wait 38");

            Assert.NotNull(Session.Find("Task_Звонок мамы"));
            Assert.Equal(1.5f, Session.Get<RectTransform>("Icon").localScale.x);
            Assert.NotEmpty(Session.Playing("Ringtone"));
            Assert.NotNull(Session.Find("TransitionBlocker"));
            session.Run("wait 1.5");
            Assert.Null(Session.Find("TypingPanel"));
            Assert.NotNull(Session.Find("MotherCallPanel"));
            Assert.Null(Session.Find("TransitionBlocker"));
            Assert.Null(Session.Find("Task_Звонок мамы"));
            // The ringtone keeps playing 3 s into the open call and stops only when the call is
            // accepted.
            session.Run("wait 3");
            Assert.NotEmpty(Session.Playing("Ringtone"));
            session.Run("click AcceptButton");
            Assert.Empty(Session.Playing("Ringtone"));
        }

        [Fact]
        public void ALongStreakSpawnsATaskByChanceOnlyPastTheSafeCount()
        {
            using var session = new Session(inMain: true);
            string text = string.Concat(Enumerable.Range(0, 12).Select(new Code.TypingLogic.TextReader(18).GetRow));
            // The first 40 correct characters enter flow and bring up the tutorial; confirming it
            // lets typing go on. At this point no task exists and 40 symbols have been counted
            // since the last break.
            session.Run("click LaptopButton", "type " + text.Substring(0, 40), "click FlowConfirmButton");
            Assert.Empty(Tasks.ActiveTasks);
            Assert.Equal(40, Tasks.SymbolsSinceBreak);

            // Types one character at a time from index 40 and stops at the first spawn, before
            // index 90. After the spawn the chance is back to 0 and five safe symbols remain
            // before a random spawn can happen again.
            for (int index = 40; index < 90 && Tasks.ActiveTasks.Count == 0; index++) session.Run("type " + text[index]);
            Assert.Single(Tasks.ActiveTasks);
            Assert.Equal(0f, Tasks.CurrentChancePercent);
            Assert.Equal(5, Tasks.RandomNotificationSafeSymbolsRemaining);
        }

        [Fact]
        public void FortyCorrectCharactersEnterFlowWithTheTutorialOnlyTheFirstTime()
        {
            using var session = new Session(inMain: true);
            string text = string.Concat(Enumerable.Range(0, 12).Select(new Code.TypingLogic.TextReader(18).GetRow));
            // Thirty-nine characters leave the flow icon off, and the 40th turns it on. The first
            // time, the tutorial also opens and Time.timeScale is 0 until it is confirmed.
            session.Run("click LaptopButton", "type " + text.Substring(0, 39));
            Assert.False(Session.Get<Image>("FlowIcon").enabled);
            session.Run("type " + text[39]);
            Assert.True(Session.Get<Image>("FlowIcon").enabled);
            Assert.NotNull(Session.Find("FlowTutorialPanel"));
            Assert.Equal(0f, Time.timeScale);

            session.Run("click FlowConfirmButton");
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(Session.Find("FlowTutorialPanel"));
            // Leaving the laptop for the phone ends flow.
            session.Run("click TypingCloseButton", "click PhoneButton");
            Assert.False(Session.Get<Image>("FlowIcon").enabled);

            // Typing continues from index 40, and 40 more correct characters bring flow back
            // without the tutorial.
            session.Run("click LentaCloseButton", "click LaptopButton", "type " + text.Substring(40, 40));
            Assert.True(Session.Get<Image>("FlowIcon").enabled);
            Assert.Null(Session.Find("FlowTutorialPanel"));
        }
    
        [Fact]
        public void OneWindowOpensAtATimeEachCloseButtonClosesItAndTheInputBlockerFollows()
        {
            using var session = new Session(inMain: true);
            Assert.Null(Session.Find("InputBlocker"));
            // With the laptop open, the phone button is refused. InputBlocker is present whenever
            // a window is open or the game is paused, so the door is refused during the pause as
            // well.
            session.Run("click LaptopButton", "click PhoneButton");
            Assert.NotNull(Session.Find("TypingPanel"));
            Assert.Null(Session.Find("LentaPanel"));
            Assert.NotNull(Session.Find("InputBlocker"));
            session.Run("click TypingCloseButton", "click PauseButton", "click DoorButton");
            Assert.Null(Session.Find("WalkingPanel"));
            Assert.NotNull(Session.Find("InputBlocker"));
            session.Run("click PauseButton");
            Assert.Null(Session.Find("InputBlocker"));

            // Each tuple is an opening button, the window it shows, and the button that closes
            // that window.
            foreach ((string open, string panel, string close) in new[]
            {
                ("LaptopButton", "TypingPanel", "TypingCloseButton"), ("PhoneButton", "LentaPanel", "LentaCloseButton"),
                ("MotherCallButton", "MotherCallPanel", "DeclineButton"), ("FridgeButton", "SandwichPanel", "SandwichCloseButton"),
                ("DoorButton", "WalkingPanel", "WalkingCloseButton"),
            })
            {
                session.Run("click " + open);
                Assert.NotNull(Session.Find(panel));
                session.Run("click " + close);
                Assert.Null(Session.Find(panel));
            }
        }

        [Fact]
        public void APendingForcedOpenRefusesOtherWindowsBehindTheTransitionBlocker()
        {
            using var session = new Session(inMain: true, seed: 8);
            // With seed 8 the call is about to open by itself. Until it does, the phone is refused
            // and both blockers stay up.
            session.Run("wait 38", "click PhoneButton");

            Assert.Null(Session.Find("LentaPanel"));
            Assert.NotNull(Session.Find("TransitionBlocker"));
            Assert.NotNull(Session.Find("InputBlocker"));
            // The forced open waits through a pause: 3 s spent paused do not open the call window,
            // but 1.5 s after unpausing it is open.
            session.Run("click PauseButton", "wait 3");
            Assert.Null(Session.Find("MotherCallPanel"));
            session.Run("click PauseButton", "wait 1.5");
            Assert.NotNull(Session.Find("MotherCallPanel"));
        }

        [Fact]
        public void TaskSoundsPauseWithTheGameAndStopWhenTheSessionEnds()
        {
            using var session = new Session(inMain: true, seed: 12);
            // The task spawns at 34 s. Pausing pauses its notification sound instead of stopping
            // it, and unpausing resumes it.
            session.Run("wait 34", "click PauseButton");
            Assert.True(Session.Get<AudioSource>("TaskNotification").isPaused);
            session.Run("click PauseButton");
            Assert.NotEmpty(Session.Playing("TaskNotification"));

            session.Run("wait 20");
            Assert.NotEmpty(Session.Playing("OverdueReminder"));
            session.Run("click PauseButton");
            Assert.True(Session.Get<AudioSource>("OverdueReminder").isPaused);
            // Opening the laptop silences the overdue reminder within 1.5 s, and the loop below
            // waits up to 20 s for the reminder to sound again.
            session.Run("click PauseButton", "click LaptopButton", "wait 1.5");
            Assert.Empty(Session.Playing("OverdueReminder"));
            for (int second = 0; second < 20 && Session.Playing("OverdueReminder").Length == 0; second++) session.Run("wait 1");
            Assert.NotEmpty(Session.Playing("OverdueReminder"));

            // Forty seconds with the laptop closed lead to the defeat panel, and both sound
            // objects are gone when the session ends.
            session.Run("click TypingCloseButton", "wait 40");
            Assert.NotNull(Session.Find("DefeatPanel"));
            Assert.Null(Session.Find("OverdueReminder"));
            Assert.Null(Session.Find("TaskNotification"));
        }
    }
}
