/*
 * Pairs a display title with a predicate that decides which repositories belong under it.
 */
namespace Telerik.BlackDragon.Client.Modules.VersionControl
{
    using System;
    using Github.Api.Models;
    
    public class RepositoriesCategory
    {
        public Func<Repository, bool> Filter { get; set; }

        public string Title { get; set; }
    }
}
