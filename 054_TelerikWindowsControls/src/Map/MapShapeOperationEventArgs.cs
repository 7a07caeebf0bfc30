using System;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides data for the <see cref="MapShapeBinding.ShapeCreated"/>, <see cref="MapShapeBinding.ShapeCreating"/>, <see cref="MapShapeBinding.ShapeUpdated"/> and <see cref="MapShapeBinding.ShapeUpdating"/> events.
    /// </summary>
    public class MapShapeOperationEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MapShapeOperationEventArgs"/> class. 
        /// </summary>
        /// <param name="data">The source <see cref="MapShapeData"/> for the visualization parts.</param>
        /// <param name="wrapper">The <see cref="MapShapeBindableWrapper"/> for the visualization parts.</param>
        /// <param name="visualization">The <see cref="FrameworkElement"/> visualization item.</param>
        public MapShapeOperationEventArgs(MapShapeData data, MapShapeBindableWrapper wrapper, FrameworkElement visualization)
        {
            // The constructor stores the three arguments as given and never checks them for null.
            // Handlers should allow for any of them being null.
            this.Data = data;
            this.Visualization = visualization;
            this.Wrapper = wrapper;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the source <see cref="MapShapeData"/> for the element visualization.
        /// </summary>
        public MapShapeData Data
        {
            // The setter is private, so the data can only be set through the constructor. A
            // handler can read it but cannot swap it for another instance.
            get;
            private set;
        }

        /// <summary>
        /// Gets the visualization <see cref="FrameworkElement"/>.
        /// </summary>
        public FrameworkElement Visualization
        {
            // Set once in the constructor. Handlers see the same element the binding created or
            // updated.
            get;
            private set;
        }

        /// <summary>
        /// Gets the <see cref="MapShapeBindableWrapper"/> for the element visualization.
        /// </summary>
        public MapShapeBindableWrapper Wrapper
        {
            // Set once in the constructor, next to Data and Visualization.
            get;
            private set;
        }
        #endregion
    }
}
