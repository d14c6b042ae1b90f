namespace TORVILOR
{
    /// <summary>The native ad report codes the ad panels send with HandleActionCallback.</summary>
    public enum MixedpvTypeId
    {
        NativephoneAdShow = 3015,
        NativephoneAdClick = 3016,
        NativephoneAdCancel = 3017
    }
}
