/*
 * A one-way binding converter that casts the bound value to string and formats it with
 * RepositoryHelper.ConvertRepositoryName using the binding's culture. A non-string value makes the
 * cast throw, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Telerik.BlackDragon.Client.Modules.VersionControl.Helpers;

namespace Telerik.BlackDragon.Client.Modules.VersionControl.Converters
{
	public class SampleRepositoryNameConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return RepositoryHelper.ConvertRepositoryName((string)value, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
