namespace Telerik.BlackDragon.Common.Data.TapService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A workspace of an account on the platform.
    /// </summary>
    [DataContract]
    public class TapWorkspaceData
    {
    }
}
