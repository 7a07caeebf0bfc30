using System.Configuration;
using System.IO;
using Telerik.BlackDragon.Common.Everlive.Configuration;
using Xunit;

namespace Telerik.BlackDragon.Tests.Common
{
    public class EverliveSectionTests
    {
        private static EverliveSection Load(string sectionXml)
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".config");
            File.WriteAllText(path,
                "<?xml version=\"1.0\"?><configuration><configSections>" +
                "<section name=\"everlive\" type=\"" + typeof(EverliveSection).AssemblyQualifiedName + "\"/>" +
                "</configSections>" + sectionXml + "</configuration>");
            var map = new ExeConfigurationFileMap { ExeConfigFilename = path };
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            return (EverliveSection)configuration.GetSection("everlive");
        }

        [Fact]
        public void ReadsTheServiceFromTheConfigurationFile()
        {
            IEverliveSection section = Load(
                "<everlive><service serviceHost=\"api.example.test\" serviceSchema=\"https\" apiVersion=\"1\"/></everlive>");

            Assert.Equal("api.example.test", section.ServiceElement.ServiceHost);
            Assert.Equal(1, section.ServiceElement.ApiVersion);
            Assert.True(((ServiceElement)section.ServiceElement).UseHttps());
            Assert.False(((ServiceElement)section.ServiceElement).UseHttp());
        }

        [Fact]
        public void AnApiVersionOutsideAByteFailsToLoad()
        {
            Assert.ThrowsAny<ConfigurationErrorsException>(() => Load(
                "<everlive><service serviceHost=\"h\" serviceSchema=\"http\" apiVersion=\"300\"/></everlive>").ServiceElement.ApiVersion);
        }
    }
}
