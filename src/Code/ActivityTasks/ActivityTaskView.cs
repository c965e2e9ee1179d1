/*
 * Draws one task's icon and countdown ring, polling the task state every frame. Forced tasks show
 * an enlarged icon with every timer image hidden. For unforced tasks the fill is white and shrinks
 * with the time left. It turns full red once the task is overdue and full green once it has
 * started, and overdue is checked first.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Code.ActivityTasks
{
    public class ActivityTaskView : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Animator _iconAnimator;
        [SerializeField, Min(1f)] private float _forcedIconScale = 1.5f;
        [SerializeField] private Image _timerFill;
        [SerializeField] private Image _timerTrack;
        [SerializeField] private Image _timerGap;
        private ActivityTaskState _task;

        public void Initialize(ActivityTaskState task)
        {
            _task = task;
            _icon.sprite = task.Definition.Icon;
            // Without a sprite, the Image shows the definition colour as a plain shape. With a
            // sprite, white leaves the sprite's colours untinted.
            _icon.color = task.Definition.Icon == null ? task.Definition.Color : Color.white;
            if (_iconAnimator != null)
            {
                _iconAnimator.runtimeAnimatorController = task.Definition.IconAnimation;
                // The animator runs only when a controller has been assigned.
                _iconAnimator.enabled = task.Definition.IconAnimation != null;
            }

            bool forcedStart = task.Definition.ForceStart;
            _timerFill.enabled = !forcedStart;
            _timerTrack.enabled = !forcedStart;
            _timerGap.enabled = !forcedStart;
            _icon.rectTransform.localScale = Vector3.one * (forcedStart ? _forcedIconScale : 1f);
            Refresh();
        }

        private void Update()
        {
            // Before Initialize has run there is no task, and Refresh would fail.
            if (_task != null) Refresh();
        }

        private void Refresh()
        {
            if (_task.Definition.ForceStart)
                return;

            if (_task.IsOverdue)
            {
                _timerFill.fillAmount = 1f;
                _timerFill.color = new Color(1f, .3f, .25f);
                return;
            }

            if (_task.HasStarted)
            {
                _timerFill.fillAmount = 1f;
                _timerFill.color = new Color(.45f, .9f, .6f);
                return;
            }

            // For example, 5 of 20 seconds left gives a fill of 0.25. Duration is at least 0.1, so
            // the division is defined.
            _timerFill.fillAmount = _task.Remaining / _task.Duration;
            _timerFill.color = Color.white;
        }
    }
}
