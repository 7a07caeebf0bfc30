using System;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// The <see cref="TilePresenter.MapSourceChanged"/> event arguments.
    /// </summary>
    public class SourceChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The elements are looked up once, when the event is raised, so they reflect the
        /// presenter's state at that moment and may be null when a source has no element yet.
        /// </summary>
        private IMapSource oldSource;
        private IMapSource newSource;
        private UIElement oldElement;
        private UIElement newElement;

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceChangedEventArgs"/> class.
        /// </summary>
        /// <param name="oldSource">The old source.</param>
        /// <param name="oldElement">The old element.</param>
        /// <param name="newSource">The new source.</param>
        /// <param name="newElement">The new element.</param>
        public SourceChangedEventArgs(IMapSource oldSource, UIElement oldElement, 
            IMapSource newSource, UIElement newElement)
        {
            this.oldSource = oldSource;
            this.oldElement = oldElement;
            this.newSource = newSource;
            this.newElement = newElement;
        }

        /// <summary>
        /// Gets the old source.
        /// </summary>
        /// <value>The old source.</value>
        public IMapSource OldSource
        {
            get { return oldSource; }
        }

        /// <summary>
        /// Gets the old element.
        /// </summary>
        /// <value>The old element.</value>
        public UIElement OldElement
        {
            get { return oldElement; }
        }
        /// <summary>
        /// Gets the new source.
        /// </summary>
        /// <value>The new source.</value>
        public IMapSource NewSource
        {
            get { return newSource; }
        }

        /// <summary>
        /// Gets the new element.
        /// </summary>
        /// <value>The new element.</value>
        public UIElement NewElement
        {
            get { return newElement; }
        }
    }
}
