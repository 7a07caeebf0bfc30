namespace Telerik.BlackDragon.Common.Windows
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    using Telerik.BlackDragon.Common.Windows;

    /// <summary>
    /// Result of 9 patch image validation or scaling operation. If validation does not succeed Error contains more
    /// details about what went wrong.
    /// </summary>
    public sealed class NinePatchResult
    {
        /// <summary>
        /// Description of the error that occured during an operation.
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// Indicates whether the performed operation has succeeded or failed.
        /// </summary>
        public bool IsSucceeded { get; private set; }

        /// <summary>
        /// The underlying bitmap.
        /// </summary>
        public Bitmap Image { get; private set; }

        /// <summary>
        /// Factory method for creating successful result.
        /// </summary>
        /// <param name="image">Image contained in the result.</param>
        public static NinePatchResult FromImage(Bitmap image)
        {
            return new NinePatchResult { IsSucceeded = true, Image = image };
        }

        /// <summary>
        /// Factory method for creating erroneous result.
        /// </summary>
        /// <param name="error">Error description.</param>
        public static NinePatchResult FromError(string error)
        {
            return new NinePatchResult { IsSucceeded = false, Error = error };
        }
    }

    /// <summary>
    /// <para>
    /// Android's 9 patch images are PNG images which allow scaling of their stretchable parts without one
    /// scaling the entire image. And image can be scaled to any needed size after being edited
    /// appropriately.
    /// To be a valid 9 patch image every pixel on the top and left edges of
    /// the image(except for the bottom-right corner) should be either black or transparent.
    /// </para>
    /// <para>
    /// There can be multiple black substrings which are in transparency and they spcify which area of the image can be
    /// strectched. The first one on the top(x-axis) and left(y-axis) are usually attributed to the image display.
    /// All the other substrings specify where "no drawing zones" are(zones which cannot hold content). The first one
    /// on the bottom(x-axis) and right(y-axis) are usually attributed to the conent display.
    /// </para>
    /// </summary>
    public static class NinePatchImageHelper
    {
        /// <summary>
        /// Width of the marker border on each side of a nine-patch; every "* 2" below removes the
        /// left and right (or top and bottom) border.
        /// </summary>
        private static readonly int transparentPixelsCount = 1;

        /// <summary>
        /// Gets whether the provided <see cref="Color"/> instance represents black pixel in no transparent area. 
        /// </summary>
        /// <param name="c">Color to be checked.</param>
        private static bool PixelIsBlack(Color c)
        {
            // Only fully opaque pure black counts as a marker; semi-transparent black fails both
            // this and the transparency check.
            return c.A == 255 && c.R == 0 && c.G == 0 && c.B == 0;
        }

        /// <summary>
        /// Gets whether the provided <see cref="Color"/> instance represents transparent pixel.
        /// </summary>
        /// <param name="c">Color to be checked.</param>
        private static bool PixelIsTransparent(Color c)
        {
            return c.A == 0;
        }

        /// <summary>
        /// Gets whether the provided <see cref="Color"/> instance represents black pixel in no transparent area or
        /// transparent pixel.
        /// </summary>
        /// <param name="c">Color to be checked.</param>
        private static bool PixelIsAllowed(Color c)
        {
            return PixelIsBlack(c) || PixelIsTransparent(c);
        }

        public static System.ComponentModel.DataAnnotations.ValidationResult ValidateNinePatchImage(System.IO.Stream imageStream)
        {
            using (var srcImage = new System.Drawing.Bitmap(imageStream))
            {
                // At least 3x3 is needed so one content pixel remains inside the one-pixel border
                // on every side.
                if (srcImage.PhysicalDimension.Width < 3 || srcImage.PhysicalDimension.Height < 3)
                {
                    return new System.ComponentModel.DataAnnotations.ValidationResult("Image is too small.");
                }

                var width = (int)srcImage.PhysicalDimension.Width;
                var height = (int)srcImage.PhysicalDimension.Height;

                // Iterate through the top border of the image and check for black and transparent pixels.
                var errorFormat = "Non black or transparent pixel found on x: {0} y: {1}";
                var topBorderHasBlackPixel = false;
                for (var x = 0; x < width; x++)
                {
                    var c = srcImage.GetPixel(x, 0);
                    if (!PixelIsAllowed(c))
                    {
                        return new System.ComponentModel.DataAnnotations.ValidationResult(string.Format(errorFormat, x, 0));
                    }
                    else if (!topBorderHasBlackPixel)
                    {
                        // The flag is only set while false, so once a black pixel is seen later
                        // transparent pixels cannot reset it.
                        topBorderHasBlackPixel = PixelIsBlack(c);
                    }
                }

                // Iterate through the left border of the image and check for black and transparent pixels.
                var leftBorderHasBlackPixel = false;
                for (var y = 0; y < height; y++)
                {
                    var c = srcImage.GetPixel(0, y);
                    if (!PixelIsAllowed(c))
                    {
                        return new System.ComponentModel.DataAnnotations.ValidationResult(string.Format(errorFormat, 0, y));
                    }
                    else if (!leftBorderHasBlackPixel)
                    {
                        leftBorderHasBlackPixel = PixelIsBlack(c);
                    }
                }

                // Iterate through the bottom border of the image and check for black and transparent pixels.
                var bottomY = height - 1;
                // Bottom and right borders may be all transparent, so they are only checked for
                // allowed colors, not for black.
                for (var x = 0; x < width; x++)
                {
                    var c = srcImage.GetPixel(x, bottomY);
                    if (!PixelIsAllowed(c))
                    {
                        return new System.ComponentModel.DataAnnotations.ValidationResult(string.Format(errorFormat, x, bottomY));
                    }
                }

                // Iterate through the right border of the image and check for black and transparent pixels.
                var rightX = width - 1;
                for (var y = 0; y < height; y++)
                {
                    var c = srcImage.GetPixel(rightX, y);
                    if (!PixelIsAllowed(c))
                    {
                        return new System.ComponentModel.DataAnnotations.ValidationResult(string.Format(errorFormat, rightX, y));
                    }
                }

                // Check if there is at least one black pixel on top and left borders.
                if (!topBorderHasBlackPixel || !leftBorderHasBlackPixel)
                {
                    // Without a black pixel on both top and left borders there is no stretchable
                    // region and scaling could not proceed.
                    return new System.ComponentModel.DataAnnotations.ValidationResult("There should be at least one black pixel on top and left border.");
                }

                return System.ComponentModel.DataAnnotations.ValidationResult.Success;
            }
        }

        /// <summary>
        /// <para>
        /// Gets 9 patch image scaled to the requested dimensions based on the provided source image. 
        /// </para>
        /// <para>
        /// 9 Patch images are scaled accordingly based on the black pixels in on their top and left borders. By
        /// those pixel we identify wich areas of the source image are scalable. We scale those areas leaving the
        /// rest unscaled.
        /// </para>
        /// <para>
        /// Example of scaling a top border of an image containing 9 rectangles: <br>
        /// Source image area: 6 black pixels; 4 transaprent pixels(not scaled) <br>
        /// Requested image 10 black pixels; 4 transparent pixels(not scaled) <br>
        /// Scaling coeficient for a scalable region (pixel that we are scaling);
        /// <code>6->10 = 10 / 6 = 1.666</code>
        /// Graphics:
        /// <code>
        ///     Source Image                    Destination image
        ///     [0, 1, 1, 0, 0, 0, 1, 0]    -----------> [1.666, 2 * 1.666, 1.666, 1.666, 2 * 1.666, 1.666, 0, 1.666]
        /// </code>
        /// </para>
        /// </summary>
        /// <param name="imageSource">Url of the source image.</param>
        /// <param name="width">Width of the image that we want to scale to.</param>
        /// <param name="height">Height of the image that we want to scale to.</param>
        /// <returns>Scaled 9 patch image.</returns>
        public static NinePatchResult GetNinePatchImage(string imageSource, int width, int height)
        {
            using (var srcImage = new Bitmap(imageSource))
            {
                var srcWidth = (int)srcImage.PhysicalDimension.Width;
                var srcHeight = (int)srcImage.PhysicalDimension.Height;

                // The names are crossed: horizontalBlackPixelsRegions holds rows from the left
                // border and drives vertical scaling, verticalBlackPixelRegions holds columns from
                // the top border and drives horizontal scaling.
                var horizontalBlackPixelsRegions = GetVerticalScalableRegions(srcImage).ToArray();
                var verticalBlackPixelRegions = GetHorizontalScalableRegions(srcImage).ToArray();
                // Without this check the scale calculation would divide by a zero region sum.
                if (!horizontalBlackPixelsRegions.Any() || !verticalBlackPixelRegions.Any())
                {
                    return NinePatchResult.FromError("The source image is not a 9 patch image.");
                }

                var verticalScale = CalculateVerticalScaleCoeficient(srcHeight, height, horizontalBlackPixelsRegions);
                var horizontalScale = CalculateHorizontalScaleCoeficient(srcWidth, width, verticalBlackPixelRegions);
                // A coefficient of zero or less means the requested size is not larger than the
                // fixed parts; for a 10 px wide source with 6 stretchable columns the fixed width
                // is 10 - 2 - 6 = 2, so any width of 2 or less fails.
                if (verticalScale <= 0 || horizontalScale <= 0)
                {
                    // We cannot scale the image
                    return NinePatchResult.FromError("The requested 9 patch image could not be scaled down.");
                }

                // Ownership of this bitmap passes to the result; srcImage is disposed when the
                // using block ends.
                var result = new Bitmap(width, height);
                using (var destGraphics = Graphics.FromImage(result))
                {
                    // Some copy/paste between both while blocks is allowed as long as the code is easier to understand
                    // If number of changes between both blocks increases refactor them to one method
                    var tmpHoriBorderRect = new Rectangle(srcWidth, 1, 1, srcHeight); // Helper rectangle. Invalid border.
                    var tmpVertBorderRect = new Rectangle(1, srcHeight, srcWidth, 1); // Helper rectangle. Invalid border.

                    // Start at 1 to skip the marker border column and row.
                    var srcStartX = 1;
                    var srcStartY = 1;
                    var destStartX = 0.0f;
                    var destStartY = 0.0f;
                    var horiIndex = 0;
                    var vertIndex = 0;
                    var drawHoriRegions = true;
                    var drawVertRegions = true;
                    while (drawHoriRegions)
                    {
                        // Getting vertical region for the srcX with minimal Y
                        var verticalRegion = verticalBlackPixelRegions.Count() > horiIndex ?
                                verticalBlackPixelRegions.ElementAt(horiIndex) :
                                tmpHoriBorderRect;

                        // We have to draw non scalable region vertically(srcStartX-non scalable region X; srcStartY-1)
                        // because scalable region is less than 4 pixels difference in a middle of an image.
                        var nonScalableVertRegionWidth = verticalRegion.X - srcStartX;
                        // The inner loop runs only when fixed columns precede the region, so
                        // columns directly under a stretch marker are drawn only by
                        // DrawHorizontalScalableRegion.
                        if (nonScalableVertRegionWidth > 0)
                        {
                            // drawVertRegions and vertIndex are reset for every column block, so the
                            // row walk happens for each fixed column block.
                            while (drawVertRegions)
                            {
                                // Getting horizontal region for the srcY with minimal X. Could be the same
                                // region as verticalRegion.
                                var horizontalRegion = horizontalBlackPixelsRegions.Count() > vertIndex ?
                                    horizontalBlackPixelsRegions.ElementAt(vertIndex) :
                                    tmpVertBorderRect;

                                // Draw Non scalable y region with non scalable x region
                                destStartY = DrawNonScalableRegion(
                                    srcImage,
                                    destGraphics,
                                    horizontalRegion,
                                    srcStartX,
                                    srcStartY,
                                    nonScalableVertRegionWidth,
                                    destStartX,
                                    destStartY);

                                // Drawing vertically scalable region
                                destStartY = DrawVerticalScalableRegion(
                                    srcImage,
                                    destGraphics,
                                    horizontalRegion,
                                    tmpVertBorderRect,
                                    width,
                                    srcHeight,
                                    destStartY,
                                    verticalScale);

                                srcStartY = horizontalRegion.Bottom;
                                vertIndex++;
                                // After the last real region one more pass draws the fixed rows
                                // below it, unless it already ends at the bottom border.
                                drawVertRegions = vertIndex < horizontalBlackPixelsRegions.Count()
                                                || (vertIndex == horizontalBlackPixelsRegions.Count() && srcStartY < srcHeight - transparentPixelsCount);
                            }

                            // Forwarding the destStartX to the left edge of the next horizontal region
                            destStartX += nonScalableVertRegionWidth;
                        }

                        destStartX = DrawHorizontalScalableRegion(
                                srcImage,
                                destGraphics,
                                verticalRegion,
                                tmpHoriBorderRect,
                                height,
                                srcWidth,
                                destStartX,
                                horizontalScale);

                        // Each column block restarts at the top of the destination and after the
                        // top border of the source.
                        destStartY = 0;
                        srcStartX = verticalRegion.Right;
                        srcStartY = 1;
                        vertIndex = 0;
                        drawVertRegions = true;
                        horiIndex++;

                        // One extra pass after the last region draws the trailing fixed columns,
                        // unless the last region already reaches the right border.
                        drawHoriRegions = horiIndex < verticalBlackPixelRegions.Count()
                                    || (horiIndex == verticalBlackPixelRegions.Count() && srcStartX < srcWidth - transparentPixelsCount);
                    }
                }

                return NinePatchResult.FromImage(result);
            }
        }

        /// <summary>
        /// Draws horizontal scalable region to the destination graphics.
        /// </summary>
        /// <param name="srcImage">Source image which is being 9 patched.</param>
        /// <param name="destGraphics">The destination image's graphis used for drawing.</param>
        /// <param name="horizontalRegion">Vertical region containing the coordinates of the horizontally scalable
        /// region.</param>
        /// <param name="horizontalBorderRectangle">Rectangle representing invalid horizontal border of the source
        /// image.</param>
        /// <param name="destHeight">Destination image height.</param>
        /// <param name="srcWidth">Source image width.</param>
        /// <param name="destStartX">x-axis top left corner of the destination drawing area.</param>
        /// <param name="horizontalScale">Horizontal scale coeficient.</param>
        /// <returns>X-axis top left corner of the destination image after drawing.</returns>
        private static float DrawHorizontalScalableRegion(
            Bitmap srcImage,
            Graphics destGraphics,
            Rectangle horizontalRegion,
            Rectangle horizontalBorderRectangle,
            int destHeight,
            int srcWidth,
            float destStartX,
            float horizontalScale)
        {
            // The sentinel stands for no region, so nothing is drawn and destStartX is unchanged.
            if (horizontalRegion != horizontalBorderRectangle)
            {
                // Calculate y and width(in part of the scalableRegion) to be scaled with the specified coeficient.
                // Actuall destination region should be: new Rectangle(horizontalRegion.X, horizontalRegion.Y
                // horizontalRegionWidth * horizontalScale, horizontalRegion.Height).
                // But we do not need destination x-axis to calculate destination region. In the end
                // horizontalRegion.X and destStartX  are equal.
                var destRegion = new RectangleF(
                    destStartX,
                    0,
                    horizontalRegion.Width * horizontalScale,
                    destHeight);

                var srcRegion = GetSourceScalableHorizontalRegion(horizontalRegion, srcWidth);

                destGraphics.DrawImage(srcImage, destRegion, srcRegion, GraphicsUnit.Pixel);
                // Float edges accumulate; with a 1.666 scale a 3 px region advances destStartX by
                // about 5.
                destStartX = destRegion.Right;
            }

            return destStartX;
        }

        /// <summary>
        /// Draws vertical scalable region to the destination graphics.
        /// </summary>
        /// <param name="srcImage">Source image which is being 9 patched.</param>
        /// <param name="destGraphics">The destination image's graphis used for drawing.</param>
        /// <param name="verticalRegion">Vertical region containing the coordinates of the vertically scalable region.</param>
        /// <param name="verticalBorderRectangle">Rectangle representing invalid vertical border of the source image.</param>
        /// <param name="destWidth">Destination image width.</param>
        /// <param name="srcHeight">Source image height.</param>
        /// <param name="destStartY">Y-axis top left corner of the destination drawing area.</param>
        /// <param name="verticalScale">Vertical scale coeficient.</param>
        /// <returns>Y-axis top left corner of the destination image after drawing.</returns>
        private static float DrawVerticalScalableRegion(
            Bitmap srcImage,
            Graphics destGraphics,
            Rectangle verticalRegion,
            Rectangle verticalBorderRectangle,
            int destWidth,
            int srcHeight,
            float destStartY,
            float verticalScale)
        {
            // if block is used instead of drawing an empty rectanlge
            // empty rectangle could produce unpredticable results
            if (verticalRegion != verticalBorderRectangle)  
            {
                // Calculate x and height(in part of the scalableRegion) to be scaled
                // with the specified coeficient.
                var destRegion = new RectangleF(
                    0,
                    destStartY,
                    destWidth,
                    verticalRegion.Height * verticalScale);

                var srcRegion = GetSourceScalableVerticalRegion(verticalRegion, srcHeight);

                destGraphics.DrawImage(srcImage, destRegion, srcRegion, GraphicsUnit.Pixel);
                // The next fixed or stretched block starts where this one ends.
                destStartY = destRegion.Bottom;
            }

            return destStartY;
        }

        /// <summary>
        /// Draws the non scalable(neither vertical nor horizontal) region of the image to the specified destination.
        /// </summary>
        /// <param name="srcImage">Source image which is being 9 patched.</param>
        /// <param name="destGraphics">The destination image's graphis used for drawing.</param>
        /// <param name="verticalRegion">Vertical region containing the coordinates of the vertically scalable region
        /// for with the last drawn it is borded on the left.</param>
        /// <param name="srcStartX">X-axis coordinate of the source top left corner used to draw the non scalable region.</param>
        /// <param name="srcStartY">Y-axis coordinate of the source top left corner used to draw the non scalable region.</param>
        /// <param name="nonScalableRegionWidth">The width of the non scalable region.</param>
        /// <param name="destStartX">X-axis coordinate of the destination top left corner used to draw the non
        /// scalable region.</param>
        /// <param name="destStartY">Y-axis coordinate of the destination top left corner used to draw the non
        /// scalable region.</param>
        /// <returns>Y-axis top left corner of the destination image after drawing.</returns>
        private static float DrawNonScalableRegion(
            Bitmap srcImage,
            Graphics destGraphics,
            Rectangle verticalRegion,
            int srcStartX,
            int srcStartY,
            int nonScalableRegionWidth,
            float destStartX,
            float destStartY)
        {
            // Draw Non scalable y region with non scalable x region
            var nonScalableRegionHeight = verticalRegion.Y - srcStartY;
            // Zero or negative means the region starts at srcStartY, so there are no fixed rows to
            // copy.
            if (nonScalableRegionHeight > 0)
            {
                var srcNSRect = new RectangleF(
                    srcStartX,
                    srcStartY,
                    nonScalableRegionWidth,
                    nonScalableRegionHeight);

                // This overload draws at source pixel size without scaling.
                destGraphics.DrawImage(
                   srcImage,
                   destStartX,
                   destStartY,
                   srcNSRect,
                   GraphicsUnit.Pixel);

                // Width and Height of both regions are the same thus we can easily increment destStartY
                // To get the y-axis of the top left corner
                destStartY += nonScalableRegionHeight;
            }

            return destStartY;
        }

        /// <summary>
        /// Gets the source vertical region rectangle so as it does not over the source image bounds. 
        /// </summary>
        /// <param name="srcRegion">Source rectangle to be checked and resized accordingly.</param>
        /// <param name="srcHeight">Height of the source image.</param>
        /// <returns>Resized <see cref="RectangleF"/> to fit vertically into the source image.</returns>
        private static RectangleF GetSourceScalableVerticalRegion(Rectangle srcRegion, int srcHeight)
        {
            var srcScalableVertRegion = srcRegion.ToRectangleF();

            // if the bottom border of the black pixel rectangle is the same as the height of the source image, the
            // top border, using of the rectangle's height is moved one pixel up.
            // Depending of the height of the rectangle the Y-axis is moved and the height is "reduced"
            // source.Height - transaprentPixelsCount equals last vertical black pixel coordinates
            if (srcScalableVertRegion.Bottom == srcHeight - transparentPixelsCount)
            {
                // A region taller than one pixel is shortened by one so sampling stays off the
                // border; a one-pixel region instead moves up one row and keeps its height.
                if (srcScalableVertRegion.Height > 1)
                {
                    srcScalableVertRegion.Height -= 1;
                }
                else
                {
                    srcScalableVertRegion.Y -= 1;
                }
            }

            return srcScalableVertRegion;
        }

        /// <summary>
        /// Gets the source horizontal region rectangle so as it does not over the source image bounds. 
        /// </summary>
        /// <param name="srcRegion">Source rectangle to be checked and resized accordingly.</param>
        /// <param name="srcWidth">Width of the source image.</param>
        /// <returns>Resized <see cref="RectangleF"/> to fit horizontally into the source image.</returns>
        private static RectangleF GetSourceScalableHorizontalRegion(Rectangle srcRegion, int srcWidth)
        {
            var srcScalableHoriRegion = srcRegion.ToRectangleF();

            // Mirrors the vertical case: a region ending at the right border is shrunk by one
            // column or, if one pixel wide, moved left one column.
            if (srcScalableHoriRegion.Right == srcWidth - transparentPixelsCount)
            {
                if (srcScalableHoriRegion.Width > 1)
                {
                    srcScalableHoriRegion.Width -= 1;
                }
                else
                {
                    srcScalableHoriRegion.X -= 1;
                }
            }

            return srcScalableHoriRegion;
        }

        /// <summary>
        /// <para>
        /// Calculates horizontal scale coeficient by replacing horizontally scalable parts of the image.
        /// </para>
        /// <para>
        /// Horizontal scale is calculated by moving the invisible non scalable region from the destination image to
        /// the destination image space in place of the scalable regions until the source image is fully patched(all
        /// of the black pixels are used).
        /// </para>
        /// <para>
        /// Example (Horizontal scale is always one because of it being non scalable):
        /// <code>
        /// Source image:           Transformed image:
        /// [0, 1, 1, 0, 0, 0, 1, 0]    -----------> [1, 1, 1, 1, 1, 1, 1, 0]
        /// Destination image:
        /// [1, 1, 1, 1, 1, 1, 1, 0]
        /// </code>
        /// </para>
        /// </summary>
        /// <param name="srcWidth">Source image's width.</param>
        /// <param name="destWidth">Destination image's width to scaled the source to.</param>
        /// <param name="horizontalScalableRegions">Collection of rectangles representing the horizontal scalable regions of the source image.</param>
        /// <returns>Horizontal scale coeficient.</returns>
        private static float CalculateHorizontalScaleCoeficient(
            int srcWidth,
            int destWidth,
            IEnumerable<Rectangle> horizontalScalableRegions)
        {
            var scalableHoriRegionPixels = horizontalScalableRegions.Sum(r => r.Width);
            // Fixed pixels are those outside both borders and outside every region; 10 wide with 6
            // stretchable gives 2.
            var nonscalableHoriPixels = srcWidth - (transparentPixelsCount * 2) - scalableHoriRegionPixels;
            // Fixed pixels keep their size, so only the rest of the destination is shared out; 12
            // wide gives 12 - 2 = 10.
            var destHoriScalableRange = destWidth - nonscalableHoriPixels;
            // The float cast avoids integer division; 10 / 6 gives 1.666.
            return (float)destHoriScalableRange / scalableHoriRegionPixels;
        }

        /// <summary>
        /// Calculates the vertical scale coeficient by replacing vertically scalable parts of the image.
        /// </summary>
        /// <param name="srcHeight">Source image's height.</param>
        /// <param name="destHeight">Destination image's height to scaled the source to.</param>
        /// <param name="verticalScalableRegions">Collection of rectangles representing the vertical scalable regions of the source image.</param>
        /// <returns>Verticel scale coeficient.</returns>
        private static float CalculateVerticalScaleCoeficient(
            int srcHeight,
            int destHeight,
            IEnumerable<Rectangle> verticalScalableRegions)
        {
            var scalableVertRegionPixels = verticalScalableRegions.Sum(r => r.Height);
            // For a source 10 tall with 4 stretchable rows, 10 - 2 - 4 = 4 rows stay fixed.
            var nonscalableVertPixels = srcHeight - (transparentPixelsCount * 2) - scalableVertRegionPixels;
            var destVertScalableRange = destHeight - nonscalableVertPixels;
            return (float)destVertScalableRange / scalableVertRegionPixels;
        }

        /// <summary>
        /// Collects all vertically scalable regions of the provided source <see cref="Bitmap"/> instance.
        /// Black pixels in the left edge of the image are looked up using coordinates of the black pixels in the top border.
        /// </summary>
        /// <param name="image">Source image from which the regions are collected.</param>
        private static IEnumerable<Rectangle> GetVerticalScalableRegions(Bitmap image)
        {
            // 9 patch image source is horizontally flipped in terms of interpretation, because windows has different drawing
            // approach and vertical lines become horizontal and horizontal lines become vertical.
            // Note that: In the comments(in the example) there should be added 2 to all x-axis coordinates, to be visulized
            // correclty. They are used without +2 because image is only 8 px
            var width = (int)image.PhysicalDimension.Width;
            var height = (int)image.PhysicalDimension.Height;
            var currentStartIndex = -1;
            // The loop reaches height - 1, the bottom border row, which is never black in a valid
            // nine-patch, so a region touching the bottom border is still closed there.
            for (int y = 1; y < height; y++) // Start from y = 1 because 0 coordinate should be transparent
            {
                // Gets all the vertical black pixel lines.
                // Vertical black pixels should have pixel color transtion from black to transparent.
                // This could be black to black or transparent to black as well.
                // e.g. Image with 4 vertical scalable regions [0, black, black, 0, black, black, 0, black, 0, black]
                // +1 x and y axis for each y and enf coordinates of each record as they too show the transparent pixels.
                if (PixelIsBlack(image.GetPixel(0, y)))
                {
                    // -1 means no run is open; the first black pixel of a run sets its start.
                    if (currentStartIndex == -1)
                    {
                        currentStartIndex = y;
                    }
                }
                else if (currentStartIndex != -1)
                {
                    // Each run becomes one full-width band excluding the left and right border
                    // columns, with height equal to the run length.
                    yield return new Rectangle(1, currentStartIndex, width - (transparentPixelsCount * 2), y - currentStartIndex);
                    currentStartIndex = -1;
                }
            }
        }

        /// <summary>
        /// Collects all horizontally scalable regions of the provided source <see cref="Bitmap"/> instance.
        /// Black pixels in the top border of the image.
        /// </summary>
        /// <param name="image">Source image from which the regions are collected.</param>
        private static IEnumerable<Rectangle> GetHorizontalScalableRegions(Bitmap image)
        {
            // Same as for the vertical scalable regions but reversed. Note that +2 should be added to all y-axis coordinates in the comments.
            var width = (int)image.PhysicalDimension.Width;
            var height = (int)image.PhysicalDimension.Height;
            var currentStartIndex = -1;
            // As with rows, the right border column ends any run reaching it, since it is not
            // black in a valid image.
            for (int x = 1; x < width; x++)
            {
                if (PixelIsBlack(image.GetPixel(x, 0)))
                {
                    if (currentStartIndex == -1)
                    {
                        currentStartIndex = x;
                    }
                }
                else if (currentStartIndex != -1)
                {
                    // Each run becomes one full-height band excluding the top and bottom border
                    // rows, with width equal to the run length.
                    yield return new Rectangle(currentStartIndex, 1, x - currentStartIndex, height - (transparentPixelsCount * 2));
                    currentStartIndex = -1;
                }
            }
        }
    }
}
