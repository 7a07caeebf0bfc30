/*
 * Holds the TypeRegistration list and raises TypeRegistered for each new registration;
 * SolutionSettingsServiceBase reads the list and subscribes to the event.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Settings
{
	public interface ISettingsTypeRegistry
	{
		event EventHandler<EventArgs<TypeRegistration>> TypeRegistered;

		IEnumerable<TypeRegistration> RegisteredTypes { get; }

		void RegisterType(TypeRegistration registration);
	}
}
