using System;
using UnityEngine;

namespace TORVILOR
{
    /// <summary>
    /// The old application object that received the native more-game dialog events (actions 68-70).
    /// Nothing creates one now, so AppInstance stays null and those events are dropped.
    /// </summary>
    [Obsolete]
    public class WJApplication : MonoBehaviour
    {
        public enum MoreGameEvent
        {
            Show,
            Close,
            Selected
        }

        public static WJApplication AppInstance;

        public void OnMoreGameEvent(MoreGameEvent e)
        {
            Debug.Log("MoreGameEvent: " + e);
        }
    }
}
