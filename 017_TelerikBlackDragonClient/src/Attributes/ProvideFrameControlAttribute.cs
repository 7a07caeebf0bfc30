/*
 * Registers a frame control in the Visual Studio registry when the package is registered. The
 * constructor parses the factory and package GUID strings and sets DisplayName to the provider
 * name; named arguments can override DisplayName, sort order and alignment for both normal and
 * full-screen layouts. Register writes one subkey under MainWindowFrameControls, named by the
 * factory GUID, and Unregister deletes that same subkey.
 */
using Microsoft.VisualStudio.Shell;
using System;

using Telerik.BlackDragon.Client.Controls;

namespace Telerik.BlackDragon.Client.Attributes
{
    /// <summary>
    /// AllowMultiple is false, so a class can carry only one of these; a second frame control needs
    /// another class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class ProvideFrameControlAttribute : RegistrationAttribute
    {
        private const string FrameControlsRegistryKey = "MainWindowFrameControls";

        private const string PackageAttributeName = "Package";
        private const string ViewFactoryAttributeName = @"ViewFactory";
        private const string ViewIdAttributeName = @"ViewId";

        private const string DisplayNameAttributeName = "DisplayName";
        private const string SortAttributeName = "Sort";
        private const string AlignmentAttributeName = "Alignment";
        private const string FullScreenSortAttributeName = "FullScreenSort";
        private const string FullScreenAlignmentAttributeName = "FullScreenAlignment";

        /// <summary>
        /// new Guid throws FormatException if either GUID string is malformed, so a bad argument
        /// fails when the attribute is read, not later in Register.
        /// </summary>
        public ProvideFrameControlAttribute(string viewFactory, string providerName, string package, uint viewId)
        {
            this.ViewFactory = new Guid(viewFactory);

            this.ProviderName = providerName;
            this.DisplayName = providerName;

            this.Package = new Guid(package);
            this.ViewId = viewId;
        }

        public string ProviderName { get; private set; }
        public Guid Package { get; private set; }

        public Guid ViewFactory { get; private set; }
        public uint ViewId { get; private set; }

        public string DisplayName { get; set; }

        public uint Sort { get; set; }
        public FrameControlAlignment Alignment { get; set; }

        public uint FullScreenSort { get; set; }
        public FrameControlAlignment FullScreenAlignment { get; set; }

        public override void Register(RegistrationContext registrationContext)
        {
            using (Key frameControls = registrationContext.CreateKey(FrameControlsRegistryKey))
            {
                // The "B" format gives the braced form {xxxxxxxx-xxxx-...}. Unregister rebuilds
                // the name with {1:B}, so both must keep the same format or the delete will miss
                // the key.
                var factoryKeyName = ViewFactory.ToString("B");

                using (Key factory = frameControls.CreateSubkey(factoryKeyName))
                {
                    // An empty value name writes the key's default value, which holds the provider
                    // name here.
                    factory.SetValue(string.Empty, ProviderName);
                    factory.SetValue(PackageAttributeName, Package);
                    factory.SetValue(ViewFactoryAttributeName, this.ViewFactory);
                    factory.SetValue(ViewIdAttributeName, this.ViewId);

                    // DisplayName is written separately from the default value because a named
                    // argument may have changed it from ProviderName.
                    factory.SetValue(DisplayNameAttributeName, DisplayName);
                    factory.SetValue(SortAttributeName, Sort);
                    factory.SetValue(AlignmentAttributeName, Alignment);
                    factory.SetValue(FullScreenSortAttributeName, FullScreenSort);
                    factory.SetValue(FullScreenAlignmentAttributeName, FullScreenAlignment);
                }
            }
        }

        public override void Unregister(RegistrationContext registrationContext)
        {
            // For example, this produces "MainWindowFrameControls\{guid}", the same path that
            // CreateKey followed by CreateSubkey built in Register.
            string subKeyName = string.Format("{0}\\{1:B}", FrameControlsRegistryKey, this.ViewFactory);

            // The registration context will create the key 'subkeyName' relative to the root (hive) of the context. The hive
            // path provided is the same path used in the write protion above. 
            registrationContext.RemoveKey(subKeyName);
        }
    }
}
