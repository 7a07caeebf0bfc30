/*
 * Remembers the keyboard-focused element at BeginFocusScope and refocuses it at EndFocusScope. End
 * throws when nothing was saved: before any Begin, after an earlier End, or when no element had
 * focus at Begin.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;

namespace Telerik.BlackDragon.Client.UI.Services
{
	[Export(typeof(IFocusService))]
	public class FocusService : IFocusService
	{
		private IInputElement focusedElement;

		public void BeginFocusScope()
		{
			this.focusedElement = Keyboard.FocusedElement;
		}

		public void EndFocusScope()
		{
			if (this.focusedElement == null)
			{
				throw new InvalidOperationException("Cannot set focus to previous element");
			}

			this.focusedElement.Focus();
			this.focusedElement = null;
		}
	}
}
