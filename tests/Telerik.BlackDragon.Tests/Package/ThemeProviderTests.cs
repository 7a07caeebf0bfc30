/*
 * Checks that the version-filtering catalog keeps exactly one of two color provider types for a
 * given IDE version. A fake DTE reports the version and is handed to VSEnvironment, then the
 * catalog's surviving parts are reduced to their assembly names for comparison.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.ReflectionModel;
using System.Linq;
using System.Reflection;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// ThemeController takes exactly one IColorProvider: the package's (Visual Studio 2012) and 052's (2013 and
    /// later) must never be composed together.
    /// </summary>
    public class ThemeProviderTests
    {
        private static string[] ColorProvidersFor(string ideVersion)
        {
            // The fake answers the Version getter with the given string and every other call with
            // "Community".
            var dte = Answers<EnvDTE.DTE>.With(call => call.MethodName == "get_Version" ? ideVersion : "Community");
            // Initialize is private, so it is invoked by reflection, and it runs before Parts is
            // read below.
            typeof(VSEnvironment).GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { dte });

            // The two types come from different assemblies, so each result names its provider by
            // assembly.
            var providers = new TypeCatalog(
                typeof(VSVersionFilteringCatalog).Assembly.GetType("Telerik.BlackDragon.Client.Services.ColorProvider", true),
                Assembly.Load("Telerik.BlackDragon.VisualStudio.11Plus.Integration").GetType("Telerik.BlackDragon.Client.ColorProvider", true));
            // Both export IColorProvider; only the version filter decides which one the container gets.
            return new VSVersionFilteringCatalog(providers).Parts
                .Select(part => ReflectionModelServices.GetPartType(part).Value.Assembly.GetName().Name)
                .ToArray();
        }

        [Fact]
        public void OneColorProviderIsComposedForEachIdeVersion()
        {
            // Version "11.0" keeps only the package's own provider.
            Assert.Equal(new[] { "Telerik.BlackDragon.SelnoRex" }, ColorProvidersFor("11.0"));
            // Version "14.0" keeps only the integration assembly's provider.
            Assert.Equal(new[] { "Telerik.BlackDragon.VisualStudio.11Plus.Integration" }, ColorProvidersFor("14.0"));
        }
    }
}
