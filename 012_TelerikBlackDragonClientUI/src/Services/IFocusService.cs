/*
 * A pair of calls that begin and end a focus scope.
 */
namespace Telerik.BlackDragon.Client.UI.Services
{
    public interface IFocusService
    {
        void BeginFocusScope();

        void EndFocusScope();
    }
}
