/*
 * Raises ExpandNavigatorStateCompleted with empty arguments whenever asked, and is exported
 * through MEF under its interface.
 */
using System;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.UI.Services
{
	[Export(typeof(IExpandNavigatorStateService))]
	public class ExpandNavigatorStateService : IExpandNavigatorStateService
	{
	    public event EventHandler ExpandNavigatorStateCompleted;

	    public void RaiseExpandNavigatorStateCompleted()
	    {
	        // Copying to a local keeps the handler from turning null if the last subscriber leaves
	        // between the check and the call.
	        EventHandler ev = this.ExpandNavigatorStateCompleted;
	        if (ev != null)
	        {
	            ev(this, EventArgs.Empty);
	        }
	    }
	}
}
