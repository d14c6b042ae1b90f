namespace MoreGame
{
    /// <summary>What the pages ask about cross-promotion, answered from PromoteManager's data.</summary>
    public static class PromoteUIManager
    {
        /// <summary>True once the promotion server enabled more games and sent at least one.</summary>
        public static bool isMoreGameCanShow
        {
            get { return PromoteManager.Instance.isMoreGameEnabled; }
        }
    }
}
