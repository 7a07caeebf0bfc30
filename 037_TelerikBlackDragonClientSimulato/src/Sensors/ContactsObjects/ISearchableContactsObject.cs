/*
 * Lets a contacts object report whether it matches a search filter string.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects
{
    public interface ISearchableContactsObject
    {
        bool Match(string searchFilter);
    }
}
