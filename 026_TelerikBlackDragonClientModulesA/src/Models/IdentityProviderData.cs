namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Models
{
    /// <summary>
    /// Represents a custom identity provider, data model.
    /// The instances of this model are created based on the response instances returned by the Identity service.
    /// </summary>
    public class IdentityProviderData
    {
        /// <summary>
        /// Gets or sets the identity provider name identifier
        /// </summary>
        /// <value>
        /// The name identifier.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the identity provider display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the identity provider login URL.
        /// </summary>
        /// <value>
        /// The login URL.
        /// </value>
        public string LoginUrl { get; set; }

        /// <summary>
        /// Gets or sets the identity provider logo image URL.
        /// </summary>
        public string ImageUrl { get; set; }

        /// <summary>
        /// Gets or sets the identity provider associated email address suffixes.
        /// </summary>
        public string[] EmailAddressSuffixes { get; set; }
    }
}
