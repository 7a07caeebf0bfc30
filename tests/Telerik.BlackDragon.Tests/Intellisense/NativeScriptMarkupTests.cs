/*
 * Tests the NativeScript markup support. SchemaModelProvider loads the schemas shipped in the
 * Resources folder beside the test assembly, SchemaManager picks one for a project, and
 * HtmlDocumentNavigatorService tells what the caret sits in. ContextAt parses markup with
 * HtmlAgilityPack and places the caret right after the first occurrence of a given text. The
 * binding helper's trimming and closing of bracket styles is tested on its own.
 */
using System.IO;
using System.Linq;
using HtmlAgilityPack;
using Telerik.BlackDragon.Client.Intellisense;
using Telerik.BlackDragon.Client.Intellisense.HtmlNavigation;
using Telerik.BlackDragon.Client.Intellisense.Schema;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.Intellisense
{
    /// <summary>
    /// What {N} markup IntelliSense offers rests on where the caret is in the markup and on the
    /// schema of the app's framework version.
    /// </summary>
    public class NativeScriptMarkupTests
    {
        private class ResourcesService : IResourcesService
        {
            /// <summary>
            /// Schemas are read from the Resources folder under the running assembly's base
            /// directory, so they must be copied there with the build.
            /// </summary>
            public string GetExtensionResourcesFolder()
            {
                return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Resources");
            }
        }

        private static HtmlContext ContextAt(string markup, string caretAfter)
        {
            var document = new HtmlDocument();
            document.LoadHtml(markup);
            // The caret goes just past the first match of caretAfter. The text must occur in the
            // markup, since IndexOf gives -1 otherwise.
            var position = markup.IndexOf(caretAfter) + caretAfter.Length;
            return new HtmlDocumentNavigatorService().GetHtmlContext(document, position);
        }

        [Fact]
        public void SchemaShippedWithTheAssemblyGivesRootsChildrenAndValues()
        {
            var provider = new SchemaModelProvider { ResourcesService = new ResourcesService(), FileSystemHelper = new FileSystemHelper() };
            // With no container, the import callback is called by hand, so the provider loads its
            // schemas after its services are set.
            provider.OnImportsSatisfied();

            // A version without a schema of its own gets the default one.
            var schema = provider.GetSchemaModelOrDefault("9.9.9");
            Assert.Equal(new[] { "Page" }, schema.RootNodes);
            Assert.Contains("StackLayout", schema.AllNodes["Page"].Children);
            // The orientation attribute's allowed values come out in the order vertical,
            // horizontal.
            Assert.Equal(new[] { "vertical", "horizontal" }, schema.AllNodes["StackLayout"].Attributes["orientation"].EnumValues);

            // A boolean attribute offers True and False.
            Assert.Equal(new[] { "True", "False" }, schema.AllNodes["Label"].Attributes["textWrap"].EnumValues);
        }

        [Fact]
        public void AProjectWithoutAFrameworkVersionGetsTheDefaultSchema()
        {
            var provider = new SchemaModelProvider { ResourcesService = new ResourcesService(), FileSystemHelper = new FileSystemHelper() };
            provider.OnImportsSatisfied();
            var metadata = Answers<IProjectMetadata>.Nothing();
            // The project fake hands back the metadata fake only for the Metadata getter and null
            // for every other call, so the project has no framework version to choose a schema by.
            var project = Answers<IWelmelinProject>.With(call => call.MethodName == "get_Metadata" ? metadata : null);

            var schema = new SchemaManager(project, provider).GetSchema();

            // Same, not Equal: the manager returns the provider's very default model object.
            Assert.Same(provider.GetSchemaModelOrDefault("9.9.9"), schema);
        }

        [Fact]
        public void CaretPositionDecidesWhatIsCompleted()
        {
            // [tex is the name of a bound attribute being typed; this one markup serves all four
            // caret positions.
            const string Markup = "<Page>\n  <StackLayout orientation=\"hor\">\n    <Label [tex=\"a\" />\n  </StackLayout>\n</Page>";

            var value = ContextAt(Markup, "orientation=\"ho");
            Assert.Equal(HtmlPositionType.InAttributeValue, value.PositionType);
            Assert.Equal("orientation", value.Attribute.Name);
            // The span covers the whole value hor although the caret sits after ho, so a
            // completion replaces the value entirely.
            Assert.Equal("hor", Markup.Substring(value.Span.Start, value.Span.Length));

            var elementName = ContextAt(Markup, "<Stack");
            Assert.Equal(HtmlPositionType.InElementName, elementName.PositionType);
            // For an element name the span starts at the opening angle bracket.
            Assert.Equal("<StackLayout", Markup.Substring(elementName.Span.Start, elementName.Span.Length));

            // The binding bracket stays out of the span a completion replaces.
            var boundName = ContextAt(Markup, "[te");
            Assert.Equal(HtmlPositionType.InAttributeName, boundName.PositionType);
            Assert.Equal("tex", Markup.Substring(boundName.Span.Start, boundName.Span.Length));

            // The first /> closes the Label, so the caret lands at the start of the next line,
            // inside StackLayout's content.
            var content = ContextAt(Markup, "/>\n");
            Assert.Equal(HtmlPositionType.InContent, content.PositionType);
            Assert.Equal("StackLayout", content.Node.OriginalName);
        }

        [Fact]
        public void BindingStylesAreTrimmedAndClosed()
        {
            // TrimBinding strips both bracket kinds. GetClosingStyle returns the closers still
            // owed by an open style, in reverse order of opening, and nothing for a plain name.
            Assert.Equal("text", AttributeBindingStyleHelper.TrimBinding("[(text)]"));
            Assert.Equal(")]", AttributeBindingStyleHelper.GetClosingStyle("[(text"));
            Assert.Equal("]", AttributeBindingStyleHelper.GetClosingStyle("[text"));
            Assert.Equal(string.Empty, AttributeBindingStyleHelper.GetClosingStyle("text"));
        }
    }
}
