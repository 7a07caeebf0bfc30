/*
 * Defines a source of named theme colors as WPF Color values, plus a ColorsChanged event.
 * Consumers of these colors re-read the properties after the event fires, since the values are not
 * passed in the event.
 */
using System;
using System.Windows.Media;

namespace Telerik.BlackDragon.Client
{
    public interface IColorProvider
    {
        event EventHandler ColorsChanged;

        Color AccentColor { get; }
        Color AccentDarkColor { get; }
        Color AccentMainColor { get; }
        Color AlternativeColor { get; }
        Color BasicColor { get; }
        Color ComplementaryColor { get; }
        Color DefaultForegroundColor { get; }
        Color HeaderColor { get; }
        Color MainColor { get; }
        Color MarkerColor { get; }
        Color MouseOverColor { get; }
        Color PrimaryColor { get; }
        Color SelectedColor { get; }
        Color SemiBasicColor { get; }
        Color StrongColor { get; }
        Color ValidationColor { get; }
    }
}
