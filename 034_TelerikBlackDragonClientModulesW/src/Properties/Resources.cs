namespace Telerik.BlackDragon.Client.Modules.WebBrowser.Properties
{
    using System.IO;

    /// <summary>
    /// The files this module embeds for its own use.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The round cursor that stands for a finger while the browser emulates a touch screen.
        /// </summary>
        internal static byte[] TouchCursor
        {
            get { return ReadResource("TouchCursor.cur"); }
        }

        private static byte[] ReadResource(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream(name))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
