using System.Collections.Generic;

/// <summary>The game's wrapper over its install-attribution service; only its start is used.</summary>
public static class AppsFlyerEventHelper
{
    public static void Init(string appId)
    {
        StandIn.Analytics.Track("AppsFlyer", "init", new Dictionary<string, object> { { "appId", appId } });
    }
}
