/*
 * Produces device-sized screenshots of the simulator. One path renders the simulator content
 * element to PNG on the synchronization context and returns it Base64-encoded. The other path asks
 * the simulator's browser for a bitmap at the real device width and at a height that leaves out an
 * opaque status bar. When the status bar is visible, it also renders the bar scaled to device
 * pixels and stacks it above the content, then saves a PNG to the given path. Device size comes
 * from the current device definition, with width and height swapped for landscape.
 */
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Telerik.BlackDragon.Client.Simulator.ViewModels;
using Telerik.BlackDragon.Client.UI;
using static Telerik.BlackDragon.Client.TaskFactories;
using Telerik.BlackDragon.Common.Windows;
using Telerik.Windows.Media.Imaging;
using Size = System.Windows.Size;

namespace Telerik.BlackDragon.Client.Simulator.Screenshot
{
    [Export(typeof(IScreenshotProvider))]
    class ScreenshotProvider : IScreenshotProvider
    {
        /// <summary>
        /// Both rendering paths export at 96 DPI, the WPF device-independent density, so one
        /// element unit maps to one pixel before any resizing.
        /// </summary>
        private const int Dpi = 96;
        /// <summary>
        /// Holds the target path from TakeScreenshotAsync until TakeScreenshotFinalize saves to it.
        /// </summary>
        private string screenshotFilePath;

        [Import]
        public SimulatorViewModel SimulatorViewModel { get; set; }

        [Import]
        public SimulatorView SimulatorView { get; set; }

        private double DeviceScaleFactor
        {
            get
            {
                // Multiplying by 1.0 forces floating-point division: for example, a real width of
                // 750 over a simulator screen width of 375 gives 2.0.
                return 1.0 * this.RealDeviceSize.Width / this.SimulatorViewModel.ScreenWidth;
            }
        }

        private Telerik.BlackDragon.Common.Data.ImageService.Size RealDeviceSize
        {
            get
            {
                SimulatorDeviceSize screenSize = this.SimulatorViewModel.CurrentDeviceDefinition.Size;

                // Portrait orientations keep the definition's width and height, and landscape ones
                // swap them, so a 750x1334 device in landscape yields 1334x750.
                if (this.SimulatorViewModel.CurrentOrientation == Orientation.Portrait ||
                    this.SimulatorViewModel.CurrentOrientation == Orientation.PortraitUpsideDown)
                {
                    return new Telerik.BlackDragon.Common.Data.ImageService.Size { Width = screenSize.ScreenRealWidth, Height = screenSize.ScreenRealHeight };
                }
                else
                {
                    return new Telerik.BlackDragon.Common.Data.ImageService.Size { Width = screenSize.ScreenRealHeight, Height = screenSize.ScreenRealWidth };
                }
            }
        }

        public Task<string> GetScreenshotBase64EncodedAsync()
        {
            // The cast throws if the content is not a FrameworkElement, and the export itself runs
            // through SynchronizationContextFactory on that context.
            var frameworkElement = (FrameworkElement)this.SimulatorViewModel.SimulatorContent;
            return SynchronizationContextFactory
                .StartNew(() =>
                    {
                        return ScreenshotProvider.EncodeFrameworkElementBitmapToString(frameworkElement);
                    });
        }

        public async Task<bool> TakeScreenshotAsync(string screenshotFilePath)
        {
            this.screenshotFilePath = screenshotFilePath;
            var webBrowser = this.SimulatorViewModel.SimulatorLoadService.Simulator;
            // The requested height leaves out the area an opaque status bar covers, because that
            // bar is rendered separately and stacked above the content.
            int contentHeight = CalculateSimulatorContentHeight();

            var screenshot = await webBrowser.TakeScreenshot(this.RealDeviceSize.Width, contentHeight);
            // A null bitmap from the browser means the capture failed; nothing is written to disk
            // and false is returned.
            bool isComplete = screenshot != null;
            if (isComplete)
            {
                this.TakeScreenshotFinalize(screenshot);
            }
            return isComplete;
        }

