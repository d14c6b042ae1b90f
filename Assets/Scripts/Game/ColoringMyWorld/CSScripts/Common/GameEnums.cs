namespace Game.ColoringMyWorld.CSScripts.Common
{
    /// <summary>The colouring props the player holds; 0 is none. The bulb hint is the find prop.</summary>
    public enum ePropsType
    {
        None = 0,
        Find = 1,
        AutoDraw = 2,
        ColorBomb = 3,
        FastColor = 4,
        Hint = Find
    }

    /// <summary>What a daily task counts; 0 (Normal) is no task.</summary>
    public enum eTaskType
    {
        Normal = 0,
        CompleteClassy,
        CompleteNormal,
        DoTaskClassy,
        DoTaskNormal,
        EnterSeviceMode,
        OpenRewardBox,
        UesAutoDraw,
        UseColorBomb,
        UseFastColoring,
        UseFind
    }
}

namespace Game.ColoringMyWorld.CSScripts.Common
{
    /// <summary>Where a reward page's reward comes from.</summary>
    public enum eRewardSource
    {
        Box,
        Task
    }

    /// <summary>A fragment picture's state on the reward page.</summary>
    public enum eIconType
    {
        /// <summary>Pieces still missing.</summary>
        NoPaint,
        /// <summary>All pieces, not begun.</summary>
        Paint,
        /// <summary>Begun.</summary>
        Painting,
        /// <summary>Finished.</summary>
        Painted
    }
}
