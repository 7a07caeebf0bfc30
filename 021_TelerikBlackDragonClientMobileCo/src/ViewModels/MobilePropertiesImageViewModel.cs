/*
 * Describes one project image for display. It copies an ImageDefinition's metadata, works out a
 * placeholder size from the display ratio, and keeps only the framework names that parse as
 * ProjectFramework values.
 */
using System.Collections.Generic;

using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.ImageService;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Client.Project;
using System;
using System.Windows;
using Size = System.Windows.Size;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
	public class MobilePropertiesImageViewModel : NotificationObject
	{
		/// <summary>
		/// These are the minimum placeholder sizes for scaled images that are not nine-patch. The
		/// portrait size is used when the image is taller than it is wide, and the landscape size
		/// otherwise, including square images.
		/// </summary>
		private readonly static Size portraitPlaceholderMinSize = new Size(65, 97);
		private readonly static Size landscapePlaceholderMinSize = new Size(133, 75);

		#region Properties

		public FileSystemReference FileSystemReference { get; set; }

		public string Text { get; set; }

		public string Category { get; set; }

		public string SubCategory { get; set; }

		public Size ImageSize { get; set; }

		public int PlaceholderWidth { get; set; }

		public int PlaceholderHeight { get; set; }

		public double Radius { get; set; }

        public bool Required { get; set; }

		public ImageType Type { get; set; }

		public bool IsNinePatch { get; set; }

		public IEnumerable<ProjectFramework> Frameworks { get; set; }

		#endregion

		#region Constructors

		public MobilePropertiesImageViewModel(FileSystemReference fileSystemReference)
		{
			this.FileSystemReference = fileSystemReference;
		}

		public MobilePropertiesImageViewModel(FileSystemReference imageReference, ImageDefinition imageDefinition, ImageType type)
		{
			this.FileSystemReference = imageReference;
			this.Text = imageDefinition.MetaData.Text;
			this.Category = imageDefinition.MetaData.Category;
			// Upper-casing makes subcategory names compare and display the same whatever case the
			// metadata uses.
			this.SubCategory = imageDefinition.MetaData.SubCategory.ToUpper();
			this.Required = imageDefinition.MetaData.Required;
			// Type must be set before SetPlaceholderSize runs, because that method reads it to
			// decide whether to apply a minimum size.
			this.Type = type;
			this.IsNinePatch = type == ImageType.NinePatch;
			this.Radius = 0;
			this.ImageSize = new Size(imageDefinition.Width, imageDefinition.Height);

			var displayRatio = imageDefinition.MetaData.DisplayRatio;
			this.SetPlaceholderSize(displayRatio, imageDefinition.Width, imageDefinition.Height);
			this.SetFrameworks(imageDefinition.MetaData.Frameworks);
		}

		#endregion

		#region Methods

		public void SetCornerRadius(double radius)
		{
			this.Radius = radius;
		}

		/// <summary>
		/// Raises a change for FileSystemReference even though it stays the same, so bindings read
		/// the image again.
		/// </summary>
		public void Invalidate()
		{
			this.RaisePropertyChanged(() => this.FileSystemReference);
		}

		private void SetPlaceholderSize(float displayRatio, int width, int height)
		{
			// We should display the image in its real size.
			if (displayRatio == 1)
			{
				this.PlaceholderWidth = width;
				this.PlaceholderHeight = height;
				return;
			}

			// Example: a 50x100 image with ratio 0.5 scales to 25x50. It is portrait and not
			// nine-patch, so it is raised to 65x97.
			var placeholderWidth = width * displayRatio;
			var placeholderHeight = height * displayRatio;

			// Nine-patch images keep double.MinValue, so Math.Max always picks the scaled size and
			// no minimum applies.
			var minWidth = double.MinValue;
			var minHeight = double.MinValue;

			// Hardcode icons minimal width and height
			if (this.Type != ImageType.NinePatch)
			{
				var minSize = width < height ? portraitPlaceholderMinSize : landscapePlaceholderMinSize;
				minWidth = minSize.Width;
				minHeight = minSize.Height;
			}

			// Convert.ToInt32 rounds to the nearest integer, with halves going to the even number,
			// so 32.5 becomes 32 and 33.5 becomes 34.
			this.PlaceholderWidth = Convert.ToInt32(Math.Max((double)placeholderWidth, minWidth));
			this.PlaceholderHeight = Convert.ToInt32(Math.Max((double)placeholderHeight, minHeight));
		}

		private void SetFrameworks(IEnumerable<string> frameworks)
		{
			var result = new List<ProjectFramework>();
			ProjectFramework projectFramework;
			foreach (var framework in frameworks)
			{
				// Parsing ignores case, and names that do not match a ProjectFramework value are
				// dropped without error.
				if (Enum.TryParse<ProjectFramework>(framework, true, out projectFramework))
				{
					result.Add(projectFramework);
				}
			}
			this.Frameworks = result;
		}

		#endregion
	}
}
