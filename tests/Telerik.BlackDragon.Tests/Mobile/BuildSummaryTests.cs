/*
 * Tests BuildSummary.Validate, which tells whether a build can be used for a platform and
 * otherwise fills its out message, and tests an empty server build result.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Xunit;

namespace Telerik.BlackDragon.Tests.Mobile
{
    public class BuildSummaryTests
    {
        /// <summary>
        /// A summary as the project's cloud build makes it: status Success, the LiveSync token and one package.
        /// </summary>
        private static BuildSummary Built(string liveSyncToken)
        {
            return new BuildSummary
            {
                Status = TargetResultStatus.Success,
                LiveSyncToken = liveSyncToken,
                BuildResultByPlatform = new Dictionary<DevicePlatform, PackageBuildResult> { { DevicePlatform.Android, new PackageBuildResult() } }
            };
        }

        [Fact]
        public void ABuildIsUsableOnlyWhenItSucceededWithATokenAndAPackageForThePlatform()
        {
            string message;

            // A usable build leaves the message null. Each failing case names its cause: iOS for
            // the missing package, Android for the missing token on that platform, and failed for
            // the failed status.
            Assert.True(Built("token").Validate(DevicePlatform.Android, out message));
            Assert.Null(message);

            Assert.False(Built("token").Validate(DevicePlatform.iOS, out message));
            Assert.Contains("iOS", message);

            Assert.False(Built(null).Validate(DevicePlatform.Android, out message));
            Assert.Contains("Android", message);

            var failed = Built("token");
            failed.Status = TargetResultStatus.Failure;
            Assert.False(failed.Validate(DevicePlatform.Android, out message));
            Assert.Contains("failed", message);
        }

        [Fact]
        public void AServerResultWithoutTheBuildTargetIsAFailedBuildWithNoItems()
        {
            // A result made with no data holds no build target, so it reports failure and yields
            // no items.
            var result = new BuildResultData();

            Assert.False(result.IsBuildSuccessful());
            Assert.Empty(result.GetBuildResultItems());
        }
    }
}
