/*
 * Opens a file, optionally at a span, or selects a span in it, and exposes Navigating and
 * Navigated events for listeners.
 */
using System;
using Telerik.BlackDragon.Client.Text;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IDocumentNavigationService
    {
        event EventHandler Navigating;
        event EventHandler Navigated;

        void NavigateTo(FileSystemReference file);

        void NavigateTo(FileSystemReference file, TextSpan span);

        void Select(FileSystemReference file, TextSpan span);
    }
}
