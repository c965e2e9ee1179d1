/*
 * Keeps one ActivityTaskView for each visible task in ActivityTaskService.ActiveTasks and rebuilds
 * the set on every TasksChanged event. Views are keyed by the task state object's reference, so a
 * recreated task gets a fresh view. Forced tasks use their own template and container and are
 * shown only until their window has opened. Unforced tasks stay until the service drops them.
 * Subscribing can start from injection or from OnEnable, whichever happens second, and a flag
 * stops a double subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Code.ActivityTasks
{
    public class ActivityTaskNotificationsView : MonoBehaviour
    {
        [SerializeField] private ActivityTaskView _template;
        [SerializeField] private Transform _container;
        [SerializeField] private ActivityTaskView _forcedTemplate;
        [SerializeField] private Transform _forcedContainer;

        private readonly Dictionary<ActivityTaskState, ActivityTaskView> _views = new Dictionary<ActivityTaskState, ActivityTaskView>();
        private ActivityTaskService _taskService;
        private bool _isSubscribed;

        [Inject]
        public void Construct(ActivityTaskService taskService)
        {
            _taskService = taskService;
            // Injection can arrive after OnEnable has already run with no service, so subscribing
            // is retried here.
            if (isActiveAndEnabled) Subscribe();
        }

        private void OnEnable()
        {
            Subscribe();
        }

        private void Subscribe()
        {
            if (_taskService == null || _isSubscribed) return;

            _taskService.TasksChanged += Refresh;
            _isSubscribed = true;
            Refresh();
        }

        private void OnDisable()
        {
            if (_taskService != null && _isSubscribed) _taskService.TasksChanged -= Refresh;

            _isSubscribed = false;
        }

        private void Refresh()
        {
            // Removals are collected first because a dictionary cannot be changed while it is
            // being enumerated.
            List<ActivityTaskState> removed = new List<ActivityTaskState>();
            foreach (var pair in _views)
            {
                bool stillActive = false;
                foreach (ActivityTaskState task in _taskService.ActiveTasks)
                {
                    if (ReferenceEquals(task, pair.Key) && ShouldShow(pair.Key))
                    {
                        stillActive = true;
                    }
                }

                if (!stillActive) removed.Add(pair.Key);
            }

            foreach (ActivityTaskState task in removed)
            {
                // Destroy only takes effect at the end of the frame, so the view is deactivated
                // first to make it vanish at once.
                _views[task].gameObject.SetActive(false);
                Destroy(_views[task].gameObject);
                _views.Remove(task);
            }

            foreach (ActivityTaskState task in _taskService.ActiveTasks)
            {
                // Skipping tasks that already have a view makes repeated refreshes idempotent.
                if (!ShouldShow(task) || _views.ContainsKey(task)) continue;

                bool forced = task.Definition.ForceStart;
                ActivityTaskView view = Instantiate(forced ? _forcedTemplate : _template, forced ? _forcedContainer : _container);
                view.name = "Task_" + task.Definition.Title;
                view.Initialize(task);
                view.gameObject.SetActive(true);
                _views.Add(task, view);
            }
        }

        private bool ShouldShow(ActivityTaskState task)
        {
            // A forced task's icon disappears as soon as its window has opened. Unforced tasks
            // stay visible, so the view can show their started or overdue colour.
            return !task.Definition.ForceStart || !task.HasStarted;
        }
    }
}
