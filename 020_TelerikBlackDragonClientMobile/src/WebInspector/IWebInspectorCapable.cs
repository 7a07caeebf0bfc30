/*
 * Reports whether a web inspector exists and exposes it.
 */
namespace Telerik.BlackDragon.Client.Mobile.WebInspector
{
    public interface IWebInspectorCapable
    {
        bool HasWebInspector { get; }

        IWebInspector WebInspector { get; }
    }
}
