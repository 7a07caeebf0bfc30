/*
 * Named, titled output pane with settable closability and read-only content.
 */
namespace Telerik.BlackDragon.Client.Services
{
    public interface IOutputTarget
    {
        string Name { get; set; }
        string Title { get; set; }
        bool CanClose { get; set; }
        object Content { get; }
    }
}
