using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The debug command page CommandInit opens: its script on the prefab, its buttons and fields below it.</summary>
        static partial void DebugPrefabs()
        {
            Resources.Load<GameObject>("CommandPage").GetComponent<ColorMyWorld.CommandPage>();
        }
    }
}
