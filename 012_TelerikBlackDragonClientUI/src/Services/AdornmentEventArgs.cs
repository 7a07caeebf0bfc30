/*
 * Event data that carries a container and one of its adornments. Both are set once in the
 * constructor and exposed read-only.
 */
using System;

namespace Telerik.BlackDragon.Client.UI.Services
{
	public class AdornmentEventArgs<TContainer, TAdornment> : EventArgs
	{
		private readonly TContainer container;
		private readonly TAdornment adornment;

		public TContainer Container
		{
			get
			{
				return this.container;
			}
		}

		public TAdornment Adornment
		{
			get
			{
				return this.adornment;
			}
		}

		public AdornmentEventArgs(TContainer container, TAdornment adornment)
		{
			this.container = container;
			this.adornment = adornment;
		}
	}
}
