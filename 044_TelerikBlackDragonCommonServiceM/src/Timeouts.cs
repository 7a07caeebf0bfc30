/*
 * Holds shared timeout values: 100 seconds as the default, and -1 millisecond, which .NET timeout
 * APIs treat as an infinite wait.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http
{
    public static class Timeouts
    {
        public static readonly TimeSpan Default = TimeSpan.FromSeconds(100);

        public static readonly TimeSpan Infinite = TimeSpan.FromMilliseconds(-1);
    }
}
