/*
 * Checks out a batch of files through the source control of the environment exposed by the
 * ISelnoRex import, skipping files that do not exist or are not under source control. Errors are
 * logged rather than thrown, so a bad path or a failed checkout does not stop the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof(ISourceControlService))]
    sealed class SourceControlService : ISourceControlService
    {
        [Import]
        public ISelnoRex Package { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public void BulkCheckoutSafe(IEnumerable<string> filesToCheckout)
        {
            var sourceControl = Package.DTE.SourceControl;

            // Without source control or a file list there is nothing to do.
            if (sourceControl == null || filesToCheckout == null)
            {
                return;
            }

            // A set, so a file listed twice is checked out once.
            var validSoureceControlItems = new HashSet<string>();

            foreach (var file in filesToCheckout)
            {
                try
                {
                    if (File.Exists(file) && sourceControl.IsItemUnderSCC(file))
                    {
                        validSoureceControlItems.Add(file);
                    }
                }
                catch (Exception ex)
                {
                    //Log any unexpected exceptions and continue
                    Logger.LogException(ex);
                }
            }

            // CheckOutItems is called only when at least one file qualified, and once for the
            // whole batch.
            if (validSoureceControlItems.Any())
            {
                try
                {
                    var itemsArray = validSoureceControlItems.Cast<object>().ToArray();
                    sourceControl.CheckOutItems(ref itemsArray); //The only way to add an item from an IEnumerable<string> is to Cast<object>
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
        }
    }
}
