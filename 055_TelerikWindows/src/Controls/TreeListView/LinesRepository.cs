/*
 * Holds the Line shapes for one tree list item: four directional lines plus one line per level,
 * keyed by level number. GetLines yields every stored line, and Clear drops all references so the
 * repository can be filled again.
 */
using System.Collections.Generic;
using System.Windows.Shapes;

namespace Telerik.Windows.Controls.TreeListView
{
    internal class LinesRepository
    {
        private Line upperLine;
        private Line leftLine;
        private Line rigtLine;
        private Line downLine;

        /// <summary>
        /// Holds at most one Line per level, and assigning an existing key replaces the earlier
        /// line.
        /// </summary>
        private Dictionary<int, Line> levelLines = new Dictionary<int, Line>();

        public LinesRepository()
        {
        }

        public Dictionary<int, Line> LevelLines
        {
            get { return this.levelLines; }
            private set { this.levelLines = value; }
        }

        public Line DownLine
        {
            get { return this.downLine; }
            set { this.downLine = value; }
        }

        public Line RigtLine
        {
            get { return this.rigtLine; }
            set { this.rigtLine = value; }
        }

        public Line LeftLine
        {
            get { return this.leftLine; }
            set { this.leftLine = value; }
        }

        public Line UpLine
        {
            get { return this.upperLine; }
            set { this.upperLine = value; }
        }

        /// <summary>
        /// Level lines come first, in the dictionary's enumeration order rather than sorted by
        /// level, followed by right, left, up and down. A directional line that was never set is
        /// yielded as null.
        /// </summary>
        internal IEnumerable<Line> GetLines()
        {
            foreach (int level in this.levelLines.Keys)
            {
                yield return this.levelLines[level];
            }

            yield return this.RigtLine;
            yield return this.LeftLine;
            yield return this.UpLine;
            yield return this.DownLine;
        }

        /// <summary>
        /// Returns the repository to its constructed state, with null directional lines and the
        /// same dictionary instance emptied.
        /// </summary>
        internal void Clear()
        {
            this.DownLine = null;
            this.UpLine = null;
            this.RigtLine = null;
            this.LeftLine = null;
            this.levelLines.Clear();
        }
    }
}
