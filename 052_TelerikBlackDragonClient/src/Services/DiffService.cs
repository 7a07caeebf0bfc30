/*
 * Opens Visual Studio comparison windows for pairs of files and remembers each window frame it
 * opened, so they can later be closed together. DiffFiles gets the difference service through
 * Package, builds labels and a caption, opens the window and records the returned frame.
 * CloseAllActiveDiffViews closes every recorded frame and then forgets them all. DiffFiles does
 * nothing when the service is unavailable.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof(IDiffService))]
    public class DiffService : IDiffService
    {
        /// <summary>
        /// Frames opened by DiffFiles and not yet closed by CloseAllActiveDiffViews; only non-null
        /// frames are added.
        /// </summary>
        private readonly IList<IVsWindowFrame> activeDiffViews = new List<IVsWindowFrame>();

        [Import]
        public ISelnoRex Package
        {
            get;
            set;
        }

        public bool CanDiff
        {
            get
            {
                return true;
            }
        }

        public void DiffFiles(string leftFilePath, string rightFilePath, string leftLabel, string rightLabel)
        {
            var vsDifferenceService = this.Package.GetService<IVsDifferenceService, SVsDifferenceService>();
            if (vsDifferenceService != null)
            {
                // A null label falls back to the file name, so C:\src\a.cs gives a.cs and the
                // caption becomes a.cs <-> b.cs.
                leftLabel = leftLabel ?? System.IO.Path.GetFileName(leftFilePath);
                rightLabel = rightLabel ?? System.IO.Path.GetFileName(rightFilePath);
                var views = string.Format("{0} <-> {1}", leftLabel, rightLabel);

                // The right file is marked temporary, and a single combined view is preferred over
                // two side-by-side panes (VSDIFFOPT_PreferSingleView, 0x40, which the served SDK's enum does not name).
                var vsDiffOption = __VSDIFFSERVICEOPTIONS.VSDIFFOPT_RightFileIsTemporary 
                    | (__VSDIFFSERVICEOPTIONS)0x40;

                // The combined caption serves as the window caption, tooltip and inline label; the
                // roles argument is empty.
                var vsDifferenceView = vsDifferenceService.OpenComparisonWindow2(
                    leftFilePath,
                    rightFilePath, 
                    views,
                    views,
                    leftLabel,
                    rightLabel, 
                    views, 
                    string.Empty, 
                    (uint)vsDiffOption);

                if (vsDifferenceView != null)
                {
                    this.activeDiffViews.Add(vsDifferenceView);
                }
            }
        }

        public void CloseAllActiveDiffViews()
        {
            // Iterates a snapshot so the list is not enumerated while frames close, then empties
            // the list.
            var diffViewsCopy = this.activeDiffViews.ToArray();
            diffViewsCopy.ForEach(view => 
            {
                view.CloseFrame(0x10100u);
            });

            this.activeDiffViews.Clear();
        }
    }
}
