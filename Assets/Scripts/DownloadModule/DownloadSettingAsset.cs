/*
 * Editor-created settings asset that picks the server and the config set; ServerManager loads it
 * from Resources and reads only the two derived properties.
 */
using UnityEngine;

namespace DownloadModule
{
    [CreateAssetMenu(menuName = "DownloadTools/Create DownloadSettingAsset")]
    public class DownloadSettingAsset : ScriptableObject
    {
        public enum eDownLoadType
        {
            TestServerTestConfig = 0,
            OfficialsServerTestConfig,
            OfficialServerOfficialConfig
        }

        [Header("服务器配置")]
        public eDownLoadType serverConfig;

        /// <summary>
        /// 1 for both test-config choices, 2 for official config.
        /// </summary>
        public int Status => (serverConfig == eDownLoadType.TestServerTestConfig || 
                                         serverConfig == eDownLoadType.OfficialsServerTestConfig) ? 1 : 2;

        /// <summary>
        /// True only for the test server, which selects the test endpoints.
        /// </summary>
        public bool UseTestServer => serverConfig == eDownLoadType.TestServerTestConfig;
    }
}
