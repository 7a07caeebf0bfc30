using System;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Provides notifications for handled exceptions through traditional events.
    /// </summary>
    [InheritedExport]
    public interface IErrorProvider
    {
        /// <summary>
        /// Occurs when an existing error occurs.
        /// </summary>
        event EventHandler<ErrorEventArgs> ErrorOccured;
    }
}
