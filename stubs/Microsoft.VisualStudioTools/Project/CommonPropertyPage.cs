// Stand-in for the project-system base's property page (Microsoft.VisualStudioTools.Project.CommonPropertyPage):
// a COM property page of the project's Properties window, here showing a WPF view.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

namespace Microsoft.VisualStudioTools.Project
{
    /// <summary>
    /// Visual Studio hands the page its site and the selected project (SetObjects), shows it in a
    /// parent window (Activate) and asks it to apply its changes. The derived page gives the name,
    /// the view and the loading and saving of its settings.
    /// </summary>
    public abstract class CommonPropertyPage : IPropertyPage
    {
        private IPropertyPageSite site;
        private HwndSource hwndSource;
        private bool isDirty;

        public abstract string Name { get; }

        public abstract FrameworkElement View { get; }

        public CommonProjectNode Project { get; private set; }

        public bool IsDirty
        {
            get
            {
                return this.isDirty;
            }

            set
            {
                if (this.isDirty != value)
                {
                    this.isDirty = value;
                    // PROPPAGESTATUS_DIRTY | PROPPAGESTATUS_VALIDATE, or PROPPAGESTATUS_CLEAN
                    this.site?.OnStatusChange(value ? 3u : 4u);
                }
            }
        }

        public abstract void Apply();

        public abstract void LoadSettings();

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnDeactivate()
        {
        }

        void IPropertyPage.SetPageSite(IPropertyPageSite pPageSite)
        {
            this.site = pPageSite;
        }

        void IPropertyPage.SetObjects(uint cObjects, object[] ppunk)
        {
            // Only an object that is itself a CommonProjectNode is taken here; the library's page
            // also finds the project behind a selected configuration or node properties object.
            this.Project = ppunk == null ? null : ppunk.Take((int)cObjects).OfType<CommonProjectNode>().FirstOrDefault();
            if (this.Project != null)
            {
                this.OnInitialize();
                this.LoadSettings();
            }
        }

        void IPropertyPage.Activate(IntPtr hWndParent, RECT[] pRect, int bModal)
        {
            var parameters = new HwndSourceParameters(this.Name) { ParentWindow = hWndParent, WindowStyle = 0x50000000 }; // WS_CHILD | WS_VISIBLE
            if (pRect != null && pRect.Length > 0)
            {
                parameters.SetPosition(pRect[0].left, pRect[0].top);
                parameters.SetSize(pRect[0].right - pRect[0].left, pRect[0].bottom - pRect[0].top);
            }

            this.hwndSource = new HwndSource(parameters) { RootVisual = this.View };
        }

        void IPropertyPage.Deactivate()
        {
            this.OnDeactivate();
            if (this.hwndSource != null)
            {
                this.hwndSource.RootVisual = null;
                this.hwndSource.Dispose();
                this.hwndSource = null;
            }
        }

        void IPropertyPage.GetPageInfo(PROPPAGEINFO[] pPageInfo)
        {
            if (pPageInfo != null && pPageInfo.Length > 0)
            {
                pPageInfo[0].cb = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(PROPPAGEINFO));
                pPageInfo[0].pszTitle = this.Name;
                // The size asked for is fixed at 600 by 400 here, where the library's page gives
                // the width and height of its control.
                pPageInfo[0].SIZE.cx = 600;
                pPageInfo[0].SIZE.cy = 400;
            }
        }

        void IPropertyPage.Show(uint nCmdShow)
        {
            if (this.View != null)
            {
                this.View.Visibility = nCmdShow == 0 ? Visibility.Hidden : Visibility.Visible; // SW_HIDE
            }
        }

        void IPropertyPage.Move(RECT[] pRect)
        {
            if (this.hwndSource != null && pRect != null && pRect.Length > 0)
            {
                this.View.Width = pRect[0].right - pRect[0].left;
                this.View.Height = pRect[0].bottom - pRect[0].top;
            }
        }

        int IPropertyPage.IsPageDirty()
        {
            return this.IsDirty ? VSConstants.S_OK : VSConstants.S_FALSE;
        }

        int IPropertyPage.Apply()
        {
            this.Apply();
            return VSConstants.S_OK;
        }

        void IPropertyPage.Help(string pszHelpDir)
        {
        }

        int IPropertyPage.TranslateAccelerator(Microsoft.VisualStudio.OLE.Interop.MSG[] pMsg)
        {
            return VSConstants.S_FALSE;
        }
    }
}
