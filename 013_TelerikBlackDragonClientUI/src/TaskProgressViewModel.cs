/*
 * Mirrors an interactive task descriptor as a bindable progress tree. Each view model copies its
 * descriptor's identifier, progress and subtasks, and builds one child view model per subtask
 * recursively. It then follows the descriptor's events. Progress reports and subtask starts are
 * posted through a SynchronizationContext taken from the service locator, so the bound properties
 * and the subtasks collection change in that context. Completion detaches all three handlers. The
 * constructor is protected, so outside code creates instances through
 * FromInteractiveTaskDescriptor, which runs Initialize straight away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Telerik.Windows.Data;

namespace Telerik.BlackDragon.Client.UI
{
    public class TaskProgressViewModel : NotificationObject
    {
        private IInteractiveTaskDescriptor interactiveTaskDescriptor;

        /// <summary>
        /// Resolved on first use. The service locator is therefore queried only when the first
        /// progress or subtask event arrives, not when the view model is built.
        /// </summary>
        private readonly Lazy<SynchronizationContext> lazySynchronizationContext =
            new Lazy<SynchronizationContext>(()
                => Common.ServiceLocation.ServiceLocator.Current.GetService<SynchronizationContext>());

        private double? progress;
        private string currentSubtaskName;
        /// <summary>
        /// Null until Initialize runs. After that it is a RadObservableCollection, so subtasks
        /// appended by OnInteractiveTaskDescriptorSubtaskStarted notify bound views.
        /// </summary>
        private ICollection<TaskProgressViewModel> subtasks;
        public IEnumerable<TaskProgressViewModel> Subtasks
        {
            get
            {
                return this.subtasks;
            }
        }

        /// <summary>
        /// Shows a generic waiting text while there are no subtasks and switches to the task
        /// identifier once at least one exists. It relies on subtasks having been initialized.
        /// </summary>
        public string Title
        {
            get
            {
                if (!this.HasSubTasks)
                {
                    return "Please wait";
                }

                return this.TaskName;
            }
        }

        public string TaskName
        {
            get
            {
                if (this.interactiveTaskDescriptor == null)
                {
                    return string.Empty;
                }

                return this.interactiveTaskDescriptor.Identifier;
            }
        }

        public string CurrentSubtaskName
        {
            get
            {
                return this.currentSubtaskName;
            }

            set
            {
                if (this.currentSubtaskName != value)
                {
                    this.currentSubtaskName = value;
                    this.RaisePropertyChanged(() => this.CurrentSubtaskName);
                }
            }
        }

        protected TaskProgressViewModel()
        {
        }

        public static TaskProgressViewModel FromInteractiveTaskDescriptor(IInteractiveTaskDescriptor descriptor)
        {
            var viewModel = new TaskProgressViewModel();
            viewModel.Initialize(descriptor);
            return viewModel;
        }

        /// <summary>
        /// Values are read from the descriptor before the three handlers are attached at the end.
        /// InitializeSubtasks creates the child view models, and each child subscribes to its own
        /// descriptor.
        /// </summary>
        public void Initialize(IInteractiveTaskDescriptor descriptor)
        {
            this.interactiveTaskDescriptor = descriptor;

            this.RaisePropertyChanged(() => this.TaskName);
            this.Progress = (double?)this.interactiveTaskDescriptor.Progress;

            this.InitializeCurrentSubtaskName();
            this.InitializeSubtasks();
            this.interactiveTaskDescriptor.ProgressReported += OnInteractiveTaskDescriptorProgressReported;
            this.interactiveTaskDescriptor.SubtaskStarted += OnInteractiveTaskDescriptorSubtaskStarted;
            this.interactiveTaskDescriptor.Completed += InteractiveTaskDescriptorCompleted;
        }

        /// <summary>
        /// Runs when the descriptor reports completion and detaches every handler Initialize
        /// attached. Later progress or subtask events from that descriptor no longer reach this
        /// view model.
        /// </summary>
        private void InteractiveTaskDescriptorCompleted(object sender, EventArgs e)
        {
            this.interactiveTaskDescriptor.ProgressReported -= OnInteractiveTaskDescriptorProgressReported;
            this.interactiveTaskDescriptor.SubtaskStarted -= OnInteractiveTaskDescriptorSubtaskStarted;
            this.interactiveTaskDescriptor.Completed -= InteractiveTaskDescriptorCompleted;
        }

        private void InitializeSubtasks()
        {
            var subTasks = this.interactiveTaskDescriptor.Subtasks.Select(FromInteractiveTaskDescriptor);
            this.subtasks = new RadObservableCollection<TaskProgressViewModel>(subTasks);

            this.RaisePropertyChanged(() => this.Subtasks);
        }

        /// <summary>
        /// Shows the most recent subtask's identifier and falls back to the task's own. For
        /// example, subtasks "Download" then "Extract" yield "Extract", and no subtasks yield the
        /// task identifier.
        /// </summary>
        private void InitializeCurrentSubtaskName()
        {
            this.CurrentSubtaskName = this.interactiveTaskDescriptor.Subtasks.LastOrDefault() != null
                ? this.interactiveTaskDescriptor.Subtasks.LastOrDefault().Identifier
                : this.interactiveTaskDescriptor.Identifier;
        }

        /// <summary>
        /// The posted work updates the current name and appends a child view model. That child
        /// builds its own subtree and subscribes to the new descriptor.
        /// </summary>
        private void OnInteractiveTaskDescriptorSubtaskStarted(object sender, EventArgs<IInteractiveTaskDescriptor> e)
        {
            this.lazySynchronizationContext.Value.Post(() =>
            {
                this.CurrentSubtaskName = e.Value.Identifier;

                var newTask = FromInteractiveTaskDescriptor(e.Value);
                this.subtasks.Add(newTask);
            });
        }

        private void OnInteractiveTaskDescriptorProgressReported(object sender, EventArgs<Percentage> e)
        {
            // Percentage is converted to double. The Progress setter raises PropertyChanged only
            // when the value actually differs.
            this.lazySynchronizationContext.Value.Post(() => { this.Progress = (double)e.Value; });
        }

        public bool HasSubTasks
        {
            get
            {
                return this.Subtasks.Any();
            }
        }

        public double? Progress
        {
            get
            {
                return this.progress;
            }
            set
            {
                if (this.progress != value)
                {
                    this.progress = value;
                    this.RaisePropertyChanged(() => this.Progress);
                }
            }
        }
    }
}
