/*
 * Exposes one event, DocumentOpening, which carries DocumentOpeningEventArgs to subscribers.
 */
using System;

namespace Telerik.BlackDragon.Client.Project
{
	public interface IDocumentItemEventSource
	{
		event EventHandler<DocumentOpeningEventArgs> DocumentOpening;
	}
}
