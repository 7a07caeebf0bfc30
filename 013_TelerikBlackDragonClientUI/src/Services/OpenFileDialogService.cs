/*
 * Puts the Microsoft.Win32 open-file dialog behind IOpenFileDialog. Each OpenFileDialog call
 * returns a new wrapper that owns its own dialog instance, so settings never carry over between
 * calls. The wrapper's properties and ShowDialog pass straight through: callers set Multiselect
 * and Filter, call ShowDialog, then read FileNames.
 */
using System.ComponentModel.Composition;
using Microsoft.Win32;

namespace Telerik.BlackDragon.Client.UI.Services
{
    [Export(typeof (IOpenFileDialogService))]
    public class OpenFileDialogService : IOpenFileDialogService
    {
        public IOpenFileDialog OpenFileDialog()
        {
            return new OpenFileDialogWrapper();
        }

        private class OpenFileDialogWrapper : IOpenFileDialog
        {
            private readonly OpenFileDialog openFileDialog;

            public OpenFileDialogWrapper()
            {
                this.openFileDialog = new OpenFileDialog();
            }
            public bool Multiselect
            {
                get { return this.openFileDialog.Multiselect; }
                set { this.openFileDialog.Multiselect = value; }
            }

            public string Filter
            {
                get { return this.openFileDialog.Filter; }
                set { this.openFileDialog.Filter = value; }
            }

            /// <summary>
            /// Meaningful only after ShowDialog has returned true.
            /// </summary>
            public string[] FileNames
            {
                get { return this.openFileDialog.FileNames; }
            }

            public bool? ShowDialog()
            {
                return this.openFileDialog.ShowDialog();
            }
        }
    }
}
