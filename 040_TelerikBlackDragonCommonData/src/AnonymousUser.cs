/*
 * Represents a user who is never authenticated, named "Anonymous User".
 */
namespace Telerik.BlackDragon.Common.Data
{
	public class AnonymousUser : UserBase
	{
		public AnonymousUser()
		{
			UserName = "Anonymous User";
		}

		public override bool IsAuthenticated
		{
			get { return false; }
		}
	}
}
