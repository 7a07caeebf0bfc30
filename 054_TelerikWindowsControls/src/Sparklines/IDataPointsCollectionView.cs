/*
 * Covariant, disposable sequence of data points that raises collection and item change
 * notifications and carries settable X and Y value paths.
 */
using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Sparklines
{
    internal interface IDataPointsCollectionView<out T> : System.Collections.Specialized.INotifyCollectionChanged, Telerik.Windows.Data.INotifyItemChanged, IEnumerable<T>, System.Collections.IEnumerable, IDisposable
    {
        string XValuePath { get; set; }

        string YValuePath { get; set; }
    }
}
