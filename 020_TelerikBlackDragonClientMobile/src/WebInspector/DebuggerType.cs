/*
 * Selects which debugger a remote debugging session starts with: integrated or web inspector.
 */
namespace Telerik.BlackDragon.Client.Mobile.WebInspector
{
    public enum DebuggerType
    {
        Integrated,
        WebInspector
    }
}
