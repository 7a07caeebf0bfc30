/*
 * Two client kinds, with Web as zero and Desktop as one.
 */
namespace Telerik.BlackDragon.Common.Data
{
    public enum ClientType
    {
        Web,
        Desktop
    }
}
