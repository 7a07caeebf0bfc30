/*
 * A settings container keyed by Type, which also keeps elements with no registered type as unknown
 * objects under their element names. Clone and OverwriteSettings work on whole containers.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Settings
{
	public interface ISettings
    {
		object Get(Type type);

		T Get<T>();

		IEnumerable<T> GetAssignableFrom<T>();

		void Set(Type type, object value);

		bool Contains(Type type);

		void SetUnknown<T>(string elementName, T element);

		void RemoveUnknown(string elementName);

		IEnumerable<KeyValuePair<string, object>> GetAllUnknownObjects();

		ISettings Clone();

		void OverwriteSettings(ISettings settings);
    }
}
