namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Mobile plugin command identifiers.
    /// </summary>
    public static class MobileCommandIdentifiers
    {
        /// <summary>
        /// The project properties command identifier.
        /// </summary>
        public const string ProjectPropertiesCommand = "ProjectProperties";

        /// <summary>
        /// The publish command identifier.
        /// </summary>
        public const string ShowPublishDialogCommand = "ShowPublishDialog";

        /// <summary>
        /// The live patch command identifier.
        /// </summary>
        public const string ShowLivePatchDialogCommand = "ShowLivePatchDialog";

        /// <summary>
        /// Command group identifiers, kept apart from the single command identifiers above.
        /// </summary>
        public const string EditMobileConfigurationCommandGroup = "EditMobileConfiguration";

        public const string PublishContextMenuCommandGroup = "PublishContextMenu";
    }
}
