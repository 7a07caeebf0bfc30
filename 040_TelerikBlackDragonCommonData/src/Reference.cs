/*
 * A name and path pair, both plain strings.
 */
namespace Telerik.BlackDragon.Common.Data
{
    public class Reference
    {
        public string Name { get; set; }

        public string Path { get; set; }
    }
}
