#region Usings

using System;
using Telerik.BlackDragon.Common;

#endregion Usings

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Represents a progress indicator that applies a given conversion delegate to the reported value.
    /// </summary>
    internal class ProgressAdapter<TIn, TOut> : IProgress<TIn>
    {
        #region Constructors

        /// <summary>
        /// Constructs a new <see cref="ProgressAdapter{TIn,TOut}"/> instance.
        /// </summary>
        public ProgressAdapter(IProgress<TOut> progress, Func<TIn, TOut> adapter)
        {
            // Checked at construction, so Report never calls a null target or converter.
            Argument.MustNotBeNull(progress, "progress");
            Argument.MustNotBeNull(adapter, "adapter");

            this.progress = progress;
            this.adapter = adapter;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Asynchronously reports a progress update.
        /// </summary>
        public void Report(TIn value)
        {
            // Conversion and forwarding run synchronously inside Report. Exceptions from the
            // converter or the target reach the caller.
            TOut convertedValue = adapter(value);
            progress.Report(convertedValue);
        }

        #endregion Methods

        #region Fields

        private readonly IProgress<TOut> progress;
        private readonly Func<TIn, TOut> adapter;

        #endregion Fields

    }
}
