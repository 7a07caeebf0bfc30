/*
 * Mirrors interactive task progress on the status bar. When a task is pushed, it shows the task's
 * text, starts the animation and subscribes to its subtask, progress and completion events. When
 * the task is popped, it clears the text and animation and removes those three handlers. Subtask
 * starts and progress reports update the text, and progress reports also set the bar; task
 * completion clears the text and progress.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Controllers
{
    class ProgressStatusController : IController, IPartImportsSatisfiedNotification
    {
        [Import]
        public IProgressService ProgressService { get; set; }

        [Import]
        public StatusBarService StatusBarService { get; set; }

        public void OnImportsSatisfied()
        {
            ProgressService.InteractiveTaskPushed += OnTaskPushed;
            ProgressService.InteractiveTaskPopped += OnTaskPopped;
        }

        private void OnTaskPushed(object sender, System.EventArgs<IInteractiveTaskDescriptor> eventArgs)
        {
            var taskDescriptor = eventArgs.Value;

            var statusText = taskDescriptor.GetDisplayText();
            StatusBarService.SetText(statusText);
            StatusBarService.StartAnimation();

            // These three subscriptions are undone in OnTaskPopped. Pushing the same descriptor
            // again without a pop adds another set, so each event would update the bar twice.
            taskDescriptor.SubtaskStarted += OnSubtaskStarted;
            taskDescriptor.ProgressReported += OnTaskProgress;
            taskDescriptor.Completed += OnTaskCompleted;
        }

        private void OnSubtaskStarted(object sender, System.EventArgs<IInteractiveTaskDescriptor> eventArgs)
        {
            var subtaskDescriptor = eventArgs.Value;

            // The lambda casts the outer sender, which is the parent task, not s. When the subtask
            // completes, the status text therefore returns to the parent's display text.
            subtaskDescriptor.Completed += (s, e) =>
            {
                var completedSubtaskDescriptor = (IInteractiveTaskDescriptor)sender;

                StatusBarService.SetText(completedSubtaskDescriptor.GetDisplayText());
            };

            // The subtask's text replaces the parent's until the subtask completes or the next
            // progress report arrives.
            var statusText = subtaskDescriptor.GetDisplayText();
            StatusBarService.SetText(statusText);
        }

        private void OnTaskPopped(object sender, System.EventArgs<IInteractiveTaskDescriptor> eventArgs)
        {
            StatusBarService.ClearText();
            StatusBarService.StopAnimation();

            var taskDescriptor = eventArgs.Value;
            taskDescriptor.SubtaskStarted -= OnSubtaskStarted;
            taskDescriptor.ProgressReported -= OnTaskProgress;
            taskDescriptor.Completed -= OnTaskCompleted;
        }

        private void OnTaskProgress(object sender, System.EventArgs<Percentage> eventArgs)
        {
            var taskDescriptor = (IInteractiveTaskDescriptor)sender;

            var statusText = taskDescriptor.GetDisplayText();
            // The current value and Percentage.MaxValue are both cast to uint, because SetProgress
            // takes a current and maximum pair.
            var currentValueInPercent = (uint)eventArgs.Value.Value;
            var maxValueInPercent = (uint)Percentage.MaxValue.Value;

            StatusBarService.SetText(statusText);
            StatusBarService.SetProgress(statusText, currentValueInPercent, maxValueInPercent);
        }

        private void OnTaskCompleted(object sender, System.EventArgs eventArgs)
        {
            // The animation is left running here; it stops only when the task is popped.
            StatusBarService.ClearText();
            StatusBarService.ClearProgress();
        }
    }
}
