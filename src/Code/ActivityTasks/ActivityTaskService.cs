/*
 * Spawns activity tasks that interrupt typing and tracks the player's typing flow. A task is
 * created when a random timer runs out while only the typing window (or none) is open, or by
 * chance while typing past a safe symbol count, with the chance rising on each correct symbol. The
 * first cycle offers each activity once in shuffled order, and after that any activity with a free
 * window can be picked. Opening an activity's window marks its task started and breaks the flow.
 * Completing the window removes the task. Tasks left unstarted past their deadline become overdue
 * and add motivation loss.
 */
using System;
using System.Collections.Generic;
using Code.MiniGames;
using Code.Pause;
using Code.Motivation;
using Code.TypingLogic;
using UnityEngine;
using Zenject;

namespace Code.ActivityTasks
{
    public class ActivityTaskService : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private MiniGameCoordinator _coordinator;
        [SerializeField] private TypingMiniGameWindow _typingWindow;
        [SerializeField] private PauseService _pauseService;
        [SerializeField] private MotivationService _motivationService;
        [SerializeField] private ActivityTaskDefinition[] _activities;
        [Header("Notifications")]
        [SerializeField, Min(0.1f)] private float _minimumInterval = 30f;
        [SerializeField, Min(0.1f)] private float _maximumInterval = 60f;
        [Header("Continuous typing")]
        [SerializeField, Min(0)] private int _safeSymbolCount = 40;
        [SerializeField, Range(0f, 100f)] private float _chanceIncreasePercent = 2f;
        [SerializeField, Min(0)] private int _safeSymbolsAfterRandomNotification = 5;

        /// <summary>
        /// CanCreate allows at most one active task per window.
        /// </summary>
        private readonly List<ActivityTaskState> _activeTasks = new List<ActivityTaskState>();
        /// <summary>
        /// A shuffled copy of the activities, drained as tasks are created. While it is non-empty
        /// it decides which activity comes next.
        /// </summary>
        private readonly List<ActivityTaskDefinition> _firstCycle = new List<ActivityTaskDefinition>();
        /// <summary>
        /// A scratch list reused by TryCreateTask to avoid allocating on each attempt.
        /// </summary>
        private readonly List<ActivityTaskDefinition> _candidates = new List<ActivityTaskDefinition>();
        private TextComparer _textComparer;
        private bool _isSubscribed;
        private bool _initialized;

        public event Action TasksChanged;
        public event Action FlowEntered;
        public event Action<bool> FlowStateChanged;
        public IReadOnlyList<ActivityTaskState> ActiveTasks => _activeTasks;
        public float NextNotificationRemaining { get; private set; }
        public int SymbolsSinceBreak { get; private set; }
        public float CurrentChancePercent { get; private set; }
        public int RandomNotificationSafeSymbolsRemaining { get; private set; }
        public bool HasEnteredFlow { get; private set; }
        public bool IsFlowActive { get; private set; }

        [Inject]
        public void Construct(TextComparer textComparer)
        {
            _textComparer = textComparer;
            if (isActiveAndEnabled) Subscribe();
        }

        private void OnEnable()
        {
            Subscribe();
            // Puts back the extra motivation loss that OnDisable cleared. Forced opens cancelled
            // in OnDisable are requested again for forced tasks that have not started.
            RefreshDebuffs();
            foreach (ActivityTaskState task in _activeTasks)
            {
                if (task.Definition.ForceStart && !task.HasStarted)
                    _coordinator.OpenForced(task.Definition.Window, task.Definition.ForcedStartDelay);
            }
        }

        private void Start()
        {
            HashSet<MiniGameWindow> windows = new HashSet<MiniGameWindow>();
            foreach (ActivityTaskDefinition activity in _activities)
            {
                // Throws for a null entry, a missing window, the typing window, or a window used
                // twice. Duplicates are detected because HashSet.Add returns false for them.
                if (activity == null || activity.Window == null || activity.Window == _typingWindow || !windows.Add(activity.Window))
                    throw new InvalidOperationException("Activity tasks require distinct non-typing mini-game windows.");

                _firstCycle.Add(activity);
            }

            // Fisher–Yates shuffle. The int Random.Range excludes its upper bound, so i + 1 lets
            // an element stay in place.
            for (int i = _firstCycle.Count - 1; i > 0; i--)
            {
                int other = UnityEngine.Random.Range(0, i + 1);
                ActivityTaskDefinition swap = _firstCycle[i];
                _firstCycle[i] = _firstCycle[other];
                _firstCycle[other] = swap;
            }

            ResetNotificationTimer();
            _initialized = true;
        }

