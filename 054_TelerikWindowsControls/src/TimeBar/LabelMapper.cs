using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.TimeBar
{
    internal static class LabelMapper
    {
        #region Public methods

        /// <summary>
        /// Maps the <see cref="PeriodSpan.Label"/> property with the given <paramref name="formatter"/> function.
        /// </summary>
        /// <param name="periods">The periods to map.</param>
        /// <param name="formatter">The formatter to use.</param>
        public static void MapLabels(IEnumerable<PeriodSpan> periods, Func<DateTime, string> formatter)
        {
            // Each label is derived only from its period's start date, and any existing label is
            // overwritten.
            foreach (var item in periods)
            {
                item.Label = formatter(item.StartDate);
            }
        }

        #endregion
    }
}
