/*
 * Defines the general-purpose identity purpose under the identifier "Generic".
 */
namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Security;
    using Telerik.BlackDragon.Common.Data.IdentityStoreService;

    /// <summary>
    /// It is exported under the ICryptographicIdentityPurpose contract rather than its own type, so
    /// importers of that contract receive it.
    /// </summary>
    [Export(typeof(ICryptographicIdentityPurpose))]
    public class GenericPurpose : CryptographicIdentityPurposeBase
    {
        public const string Identifier = "Generic";
        
        public GenericPurpose()
            : base(Identifier)
        {
        }

        public override string ImageUri
        {
            get
            {
                // This is a pack-style component URI pointing to an image resource inside the
                // named assembly.
                return "/Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore;component/Resources/CryptographicIdentity.png";
            }
        }
    }
}
