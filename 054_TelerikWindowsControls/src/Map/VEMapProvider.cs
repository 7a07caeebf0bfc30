/*
 * Keeps an obsolete provider name working by passing mode, label flag and application id straight
 * to BingMapProvider.
 */
using System;

namespace Telerik.Windows.Controls.Map
{
    public class VEMapProvider : BingMapProvider
    {
        [Obsolete("VEMapProvider class is now obsolete. Use BingMapProvider class instead.")]
        public VEMapProvider(MapMode mode, bool labelVisible, string applicationId)
            : base(mode, labelVisible, applicationId)
        {
        }
    }
}
