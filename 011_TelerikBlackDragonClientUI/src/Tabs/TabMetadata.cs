namespace Telerik.BlackDragon.Client.UI.Tabs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ComponentModel;

    /// <summary>
    /// Metadata for <see cref="ITab" /> components.
    /// </summary>
    public class TabMetadata : NotificationObject, IInteractable, IEquatable<IIdentifiable>
    {
        /// <summary>
        /// Equality and hashing rest on this value alone, so two instances with the same identifier
        /// compare equal whatever their text, tool tip or image.
        /// </summary>
        private readonly string identifier;
        private readonly IEnumerable<string> itemsAfter;
        private readonly IEnumerable<string> itemsBefore;
        private string text;
        private string toolTip;
        private string imageUri;

        /// <summary>
        /// Gets a unique identifier of the tab (unique within the instance).
        /// </summary>
        public string Identifier
        {
            get
            {
                return this.identifier;
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="TabDefinition" /> Identifiers whose initialization follows initialization of this instance.
        /// </summary>
        public IEnumerable<string> ItemsAfter
        {
            get
            {
                return this.itemsAfter;
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="TabDefinition" /> Identifiers whose initialization precedes initialization of this instance.
        /// </summary>
        public IEnumerable<string> ItemsBefore
        {
            get
            {
                return this.itemsBefore;
            }
        }

        /// <summary>
        /// Gets the display text for the tab.
        /// </summary>
        public string Text
        {
            get
            {
                return this.text;
            }

            set
            {
                if (this.text != value)
                {
                    this.text = value;
                    this.RaisePropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// Gets the tool tip for the tab.
        /// </summary>
        public string ToolTip
        {
            get
            {
                return this.toolTip;
            }

            set
            {
                if (this.toolTip != value)
                {
                    this.toolTip = value;
                    this.RaisePropertyChanged("ToolTip");
                }
            }
        }

        /// <summary>
        /// Gets the resource URI of the image that is to be displayed in the tab.
        /// </summary>
        public string ImageUri
        {
            get
            {
                return this.imageUri;
            }

            set
            {
                if (this.imageUri != value)
                {
                    this.imageUri = value;
                    this.RaisePropertyChanged("ImageUri");
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TabMetadata" /> class.
        /// </summary>
        /// <param name="identifier">The identifier of the tab.</param>
        public TabMetadata(string identifier)
        {
            this.identifier = identifier;

            // Empty sequences rather than null, so callers can enumerate the ordering lists
            // without a null check.
            this.itemsAfter = Enumerable.Empty<string>();
            this.itemsBefore = Enumerable.Empty<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TabMetadata" /> class.
        /// </summary>
        /// <param name="interactable">The value whose metadata to copy.</param>
        public TabMetadata(IInteractable interactable)
        {
            // The ordering lists are shared with the source rather than copied, so later changes
            // to its collections show through here.
            this.identifier = interactable.Identifier;
            this.itemsAfter = interactable.ItemsAfter;
            this.itemsBefore = interactable.ItemsBefore;
            this.text = interactable.Text;
            this.toolTip = interactable.ToolTip;
            this.imageUri = interactable.ImageUri;
        }

        /// <summary>
        /// Determines whether the specified identifiable is equal to the current identifiable.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="identifiable">The identifiable to compare with the current object. </param>
        public bool Equals(IIdentifiable identifiable)
        {
            // Same reference returns true before the null check; null never equals an instance.
            if (ReferenceEquals(this, identifiable))
            {
                return true;
            }

            if (ReferenceEquals(null, identifiable))
            {
                return false;
            }

            // Ordinal string comparison, so identifiers differing only in case are different tabs.
            return this.identifier == identifiable.Identifier;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="value">The object to compare with the current object. </param>
        public override bool Equals(object value)
        {
            // Only IInteractable values can compare equal here; any other object, including
            // another IIdentifiable, gives false.
            return this.Equals(value as IInteractable);
        }

        /// <summary>
        /// Gets the hash code for the current object.
        /// </summary>
        /// <returns>
        /// The hash code for the current object.
        /// </returns>
        public override int GetHashCode()
        {
            // Throws when the identifier is null, so a tab built with a null identifier cannot be
            // used as a dictionary key or set member.
            return this.identifier.GetHashCode();
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return this.identifier;
        }
    }
}
