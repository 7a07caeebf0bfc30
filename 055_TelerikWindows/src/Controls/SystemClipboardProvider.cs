/*
 * Passes clipboard reads and writes straight to the WPF Clipboard class. GetIsEnabled reports
 * whether a demand for full clipboard UI permission succeeds. The permission object is created on
 * the first call and reused, and a SecurityException yields false instead of propagating.
 */
using System.Security;
using System.Security.Permissions;
using System.Windows;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls
{
    internal class SystemClipboardProvider : IClipboardProvider
    {
        private UIPermission permissionClipboardAll;

        public void SetDataObject(IDataObject data)
        {
            Clipboard.SetDataObject(data);
        }

        public IDataObject GetDataObject()
        {
            return Clipboard.GetDataObject();
        }

        public bool GetIsEnabled()
        {
            if (permissionClipboardAll == null)
            {
                permissionClipboardAll = new UIPermission(UIPermissionClipboard.AllClipboard);
            }

            try
            {
                permissionClipboardAll.Demand();
                return true;
            }
            catch (SecurityException)
            {
                return false;
            }
        }
    }
}
