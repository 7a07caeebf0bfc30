using System.ComponentModel;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a ContentControl than can be extended with additional information through the <see cref="ExtendedData"/> property.
    /// </summary>
    public class MapContentControl : ContentControl, IExtendedData
    {
        private ExtendedData extendedData;

        /// <summary>
        /// Initializes a new instance of the MapContentControl class.
        /// </summary>
        public MapContentControl()
        { }

        #region Public Properties

        /// <summary>
        /// Gets or sets an ExtendedData object that provides additional information.
        /// </summary>
        public ExtendedData ExtendedData  
        {
            get 
            { 
                return this.extendedData; 
            }
            set
            {
                this.extendedData = value;

                // Replacing Content raises OnContentChanged, which copies the layer settings from
                // the template again.
                this.Content = this.extendedData;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called when the content of the ContentControl has changed. 
        /// </summary>
        /// <param name="oldContent">Content property old value.</param>
        /// <param name="newContent">Content property new value.</param>
        [Description("OnContentChanged event handler.")]
        protected override void OnContentChanged(object oldContent, object newContent)
        {

            base.OnContentChanged(oldContent, newContent);

            // The copy runs only when content changes. Setting ContentTemplate afterwards does not
            // copy the settings again until the content changes.
            this.CopyMapLayerProperties();
        }

        #endregion

        #region Private Methods

        private void CopyMapLayerProperties()
        {
            // With no ContentTemplate nothing is copied, and any values already on the control
            // stay as they are.
            if (this.ContentTemplate != null)
            {
               // LoadContent builds a new, undisplayed instance of the template root each time; it
               // is used only to read its attached values. All five values are copied even when
               // the root leaves them unset, which overwrites values set directly on this control.
               var root = this.ContentTemplate.LoadContent();

               var hotSpot = MapLayer.GetHotSpot(root);
               MapLayer.SetHotSpot(this, hotSpot);

               var zoomRange = MapLayer.GetZoomRange(root);
               MapLayer.SetZoomRange(this, zoomRange);

               var baseZoomLevel = MapLayer.GetBaseZoomLevel(root);
               MapLayer.SetBaseZoomLevel(this, baseZoomLevel);

               var maxScale = MapLayer.GetMaxScale(root);
               MapLayer.SetMaxScale(this, maxScale);

               var minScale = MapLayer.GetMinScale(root);
               MapLayer.SetMinScale(this, minScale);              
            }
        }

        #endregion
    }
}
