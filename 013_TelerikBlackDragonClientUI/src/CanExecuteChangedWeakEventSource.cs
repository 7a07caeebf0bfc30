/*
 * Relays CommandBase.CanExecuteChanged to this object's own subscribers. It creates a weak event
 * listener per command, which forwards each event with the command as sender. Subscribing to this
 * object's event needs no lock.
 */
using System;
using System.Threading;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.UI.WeakEvents;

namespace Telerik.BlackDragon.Client.UI
{
	public class CanExecuteChangedWeakEventSource : WeakEventSourceBase<CommandBase>
	{
		private EventHandler canExecuteChanged;

		public event EventHandler CanExecuteChanged
		{
			add
			{
				EventHandler originalValue;
				EventHandler newValue;

				// Compare-and-swap loop: if another thread changed the field between the read and
				// the exchange, the combine is retried on the fresh value, so no concurrent
				// subscription is lost.
				do
				{
					originalValue = canExecuteChanged;
					newValue = (EventHandler)Delegate.Combine(originalValue, value);
				} while (originalValue != Interlocked.CompareExchange(ref canExecuteChanged, newValue, originalValue));
			}
			remove
			{
				EventHandler originalValue;
				EventHandler newValue;

				do
				{
					originalValue = canExecuteChanged;
					newValue = (EventHandler)Delegate.Remove(originalValue, value);
				} while (originalValue != Interlocked.CompareExchange(ref canExecuteChanged, newValue, originalValue));
			}
		}

		protected override IDetachableWeakEventListener CreateWeakEventListener(CommandBase eventObject)
		{
			var weakListener = new WeakEventListener<CanExecuteChangedWeakEventSource, CommandBase, EventArgs>(this, eventObject);
			weakListener.OnDetachAction = OnDetachAction;
			weakListener.OnEventAction = OnEventAction;
			// The command holds the listener's handler, not this source. OnDetachAction later
			// removes that same handler.
			eventObject.CanExecuteChanged += weakListener.OnEvent;
			return weakListener;
		}

		private static void OnDetachAction(WeakEventListener<CanExecuteChangedWeakEventSource, CommandBase, EventArgs> listener, CommandBase source)
		{
			source.CanExecuteChanged -= listener.OnEvent;
		}

		private static void OnEventAction(CanExecuteChangedWeakEventSource instance, object source, EventArgs e)
		{
			if (instance.canExecuteChanged != null)
			{
				// Passes the original command as sender rather than this source.
				instance.canExecuteChanged(source, e);
			}
		}
	}
}
