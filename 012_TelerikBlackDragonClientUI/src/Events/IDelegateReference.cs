/*
 * Gives access to a delegate through a single Target property.
 */
using System;

namespace Telerik.BlackDragon.Client.UI.Events {
	public interface IDelegateReference {
            Delegate Target { get; }
        }
}
