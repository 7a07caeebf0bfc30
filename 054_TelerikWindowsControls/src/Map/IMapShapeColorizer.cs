/*
 * Contract for colorizing map shapes by an extended property name. Prepare and Colorize each take
 * the whole shape sequence, and SetColor handles a single item. IsPrepared and ResetOnItemsChanged
 * are settable flags, UsageMode is read-only, and two events signal completed preparation and
 * legend updates.
 */
using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Map
{
    public interface IMapShapeColorizer
    {
        event EventHandler<ShapeColorizerEventArgs> PrepareCompleted;

        event EventHandler UpdateLegend;

        string ExtendedPropertyName
        {
            get;
            set;
        }

        bool IsPrepared
        {
            get;
            set;
        }

        bool ResetOnItemsChanged
        {
            get;
            set;
        }

        ColorizerUsageMode UsageMode
        {
            get;
        }

        void Colorize(IEnumerable<object> shapes);

        void Prepare(IEnumerable<object> shapes);

        void SetColor(IExtendedData item);
    }
}
