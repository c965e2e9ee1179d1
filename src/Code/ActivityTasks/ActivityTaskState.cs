/*
 * Runtime countdown for one created task. Remaining starts at the definition's start deadline and
 * drops on each Advance until it reaches zero, when the task becomes overdue. Forced and started
 * tasks never count down.
 */
using UnityEngine;

namespace Code.ActivityTasks
{
    public class ActivityTaskState
    {
        public ActivityTaskDefinition Definition { get; }
        public float Duration { get; }
        public float Remaining { get; private set; }
        public bool HasStarted { get; private set; }
        public bool IsOverdue { get; private set; }

        public ActivityTaskState(ActivityTaskDefinition definition)
        {
            Definition = definition;
            Duration = definition.StartDeadline;
            Remaining = Duration;
        }

        public void MarkStarted()
        {
            HasStarted = true;
        }

        public bool Advance(float deltaTime)
        {
            // Returns true only on the call that makes the task overdue, so the service raises
            // TasksChanged once for that change.
            if (Definition.ForceStart || HasStarted || IsOverdue) return false;

            // Negative deltas are ignored, and Remaining never drops below zero.
            Remaining = Mathf.Max(0f, Remaining - Mathf.Max(0f, deltaTime));
            if (Remaining > 0f) return false;

            IsOverdue = true;
            return true;
        }
    }
}
