using System.Collections.Generic;

/// <summary>
/// The game's wrapper over its event analytics service: Init names the app, events tracked before
/// Init wait in a queue and go out in order once it runs. ColorPageTimeCount is the seconds
/// the colouring scene counts from 0 at the last "colorStart" event, MainPageTimeCount the seconds
/// spent on the home page.
/// </summary>
public static class MagicTavernHelper
{
    private const string SERVICE = "MagicTavern";
    private static string s_appId;
    private static readonly List<KeyValuePair<string, object[]>> s_pending = new List<KeyValuePair<string, object[]>>();

    public static float ColorPageTimeCount { get; set; }

    public static float MainPageTimeCount { get; set; }

    public static void Init(string appId, string appKey)
    {
        s_appId = appId;
        StandIn.Analytics.Track(SERVICE, "init", new Dictionary<string, object> { { "appId", appId } });
        foreach (var e in s_pending)
            Send(e.Key, e.Value);
        s_pending.Clear();
    }

    public static void TriggerAppStartEvent()
    {
        Track("appStart");
    }

    /// <summary>Reports a payment: amount in currency for the product.</summary>
    public static void TrackPayEvent(string amount, string currency, string productId, string productName)
    {
        Track("pay", amount, currency, productId, productName);
    }

    public static void Track(string eventName, params object[] values)
    {
        if (eventName == "colorStart")
            ColorPageTimeCount = 0;
        if (s_appId == null)
            s_pending.Add(new KeyValuePair<string, object[]>(eventName, values));
        else
            Send(eventName, values);
    }

    private static void Send(string eventName, object[] values)
    {
        var parameters = new Dictionary<string, object>();
        for (int i = 0; i < values.Length; i++)
            parameters["p" + i] = values[i];
        StandIn.Analytics.Track(SERVICE, eventName, parameters);
    }
}
