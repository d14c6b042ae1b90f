using System.Collections;

namespace MainApp.Scripts.Common
{
    /// <summary>What the launch knows of the running app: its main app name and channel.</summary>
    public class SummaryModel
    {
        public static SummaryModel Instance { get; private set; }

        public string MainAppName;
        public string ChannelName;

        public static IEnumerator Load(string mainAppName, string channelName)
        {
            Instance = string.IsNullOrEmpty(mainAppName)
                ? null
                : new SummaryModel { MainAppName = mainAppName, ChannelName = channelName };
            yield break;
        }
    }
}
