// Stand-in for the TorlaVex SDK's publishing channels (the channel a build is shipped on).
using System;

namespace TorlaVex.Models.App
{
    /// <summary>
    /// Channels the program names. 0 stands for no channel configured.
    /// </summary>
    public enum PublishPlatform
    {
        OfficialWebsite3 = 1,
        OfficialWebsite4 = 2,
        Cloud = 3,
        PMall = 4,
        MSStore = 5,
        市场渠道专业版 = 6,
        梦幻渠道 = 7,
    }

    public static class PublishPlatformEx
    {
        /// <summary>
        /// Channel label shown beside the program name; empty when no channel is configured.
        /// </summary>
        public static string GetPaymentSuffix(PublishPlatform platform)
        {
            return Enum.IsDefined(typeof(PublishPlatform), platform) ? platform.ToString() : string.Empty;
        }
    }
}
