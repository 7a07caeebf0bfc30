/*
 * Shows message boxes while collapsing repeat requests for equal data into one box. The dictionary
 * maps each MessageBoxData, compared through its equality, to a completion source. A second call
 * with equal data while the first box is still open gets that source's task instead of opening
 * another box. When the box closes, its result or fault is copied to the source and the entry is
 * removed.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Core;

namespace Telerik.BlackDragon.Client.Services
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IMessageDisplayService))]
    public class MessageDisplayService : IMessageDisplayService
    {
        private readonly ConcurrentDictionary<MessageBoxData, TaskCompletionSource<MessageBoxResult>> messageBoxes = new ConcurrentDictionary<MessageBoxData, TaskCompletionSource<MessageBoxResult>>();

        [Import]
        public IMessageBoxHelper MessageBoxHelper { get; set; }

        public Task<MessageBoxResult> ShowMessage(MessageBoxData messageBoxData)
        {
            // The following https://codereview.stackexchange.com/a/129319 nicely describes the scenario where
            // multiple threads want to execute the same logic for a given key.
            TaskCompletionSource<MessageBoxResult> tcs;
            if(this.messageBoxes.TryGetValue(messageBoxData, out tcs))
            {
                // A duplicate request shares the outcome of the box that is already shown.
                return tcs.Task;
            }

            tcs = new TaskCompletionSource<MessageBoxResult>();
            this.messageBoxes[messageBoxData] = tcs;
            // The first caller receives the continuation task, not tcs.Task. Both complete with
            // the same result.
            return this.MessageBoxHelper
                .Show(messageBoxData)
                .ContinueSynchronouslyWith(t => 
                {
                    if(t.IsFaulted == true)
                    {
                        // On a fault, t.Result in the return line rethrows, so the continuation
                        // task also faults.
                        tcs.SetException(t.Exception);
                    }
                    else
                    {
                        tcs.SetResult(t.Result);
                    }

                    // Removing the entry lets an equal message be shown again later as a new box.
                    this.messageBoxes.Remove(messageBoxData);
                    return t.Result;
                });
        }
    }
}
