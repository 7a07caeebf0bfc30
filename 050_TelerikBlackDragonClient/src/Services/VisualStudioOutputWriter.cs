/*
 * Output writer backed by a Visual Studio Output window pane that may not exist yet when text
 * arrives. The constructor hooks the package's VsInitialized event through EventHelper.HandleOnce
 * and also tries immediately, and whichever path first sees the shell ready creates the pane.
 * Until then, Write queues text; pane creation then names the pane from Title, activates it and
 * flushes the queue in order. writeLocker guards the pane in Write, Title and creation, while
 * vsInitializedLocker and isCreatingOutputPane limit creation to one run.
 */
namespace Telerik.BlackDragon.Client.Services
{
    using System;
    using System.Collections.Concurrent;
    using EnvDTE;
    using Microsoft.VisualStudio.Shell.Interop;
    using Telerik.BlackDragon.Common.Helpers;

    public class VisualStudioOutputWriter : IOutputWriter
    {
        private readonly Guid paneGuid;
        /// <summary>
        /// False only when the DTE version string is exactly "10.0"; it gates the Activate call in
        /// Write.
        /// </summary>
        private readonly bool vsVersionSupportsActivatePane;
        private IVsOutputWindowPane pane;
        private string paneName;
        private readonly object writeLocker = new object();
        /// <summary>
        /// Once set, this flag is never reset, so creation is never retried even if no pane is
        /// obtained.
        /// </summary>
        private bool isCreatingOutputPane = false;
        private readonly object vsInitializedLocker = new object();
        /// <summary>
        /// Write enqueues here only while pane is null; the queue is set to null after the first
        /// flush.
        /// </summary>
        private ConcurrentQueue<string> pendingWritesQueue = new ConcurrentQueue<string>();
        
        public string Name { get; set; }

        public string Title
        {
            get
            {
                return this.paneName;
            }
            set
            {
                // Before the pane exists, only the stored name changes and creation applies it
                // later. If SetName fails, the throw happens before paneName is updated, so the
                // old title is kept.
                lock (this.writeLocker)
                {
                    if (this.pane != null)
                    {
                        this.SetPaneName(value);
                    }

                    this.paneName = value;
                }
            }
        }

        public bool CanClose { get; set; }

        public object Content
        {
            get
            {
                return this.pane;
            }
        }

        public bool ActivateOutputOnNewData { get; set; }
        
        public VisualStudioOutputWriter(ISelnoRex package, OutputInfo outputInfo)
        {
            this.vsVersionSupportsActivatePane = ((_DTE)package.DTE).Version != "10.0";
            this.Name = outputInfo.Name;
            this.CanClose = outputInfo.CanClose;
            this.paneName = outputInfo.Title;
            if (outputInfo is VisualStudioOutputInfo)
            {
                this.paneGuid = ((VisualStudioOutputInfo)outputInfo).PaneGuid;
            }
            this.Initialize(package);
        }

        public void Write(string text)
        {
            lock (this.writeLocker)
            {
                if (this.pane != null)
                {
                    if (this.ActivateOutputOnNewData && this.vsVersionSupportsActivatePane)
                    {
                        this.pane.Activate();
                    }

                    this.pane.OutputString(text);
                }
                else
                {
                    this.pendingWritesQueue.Enqueue(text);
                }
            }
        }

        public void Clear()
        {
            if (this.pane != null)
            {
                this.pane.Clear();
            }
        }

        private void Initialize(ISelnoRex package)
        {
            EventHelper.HandleOnce((s, e) => this.InitializeIfVsInitialized(package), (handler) => package.VsInitialized += handler, handler => package.VsInitialized -= handler);
            // The direct call covers a shell that is already initialized when the writer is
            // constructed.
            this.InitializeIfVsInitialized(package);
        }

        private void InitializeIfVsInitialized(ISelnoRex package)
        {
            // Double-checked: the outer test skips the lock on later calls, and the inner test
            // lets only one caller create the pane when the event and the direct call race.
            if (!this.isCreatingOutputPane && package.IsVsInitialized)
            {
                lock (this.vsInitializedLocker)
                {
                    if (!this.isCreatingOutputPane && package.IsVsInitialized)
                    {
                        this.isCreatingOutputPane = true;
                        this.CreateOutputPane();
                    }
                }
            }
        }

        private void CreateOutputPane()
        {
            var vsOutputWindow = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsOutputWindow)) as IVsOutputWindow;
            // An empty PaneGuid, which is also the value when outputInfo is not a
            // VisualStudioOutputInfo, is replaced by a fresh GUID, so such writers each get their
            // own new pane.
            Guid guid = this.paneGuid == Guid.Empty ? Guid.NewGuid() : this.paneGuid;

            // The name passed here is replaced by SetPaneName(Title) once the pane has been
            // fetched.
            vsOutputWindow.CreatePane(ref guid, "Welmelin", 1, 0);

            lock (this.writeLocker)
            {
                // The pane is assigned under writeLocker, so Write calls on other threads wait
                // until the queued text has been flushed, which keeps the output in order.
                vsOutputWindow.GetPane(ref guid, out this.pane);
                if (this.pane != null)
                {
                    this.SetPaneName(this.Title);
                    this.pane.Activate();

                    if (!this.pendingWritesQueue.IsEmpty)
                    {
                        string queueItem;
                        while (this.pendingWritesQueue.TryDequeue(out queueItem))
                        {
                            // Write re-enters writeLocker, which a Monitor lock allows on the same
                            // thread; with pane set, each item goes straight to the pane.
                            this.Write(queueItem);
                        }

                        this.pendingWritesQueue = null;
                    }
                }
            }
        }

        private void SetPaneName(string name)
        {
            var result = this.pane.SetName(name);
            // Any nonzero HRESULT, including success codes other than S_OK, is treated as a
            // failure.
            if (result != 0)
            {
                throw new InvalidOperationException(string.Format("Failed to set output title. Error code: {0}", result));
            }
        }
    }
}
