/*
 * Manages Android icon and splash screen images. AddImage starts an asynchronous chain. First, a
 * splash screen is validated as a nine-patch image. Next, if images of the opposite type exist in
 * the same folder, the user is asked to remove them, and confirmed duplicates are removed.
 * Finally, images other than splash screens are resized before the base class stores them. Icons
 * and splash screens count as duplicates of each other, and only images that still exist on disk
 * count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.Android.Properties;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.Windows;

namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels {
    [Export(typeof (AndroidImagesPropertyPageViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AndroidImagesPropertyPageViewModel : ImagesPropertyPageViewModelBase {
        private const string AndroidNinePatchImageDocumentationUrl =
            "http://developer.android.com/guide/topics/graphics/2d-graphics.html#nine-patch";

        /// <summary>
        /// Splash screens are accepted only as png files.
        /// </summary>
        private static readonly string[] splashScreenExtensions = new string[] {"png"};

        [Import]
        internal IMessageDisplayService MessageDisplayService { get; set; }

        protected override string ResourcesPlatformFolderName {
            get { return "Android"; }
        }

        protected override string[] SupportedSplashScreenExtensions {
            get { return splashScreenExtensions; }
        }

        /// <summary>
        /// After assets of one type are generated, existing images of the other type are removed in
        /// every folder, unlike AddImageAsync, which limits removal to the new image's parent
        /// directory.
        /// </summary>
        public override void OnAssetsGenerated(ImageType imageType) {
            base.OnAssetsGenerated(imageType);

            var duplicates = this.GetDuplicateImages(imageType);
            duplicates.ForEach(this.RemoveImage);
        }

        protected override void AddImage(MobilePropertiesImageViewModel image, IFileContents contents) {
            // The task is not awaited, so AddImage returns before the image is added, and failures
            // are logged under Category.Exception instead of reaching the caller.
            this.AddImageAsync(image, contents).LogExceptions(this.Logger, Category.Exception);
        }

        private async Task AddImageAsync(MobilePropertiesImageViewModel image, IFileContents contents) {
            // A false result, from a failed validation or a declined prompt, drops the image
            // without adding anything.
            var isValid = await this.ValidateImageAsync(image, contents);
            if (isValid) {
                var parentDirectory = image.FileSystemReference.GetParentDirectory();
                // Duplicates are looked up again after the prompt and removed before the new image
                // is stored.
                var duplicates = this.GetDuplicateImages(image.Type, parentDirectory);
                duplicates.ForEach(this.RemoveImage);

                var resizedContents = ResizeImageContents(image, contents);
                base.AddImage(image, resizedContents);
            }
        }

        private async Task<bool> ValidateImageAsync(MobilePropertiesImageViewModel image, IFileContents contents) {
            var validationResult = ValidateImageContents(image, contents);
            // ValidationResult.Success is null, so any non-null result is a failure, and its
            // ErrorMessage is shown together with the nine-patch documentation address.
            if (validationResult != ValidationResult.Success) {
                await this.MessageDisplayService.ShowErrorMessage(
                    validationResult.ErrorMessage,
                    Resources.AndroidImages_Invalid,
                    AndroidNinePatchImageDocumentationUrl);

                return false;
            }

            var parentDirectory = image.FileSystemReference.GetParentDirectory();
            if (this.HasDuplicateImages(image.Type, parentDirectory)) {
                var result = await this.MessageDisplayService.ShowMessage(
                    Resources.AndroidImages_RemoveDuplicate,
                    Resources.AndroidImages_Duplicate,
                    MessageBoxButton.YesNo,
                    NotificationImage.Warning);

                // Answering No cancels the add; when there are no duplicates, the user is not
                // asked at all.
                return result == MessageBoxResult.Yes;
            }
            return true;
        }

        private static ValidationResult ValidateImageContents(MobilePropertiesImageViewModel image, IFileContents contents) {
            // Only splash screens are checked as nine-patch images, and the stream is disposed
            // once validation returns.
            if (image.Type == ImageType.SplashScreen) {
                using (var stream = contents.OpenRead()) {
                    return NinePatchImageHelper.ValidateNinePatchImage(stream);
                }
            }

            return ValidationResult.Success;
        }

        private static IFileContents ResizeImageContents(MobilePropertiesImageViewModel image, IFileContents contents) {
            // Splash screens are stored exactly as given, while every other type is resized to
            // image.ImageSize.
            if (image.Type == ImageType.SplashScreen) {
                return contents;
            }
            else {
                return ImageHelper.Resize(contents, image.ImageSize);
            }
        }

        private IEnumerable<MobilePropertiesImageViewModel> GetDuplicateImages(ImageType imageType) {
            // An icon's duplicates are the existing splash screens and a splash screen's are the
            // existing icons; any other type has none.
            switch (imageType) {
                case ImageType.Icon:
                    return this.GetImagesOfType(ImageType.SplashScreen);
                case ImageType.SplashScreen:
                    return this.GetImagesOfType(ImageType.Icon);
                default:
                    return Enumerable.Empty<MobilePropertiesImageViewModel>();
            }
        }

        private IEnumerable<MobilePropertiesImageViewModel> GetDuplicateImages(
            ImageType imageType,
            FileSystemReference rootReference) {
            var duplicates = this.GetDuplicateImages(imageType);
            // Keeps only the duplicates that rootReference.IsAncestorOf reports as lying beneath
            // that folder.
            return duplicates.Where(image => rootReference.IsAncestorOf(image.FileSystemReference));
        }

        private bool HasDuplicateImages(ImageType imageType, FileSystemReference rootReference)
            => this.GetDuplicateImages(imageType, rootReference).Any();

        private IEnumerable<MobilePropertiesImageViewModel> GetImagesOfType(ImageType imageType) {
            // The query is lazy, so ImageExists is checked again on each enumeration;
            // HasDuplicateImages and the later removal each query the service separately.
            return this.Images.Where(image => image.Type == imageType && this.MobilePropertiesImagesService.ImageExists(image.FileSystemReference));
        }
    }
}
