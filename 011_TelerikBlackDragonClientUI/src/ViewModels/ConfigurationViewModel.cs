/*
 * Turns configuration strings into name/value view models, using invariant-culture casing so the
 * output does not depend on the current culture.
 */
namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public class ConfigurationViewModel : NameValueViewModelBase<string, string>
    {
        public static IEnumerable<ConfigurationViewModel> CreateFrom(IEnumerable<string> configurations)
        {
            return configurations.Select(CreateFrom).ToArray();
        }

        public static ConfigurationViewModel CreateFrom(string configuration)
        {
            var textInfo = CultureInfo.InvariantCulture.TextInfo;

            // For example, "release" gives Name "Release" and Value "release"; an all-caps "DEBUG"
            // keeps Name "DEBUG", because invariant ToTitleCase leaves all-uppercase words
            // unchanged.
            return new ConfigurationViewModel()
                   {
                       Name = textInfo.ToTitleCase(configuration),
                       Value = textInfo.ToLower(configuration)
                   };
        }
    }
}
