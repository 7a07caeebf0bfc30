/*
 * Output target that also accepts written text and can be cleared.
 */
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IOutputWriter : IOutputTarget
    {
        void Write(string text);
        void Clear();
	}
}
