/*
 * Keeps per-task notification and overdue-reminder sounds in step with the active task list of the
 * injected task service. Subscribe hooks task changes, pause changes and the call window's accept
 * event, then calls Refresh. Refresh drops the sounds of tasks that are no longer active, starts a
 * notification for each newly seen unstarted task, and switches overdue tasks from the
 * notification to reminders. Update counts down each overdue task's timer and replays the reminder
 * once the previous one has ended. Pausing, session end and disabling pause or stop the tracked
 * sounds.
 */
using System.Collections.Generic;
using Code.ActivityTasks;
using Code.MotherCallMiniGame;
using Code.Motivation;
using Code.Pause;
using UnityEngine;
using Zenject;

namespace Code.Audio
{
    public class ActivityTaskAudio : MonoBehaviour
    {
        [SerializeField] private PauseService _pauseService;
        [SerializeField] private MotivationService _motivationService;
        [SerializeField] private MotherCallMiniGameWindow _motherCallWindow;
        private ActivityTaskService _tasks;
        private AudioService _audio;
        /// <summary>
        /// Holds one entry per task seen while active. The entry outlives the task's start so its
        /// notification can be stopped later, and it is removed only when the task leaves
        /// ActiveTasks.
        /// </summary>
        private readonly Dictionary<ActivityTaskState, TaskSounds> _sounds = new();
        private readonly List<ActivityTaskState> _removed = new();
        private bool _subscribed;

        [Inject]
        public void Construct(ActivityTaskService tasks, AudioService audio)
        {
            _tasks = tasks; _audio = audio;
            // Injection may come after OnEnable already ran without a task service, and this
            // catches that case. The _subscribed flag keeps the second call from subscribing
            // twice.
            if (isActiveAndEnabled) Subscribe();
        }

        private void OnEnable() { Subscribe(); }
        private void Subscribe()
        {
            if (_tasks == null || _subscribed) return;
            _subscribed = true;
            _tasks.TasksChanged += Refresh;
            _pauseService.PauseChanged += OnPauseChanged;
            _motherCallWindow.CallAccepted += StopRinging;
            Refresh();
        }

        private void Refresh()
        {
            if (_pauseService.IsSessionEnded) { StopAll(); return; }
            _removed.Clear();
            // Tasks to drop are collected in _removed first because the dictionary cannot be
            // changed while its keys are being enumerated.
            foreach (var task in _sounds.Keys)
            {
                bool active = false;
                foreach (var value in _tasks.ActiveTasks)
                    if (value == task) active = true;
                if (!active) _removed.Add(task);
            }
            foreach (var task in _removed) { _sounds[task].Stop(); _sounds.Remove(task); }

            foreach (var task in _tasks.ActiveTasks)
            {
                if (!_sounds.TryGetValue(task, out var sounds))
                {
                    sounds = new TaskSounds();
                    _sounds.Add(task, sounds);
                    // A notification plays only when an unstarted task is first seen. A task that
                    // has already started when first seen gets an empty entry.
                    if (!task.HasStarted && task.Definition.NotificationSound != null)
                        sounds.Notification = _audio.Play(task.Definition.NotificationSound);
                }

                if (task.HasStarted)
                {
                    // For the call window's task the ringing continues after the task starts,
                    // until the call is accepted. StopRinging handles the accept event itself.
                    if (task.Definition.Window != _motherCallWindow || _motherCallWindow.IsCallAccepted)
                        sounds.Notification?.Stop();
                    sounds.Reminder?.Stop();
                }
                else if (task.IsOverdue && !sounds.Overdue)
                {
                    sounds.Overdue = true;
                    sounds.Notification?.Stop();
                    PlayReminder(task, sounds);
                }
            }
            // Sounds started while paused are paused at once so they do not play through the
            // pause.
            if (_pauseService.IsPaused) OnPauseChanged(true);
        }

        private void Update()
        {
            // The reminder countdowns freeze while paused, when motivation is depleted or when
            // typing is completed.
            if (!_subscribed || _pauseService.IsPaused || _motivationService.IsDepleted || _motivationService.IsTypingCompleted) return;
            foreach (var pair in _sounds)
            {
                var task = pair.Key;
                var sounds = pair.Value;
                if (!sounds.Overdue || task.HasStarted || task.Definition.OverdueReminderSound == null) continue;
                sounds.Remaining -= Time.deltaTime;
                // The timer alone does not trigger a replay; a reminder that is still playing is
                // not restarted. With a 2 s interval and a 3 s clip, Remaining is about -1 when
                // the clip ends, and the next reminder starts then.
                if (sounds.Remaining <= 0f && (sounds.Reminder == null || !sounds.Reminder.IsValid))
                    PlayReminder(task, sounds);
            }
        }

        private void PlayReminder(ActivityTaskState task, TaskSounds sounds)
        {
            if (task.Definition.OverdueReminderSound != null)
                sounds.Reminder = _audio.Play(task.Definition.OverdueReminderSound);
            // Remaining is reset even when the task has no reminder sound, and Update skips such
            // tasks.
            sounds.Remaining = task.Definition.GetReminderInterval();
        }
        private void StopRinging()
        {
            foreach (var pair in _sounds)
                if (pair.Key.Definition.Window == _motherCallWindow) pair.Value.Notification?.Stop();
        }
        private void OnPauseChanged(bool paused)
        {
            if (_pauseService.IsSessionEnded) { StopAll(); return; }
            foreach (var sounds in _sounds.Values)
            {
                if (paused) { sounds.Notification?.Pause(); sounds.Reminder?.Pause(); }
                else { sounds.Notification?.Resume(); sounds.Reminder?.Resume(); }
            }
        }
        /// <summary>
        /// Forgets every entry. A later Refresh therefore treats the still-active tasks as new and
        /// plays the notification again for those that have not started.
        /// </summary>
        private void StopAll() { foreach (var sounds in _sounds.Values) sounds.Stop(); _sounds.Clear(); }
        private void OnDisable()
        {
            if (_subscribed)
            {
                if (_tasks != null) _tasks.TasksChanged -= Refresh;
                if (_pauseService != null) _pauseService.PauseChanged -= OnPauseChanged;
                if (_motherCallWindow != null) _motherCallWindow.CallAccepted -= StopRinging;
                _subscribed = false;
            }
            // Runs even when not subscribed, so disabling always silences the tracked sounds.
            StopAll();
        }

        private class TaskSounds
        {
            public AudioHandle Notification, Reminder;
            public bool Overdue;
            public float Remaining;
            public void Stop() { Notification?.Stop(); Reminder?.Stop(); }
        }
    }
}
