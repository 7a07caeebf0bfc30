/*
 * Turns a WP8Device into an emulator: its display name and identifier come from the emulator
 * connection instead of fixed values, IsEmulator is true, and its log receiver is an
 * EmptyLogReceiver.
 */
namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
    using Connectivity;
    using DeviceLog;

    internal class WP8VirtualDevice : WP8Device
    {
        public WP8VirtualDevice(WP8Connection connection)
            : base(connection)
        {
        }

        public override string DisplayName
        {
            get
            {
                return this.Connection.Name;
            }
        }

        public override string Identifier
        {
            get
            {
                return this.Connection.Id;
            }
        }

        public override bool IsEmulator
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Called through the base class's lazy log receiver, so emulators never create a
        /// WP8LogReceiver.
        /// </summary>
        protected override ILogReceiver InitializeLogReceiver()
        {
            return new EmptyLogReceiver();
        }
    }
}
