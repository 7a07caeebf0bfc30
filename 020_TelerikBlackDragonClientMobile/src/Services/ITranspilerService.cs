/*
 * Synchronously transpiles JavaScript source text and returns the resulting code.
 */
namespace Telerik.BlackDragon.Client.Mobile.Services
{
    public interface ITranspilerService
    {
        string TranspileJs(string code);
    }
}
