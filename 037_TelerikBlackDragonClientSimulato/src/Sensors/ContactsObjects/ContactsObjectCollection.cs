/*
 * A list of searchable items that matches when any item matches the filter, so an empty collection
 * never matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects
{
    public class ContactsObjectCollection<T> : List<T>, ISearchableContactsObject
        where T : ISearchableContactsObject
    {
        public bool Match(string searchFilter)
        {
            return this.Any(x => x.Match(searchFilter));
        }
    }
}
