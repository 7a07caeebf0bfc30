/*
 * Name/value view model with string name and value; the one-argument constructor leaves the value
 * null.
 */
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
	public class VariableViewModel : NameValueViewModelBase<string, string>
	{
		public VariableViewModel(string name)
			: this(name, null)
		{
		}

		public VariableViewModel(string name, string value)
		{
			Name = name;
			Value = value;
		}
	}
}
