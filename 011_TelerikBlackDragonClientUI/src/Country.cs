/*
 * Plain data holder with two settable string properties, Name and Code.
 */
using System.ComponentModel.DataAnnotations;

namespace Telerik.BlackDragon.Client.UI
{
    public class Country
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