        private void Update()
        {
            Advance(Time.deltaTime);
        }

        private void Advance(float deltaTime)
        {
            // Nothing counts down before Start has run, while paused, or once typing is completed
            // or motivation is depleted.
            if (!_initialized || _pauseService.IsPaused || _motivationService.IsTypingCompleted || _motivationService.IsDepleted)
                return;

            bool tasksChanged = false;
            // The |= form still advances every task after one of them has changed.
            foreach (ActivityTaskState task in _activeTasks) tasksChanged |= task.Advance(deltaTime);

            // The notification timer runs only when no forced open is pending and either no window
            // is open or the typing window is the current one.
            if (!_coordinator.IsOpeningForcedWindow && (!_coordinator.HasOpenWindow || _coordinator.CurrentWindow == _typingWindow))
            {
                NextNotificationRemaining = Mathf.Max(0f, NextNotificationRemaining - deltaTime);
                if (NextNotificationRemaining <= 0f)
                {
                    TryCreateTask();
                    // The timer restarts even if creation failed, so a failed attempt waits a full
                    // new interval.
                    ResetNotificationTimer();
                }
            }

            RefreshDebuffs();
            if (tasksChanged) TasksChanged?.Invoke();
        }

        private void OnCorrectSymbolTyped()
        {
            if (!_initialized || _pauseService.IsPaused || _motivationService.IsTypingCompleted || _motivationService.IsDepleted || _coordinator.IsOpeningForcedWindow || _coordinator.CurrentWindow != _typingWindow)
                return;

            // Saturating increment, so a very long streak cannot overflow.
            if (SymbolsSinceBreak < int.MaxValue) SymbolsSinceBreak++;
            if (SymbolsSinceBreak >= _safeSymbolCount) SetFlowActive(true);

            if (!HasEnteredFlow && SymbolsSinceBreak >= _safeSymbolCount)
            {
                HasEnteredFlow = true;
                FlowEntered?.Invoke();
                // A FlowEntered handler such as the tutorial window may pause the game, so no task
                // is rolled beneath it.
                if (_pauseService.IsPaused) return;
            }

            // After a chance-created task, this many further symbols are ignored before the chance
            // can grow again.
            if (RandomNotificationSafeSymbolsRemaining > 0)
            {
                RandomNotificationSafeSymbolsRemaining--;
                return;
            }

            // With a safe count of 40 and a 2% increase, symbol 41 gives a 2% chance, symbol 42
            // gives 4%, and symbol 90 reaches 100%. From then on every symbol attempts a task.
            if (SymbolsSinceBreak <= _safeSymbolCount) return;

            CurrentChancePercent = Mathf.Min(100f, CurrentChancePercent + _chanceIncreasePercent);
            // At 100% the random draw is skipped, so an attempt is certain. Random.value * 100 is
            // compared against the current percentage.
            if (CurrentChancePercent <= 0f || (CurrentChancePercent < 100f && UnityEngine.Random.value * 100f >= CurrentChancePercent))
                return;

            if (TryCreateTask())
            {
                // Only a successful creation resets the chance. After a failure the chance keeps
                // its value, and the next symbol tries again.
                CurrentChancePercent = 0f;
                RandomNotificationSafeSymbolsRemaining = Mathf.Max(0, _safeSymbolsAfterRandomNotification);
                ResetNotificationTimer();
            }
        }

