using System;
using System.Windows;

namespace Telerik.Windows.Controls.CodeEditor.Layout
{
    /// <summary>
    /// This class represents an element that can hold other elements.
    /// The classes deriving from this type can be part of the layout.
    /// </summary>
    public abstract class LayoutBox
    {
        /// <summary>
        /// Instance of the layout properties.
        /// </summary>
        private readonly LayoutProperties layoutProperties;

        /// <summary>
        /// Left and top margins of the layout box.
        /// </summary>
        protected double left, top;

        /// <summary>
        /// Backing field of the Size property.
        /// </summary>
        private Size size;

        /// <summary>
        /// Measures the element with the given width.
        /// </summary>
        /// <param name="width">The requested width for the layout box.</param>
        protected abstract void MeasureOverride(double width);

        /// <summary>
        /// Arrange the element at the given vertical position.
        /// </summary>
        protected abstract void ArrangeOverride();

        /// <summary>
        /// Gets the left layout box margin.
        /// </summary>
        public virtual double Left
        {
            // Left and Top are virtual so that child boxes can add their parent's offset; the
            // fields hold the box's own offset.
            get
            {
                return this.left;
            }
        }

        /// <summary>
        /// Gets the top layout box margin.
        /// </summary>
        public virtual double Top
        {
            get
            {
                return this.top;
            }
        }

        /// <summary>
        /// Gets the width of the layout box.
        /// </summary>        
        public double Width
        {
            get { return this.size.Width; }
            // Only Height has a public setter; width can change only through derived classes.
            protected set { this.size.Width = value; }
        }

        /// <summary>
        /// Gets or sets the height of the layout box.
        /// </summary>
        public double Height
        {
            get { return this.size.Height; }
            set { this.size.Height = value; }            
        }


        /// <summary>
        /// Gets the size of the layout box.
        /// </summary>
        public Size Size
        {
            get
            {
                return this.size;
            }
            protected set
            {
                this.size = value;
            }
        }

        /// <summary>
        /// Gets the bounding rectangle of the layout box.
        /// </summary>
        public Rect BoundingRectangle
        {
            get
            {
                // Uses the virtual Left and Top, so for span boxes the rectangle is in layout
                // coordinates and not relative to the parent.
                return new Rect(this.Left, this.Top, this.Width, this.Height);
            }
        }

        /// <summary>
        /// Returns true if last measurement resulted with valid layout.
        /// </summary>
        public bool IsMeasureValid { get; private set; }

        /// <summary>
        /// Returns true if last arrange resulted with valid layout.
        /// </summary>
        public bool IsArrangeValid { get; private set; }

        /// <summary>
        /// Gets the layout properties.
        /// </summary>
        internal LayoutProperties LayoutProperties
        {
            get { return this.layoutProperties; }
        }

        /// <summary>
        /// Initializes a new instance of the LayoutBox class.
        /// </summary>
        /// <param name="layoutProperties">Properties that effect the layout of the boxes.</param>
        internal LayoutBox(LayoutProperties layoutProperties)
        {
            // Derived boxes read LayoutProperties during measure, so a null value is rejected when
            // the box is built.
            if (layoutProperties == null)
            {
                throw new ArgumentNullException("layoutProperties");
            }

            this.layoutProperties = layoutProperties;
        }

        internal virtual void InvalidateLayout()
        {
            // Measure and arrange are both marked invalid before the event is raised, so handlers
            // that re-layout always do real work.
            this.InvalidateMeasure();
            this.InvalidateArrange();
            this.OnLayoutInvalidated();
        }

        /// <summary>
        /// Occurs when the layout is invalidated. The layout can be invalidated as a result of measure or arrange.
        /// </summary>
        public event EventHandler LayoutInvalidated;

        /// <summary>
        /// Raises the LayoutInvalidated event.
        /// </summary>
        protected virtual void OnLayoutInvalidated()
        {
            if (this.LayoutInvalidated != null)
            {
                this.LayoutInvalidated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Mark the layout box measure as invalid.
        /// </summary>
        private void InvalidateMeasure()
        {
            this.IsMeasureValid = false;
        }

        /// <summary>
        /// Mark the layout box arrange as invalid.
        /// </summary>
        private void InvalidateArrange()
        {
            this.IsArrangeValid = false;
        }

        /// <summary>
        /// Determines the model width of the layout box. The width can be set by the user, inherited from another layout box or changed by the layout box if it is irrelevant.
        /// </summary>
        /// <param name="width">The width available for the current layout box.</param>
        internal void Measure(double width)
        {
            // Measuring is skipped while valid, even if the width passed in is different; a width
            // change needs InvalidateLayout first.
            if (this.IsMeasureValid)
            {
                return;
            }

            this.MeasureOverride(width);

            this.IsMeasureValid = true;
        }

        /// <summary>
        /// Determines the actual position of the layout box.
        /// </summary>
        /// <param name="top">The vertical offset where the layout box will be placed.</param>
        internal void Arrange(double top)
        {
            // Top is stored before the validity check, so a box that is already arranged still
            // moves when the lines above it change height.
            this.top = top;

            if (this.IsArrangeValid)
            {
                return;
            }

            this.ArrangeOverride();

            this.IsArrangeValid = true;
        }      
    }
  
}
