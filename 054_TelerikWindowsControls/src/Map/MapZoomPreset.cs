/*
 * Obsolete internal presets whose explicit values rise by four from 2 to 18; no member is zero, so
 * default(MapZoomPreset) matches none.
 */
using System;

namespace Telerik.Windows.Controls.Map
{
    [Obsolete("MapZoomPreset enum is obsolete.")]
    internal enum MapZoomPreset
    {
        WorldLevel = 2,
        StateLevel = 6,
        RegionLevel = 10,
        CityLevel = 14,
        NeighborhoodLevel = 18
    }
}
