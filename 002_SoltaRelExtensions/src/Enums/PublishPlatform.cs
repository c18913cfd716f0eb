namespace SoltaRel.Extensions.Enums
{
    /// <summary>
    /// Numeric values are fixed explicitly, so stored or transmitted values stay stable if members
    /// are reordered.
    /// </summary>
    public enum PublishPlatform
    {
        /// <summary>
        /// 自己的
        /// </summary>
        Self = 0,
        /// <summary>
        /// 合作平台
        /// </summary>
        Evritra = 1,
    }
}
