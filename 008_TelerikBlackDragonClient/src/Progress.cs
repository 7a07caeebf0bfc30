#region Usings

using System;

#endregion Usings

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// This class provides default implementation of the IProgress interface, and could be used when a null value is not desired but reporting is not necessary.
    /// </summary>
    public class Progress<T> : IProgress<T>
    {
        #region Fields

        // Provides an instance that does nothing when progress is reported.
        public static readonly Progress<T> None = new Progress<T>();
        #endregion Fields

        #region Methods

        /// <summary>
        /// Discards every value, so callers can report unconditionally instead of checking for
        /// null.
        /// </summary>
        public void Report(T value)
        {
        }

        #endregion Methods
    }
}
