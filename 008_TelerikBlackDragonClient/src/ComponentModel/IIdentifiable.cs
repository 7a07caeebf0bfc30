/*
 * Anything that exposes a string Identifier.
 */
namespace Telerik.BlackDragon.Client.ComponentModel
{
    public interface IIdentifiable
    {
        string Identifier { get; }
    }
}
