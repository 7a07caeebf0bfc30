/*
 * Handler signature for events that carry a RequestEditorEventArgs payload.
 */
namespace Telerik.Windows.Controls.Data.DataFilter
{
	internal delegate void RequestEditorEventHandler(object sender, RequestEditorEventArgs e);
}
