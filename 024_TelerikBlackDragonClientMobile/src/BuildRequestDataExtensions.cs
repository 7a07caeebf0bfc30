/*
 * Extension methods that record iOS signing choices in a build request's Properties dictionary
 * under fixed keys, and report whether a provision has been stored. SetProvision writes two keys,
 * but HasProvisionSet checks only the identifier key.
 */
using System.ComponentModel;
using Telerik.BlackDragon.Client.Mobile.iOS;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Common.Data;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class BuildRequestDataExtensions {
    private const string MobileProvisionIdentifierProperty = "MobileProvisionIdentifier";
    private const string CodesigningIdentity = "iOSCodesigningIdentity";
    private const string MobileProvisionName = "MobileProvisionName";

    public static bool HasProvisionSet(this BuildRequestData buildRequest){
        return buildRequest.Properties.ContainsKey(MobileProvisionIdentifierProperty);
    }

    public static void SetProvision(this BuildRequestData buildRequest, Provision provision) {
        buildRequest.Properties[MobileProvisionIdentifierProperty] = provision.Identifier.ToString();
        // Stored next to the identifier, under its own key. HasProvisionSet does not look at this
        // key.
        buildRequest.Properties[MobileProvisionName] = provision.Name.ToString();
	 }

    public static void SetiOSCodesigningIdentity(this BuildRequestData buildRequest, ICryptographicIdentity identity) {
        // The identity's Alias is stored, not the identity object.
        buildRequest.Properties[CodesigningIdentity] = identity.Alias;
    }
}
