/*
 * Tests the item-template engine. A zip package holding a template manifest and two item files is
 * built in memory and expanded next to a target file. Parameters are replaced only in the item
 * marked for replacement. Separate tests cover $if$ conditions and the conversion of text into
 * safe project, type and app-identifier names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SharpCompress.Archives.Zip;
using SharpCompress.Common;
using SharpCompress.Writers;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Templating;
using Xunit;

namespace Telerik.BlackDragon.Tests.Common
{
    public class TemplateTests
    {
        /// <summary>
        /// Only page.js has ReplaceParameters set. Both target names come from $fileinputname$, and
        /// $greeting$ is a custom parameter whose value is "Hello".
        /// </summary>
        private const string Manifest =
            "<VSTemplate Version=\"3.0.0\" Type=\"Item\" xmlns=\"http://schemas.microsoft.com/developer/vstemplate/2005\">" +
            "<TemplateData><Name>Page</Name><Description>A page</Description></TemplateData>" +
            "<TemplateContent>" +
            "<ProjectItem ReplaceParameters=\"true\" TargetFileName=\"$fileinputname$.js\">page.js</ProjectItem>" +
            "<ProjectItem TargetFileName=\"$fileinputname$.css\">page.css</ProjectItem>" +
            "<CustomParameters><CustomParameter Name=\"$greeting$\" Value=\"Hello\"/></CustomParameters>" +
            "</TemplateContent></VSTemplate>";

        /// <summary>
        /// Builds the zip with Deflate and returns its bytes before the archive and the stream are
        /// disposed. The true flag gives each entry's source stream to the archive to close.
        /// </summary>
        private static byte[] CreatePackage(string pageText)
        {
            using (var archive = ZipArchive.Create())
            using (var output = new MemoryStream())
            {
                archive.AddEntry("Page.vstemplate", new MemoryStream(Encoding.UTF8.GetBytes(Manifest)), true);
                archive.AddEntry("page.js", new MemoryStream(Encoding.UTF8.GetBytes(pageText)), true);
                archive.AddEntry("page.css", new MemoryStream(Encoding.UTF8.GetBytes("/* $safeitemname$ */")), true);
                archive.SaveTo(output, new WriterOptions(CompressionType.Deflate));
                return output.ToArray();
            }
        }

        [Fact]
        public void ExpandsAnItemTemplateBesideTheItem()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var package = CreatePackage(
                "// $greeting$ $safeitemname$ in $projectname$ by $author$\n" +
                "$if$ ($projectname$ == My App)first\n$else$other\n$endif$end");
            // "page" and the extra "author" value are passed to the template; "author" fills
            // $author$ below.
            var data = new ItemTemplateExpansionData("page", new Dictionary<string, string> { { "author", "Ann" } });

            // The target "main view.js" gives "main view" as the file input name and "main_view"
            // as the safe item name. $projectname$ keeps the raw "My App", so the $if$ is true and
            // only "first\n" is kept before "end".
            using (var template = new ItemTemplate(package, "My App", Path.Combine(folder, "main view.js"), data))
            {
                template.Expand();
            }

            Assert.Equal("// Hello main_view in My App by Ann\nfirst\nend", File.ReadAllText(Path.Combine(folder, "main view.js")));
            // page.css had no ReplaceParameters, so its placeholder stays literal; only its file
            // name is derived.
            Assert.Equal("/* $safeitemname$ */", File.ReadAllText(Path.Combine(folder, "main view.css")));
        }

        [Fact]
        public void ConditionsCompareOrdinallyAndOnlyEqualityDecides()
        {
            var arguments = new[] { new TemplateArgument("type", "Web") };

            // Comparison is ordinal, so "Web" == "web" is false and the $else$ branch "b" wins,
            // while != gives "a". A false condition with no $else$ yields an empty string. An
            // operator other than == or != leaves the block in place with only the parameter
            // replaced.
            Assert.Equal("b", TemplateParser.Parse("$if$ ($type$ == web)a$else$b$endif$", arguments));
            Assert.Equal("a", TemplateParser.Parse("$if$ ($type$ != web)a$endif$", arguments));
            Assert.Equal(string.Empty, TemplateParser.Parse("$if$ ($type$ == x)a$endif$", arguments));
            Assert.Equal("$if$ (Web > A)a$endif$", TemplateParser.Parse("$if$ ($type$ > A)a$endif$", arguments));
        }

        [Fact]
        public void SafeNamesEscapeWhatCannotStartOrStandInAName()
        {
            // Each dot-separated part that starts with a digit gets a leading underscore, and a
            // space becomes an underscore. ".cs" becomes "_", and "_1app" becomes "the1app".
            Assert.Equal("_1a._2b", TemplateHelper.ConvertToSafeProjectName("1a.2b"));
            Assert.Equal("My_App", TemplateHelper.ConvertToSafeProjectName("My App"));
            Assert.Equal("_", TemplateHelper.ConvertToSafeTypeName(".cs"));
            Assert.Equal("the1app", TemplateHelper.ConvertToSafeAppIdentifierName("_1app"));
        }
    }
}
