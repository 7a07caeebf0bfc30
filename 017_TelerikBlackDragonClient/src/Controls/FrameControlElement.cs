/*
 * Base WPF content control whose content is resolved by type from the service locator when it is
 * constructed. HitTest returns 1 unless a subclass overrides it.
 */
using System.Windows;
using System.Windows.Controls;

using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.Controls
{
    public abstract class FrameControlElement<TContent> : ContentControl
    {
        protected FrameControlElement()
        {
            this.Content = ServiceLocator.Current.GetInstance<TContent>();
        }

        public virtual int HitTest(Point point)
        {
            return 1;
        }
    }
}
