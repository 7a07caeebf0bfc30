/*
 * A base view model for an assets property page takes one PNG file from the user and turns it into
 * either icons or splash screens through a subclass's Generate method. The upload command runs in
 * a fixed order: browse for the file, check its size and then its dimensions, ask the user to
 * confirm, then generate inside a progress task and busy action. After that, each protected item's
 * property page is told which image type was produced. The size limit comes from a remote
 * configuration section, which is fetched lazily and then reused. Saving is passed on to the
 * selected item's view model.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Telerik.BlackDragon.Client.Core;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.Properties;
    using Telerik.BlackDragon.Client.Mobile.Services;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Common.IO;
    using Telerik.BlackDragon.Common.Windows;
    using Telerik.Ice.Client.Configuration;
    using Telerik.BlackDragon.Common.Data;

    public abstract class AssetsPropertyPageViewModelBase : ProjectPropertiesViewModel<IAssetsPageView>, IMobilePropertyPageViewModel
    {
        /// <summary>
        /// UploadSingleImageAsync compares an image's Text with this value to choose the image
        /// type, and any other Text counts as a splash screen.
        /// </summary>
        public const string SingleIconName = "ICON";
        public const string SingleSplashScreenName = "SPLASH SCREEN";

        /// <summary>
        /// Exposed through UploadNewImageCommand; its parameter is the image entry the user acted
        /// on.
        /// </summary>
        private readonly DelegateCommand<MobilePropertiesImageViewModel> uploadSingleImageCommand;

        /// <summary>
        /// It is built in OnImportsSatisfied because it needs ConfigurationService, so
        /// ValidateImage may only run after imports are satisfied.
        /// </summary>
        private Lazy<Task<int>> lazyGetMaxAllowedImageGenerationSizeMB;

        protected abstract Task Generate(IFileContents fileContents, ImageType imageType);

        [Import]
        public IFileDialogService FileDialogService { get; set; }

        [Import]
        public IImageService ImageService { get; set; }

        [Import]
        public IProgressMonitor ProgressMonitor { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public IConfigurationService ConfigurationService { get; set; }

        public ICommand UploadNewImageCommand
        {
            get
            {
                return this.uploadSingleImageCommand;
            }
        }

        public System.Collections.Generic.IEnumerable<MobilePropertiesImageViewModel> SingleImageSources { get; set; }

        public string SingleImageSourceDescription { get { return Resources.SingleImageSourceDescription; } }

        public string SingleImageSourceIconDescription { get { return Resources.SingleImageSourceIconDescription; } }

        public string SingleImageSourceSplashScreenDescription { get { return Resources.SingleImageSourceSplashScreenDescription; } }

        public AssetsPropertyPageViewModelBase()
        {
            // The lambda passes the image view model given to the command straight to the upload
            // flow.
            this.uploadSingleImageCommand = new DelegateCommand<MobilePropertiesImageViewModel>((image) => this.UploadSingleImageAsync(image));

            // There are two fixed entries with empty file references: a 1024x1024 icon and a
            // 2732x2732 splash screen, each shown in a 160x160 placeholder.
            this.SingleImageSources = new[]
            {
                new MobilePropertiesImageViewModel(FileSystemReference.Create(string.Empty))
                {
                    Text = SingleIconName,
                    ImageSize = new Size(1024, 1024),
                    PlaceholderWidth = 160,
                    PlaceholderHeight = 160
                },
                new MobilePropertiesImageViewModel(FileSystemReference.Create(string.Empty))
                {
                    Text = SingleSplashScreenName,
                    ImageSize = new Size(2732, 2732),
                    PlaceholderWidth = 160,
                    PlaceholderHeight = 160
                }
            };
        }

        public override void SaveProjectProperties()
        {
            // SelectedItem must be set before saving, because its ViewModel is dereferenced
            // directly.
            this.SelectedItem.ViewModel.SaveProjectProperties();
        }

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            this.lazyGetMaxAllowedImageGenerationSizeMB = new Lazy<Task<int>>(this.GetMaxAllowedImageGenerationSizeMB);
        }

        private async Task UploadSingleImageAsync(MobilePropertiesImageViewModel image)
        {
            // If the user cancels the dialog, the result is null and nothing else happens.
            var selectedFile = this.BrowseForImageFile();

            if (selectedFile == null)
            {
                return;
            }

            // For example, an entry with Text "SPLASH SCREEN" gives ImageType.SplashScreen, and so
            // does any Text other than "ICON".
            var imageType = image.Text == SingleIconName ? ImageType.Icon : ImageType.SplashScreen;

            var validateSize = await this.ValidateImage(selectedFile.Contents, imageType);

            if (!validateSize)
            {
                return;
            }

            // Only a Yes answer continues; No and Cancel both stop the upload.
            bool confirmUpload = await this.ShowUploadWarning(imageType);

            if (!confirmUpload)
            {
                return;
            }

            // The progress task stays open for both the generation and the page notifications, and
            // is closed when the using block ends.
            using (var v = this.ProgressMonitor.BeginTask(Resources.SingleImageSourceGenerate))
            {
                await this.ExecuteBusyActionAsync(
                    async () =>
                    {
                        await this.Generate(selectedFile.Contents, imageType);
                    },
                    Resources.SingleImageSourceGenerate);

                // This runs only after Generate has been awaited, so each page is notified once
                // its assets are produced.
                this.ProtectedItems.ForEach(itemNode =>
                {
                    itemNode.PropertyPage.OnAssetsGenerated(imageType);
                });
            }
        }

        private IFileSystemEntry BrowseForImageFile()
        {
            return this.FileDialogService.BrowseForSingleFile(
                new FileTypeFilter("Image Files", "png"));
        }

        private async Task<bool> ShowUploadWarning(ImageType imageType)
        {
            // This plural noun is put into the resource warning template through string.Format.
            var imageTypeText = imageType == ImageType.Icon ? "icons" : "splash screens";

            var warningMessage = string.Format(Resources.SingleImageSourceUploadWarning, imageTypeText);

            var result = await this.MessageDisplayService.ShowMessage(
                warningMessage,
                Resources.SingleImageSourceUploadWarningTitle,
                Telerik.BlackDragon.Client.Services.MessageBoxButton.YesNoCancel,
                NotificationImage.Question);

            return result == Telerik.BlackDragon.Client.Services.MessageBoxResult.Yes;
        }

        private async Task<bool> ValidateImage(IFileContents imageFileContents, ImageType imageType)
        {
            // The first call starts the remote lookup, and later calls await the same cached task.
            var maximumSizeMB = await this.lazyGetMaxAllowedImageGenerationSizeMB.Value;

            string errorMessage = null;

            // The file size is checked first, and the file is opened to read its dimensions only
            // if the size passes.
            if (!ImageHelper.ValidateSize(imageFileContents.Size, maximumSizeMB))
            {
                errorMessage = string.Format("The provided image does not meet the maximum size requirements. The image must not exceed {0}MB.", maximumSizeMB);
            }
            else
            {
                using (var stream = imageFileContents.OpenRead())
                {
                    var imageDimensions = ImageHelper.GetImageDimensions(stream);

                    if (!ImageHelper.ValidateDimensions(imageDimensions, imageType))
                    {
                        var messageTemplate = "The provided image does not meet the minimum dimensions requirements. The image must be at least {0}x{0} pixels.";

                        // These numbers appear only in the message; the real pass or fail decision
                        // is made by ImageHelper.ValidateDimensions.
                        var minimumDimensions = imageType == ImageType.Icon ? 768 : 2732;

                        errorMessage = string.Format(messageTemplate, minimumDimensions);
                    }
                }
            }

            // At most one error is shown, either for size or for dimensions, and then the upload
            // stops by returning false.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                await this.MessageDisplayService.ShowErrorMessage(
                     errorMessage,
                     Resources.SingleImageSourceImageProcessErrorTitle);

                return false;
            }

            return true;
        }

        private async Task<int> GetMaxAllowedImageGenerationSizeMB()
        {
            // Reads the remote general section and returns its MaxAllowedImageGenerationSizeMB,
            // which ValidateImage uses as the limit in megabytes.
            var remoteGeneralSection = await this.ConfigurationService.GetRemoteSectionAsync<IRemoteGeneralSection>();

            return remoteGeneralSection.MaxAllowedImageGenerationSizeMB;
        }
    }
}
