/*
 * Builds and maintains a grouped list of icon, splash screen and nine-patch image entries for a
 * mobile project's resources folder, and lets the user upload, remove or open each one.
 * LoadProjectProperties starts an asynchronous build that fetches platform image definitions,
 * keeps those matching the subclass's platform folder name and the project's framework, and groups
 * them by category and subcategory into ImagesByCategories. It also watches project migrations
 * that touch App_Resources and rebuilds the list when one occurs. Uploads and removals go through
 * the image service and then invalidate the affected entry, and each entry's PropertyChanged
 * handler resets the list of the subcategory holding it.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel.Composition;
  using System.Linq;
  using System.Reactive.Linq;
  using System.Threading.Tasks;
  using System.Windows.Input;
  using Telerik.BlackDragon.Client;
  using Telerik.BlackDragon.Client.Collections;
  using Telerik.BlackDragon.Client.Core;
  using Telerik.BlackDragon.Client.IO;
  using Telerik.BlackDragon.Client.Logging;
  using Telerik.BlackDragon.Client.Mobile.Core.UI.Services;
  using Telerik.BlackDragon.Client.Mobile.Services;
  using Telerik.BlackDragon.Client.Project;
  using Telerik.BlackDragon.Client.Services;
  using Telerik.BlackDragon.Client.UI.Commands;
  using Telerik.BlackDragon.Common.Data;
  using Telerik.BlackDragon.Common.Data.ImageService;
  using Telerik.BlackDragon.Common.Extensions;
  using Telerik.BlackDragon.Common.Helpers;
  using Telerik.BlackDragon.Common.IO;

  public abstract class ImagesPropertyPageViewModelBase : PropertyPageViewModelBase, IImagesPropertyPageViewModel
  {
    /// <summary>
    /// Multiplied by an icon's height to get the corner radius of rounded icons; a 100-pixel-high
    /// icon gets a radius of 22.
    /// </summary>
    private const float SquareImageCornerRadiusRatio = 22f / 100f;

    /// <summary>
    /// File dialog filters chosen per image type in GetSupportedImageExtensions; splash screens use
    /// the subclass's SupportedSplashScreenExtensions instead of a fixed list.
    /// </summary>
    private static readonly string[] supportedIconExtensions = new string[]
    {
      "png"
    };

    /// <summary>
    /// Nine-patch files are filtered by the two-part "9.png" extension rather than plain "png".
    /// </summary>
    private static readonly string[] supportedNinePatchExtensions = new string[]
    {
      "9.png"
    };

    public ImagesPropertyPageViewModelBase()
    {
      this.UploadNewImageCommand = new DelegateCommand<MobilePropertiesImageViewModel>(this.UploadNewImage);
      // Removal is disabled for required images; the predicate reads image.Required, so it expects
      // a non-null parameter.
      this.RemoveImageCommand = new DelegateCommand<MobilePropertiesImageViewModel>(this.RemoveImage, (image) => !image.Required);
      this.OpenImageCommand = new DelegateCommand<MobilePropertiesImageViewModel>(this.OpenImage);
      this.ImagesByCategories = new SuspendableObservableCollection<MobilePropertiesImageCategoryViewModel>();
    }

    /// <summary>
    /// Compared with each platform definition's display short name to choose which platform's
    /// images this page shows.
    /// </summary>
    protected abstract string ResourcesPlatformFolderName { get; }

    [Import]
    public IFileDialogService FileDialogService { get; set; }

    [Import]
    public IImageProviderService ImageProviderService { get; set; }

    [Import]
    public IMobilePropertiesImageService MobilePropertiesImagesService { get; set; }

    [Import]
    public ILocalStorage LocalStorage { get; set; }

    [Import]
    public IFileSystemHelper FileSystemHelper { get; set; }

    [Import]
    public ILogger Logger { get; set; }

    public ICommand UploadNewImageCommand { get; private set; }

    public ICommand RemoveImageCommand { get; private set; }

    public ICommand OpenImageCommand { get; private set; }

    public SuspendableObservableCollection<MobilePropertiesImageCategoryViewModel> ImagesByCategories { get; private set; }

    /// <summary>
    /// Null until the first build finishes and set back to null before a rebuild; once set, it
    /// holds the filtered array that fills ImagesByCategories.
    /// </summary>
    protected IEnumerable<MobilePropertiesImageViewModel> Images { get; private set; }

    protected abstract string[] SupportedSplashScreenExtensions { get; }

    /// <summary>
    /// Left empty: uploads and removals reach the image service as soon as their commands run.
    /// </summary>
    public void SaveProjectProperties()
    {
    }

    /// <summary>
    /// Resets every subcategory's list whatever imageType is passed, so all displayed images are
    /// refreshed.
    /// </summary>
    public virtual void OnAssetsGenerated(ImageType imageType)
    {
      this.ImagesByCategories.ForEach((imagesByCategory) => imagesByCategory.Value.ForEach((imageBySubCategory) => imageBySubCategory.Value.Reset()));
    }

    private void UploadNewImage(MobilePropertiesImageViewModel image)
    {
      var supportedImageExtensions = this.GetSupportedImageExtensions(image);

      var file = this.FileDialogService.BrowseForSingleFile(new FileTypeFilter("Image Files", supportedImageExtensions));

      // When the dialog returns null, nothing is added.
      if (file != null)
      {
        this.AddImage(image, file.Contents);
      }
    }

    /// <summary>
    /// Stores the contents at the image's reference, then invalidates the entry so it reflects the
    /// new file; subclasses may override this.
    /// </summary>
    protected virtual void AddImage(MobilePropertiesImageViewModel image, IFileContents contents)
    {
      this.MobilePropertiesImagesService.AddImage(contents, image.FileSystemReference);

      image.Invalidate();
    }

    protected void RemoveImage(MobilePropertiesImageViewModel image)
    {
      this.MobilePropertiesImagesService.RemoveImage(image.FileSystemReference);

      image.Invalidate();
    }

    private void OpenImage(MobilePropertiesImageViewModel image)
    {
      this.MobilePropertiesImagesService.OpenImage(image.FileSystemReference);
    }

    protected override void LoadProjectProperties()
    {
      // Started without awaiting; exceptions are logged instead of reaching the caller.
      this.InitializeImagesAsync().LogExceptions(Logger, Category.Exception);

      // Only migrations with at least one migrated file path containing "App_Resources", ignoring
      // case, pass the filter.
      var migrationObservable = Observable
        .FromEventPattern<EventArgs<MigrationResult>>(
          eventHandler => this.ProjectContext.Project.Migrated += eventHandler,
          eventHandler => this.ProjectContext.Project.Migrated -= eventHandler)
        .Where(eventPattern => eventPattern.EventArgs.Value.MigratedFileEntries.Keys.Any(filePath => filePath.Contains("App_Resources", StringComparison.OrdinalIgnoreCase)));

      var migrationSubscription = migrationObservable
        .Subscribe(async eventPattern =>
        {
          this.Images = null;
          await this.InitializeImagesAsync();
        });

      // Handed to the base class's event subscriptions along with the page's other subscriptions.
      this.AddEventSubscription(migrationSubscription);
    }

    private async Task InitializeImagesAsync()
    {
      // Images doubles as a loaded flag: once set, later calls return without rebuilding; the
      // migration subscription clears it first so the list is rebuilt after a migration.
      if (this.Images != null)
      {
        return;
      }

      var platformDefinitions = await this.ImageProviderService.GetPlatformImageDefinitionsAsync();

      var appResourcesReference = this.ProjectContext.Project.GetAppResourcesFolder();

      // Deferred query; it and the three queries built on it run once, when ToArray materialises
      // the result below.
      var resourceImages = platformDefinitions
        .Where((platformImageDefinition) => platformImageDefinition.Platform.GetDisplayShortName() == this.ResourcesPlatformFolderName);

      var icons = resourceImages.SelectMany((platformImageDefinition) => platformImageDefinition.Icons)
        .Select((imageDefinition) =>
        {
          var image = this.CreateMobilePropertiesImageViewModel(appResourcesReference, imageDefinition, ImageType.Icon);

          // Only definitions flagged with BorderRadius get a corner radius; others keep the
          // default.
          if (imageDefinition.MetaData.BorderRadius)
            image.SetCornerRadius(imageDefinition.Height * SquareImageCornerRadiusRatio);

          return image;
        });

      var splashScreens = resourceImages.SelectMany((platformImageDefinition) => platformImageDefinition.SplashScreens)
        .Select((imageDefinition) => this.CreateMobilePropertiesImageViewModel(appResourcesReference, imageDefinition, ImageType.SplashScreen));

      var ninePatches = resourceImages.SelectMany((platformImageDefinition) => platformImageDefinition.NinePatch)
        .Select((imageDefinition) => this.CreateMobilePropertiesImageViewModel(appResourcesReference, imageDefinition, ImageType.NinePatch));

      var projectFramework = this.ProjectMetadata.GetFramework();

      // Icons come first, then splash screens, then nine-patches, and categories are created in
      // first-seen order, so this concatenation fixes the display order. Entries whose Frameworks
      // lack the project's framework are dropped, and ToArray creates each view model only once.
      this.Images = icons.Concat(splashScreens).Concat(ninePatches).Where(image => image.Frameworks.Contains(projectFramework)).ToArray();

      this.UpdateImagesByCategory();
    }

    private void UpdateImagesByCategory()
    {
      // Notifications stay suspended while the collection is cleared and refilled, so bindings see
      // a single change when they resume.
      this.ImagesByCategories.SuspendNotifications();

      this.ImagesByCategories.Clear();

      foreach (var image in this.Images)
      {
        // Categories and subcategories are found by name with a linear search and created on first
        // use; two icons sharing a category but with subcategories A and B yield one category
        // holding two subcategories.
        var imagesByCategory = this.ImagesByCategories.FirstOrDefault((item) => item.Name == image.Category);

        if (imagesByCategory == null)
        {
          imagesByCategory = new MobilePropertiesImageCategoryViewModel { Name = image.Category };

          this.ImagesByCategories.Add(imagesByCategory);
        }

        var imageBySubCategory = imagesByCategory.Value.FirstOrDefault((item) => item.Name == image.SubCategory);

        if (imageBySubCategory == null)
        {
          imageBySubCategory = new MobilePropertiesImageSubCategoryViewModel { Name = image.SubCategory };

          imagesByCategory.Value.Add(imageBySubCategory);
        }

        // Runs before the image is added to its subcategory, so an empty file is already removed
        // by the time the entry is shown.
        this.DeleteIfInvalidImageFile(image);

        imageBySubCategory.Value.Add(image);

        // Each handler captures its own subcategory, so a property change on an image resets only
        // the list it sits in.
        image.PropertyChanged += (_, e) =>
        {
          imageBySubCategory.Value.Reset();
        };
      }

      this.ImagesByCategories.ResumeNotifications();
    }

    private MobilePropertiesImageViewModel CreateMobilePropertiesImageViewModel(FileSystemReference appResourcesReference, ImageDefinition imageDefinition, ImageType type)
    {
      // The file reference is the resources folder path joined with the definition's FileName.
      return new MobilePropertiesImageViewModel(this.CreateAppResourcesReference(appResourcesReference, imageDefinition.FileName), imageDefinition, type);
    }

    private FileSystemReference CreateAppResourcesReference(FileSystemReference appResourcesReference, string relativePath)
    {
      return FileSystemReference.Create(System.IO.Path.Combine(appResourcesReference.Path, relativePath));
    }

    private void DeleteIfInvalidImageFile(MobilePropertiesImageViewModel image)
    {
      // Works on the local client path: a missing file is left alone, and only an existing file of
      // size zero is deleted.
      var imagePath = this.LocalStorage.GetClientPath(image.FileSystemReference);

      if (this.FileSystemHelper.FileExists(imagePath))
      {
        var imageContents = this.FileSystemHelper.GetFileContents(imagePath);

        if (imageContents.Size == 0)
          this.FileSystemHelper.Delete(imagePath);
      }
    }

    private string[] GetSupportedImageExtensions(MobilePropertiesImageViewModel image)
    {
      switch (image.Type)
      {
        case ImageType.Icon:
          return supportedIconExtensions;
        case ImageType.SplashScreen:
          return SupportedSplashScreenExtensions;
        case ImageType.NinePatch:
          return supportedNinePatchExtensions;
        default:
          // Any other type throws, so uploading such an image stops before the file dialog opens.
          throw new ArgumentException(string.Format("Invalid image type: {0}", image.Type));
      }
    }
  }
}
