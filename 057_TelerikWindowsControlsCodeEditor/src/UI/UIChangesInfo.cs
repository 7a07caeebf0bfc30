/*
 * Three flags telling which kinds of change an update includes: viewport, text content or layout
 * properties. They are set only in the constructor.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI
{
    public class UIChangesInfo
    {
        public bool HasViewportChange { get; private set; }
        public bool HasTextContentChange { get; private set; }
        public bool HasLayoutPropertiesChange { get; private set; }

        public UIChangesInfo( bool hasViewportChange , bool hasTextContentChange , bool hasLayoutPropertiesChange )
        {
            this.HasViewportChange = hasViewportChange;
            this.HasTextContentChange = hasTextContentChange;
            this.HasLayoutPropertiesChange = hasLayoutPropertiesChange;
        }
    }
}
