/*
 * A journal entry identified by a settable Uri.
 */
using System;

namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface IRegionNavigationJournalEntry
    {
        Uri Uri { get; set; }
    }
}
