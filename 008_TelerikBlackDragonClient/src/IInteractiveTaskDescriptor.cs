/*
 * A running, cancellable task with optional percentage progress and nested subtasks. Progress is
 * sent with Report and observed through ProgressReported, and subtasks are started with
 * BeginSubtask and observed through SubtaskStarted. Identifier is redeclared here, hiding the
 * IIdentifiable member, so one implicit implementation serves both.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client
{
    public interface IInteractiveTaskDescriptor : IIdentifiable, IDisposable
    {
        CancellationToken CancellationToken { get; }
        bool IsDetailed { get; }
        string Identifier { get; }
        Percentage? Progress { get; }
        IEnumerable<IInteractiveTaskDescriptor> Subtasks { get; }

        event EventHandler Completed;
        event EventHandler<EventArgs<Percentage>> ProgressReported;
        event EventHandler<EventArgs<IInteractiveTaskDescriptor>> SubtaskStarted;

        IInteractiveTaskDescriptor BeginSubtask(string subtaskName);
        void Cancel();
        void Report(Percentage value);
    }
}
