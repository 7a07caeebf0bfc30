/*
 * Holds the file-specific settings for a background read, plus a timeout expressed as a count of
 * 100 ms waits.
 */
using System;
using System.IO;
using System.Net.Cache;

namespace Telerik.Windows.Controls.Map
{
    internal class BackgroundFileReaderBaseParameters : BackgroundReaderBaseParameters
    {
        private int waitOneCount;

        public Uri BaseAddress { get; set; }
        public Uri Source { get; set; }
        public Stream StreamSource { get; set; }
        public int StreamSourceContentLength { get; set; }
        public TimeSpan Timeout { get; set; }
        public RequestCacheLevel RequestCacheLevel { get; set; }

        public int WaitOneCounter
        {
            get
            {
                // The count is computed once and cached; zero means not yet computed. Example: 100
                // s gives 1000 waits, 250 ms gives ceil(2.5) = 3, and a zero or negative timeout
                // is raised to 1.
                if (this.waitOneCount == 0)
                {
                    this.waitOneCount = (int)Math.Ceiling(this.Timeout.TotalMilliseconds / 100.0);
                    this.waitOneCount = this.waitOneCount < 1 ? 1 : this.waitOneCount;
                }
                return this.waitOneCount;
            }
        }
    }
}
