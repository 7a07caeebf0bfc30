/*
 * MEF export attribute whose own properties serve as page item view model metadata: display text,
 * an image, hints, an identifier set at construction, and After and Before ordering strings.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Client.ComponentModel;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class PageItemViewModelExportAttribute : ExportAttribute, IPageItemViewModelMetadata
    {
        public string Name { get; set; }

        public string HintsTitle { get; set; }

        public string Description { get; set; }

        public string InformationUri { get; set; }

        public string DocumentationPath { get; set; }

        public string ImageName { get; set; }

        public IEnumerable<string> Hints { get; set; }

        public string Identifier { get; private set; }

        public string After { get; set; }

        public string Before { get; set; }

        /// <summary>
        /// Passes a null contract name, so MEF derives the contract from the export type.
        /// </summary>
        public PageItemViewModelExportAttribute(Type exportType, string identifier, params string[] hints)
            : this(null, exportType, identifier, hints)
        {
        }

        public PageItemViewModelExportAttribute(string contract, Type exportType, string identifier, params string[] hints)
            : base(contract, exportType)
        {
            this.Identifier = identifier;
            // Calling without hints stores an empty array.
            this.Hints = hints;
        }

        /// <summary>
        /// Parsed by Ordering.Parse on each read with nothing cached, so later changes to After or
        /// Before show up at once.
        /// </summary>
        public IEnumerable<string> ItemsAfter
        {
            get
            {
                return Ordering.Parse(this.After);
            }
        }

        public IEnumerable<string> ItemsBefore
        {
            get
            {
                return Ordering.Parse(this.Before);
            }
        }
    }
}
