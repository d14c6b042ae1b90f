/*
 * Stand-in for the analytics services behind the game's wrappers: each event is kept in Events
 * and logged in one line; nothing is sent anywhere.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    public static class Analytics
    {
        static readonly List<(string Service, string EventName, IDictionary<string, object> Parameters)> events =
            new List<(string, string, IDictionary<string, object>)>();

        /// <summary>Every event tracked, in order.</summary>
        public static IReadOnlyList<(string Service, string EventName, IDictionary<string, object> Parameters)> Events => events;

        public static void Track(string service, string eventName, IDictionary<string, object> parameters = null)
        {
            events.Add((service, eventName, parameters));
            Debug.Log("[" + service + "] " + eventName +
                (parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
        }

        public static void Clear() => events.Clear();
    }
}
