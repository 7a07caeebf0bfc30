using System;
using System.Drawing;

namespace Welmelin.CefGlue.WPF
{
    /// <summary>
    /// One pending screenshot: the size to capture, who gets the bitmap, and the size and scale to restore after.
    /// </summary>
    internal class ScreenshotInfo
    {
        public ScreenshotInfo(int screenshotWidth, int screenshotHeight, Action<Bitmap> callback, int originalWidth, int originalHeight, double originalScaleFactor)
        {
            this.ScreenshotWidth = screenshotWidth;
            this.ScreenshotHeight = screenshotHeight;
            this.Callback = callback;
            this.OriginalWidth = originalWidth;
            this.OriginalHeight = originalHeight;
            this.OriginalScaleFactor = originalScaleFactor;
        }

        public int ScreenshotWidth { get; private set; }

        public int ScreenshotHeight { get; private set; }

        public Action<Bitmap> Callback { get; private set; }

        public int OriginalWidth { get; private set; }

        public int OriginalHeight { get; private set; }

        public double OriginalScaleFactor { get; private set; }

        /// <summary>
        /// The page is zoomed by the same ratio as the width, so the screenshot shows the layout seen in the control,
        /// only larger or smaller; e.g. 400 px at scale 1 taken at 800 px gives scale 2.
        /// </summary>
        public double ScreenshotScaleFactor
        {
            get { return this.OriginalScaleFactor * this.ScreenshotWidth / this.OriginalWidth; }
        }
    }
}
