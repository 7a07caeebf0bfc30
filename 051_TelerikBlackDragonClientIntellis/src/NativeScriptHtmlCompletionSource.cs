/*
 * Supplies schema-driven completions for one HTML text buffer. For each request, the whole current
 * snapshot is parsed with HtmlAgilityPack, the navigator service classifies the trigger position,
 * and the schema model from the schema manager supplies the element or attribute names valid
 * there. Any matches are wrapped in a NativeScriptCompletionSet over the context's span. The
 * source remembers the latest session, dismisses it whenever the buffer changes, and unsubscribes
 * from the buffer when disposed.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Telerik.BlackDragon.Client.Intellisense.HtmlNavigation;
using Telerik.BlackDragon.Client.Intellisense.Schema;

namespace Telerik.BlackDragon.Client.Intellisense
{
    public class NativeScriptHtmlCompletionSource : ICompletionSource, IDisposable
    {
        private ITextBuffer textBuffer;
        /// <summary>
        /// The most recent session passed to AugmentCompletionSession; OnTextBufferChanged
        /// dismisses it.
        /// </summary>
        private ICompletionSession completionSession;

        private readonly IHtmlDocumentNavigatorService htmlDocumentNavigatorService;
        private readonly ISchemaManager schemaManager;

        public NativeScriptHtmlCompletionSource(ITextBuffer textBuffer, IHtmlDocumentNavigatorService htmlDocumentNavigatorService, ISchemaManager schemaManager)
        {
            this.textBuffer = textBuffer;
            this.htmlDocumentNavigatorService = htmlDocumentNavigatorService;
            this.schemaManager = schemaManager;
            // The handler is removed in Dispose; until then the buffer's event keeps a reference
            // to this source.
            this.textBuffer.Changed += this.OnTextBufferChanged;
        }

        public void AugmentCompletionSession(ICompletionSession session, IList<CompletionSet> completionSets)
        {
            this.completionSession = session;
            var htmlContext = this.CalculateContext(session);

            var schema = schemaManager.GetSchema();
            var completions = Enumerable.Empty<Completion>();
            // InComment, InElementClosing and Undefined positions match no case here and produce
            // no completions.
            switch (htmlContext.PositionType)
            {
                case HtmlPositionType.InRoot:
                    completions = this.CreateOpenNodeCompletions(schema.RootNodes);
                    break;

                case HtmlPositionType.InContent:
                    // For a caret in text, the context node is already the enclosing element, so
                    // the children valid inside that element are offered.
                    var current = this.GetValidElementsInContext(htmlContext, schema);
                    completions = this.CreateOpenNodeCompletions(current);
                    break;

                case HtmlPositionType.InElementName:
                    var parent = this.GetValidElementsInParentsContext(htmlContext, schema);
                    // The element being named is the parsed node itself, so the candidates are the
                    // children its parent allows, filtered by the partly typed name.
                    var parentChildren = parent.Where(elementName => elementName.StartsWithOrdinalIgnoreCase(htmlContext.Node.OriginalName));
                    completions = this.CreateOpenNodeCompletions(parentChildren);
                    break;

                case HtmlPositionType.InElementTag:
                case HtmlPositionType.InAttributeName:
                case HtmlPositionType.InAttributeValue:
                    completions = this.CreateAttributeCompletions(htmlContext, schema);
                    break;
            }

            // When nothing matches, no set is added and the list passed in is left unchanged.
            if (completions.Any())
            {
                // EdgeInclusive lets the tracked span grow as the user types at either edge.
                var completionSet = new NativeScriptCompletionSet(this.textBuffer
                    .CurrentSnapshot.CreateTrackingSpan(htmlContext.Span, SpanTrackingMode.EdgeInclusive),
                    completions);
                // Index 0 puts this set ahead of any sets already in the list.
                completionSets.Insert(0, completionSet);
            }
        }

        private IEnumerable<Completion> CreateAttributeCompletions(HtmlContext context, SchemaModel schema)
        {
            var completions = Enumerable.Empty<Completion>();

            Telerik.BlackDragon.Client.Intellisense.Schema.Node node;
            // AllNodes uses the default string comparer, so the element name must match the
            // schema's case exactly; an element missing from the schema yields no completions.
            schema.AllNodes.TryGetValue(context.Node.OriginalName, out node);
            if (node != null)
            {
                switch (context.PositionType)
                {
                    case HtmlPositionType.InElementClosing:
                        break;
                    case HtmlPositionType.InElementTag:
                        completions = CreateGeneralCompletions(node.Attributes.Keys);
                        break;
                    case HtmlPositionType.InAttributeName:
                        // The binding brackets are trimmed first, so a partly typed '[(tex' is
                        // compared as 'tex' and can match 'text'.
                        var trimmedName = AttributeBindingStyleHelper.TrimBinding(context.Attribute.OriginalName);
                        var attributes = node.Attributes.Keys.Where(attributeName => attributeName.StartsWithOrdinalIgnoreCase(trimmedName));
                        completions = CreateGeneralCompletions(attributes);
                        break;
                    case HtmlPositionType.InAttributeValue:
                        var name = AttributeBindingStyleHelper.TrimBinding(context.Attribute.OriginalName);

                        AttributeValue validator;
                        if (node.Attributes.TryGetValue(name, out validator))
                        {
                            // The current raw value is the prefix. For an attribute whose
                            // validator type is BooleanValidator, the value 'T' offers 'True'.
                            var enumValues = validator.EnumValues.Where(enumValue => enumValue.StartsWithOrdinalIgnoreCase(context.Attribute.Value));
                            completions = CreateGeneralCompletions(enumValues);
                        }
                        break;
                }
            }

            return completions;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Setting the field to null after unsubscribing turns any later call into a no-op.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.textBuffer != null)
            {
                this.textBuffer.Changed -= this.OnTextBufferChanged;
                this.textBuffer = null;
            }
        }

        /// <summary>
        /// The trigger point is mapped to the same snapshot that was parsed, so the position lines
        /// up with the document's stream positions.
        /// </summary>
        private HtmlContext CalculateContext(ICompletionSession session)
        {
            var document = new HtmlDocument();
            using (var currentDocumentReader = new TextSnapshotToTextReader(this.textBuffer.CurrentSnapshot))
            {
                document.Load(currentDocumentReader);
                var position = session.GetTriggerPoint(this.textBuffer).GetPosition(this.textBuffer.CurrentSnapshot);
                return this.htmlDocumentNavigatorService.GetHtmlContext(document, position);
            }
        }

        private void OnTextBufferChanged(object sender, TextContentChangedEventArgs e)
        {
            this.completionSession.Dismiss();
        }

        private IEnumerable<string> GetValidElementsInContext(HtmlContext context, SchemaModel schemaModel)
        {
            return GetValidChildren(context.Node, schemaModel);
        }

        private IEnumerable<string> GetValidElementsInParentsContext(HtmlContext context, SchemaModel schemaModel)
        {
            return GetValidChildren(context.Node.ParentNode, schemaModel);
        }

        private static IEnumerable<string> GetValidChildren(HtmlNode htmlNode, SchemaModel schemaModel)
        {
            // The document node stands for the top level, so the schema's root elements are
            // allowed there.
            if (htmlNode.NodeType == HtmlNodeType.Document)
            {
                return schemaModel.RootNodes;
            }

            Telerik.BlackDragon.Client.Intellisense.Schema.Node node;
            if (schemaModel.AllNodes.TryGetValue(htmlNode.OriginalName, out node))
            {
                return node.Children;
            }

            // An element absent from the schema allows no children.
            return Enumerable.Empty<string>();
        }

        private IEnumerable<Completion> CreateOpenNodeCompletions(IEnumerable<string> nodeNames)
        {
            var completions = new List<Completion>();
            foreach (var nodeName in nodeNames)
            {
                // The display text is the bare name, and the insertion text adds '<' to match the
                // element-name span, which starts at the '<'.
                completions.Add(new Completion(nodeName, "<" + nodeName, nodeName, null, null));
            }

            return completions;
        }

        private IEnumerable<Completion> CreateGeneralCompletions(IEnumerable<string> values)
        {
            var completions = new List<Completion>();
            foreach (var value in values)
            {
                completions.Add(new Completion(value, value, value, null, null));
            }

            return completions;
        }
    }
}
