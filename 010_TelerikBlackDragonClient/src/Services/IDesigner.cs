using System;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Represents a designer object.
    /// </summary>
    public interface IDesigner : IDisposable
    {
        /// <summary>
        /// The UI element that represents the designer.
        /// </summary>
        object DesignerElement { get; }
    }
}