        private bool TryCreateTask()
        {
            if (_coordinator.IsOpeningForcedWindow) return false;

            _candidates.Clear();
            // During the first cycle, only the first activity in shuffled order whose window is
            // free becomes a candidate. After the cycle, every free activity is a candidate with
            // equal odds.
            if (_firstCycle.Count > 0)
            {
                foreach (ActivityTaskDefinition activity in _firstCycle)
                    if (CanCreate(activity))
                    {
                        _candidates.Add(activity);
                        break;
                    }
            }
            else
            {
                foreach (ActivityTaskDefinition activity in _activities)
                    if (CanCreate(activity)) _candidates.Add(activity);
            }

            if (_candidates.Count == 0) return false;

            ActivityTaskDefinition definition = _candidates[UnityEngine.Random.Range(0, _candidates.Count)];
            // A forced task is recorded only if the coordinator accepts opening its window.
            if (definition.ForceStart && !_coordinator.OpenForced(definition.Window, definition.ForcedStartDelay))
                return false;

            // Once the first cycle is empty, this Remove does nothing.
            _firstCycle.Remove(definition);
            _activeTasks.Add(new ActivityTaskState(definition));
            TasksChanged?.Invoke();
            return true;
        }

        private bool CanCreate(ActivityTaskDefinition activity)
        {
            // An activity qualifies only if its window is active, not already open, and not tied
            // to an existing task.
            if (!activity.Window.isActiveAndEnabled || activity.Window.IsOpen) return false;

            foreach (ActivityTaskState task in _activeTasks)
                if (task.Definition.Window == activity.Window) return false;

            return true;
        }

        private void OnWindowOpened(MiniGameWindow window)
        {
            // Switching back to the typing window keeps the streak and the flow.
            if (window == _typingWindow) return;

            // Any other window breaks the streak and resets the chance and the grace symbols.
            SymbolsSinceBreak = 0;
            SetFlowActive(false);
            CurrentChancePercent = 0f;
            RandomNotificationSafeSymbolsRemaining = 0;
            foreach (ActivityTaskState task in _activeTasks)
                if (task.Definition.Window == window)
                    task.MarkStarted();
            TasksChanged?.Invoke();
        }

        private void OnWindowCompleted(MiniGameWindow window)
        {
            // The task is removed whether or not it had started or become overdue.
            _activeTasks.RemoveAll(task => task.Definition.Window == window);
            RefreshDebuffs();
            TasksChanged?.Invoke();
        }

        private void RefreshDebuffs()
        {
            if (_motivationService == null) return;

            float loss = 0f;
            foreach (ActivityTaskState task in _activeTasks)
                if (task.IsOverdue) loss += task.Definition.MotivationLossPerSecond;

            _motivationService.SetAdditionalLoss(loss);
        }

        private void SetFlowActive(bool active)
        {
            // FlowStateChanged fires only on an actual change.
            if (IsFlowActive == active) return;

            IsFlowActive = active;
            FlowStateChanged?.Invoke(active);
        }

        private void ResetNotificationTimer()
        {
            // With the defaults, the delay is drawn from 30..60 seconds. If the maximum is below
            // the minimum, the delay is fixed at the minimum.
            float minimum = Mathf.Max(0.1f, _minimumInterval);
            float maximum = Mathf.Max(minimum, _maximumInterval);
            NextNotificationRemaining = UnityEngine.Random.Range(minimum, maximum);
        }

        private void Subscribe()
        {
            // Waits until TextComparer is injected. The coordinator comes from the inspector.
            if (_isSubscribed || _textComparer == null) return;

            _coordinator.WindowOpened += OnWindowOpened;
            _coordinator.WindowCompleted += OnWindowCompleted;
            _textComparer.CorrectSymbolTyped += OnCorrectSymbolTyped;
            _isSubscribed = true;
        }

        private void OnDisable()
        {
            // A pending forced open is cancelled. OnEnable requests it again.
            if (_coordinator != null) _coordinator.CancelForcedOpen();
            if (_isSubscribed)
            {
                if (_coordinator != null)
                {
                    _coordinator.WindowOpened -= OnWindowOpened;
                    _coordinator.WindowCompleted -= OnWindowCompleted;
                }
                _textComparer.CorrectSymbolTyped -= OnCorrectSymbolTyped;
                _isSubscribed = false;
            }
            // Extra motivation loss is cleared while the service is disabled.
            if (_motivationService != null) _motivationService.SetAdditionalLoss(0f);
        }
    }
}
