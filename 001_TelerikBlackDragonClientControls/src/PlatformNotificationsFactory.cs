/*
 * Defines a frame control element for IPlatformNotifications and a MEF-exported factory for it,
 * which gets its ISelnoRex through constructor injection.
 */
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Controls
{
	public class PlatformNotificationsElement : FrameControlElement<IPlatformNotifications>
	{
		public PlatformNotificationsElement()
        {
            
        }
	}

	[Export]
	public class PlatformNotificationsFactory : FrameControlFactory<PlatformNotificationsElement>
	{
		[ImportingConstructor]
		public PlatformNotificationsFactory(ISelnoRex selnoRex)
			: base("65eb0b1d-a6a3-4026-9a09-d0fb276cf331", 100u, selnoRex)
		{
            
		}
	}
}
