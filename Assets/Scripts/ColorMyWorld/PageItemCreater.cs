namespace ColorMyWorld
{
    /// <summary>The level types of pictures laid out in a plain grid.</summary>
    public static class PageItemCreater
    {
        public enum PageTaskType
        {
            /// <summary>A picture of the find page's grid of all pictures.</summary>
            Normal = 0
        }
    }

    /// <summary>Where on the find page a picture was opened from (LockManager.find_PartIndex).</summary>
    public enum find_Part
    {
        /// <summary>The daily detail page.</summary>
        Daily_Pic = 3
    }
}
