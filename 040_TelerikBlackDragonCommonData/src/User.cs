/*
 * User type whose IsAuthenticated always returns true.
 */
namespace Telerik.BlackDragon.Common.Data
{
    public class User : UserBase
    {
        public override bool IsAuthenticated
        {
            get { return true; }
        }
    }
}
