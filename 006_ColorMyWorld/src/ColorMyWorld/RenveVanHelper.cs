using System.Collections.Generic;

namespace ColorMyWorld
{
    /// <summary>The game's wrapper over its second analytics service: events with their values in order.</summary>
    public static class RenveVanHelper
    {
        private const string SERVICE = "RenveVan";

        /// <summary>Seconds spent on the home page in this run.</summary>
        public static float MainPageTimeCount { get; set; }

        /// <summary>Reports a payment: amount in currency for the product.</summary>
        public static void TrackPayEvent(string amount, string currency, string productId, string productName)
        {
            Track("pay", amount, currency, productId, productName);
        }

        public static void Track(string eventName, params object[] values)
        {
            var parameters = new Dictionary<string, object>();
            for (int i = 0; i < values.Length; i++)
                parameters["p" + i] = values[i];
            StandIn.Analytics.Track(SERVICE, eventName, parameters);
        }
    }
}
