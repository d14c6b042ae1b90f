/*
 * Stand-in settings: the one place where a run or a test says what a phone and its network would.
 * Each value comes from an environment variable (named beside it) or its default; tests set them in code.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIn
{
    public static class Settings
    {
        /// <summary>COLORMYWORLD_DATA: Application.persistentDataPath; PlayerPrefs are kept there too.</summary>
        public static string DataFolder;
        /// <summary>COLORMYWORLD_SERVER_PORT: port of the server stand-in on 127.0.0.1.</summary>
        public static int ServerPort;
        /// <summary>COLORMYWORLD_HOSTS: comma list of the hosts the code names that go to 127.0.0.1:ServerPort.</summary>
        public static List<string> MappedHosts;
        /// <summary>COLORMYWORLD_CHANNEL: the channel the phone reports (a CommonTemplateByte row).</summary>
        public static string Channel;
        /// <summary>COLORMYWORLD_PACKAGE: the phone's package name (the channel row's PACKAGE_NAME).</summary>
        public static string PackageName;
        /// <summary>COLORMYWORLD_LANGUAGE: english or chinese, the phone's language.</summary>
        public static string Language;
        /// <summary>COLORMYWORLD_DEVICE_ID: the phone's device id.</summary>
        public static string DeviceId;

        static Settings() { Load(); }

        /// <summary>Reads every value again from the environment.</summary>
        public static void Load()
        {
            DataFolder = Env("COLORMYWORLD_DATA",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".colormyworld"));
            ServerPort = int.Parse(Env("COLORMYWORLD_SERVER_PORT", "8765"));
            MappedHosts = new List<string>(Env("COLORMYWORLD_HOSTS",
                    "color.example,status.example,gamepromote.example,track.example,promo.example,cdn.example,192.168.0.152,192.168.0.253")
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            Channel = Env("COLORMYWORLD_CHANNEL", "OPPO");
            PackageName = Env("COLORMYWORLD_PACKAGE", "com.example.colormyworld");
            Language = Env("COLORMYWORLD_LANGUAGE", "english");
            DeviceId = Env("COLORMYWORLD_DEVICE_ID", "standin-device-0001");
        }

        /// <summary>Points a URL whose host is mapped at the server stand-in; others are returned as they are.</summary>
        public static string MapUrl(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !MappedHosts.Contains(uri.Host))
                return url;
            return "http://127.0.0.1:" + ServerPort + uri.PathAndQuery;
        }

        static string Env(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