        private void TakeScreenshotFinalize(Bitmap screenshot)
        {
            if (this.SimulatorViewModel.IsStatusBarVisible)
            {
                // The bar is exported at 96 DPI and then resized to the device width and the
                // scaled bar height, so its pixel width matches the content bitmap.
                Size statusBarSize = CalculateScaledStatusBarSize();
                FrameworkElement statusBar = this.SimulatorView.StatusBar;
                using (MemoryStream statusBarScreenshotStream = EncodeFrameworkElementBitmapToStream(statusBar, ScreenshotProvider.Dpi, ScreenshotProvider.Dpi, statusBarSize))
                using (var statusBarScreenshot = new Bitmap(statusBarScreenshotStream))
                using (var combinedScreenshot = this.CombineScreenshotElements(statusBarScreenshot, screenshot))
                {
                    combinedScreenshot.Save(this.screenshotFilePath, System.Drawing.Imaging.ImageFormat.Png);
                    screenshot.Dispose();
                }
            }
            else
            {
                // Without a status bar, the content is cloned into 24-bit RGB, the same pixel
                // format the combined image uses, before it is saved.
                var screenshotClone = screenshot.Clone(new System.Drawing.Rectangle(0, 0, screenshot.Width, screenshot.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                screenshotClone.Save(this.screenshotFilePath, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        private int CalculateSimulatorContentHeight()
        {
            // A hidden or transparent status bar takes no space from the content, so the full
            // device height is used.
            if (!this.SimulatorViewModel.IsStatusBarVisible || this.SimulatorViewModel.IsStatusBarTransparent)
            {
                int height = this.RealDeviceSize.Height;
                return height;
            }
            else
            {
                // Example: a 20-unit status bar at scale 2.0 removes 40 pixels, so a 1334-pixel
                // device height gives 1294; any fraction from scaling is truncated by the int
                // cast.
                double hiddenPartHeight = this.SimulatorViewModel.StatusBarHeight * this.DeviceScaleFactor;
                return this.RealDeviceSize.Height - (int)(hiddenPartHeight);
            }
        }

        private Size CalculateScaledStatusBarSize()
        {
            if (!this.SimulatorViewModel.IsStatusBarVisible)
            {
                return Size.Empty;
            }
            else
            {
                return new Size(this.RealDeviceSize.Width, this.SimulatorViewModel.StatusBarHeight * this.DeviceScaleFactor);
            }
        }

        private Bitmap CombineScreenshotElements(Bitmap statusBar, Bitmap content)
        {
            Bitmap combinedScreenshot = null;

            int combinedWidth = content.Width;
            int combinedHeight = content.Height;
            int contentOffsetTop = 0;
            // A transparent bar adds no height and the content stays at the top, so the bar is
            // drawn over the content's upper edge.
            if (this.SimulatorViewModel.IsStatusBarVisible && !this.SimulatorViewModel.IsStatusBarTransparent)
            {
                combinedHeight += statusBar.Height;
                contentOffsetTop = statusBar.Height;
            }

            combinedScreenshot = new Bitmap(combinedWidth, combinedHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            using (var graphics = Graphics.FromImage(combinedScreenshot))
            {
                // Content is drawn first and the status bar second, so the bar lies on top
                // wherever the two overlap.
                graphics.DrawImage(content, new System.Drawing.Rectangle(0, contentOffsetTop, content.Width, content.Height));
                graphics.DrawImage(statusBar, new System.Drawing.Rectangle(0, 0, statusBar.Width, statusBar.Height));
            }

            return combinedScreenshot;
        }

        private static MemoryStream EncodeFrameworkElementBitmapToStream(FrameworkElement frameworkElement, double dpiX, double dpiY, Size newSize)
        {
            var encodedBitmapStream = new MemoryStream();

            var encoder = new PngBitmapEncoder();

            // The resize branch reads the rendered frame from encoder.Frames after this export.
            frameworkElement.ExportToImage(encodedBitmapStream, dpiX, dpiY, encoder);

            // For a non-empty size, the frame is resized and re-encoded into a new stream that is
            // rewound to position 0, so a Bitmap can read it from the start.
            if (!newSize.IsEmpty)
            {
                var frame = encoder.Frames[0];
                var resizedFrame = frame.ResizeFrame(newSize);
                var resizedStream = new MemoryStream();
                new PngBitmapEncoder { Frames = { resizedFrame } }.Save(resizedStream);
                resizedStream.Position = 0;
                return resizedStream;
            }
            else
            {
                return encodedBitmapStream;
            }
        }

        private static string EncodeFrameworkElementBitmapToString(FrameworkElement frameworkElement)
        {
            using (MemoryStream stream = EncodeFrameworkElementBitmapToStream(frameworkElement, ScreenshotProvider.Dpi, ScreenshotProvider.Dpi, Size.Empty))
            {
                // ToArray copies the whole buffer whatever the stream's position, so the stream
                // does not need rewinding first.
                string encoded = System.Convert.ToBase64String(stream.ToArray());
                return encoded;
            }
        }
    }
}
