namespace MoreGame
{
    /// <summary>What the pages ask about cross-promotion: whether the more-game slot may be shown.</summary>
    public static class PromoteUIManager
    {
        public static bool isMoreGameCanShow;
    }
}
