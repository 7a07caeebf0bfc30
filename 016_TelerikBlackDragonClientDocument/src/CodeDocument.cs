/*
 * Backs a code document with a text buffer read from the file system, and ties the document's undo
 * state and span translator to that buffer. InitializeAsync must complete before the buffer is
 * used. It loads the contents, builds the buffer, adopts the buffer's undo service and registers
 * the buffer's translator under the file reference. Reload and save go through the file system
 * service and then call Clean on the undo service. Renaming moves the translator registration to
 * the new name, and disposing removes it.
 */
namespace Telerik.BlackDragon.Client.Documents
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Threading.Tasks;

    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.Text;
    using Telerik.BlackDragon.Client.UI.Editor;
    using Telerik.BlackDragon.Common;
    using Telerik.BlackDragon.Common.IO;

    public class CodeDocument : UndoDocument, ICodeDocument
    {
        private readonly IServiceProvider serviceProvider;

        private ITextBuffer textBuffer;

        public ITextBuffer TextBuffer
        {
            get { return this.textBuffer; }
        }

        protected IServiceProvider ServiceProvider
        {
            get { return this.serviceProvider; }
        }

        private IFileSystemService FileSystemService
        {
            get { return this.serviceProvider.GetService<IFileSystemService>(); }
        }

        private IVersionedSpanTranslatorProvider TranslatorProvider
        {
            get { return this.serviceProvider.GetService<IVersionedSpanTranslatorProvider>(); }
        }

        public CodeDocument(FileSystemReference fileSystemReference, IServiceProvider serviceProvider)
            : base(fileSystemReference)
        {
            this.serviceProvider = serviceProvider;
        }

        public override async Task ReloadAsync()
        {
            // Reads through the file system service rather than the virtual GetContentsAsync, so
            // an override of that method affects only the first load.
            var contents = await this.FileSystemService.GetContentsAsync(this.FileSystemReference);
            // The text is replaced inside the existing buffer, so the undo service taken at
            // initialization stays the one in use.
            this.TextBuffer.Replace(contents.AsString());
            this.UndoService.Clean();
        }

        private static ITextBuffer CreateTextBuffer(TextReader content, IServiceProvider serviceProvider)
        {
            var textBufferFactoryService = serviceProvider.GetService<ITextBufferFactoryService>();
            return textBufferFactoryService.CreateTextBuffer(content);
        }

        public async Task InitializeAsync()
        {
            await this.CreateTextBufferAsync();
            // Needs the buffer from the previous step, because it reads
            // TextBuffer.VersionedSpanTranslator.
            this.RegisterTranslator();
        }

        protected virtual Task<IFileContents> GetContentsAsync()
        {
            return this.FileSystemService.GetContentsAsync(this.FileSystemReference);
        }

        private async Task CreateTextBufferAsync()
        {
            var fileContents = await this.GetContentsAsync();
            // The reader is disposed when this block ends, so the factory must read the content
            // before it returns.
            using (var content = new StreamReader(fileContents.OpenRead()))
            {
                this.textBuffer = CreateTextBuffer(content, this.serviceProvider);
                // Assigning UndoService makes the document follow the buffer's dirty state (see
                // UndoDocument).
                this.UndoService = this.textBuffer.UndoService;
            }
        }

        private void RegisterTranslator()
        {
            this.TranslatorProvider.RegisterFileTranslator(this.FileSystemReference, this.TextBuffer.VersionedSpanTranslator);
        }

        private void UnregisterTranslator()
        {
            this.TranslatorProvider.UnregisterFileTranslator(this.FileSystemReference);
        }

        public override IDocumentView CreateDefaultView()
        {
            var compositionService = this.serviceProvider.GetService<ICompositionService>();
            var view = new CodeView(this);
            // Fills the view's imports, including its code editor factory, before the view is
            // handed out.
            compositionService.SatisfyImportsOnce(view);
            return view;
        }

        protected override void OnRenamed(DocumentRenamedEventArgs e)
        {
            base.OnRenamed(e);

            this.TranslatorProvider.UnregisterFileTranslator(e.OldName);
            this.TranslatorProvider.RegisterFileTranslator(e.NewName, this.TextBuffer.VersionedSpanTranslator);
        }

        protected override async Task SaveCore()
        {
            await this.FileSystemService.SaveContentAsync(this.FileSystemReference, this.TextBuffer.Text);
            this.UndoService.Clean();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                this.UnregisterTranslator();
            }
        }
    }
}
