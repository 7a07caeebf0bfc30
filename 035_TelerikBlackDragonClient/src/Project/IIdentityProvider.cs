/*
 * Exposes a read-only Identity value of the generic type T.
 */
namespace Telerik.BlackDragon.Client.Project
{
	public interface IIdentityProvider<T>
	{
		T Identity { get; }
	}
}
