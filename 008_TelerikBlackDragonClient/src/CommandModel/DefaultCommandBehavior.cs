/*
 * The values a command group's DefaultBehavior can take: None, First or Sticky.
 */
namespace Telerik.BlackDragon.Client.CommandModel
{
    public enum DefaultCommandBehavior
    {
        None,
        First,
        Sticky
    }
}
