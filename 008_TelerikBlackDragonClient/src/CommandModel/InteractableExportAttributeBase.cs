/*
 * Base MEF export attribute for anything with an identifier, display text, tooltip, image and
 * ordering anchors. After and Before are plain strings that can be set in attribute syntax, and
 * ItemsAfter and ItemsBefore turn them into sequences through Ordering.Parse on every read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.CommandModel
{
    public abstract class InteractableExportAttributeBase : ExportAttribute, IInteractable
    {
        public string Identifier
        {
            get;
            private set;
        }
        /// <summary>
        /// Raw anchor text; ItemsAfter gives its parsed form.
        /// </summary>
        public string After
        {
            get;
            set;
        }
        public string Before
        {
            get;
            set;
        }
        public string Text
        {
            get;
            set;
        }
        public string ToolTip
        {
            get;
            set;
        }
        public string ImageUri
        {
            get;
            set;
        }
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

        protected InteractableExportAttributeBase(Type type, string identifier)
            : base(type)
        {
            // An identifier is required, so a null or empty value is rejected here.
            Argument.MustNotBeNullOrEmpty(identifier, "identifier");
            this.Identifier = identifier;
        }
    }
}
