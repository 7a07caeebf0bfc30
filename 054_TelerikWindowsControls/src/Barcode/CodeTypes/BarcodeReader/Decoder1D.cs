/*
 * Reads a bitmap into a matrix of raw pixel values and decodes one-dimensional barcodes from it.
 * Each column is scanned top to bottom and split into vertical runs of identical pixel values.
 * Dark runs that cover about the same rows are grouped across columns. Each group's column pattern
 * becomes bar and space widths, then a string of '1' and '0' modules, which every supported
 * symbology decoder scores. The constructor runs these steps in a fixed order, because each step
 * reads the fields the previous one fills; the best-scoring result across all groups and decoders
 * is kept in DecodedString, ClosestMatch and CodeType.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Barcode.CodeTypes.BarcodeReader
{
    /// <summary>
    /// Does all decoding inside the constructor, so results are ready as soon as an instance
    /// exists.
    /// </summary>
    internal class Decoder1D : DecoderBase
    {
        #region Fields
        /// <summary>
        /// Image height in pixels; stays zero when no image is given, which makes every later scan
        /// loop run zero times.
        /// </summary>
        private long totalRows;
        /// <summary>
        /// Image width in pixels; segments are collected one column at a time up to this bound.
        /// </summary>
        private long totalColumns;
        /// <summary>
        /// Light or dark class of the run being built, chosen by IsPixelLight on the run's first
        /// pixel.
        /// </summary>
        private ModuleColor currentColor;
        /// <summary>
        /// Alternating dark and light widths, in columns, for the group being decoded; rebuilt for
        /// each group.
        /// </summary>
        private List<Module1D> modulesList1D;
        /// <summary>
        /// Every vertical run of equal pixel values, ordered by column and then by start row.
        /// </summary>
        private List<SingleSegment> singleSegmentList;
        /// <summary>
        /// Dark runs grouped by overlapping row ranges; each group holds at most one run per
        /// column.
        /// </summary>
        private List<List<SingleSegment>> singleSegmentGroupsList;
        /// <summary>
        /// Group with the most runs, ties broken by total run length; the average start and end
        /// helpers read it.
        /// </summary>
        private List<SingleSegment> largestSegmentGroup;
        /// <summary>
        /// Raw pixel values indexed as [row, column].
        /// </summary>
        private int[,] pixelMatrix;
        /// <summary>
        /// Result of the last DetermineInterception call, stored as the int value of an
        /// InterceptionType.
        /// </summary>
        private int currentInterception;
        #endregion //Fields

        #region Constructors
        
        /// <summary>
        /// Steps must run in this order: pixels, then runs, then groups, then filtering, then
        /// decoding.
        /// </summary>
        internal Decoder1D(BitmapSource imageSource)
        {
            this.ImageSource = imageSource;

            if (this.ImageSource != null)
            {
                // With no image the matrix stays null, but the later steps still run safely
                // because the row and column counts are zero.
                this.DecodeImage();
            }

            this.InitializeSingleSegmentList();
            this.InitializeSingleSegmentGroupsList();
            this.NormalizeSingleSegmentGroupsListEndings();
            this.DecodeSegments();
        }
        #endregion //Constructors
        
        #region Properties
        internal int[,] PixelMatrix
        {
            get
            {
                return this.pixelMatrix;
            }
            set
            {
                this.pixelMatrix = value;
            }
        }

        internal List<SingleSegment> LargestSegmentGroup
        {
            get
            {
                return this.largestSegmentGroup;
            }
            set
            {
                this.largestSegmentGroup = value;
            }
        }
        internal List<List<SingleSegment>> SingleSegmentGroupsList
        {
            get
            {
                return this.singleSegmentGroupsList;
            }
            set
            {
                this.singleSegmentGroupsList = value;
            }
        }

        internal List<SingleSegment> SingleSegmentList
        {
            get
            {
                return this.singleSegmentList;
            }
            set
            {
                this.singleSegmentList = value;
            }
        }

        internal List<Module1D> ModulesList1D
        {
            get
            {
                return this.modulesList1D;
            }
            set
            {
                this.modulesList1D = value;
            }
        }

        internal BarcodeType CodeType { get; set; }
       
        #endregion //Properties

        #region Methods
        /// <summary>
        /// Copies the image's pixels into pixelMatrix, one int per pixel, and records the image
        /// size.
        /// </summary>
        internal void DecodeImage()
        {
            WriteableBitmap currentImage = new WriteableBitmap(this.ImageSource);
            // Stride is the width in bytes per row; a format that reports fewer than 8 bits per
            // pixel gives zero, so the width in pixels is used instead.
            int stride = this.ImageSource.PixelWidth * (this.ImageSource.Format.BitsPerPixel / 8);
            if (stride == 0)
            {
                stride = currentImage.PixelWidth;
            }

            // Rounds the stride up to a multiple of 4, e.g. 30 becomes 32.
            int missingBytes = stride % 4;
            if (missingBytes != 0)
            {
                stride += (4 - missingBytes);
            }

            int[] pixels = new int[(stride * currentImage.PixelHeight)];
            currentImage.CopyPixels(pixels, stride,0);

            this.totalRows = this.ImageSource.PixelHeight;
            this.totalColumns = this.ImageSource.PixelWidth;
            this.pixelMatrix = new int[this.totalRows, this.totalColumns];
            // Fills the matrix row by row from consecutive array entries, so counter moves on by
            // one per pixel, not by the stride.
            int counter = 0;
            for (int i = 0; i < this.totalRows; i++)
            {
                for (int j = 0; j < this.totalColumns; j++)
                {
                    // An empty buffer leaves the matrix at its default zeros instead of indexing
                    // into it.
                    if (pixels.Length > 0)
                    {
                        this.pixelMatrix[i, j] = pixels[counter];
                    }
                    counter++;
                }
            }
        }

        /// <summary>
        /// Compares two groups by the sum of their run lengths in rows; the first list wins a tie,
        /// so the earlier group is kept.
        /// </summary>
        private static List<SingleSegment> GetLargerArea(List<SingleSegment> firstList, List<SingleSegment> secondList)
        {
            long firstArea = 0;
            long secondArea = 0;
            foreach (SingleSegment item in firstList)
            {
                firstArea += item.EndRowIndex - item.StartRowIndex;
            }
            foreach (SingleSegment item in secondList)
            {
                secondArea += item.EndRowIndex - item.StartRowIndex;
            }
            return secondArea > firstArea ? secondList : firstList;
        }

        /// <summary>
        /// Scans column by column and splits each column into maximal runs of exactly equal pixel
        /// values, so two slightly different dark shades become separate segments.
        /// </summary>
        private void InitializeSingleSegmentList()
        {
            this.SingleSegmentList = new List<SingleSegment>();

            for (int i = 0; i < this.totalColumns; i++)
            {
                for (int j = 0; j < this.totalRows; )
                {
                    // FindSequenceEnd compares against this base property, so it must be set
                    // before the call.
                    this.OriginalColorCurrentPixel = this.pixelMatrix[j, i];
                    int sequenceLength = this.FindSequenceEnd(j, i);
                    this.currentColor = IsPixelLight(this.pixelMatrix[j, i]) ? ModuleColor.Light : ModuleColor.Dark;
                    // The end row is exclusive: a run starting at row 4 with length 3 covers rows
                    // 4, 5 and 6 and stores end 7.
                    SingleSegment segment = new SingleSegment(i, j, (j + sequenceLength), this.currentColor, this.OriginalColorCurrentPixel);
                    this.SingleSegmentList.Add(segment);
                    // Jumping by the run length (always at least 1) moves to the first pixel of
                    // the next run and ends the loop.
                    j += sequenceLength;
                }
            }
        }
        /// <summary>
        /// Walks back from index to the nearest dark segment; the loop stops before index 0, so the
        /// first segment is never returned, and a not-found result is a segment with every index
        /// set to -1.
        /// </summary>
        private SingleSegment GetPreviousDarkSegment(int index)
        {
            SingleSegment result = new SingleSegment(-1, -1, -1, ModuleColor.Dark, -1L, false);

            for (; index > 0; index--)
            {
                if (this.SingleSegmentList[index].SegmentColor == ModuleColor.Dark)
                {
                    result = this.SingleSegmentList[index];
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the first group whose reference rows overlap the segment enough, or -1. Full
        /// covers (Equal, LocalExceed) match at once; partial cases need more than half of the
        /// segment's length, e.g. reference rows 10-30 against segment 20-50 overlap by 10 of 30
        /// rows (0.33), so that group is skipped.
        /// </summary>
        private int DeterminePlacementIndex(List<int> startRows, List<int> endRows, SingleSegment segment)
        {
            int result = -1;
            for (int i = 0; i < startRows.Count; i++)
            {
                this.DetermineInterception(startRows[i], endRows[i], segment.StartRowIndex, segment.EndRowIndex);
                // The reference ranges are those of each group's first segment, as recorded when
                // the group was created.
                if (this.currentInterception != (int)InterceptionType.NoInterception)
                {
                    if (this.currentInterception == (int)InterceptionType.Equal || this.currentInterception == (int)InterceptionType.LocalExceed)
                    {
                        result = i;
                        break;
                    }
                    if (this.currentInterception == (int)InterceptionType.ContainedInSegment)
                    {
                        // The reference lies inside the segment, so its own length is the overlap:
                        // reference 10-30 inside segment 5-40 gives 20/35, about 0.57, which
                        // matches.
                        double local = Math.Abs(startRows[i] - endRows[i]);
                        double global = Math.Abs(segment.StartRowIndex - segment.EndRowIndex);
                        if (local / global > 0.5)
                        {
                            result = i;
                            break;
                        }
                    }
                    else if (this.currentInterception == (int)InterceptionType.ExceedSegment)
                    {
                        double local = Math.Abs(endRows[i] - segment.StartRowIndex);
                        // Segment length is at least 1 because every run holds at least one pixel,
                        // so these divisions never divide by zero.
                        double global = (segment.EndRowIndex - segment.StartRowIndex);
                        if (local / global > 0.5)
                        {
                            result = i;
                            break;
                        }
                    }
                    else
                    {
                        // Here the reference starts below the segment's start and ends past its
                        // end, so the overlap runs from the reference start to the segment end.
                        double local = Math.Abs(startRows[i] - segment.EndRowIndex);
                        double global = (segment.EndRowIndex - segment.StartRowIndex);
                        if (local / global > 0.5)
                        {
                            result = i;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Classifies how the reference range (startLocal to endLocal) sits against the segment
        /// range, both with exclusive ends, and writes the result to currentInterception instead of
        /// returning it.
        /// </summary>
        private void DetermineInterception(int startLocal, int endLocal, int startSegment, int endSegment)
        {
            int result;
            if (startLocal == startSegment)
            {
                if (endLocal >= endSegment)
                {
                    //totaly intercepted. Pointless to continue comparing the sets
                    result = (int)InterceptionType.Equal;
                }
                else
                {
                    // Same start but a longer segment means the reference lies inside the segment.
                    result = (int)InterceptionType.ContainedInSegment;
                }
            }
            else if (startLocal > startSegment)
            {
                // Reference starts lower and ends lower: partial overlap only when the segment
                // still reaches past the reference start.
                if (endLocal > endSegment)
                {
                    if (endSegment > startLocal)
                    {
                        //There is a segment intercetpion. Add only the unique row
                        result = (int)InterceptionType.ExceedLocal;
                    }
                    else
                    {
                        result = (int)InterceptionType.NoInterception;
                    }
                }
                else if (endLocal < endSegment)
                {
                    //The local set meets the full global segment. No need to continue
                    result = (int)InterceptionType.ContainedInSegment;
                }
                else
                {
                    result = (int)InterceptionType.NoInterception;
                }
            }
            else
            {
                // Reference starts higher than the segment.
                if (endLocal == endSegment)
                {
                    //The segment is under the local set
                    result = (int)InterceptionType.Equal;
                }
                else if (endLocal < endSegment)
                {
                    // Reference ends inside the segment, so it overlaps only if it ends below the
                    // segment start.
                    if (startSegment < endLocal)
                    {
                        //There is a segment intercetpion. Add only the unique row 
                        result = (int)InterceptionType.ExceedSegment;
                    }
                    else
                    {
                        result = (int)InterceptionType.NoInterception;
                    }

                }
                else
                {
                    //The global segment meets the full local range
                    result = (int)InterceptionType.LocalExceed;
                }
            }
            // DeterminePlacementIndex reads the result from this field right after the call.
            this.currentInterception = result;
        }

        /// <summary>
        /// Places every dark segment in the first matching group, or starts a new group whose range
        /// becomes the reference for later segments; light segments are ignored here.
        /// </summary>
        private void InitializeSingleSegmentGroupsList()
        {
            this.SingleSegmentGroupsList = new List<List<SingleSegment>>();
            List<int> startRows = new List<int>();
            List<int> endRows = new List<int>();

            for (int i = 0; i < this.SingleSegmentList.Count; i++)
            {
                if (this.SingleSegmentList[i].SegmentColor == ModuleColor.Dark)
                {
                    // startRows and endRows run in parallel with the group list, so index i in
                    // them describes group i.
                    int placementIndex = this.DeterminePlacementIndex(startRows, endRows, this.SingleSegmentList[i]);
                    if (placementIndex != -1)
                    {
                        //avoid duplicates
                        SingleSegment dupCheck = new SingleSegment(-1, -1, -1, ModuleColor.Dark, -1L, false);

                        // A group always has at least one segment once created, so the -1
                        // placeholder only covers the impossible empty case.
                        if (this.SingleSegmentGroupsList[placementIndex].Count > 0)
                        {
                            dupCheck = this.SingleSegmentGroupsList[placementIndex][this.SingleSegmentGroupsList[placementIndex].Count - 1];
                        }

                        // Segments arrive column by column, so checking only the last entry keeps
                        // at most one segment per column in a group; the first match in a column
                        // wins.
                        if (this.SingleSegmentList[i].ColumnIndex != dupCheck.ColumnIndex)
                        {
                            this.SingleSegmentGroupsList[placementIndex].Add(this.SingleSegmentList[i]);
                        }
                    }
                    else
                    {
                        // Create new segment group, because the current segment does not belong to any existing group
                        List<SingleSegment> newList = new List<SingleSegment>();
                        newList.Add(this.SingleSegmentList[i]);
                        this.SingleSegmentGroupsList.Add(newList);
                        startRows.Add(this.SingleSegmentList[i].StartRowIndex);
                        endRows.Add(this.SingleSegmentList[i].EndRowIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Counts how many pixels from the given row downward equal OriginalColorCurrentPixel,
        /// stopping at the last row; the result is at least 1, even on a one-row image.
        /// </summary>
        private int FindSequenceEnd(int row, int column)
        {
            //begin with 1 in order to count the current pixel too
            int sequenceLength = 1;
            for (; row <= this.totalRows - 2; row++)
            {
                // Reads row + 1, which the loop bound keeps inside the matrix.
                long nextPix = this.pixelMatrix[row + 1, column];
                if (this.OriginalColorCurrentPixel != nextPix)
                {
                    break;
                }

                sequenceLength++;
            }
            return sequenceLength;
        }

        /// <summary>
        /// Keeps the group with the most segments; on equal counts GetLargerArea picks the one with
        /// more total rows.
        /// </summary>
        private void SetLargestSegmentsGroup()
        {
            this.LargestSegmentGroup = new List<SingleSegment>();
            foreach (List<SingleSegment> item in this.SingleSegmentGroupsList)
            {
                if (this.LargestSegmentGroup.Count < item.Count)
                {
                    this.LargestSegmentGroup = item;
                }
                else if (this.LargestSegmentGroup.Count == item.Count)
                {
                    this.LargestSegmentGroup = Decoder1D.GetLargerArea(this.LargestSegmentGroup, item);
                }
            }
        }

        /// <summary>
        /// Replaces every group with a copy that drops its very short runs, keeping the group order
        /// so indexes still line up.
        /// </summary>
        private void NormalizeSingleSegmentGroupsListEndings()
        {
            // Declared outside the loop, so this value is not reset between groups before the next
            // sum is added.
            double avgLength = 0;
            List<List<SingleSegment>> resultList = new List<List<SingleSegment>>();
            for (int i = 0; i < this.SingleSegmentGroupsList.Count; i++)
            {
                foreach(var item in this.SingleSegmentGroupsList[i])
                {
                    avgLength += (item.EndRowIndex - item.StartRowIndex);
                }
                // For the first group, lengths 40, 40 and 2 give 82/3 ≈ 27.3 here.
                avgLength /= this.SingleSegmentGroupsList[i].Count;
                resultList.Add(this.NormalizeSegmentList(i, avgLength));
            }
            this.SingleSegmentGroupsList = resultList;
        }

        /// <summary>
        /// Keeps runs at least a tenth of avgLength long: with 27.3 the cutoff is about 2.73, so
        /// the 2-row run is dropped and the 40-row runs stay.
        /// </summary>
        private List<SingleSegment> NormalizeSegmentList(int index, double avgLength)
        {
            List<SingleSegment> resultList = new List<SingleSegment>();
            double currentLength;
            foreach (var item in this.SingleSegmentGroupsList[index])
            {
                currentLength = item.EndRowIndex - item.StartRowIndex;
                if (currentLength >= avgLength / 10)
                {
                    resultList.Add(item);
                }
            }
            return resultList;
        }

        /// <summary>
        /// Integer mean of the largest group's start rows, truncated; returns 0 for an empty group.
        /// </summary>
        private int CalculateAvarageStart()
        {
            int value = 0;
            int sum = 0;
            foreach (SingleSegment item in this.LargestSegmentGroup)
            {
                sum += item.StartRowIndex;
            }
            if (this.largestSegmentGroup.Count > 0)
            {
                value = sum / this.LargestSegmentGroup.Count;
            }

            return value;
        }

        /// <summary>
        /// Integer mean of the largest group's end rows (exclusive ends), truncated; returns 0 for
        /// an empty group.
        /// </summary>
        private int CalculateAvarageEnd()
        {
            int sum = 0;
            int value = 0;
            foreach (SingleSegment item in this.LargestSegmentGroup)
            {
                sum += item.EndRowIndex;
            }
            if (this.LargestSegmentGroup.Count > 0)
            {
                value = sum / this.LargestSegmentGroup.Count;
            }

            return value;
        }

        /// <summary>
        /// Decodes every group in turn; ClosestMatch is not reset between groups, so only a
        /// strictly better score from a later group replaces an earlier result.
        /// </summary>
        private void DecodeSegments()
        {
            foreach (List<SingleSegment> item in this.SingleSegmentGroupsList)
            {
                this.Populate1DModuleList(item);
                this.SetEncodedData();
                this.MatchCodes();
            }
        }

        /// <summary>
        /// Turns a group's column indexes into alternating dark and light widths. Columns 3, 4, 5,
        /// 8, 9 give Dark 3, Light 2 (columns 6 and 7), then Dark 2.
        /// </summary>
        private void Populate1DModuleList(List<SingleSegment> segmentList)
        {
            this.ModulesList1D = new List<Module1D>();
            // Stays -1, so the first pass always enters the inner loop, which uses up the whole
            // list; index then equals Count and the outer loop ends.
            int columnIndexCheck = -1;

            for (int index = 0; index < segmentList.Count;  index++)
            {
                SingleSegment currentSegment = segmentList[index];

                if (currentSegment.ColumnIndex != columnIndexCheck)
                {
                    int width = 1;
                    for (; index < segmentList.Count; index++)
                    {
                        SingleSegment nextSegment = segmentList[index];
                        if (index + 1 < segmentList.Count)
                        {
                            SingleSegment nextDarkSegment = segmentList[index + 1];
                            // Neighbouring columns extend the current bar; any gap closes the bar
                            // and records the gap as a space.
                            if (nextSegment.ColumnIndex == (nextDarkSegment.ColumnIndex - 1))
                            {
                                width++;
                            }
                            else
                            {
                                this.ModulesList1D.Add(new Module1D(ModuleColor.Dark, width));
                                width = 1;

                                // Add the light ones as well because they builds the relationship between thier widths
                                int lightWidth = nextDarkSegment.ColumnIndex - nextSegment.ColumnIndex - 1;
                                this.ModulesList1D.Add(new Module1D(ModuleColor.Light, lightWidth));
                            }
                        }
                        else
                        {
                            // Make sure the last column dark moddules are added to the bar code array. There is no light columnt right after that
                            this.ModulesList1D.Add(new Module1D(ModuleColor.Dark, width));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts module widths to a bit string, one character per base module: dark gives '1'
        /// and light gives '0'.
        /// </summary>
        private void SetEncodedData()
        {
            double smallestModule = this.GetSmallestModule();
            this.EncodedData = string.Empty;

            foreach (Module1D item in this.ModulesList1D)
            {
                // Rounds to the nearest whole count, with exactly .5 rounding down: with a base of
                // 2.5, width 6 (2.4) gives two characters and width 8 (3.2) gives three, while
                // width 1 (0.4) gives none and drops out of the string.
                double module = item.ModuleWidth / smallestModule;
                int numberOfNumbers = (int)Math.Floor(module);
                if (module - numberOfNumbers > 0.5)
                {
                    numberOfNumbers++;
                }

                for (int i = 0; i < numberOfNumbers; i++)
                {
                    string bit = item.Color == ModuleColor.Dark ? "1" : "0";
                    this.EncodedData += bit;
                }

            }

        }

        /// <summary>
        /// Estimates the width of one base module: the smallest width, averaged with every width
        /// under twice that size. Widths 3, 3, 4, 6 and 9 give a minimum of 3, keep 3, 3 and 4, and
        /// return 10/3 ≈ 3.33.
        /// </summary>
        private double GetSmallestModule()
        {
            // An empty module list gives 0, but then SetEncodedData has nothing to divide.
            int currentAvgModule = this.ModulesList1D.Count > 0 ? this.ModulesList1D[0].ModuleWidth : 0;
            List<int> avgNumbers = new List<int>();

            //Find the smallest module
            foreach (Module1D item in this.ModulesList1D)
            {
                if (item.ModuleWidth < currentAvgModule)
                {
                    currentAvgModule = item.ModuleWidth;
                }
            }

            //Find all the sizes which are close to the smallest one. Normalize the size of the others.
            for (int i = 0; i < this.ModulesList1D.Count; i++)
            {
                if (this.ModulesList1D[i].ModuleWidth < (currentAvgModule * 2))
                {
                    avgNumbers.Add(this.ModulesList1D[i].ModuleWidth);
                }
            }

            //Return the avg module
            double result = currentAvgModule;
            if (avgNumbers.Count > 0)
            {
                int sum = 0;
                foreach (int item in avgNumbers)
                {
                    sum += item;
                }
                double avgcurrentAvgModule = (sum / (double)avgNumbers.Count);
                result = (double)avgcurrentAvgModule;
            }

            return result;
        }

        /// <summary>
        /// Runs the non-UPC decoders before the UPC family, so on equal scores the decoder tried
        /// first keeps the result.
        /// </summary>
        private void MatchCodes()
        {
            this.MatchCodesNonUPC();
            this.MatchCodesUPC();
        }

        /// <summary>
        /// Each decoder returns a score and a decoded string; a result is kept only when its score
        /// is strictly greater than ClosestMatch and the string is not empty. Later decoders can
        /// still override it.
        /// </summary>
        private void MatchCodesUPC()
        {
            KeyValuePair<double, string> result = FormatData1D.CodeEAN13Decode(this.EncodedData);
            if (result.Key > this.ClosestMatch && !string.IsNullOrEmpty(result.Value))
            {
                this.DecodedString = result.Value;
                this.ClosestMatch = result.Key;
                this.CodeType = BarcodeType.EAN13;
            }

            result = FormatData1D.CodeEAN8Decode(this.EncodedData);
            if (result.Key > this.ClosestMatch && !string.IsNullOrEmpty(result.Value))
            {
                this.DecodedString = result.Value;
                this.ClosestMatch = result.Key;
                this.CodeType = BarcodeType.EAN8;
            }

            result = FormatData1D.CodeUPCADecode(this.EncodedData);
            if (result.Key > this.ClosestMatch && !string.IsNullOrEmpty(result.Value))
            {
                this.DecodedString = result.Value;
                this.ClosestMatch = result.Key;
                this.CodeType = BarcodeType.UPCA;
            }

            result = FormatData1D.CodeUPCEDecode(this.EncodedData);
            if (result.Key > this.ClosestMatch && !string.IsNullOrEmpty(result.Value))
            {
                this.DecodedString = result.Value;
                this.ClosestMatch = result.Key;
                this.CodeType = BarcodeType.UPCE;
            }

            result = FormatData1D.CodeUPCSupplement2Decode(this.EncodedData);
            if (result.Key > this.ClosestMatch && !string.IsNullOrEmpty(result.Value))
            {
                this.DecodedString = result.Value;
                this.ClosestMatch = result.Key;
                this.CodeType = BarcodeType.UPCSupplement2;
            }

            result = FormatData1D.CodeUPCSupplement5Decode(this.EncodedData);
            if (result.Key > this.ClosestMatch && !string.IsNullOrEmpty(result.Value))
            {
                this.DecodedString = result.Value;
                this.ClosestMatch = result.Key;
                this.CodeType = BarcodeType.UPCSupplement5;
            }
        }


        /// <summary>
        /// Uses the same score-and-replace rule as the UPC checks, starting with Code128; these run
        /// first within each group.
        /// </summary>
        private void MatchCodesNonUPC()
        {
            KeyValuePair<double, string> result = FormatData1D.Code128Decode(this.EncodedData);
            if (result.Key > this.ClosestMatch && !string.IsNullOrEmpty(result.Value))
            {
                this.DecodedString = result.Value;
                this.ClosestMatch = result.Key;
                this.CodeType = BarcodeType.Code128;
            }

            result = FormatData1D.Code11Decode(this.EncodedData);
            if (result.Key > this.ClosestMatch && !string.IsNullOrEmpty(result.Value))
            {
                this.DecodedString = result.Value;
                this.ClosestMatch = result.Key;
                this.CodeType = BarcodeType.Code11;
            }

            result = FormatData1D.Code25StandardDecode(this.EncodedData);
            if (result.Key > this.ClosestMatch && !string.IsNullOrEmpty(result.Value))
            {
                this.DecodedString = result.Value;
                this.ClosestMatch = result.Key;
                this.CodeType = BarcodeType.Code25Standard;
            }

            result = FormatData1D.Code25InterleavedDecode(this.EncodedData);
            if (result.Key > this.ClosestMatch && !string.IsNullOrEmpty(result.Value))
            {
                this.DecodedString = result.Value;
                this.ClosestMatch = result.Key;
                this.CodeType = BarcodeType.Code25Interleaved;
            }

            result = FormatData1D.Code39Decode(this.EncodedData);
            if (result.Key > this.ClosestMatch && !string.IsNullOrEmpty(result.Value))
            {
                this.DecodedString = result.Value;
                this.ClosestMatch = result.Key;
                this.CodeType = BarcodeType.Code39;
            }

            result = FormatData1D.Code93Decode(this.EncodedData);
            if (result.Key > this.ClosestMatch && !string.IsNullOrEmpty(result.Value))
            {
                this.DecodedString = result.Value;
                this.ClosestMatch = result.Key;
                this.CodeType = BarcodeType.Code93;
            }

            result = FormatData1D.CodeBarDecode(this.EncodedData);
            if (result.Key > this.ClosestMatch && !string.IsNullOrEmpty(result.Value))
            {
                this.DecodedString = result.Value;
                this.ClosestMatch = result.Key;
                this.CodeType = BarcodeType.Codebar;
            }

            result = FormatData1D.CodeMSIDecode(this.EncodedData);
            if (result.Key > this.ClosestMatch && !string.IsNullOrEmpty(result.Value))
            {
                this.DecodedString = result.Value;
                this.ClosestMatch = result.Key;
                this.CodeType = BarcodeType.CodeMSI;
            }
        }
        #endregion //Methods
    }
}
