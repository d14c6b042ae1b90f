/*
 * Stand-in for the phone behind the game's Java bridge classes (wj.utils.LBLibraryAndroidUnity,
 * com.torvilor.jni.ChannelUtils, com.torvilor.jni.AdUtils). It answers each action number from
 * StandIn.Settings and its own state, and replies the way the phone does: later, on the main loop, as
 * "tag#$#value#$#action" sent to the LBNativeReceiver object's Native_Callback. Billing is unpaid
 * (a purchase fails, restore finds nothing); ads are plain and finish at once; its own signature
 * matches nothing the game holds. Every request is kept in Requests for tests to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace StandIn
{
    public static class Phone
    {
        // The phone's own signature text (action 77).
        const string Signature = "stand-in phone: no signing certificate";

        static readonly List<(int Action, string Param)> requests = new List<(int, string)>();
        static bool bannerVisible;
        static int adCount;
        static string nativeAdInfo = "";

        /// <summary>Every action the game sent, in order, with its string parameter.</summary>
        public static IReadOnlyList<(int Action, string Param)> Requests => requests;

        /// <summary>Where action 17 puts the pictures saved to the album.</summary>
        public static string AlbumFolder => Path.Combine(Settings.DataFolder, "Album");

        /// <summary>Tests: forgets the requests and the phone's state.</summary>
        public static void Reset()
        {
            requests.Clear();
            bannerVisible = false;
            adCount = 0;
            nativeAdInfo = "";
        }

        // Actions that answer a string; any other gives "".
        static readonly Dictionary<int, Func<string, string>> answers = new Dictionary<int, Func<string, string>>
        {
            [5] = folder => Directory.CreateDirectory(Path.Combine(Settings.DataFolder, "Pictures", folder)).FullName,
            [33] = _ => "phone",
            [36] = _ => bannerVisible ? "Y" : "N",
            [52] = _ => "1",
            [57] = _ => bannerVisible ? "Y" : "N",
            [73] = _ => Settings.PackageName,
            [77] = _ => Signature,
            [79] = _ => "0",
            [102] = _ => "0,0",
            [105] = _ => Settings.DeviceId,
            [106] = _ => "Android 13",
            [107] = _ => "phone",
            [112] = _ => Settings.DeviceId,
            [118] = _ => "1",
            [126] = _ => Settings.Channel,
            [134] = _ => Settings.Language == "chinese" ? "CN" : "US",
            [136] = _ => "Y",
            [151] = _ => "0",
            [1402] = _ => Settings.Language,
            [1502] = _ => "0",
            [3006] = _ => nativeAdInfo,
            [6000] = _ => "Y",
        };

        // Actions that do something or reply later; any other is only recorded.
        static readonly Dictionary<int, Action<int, string>> actions = new Dictionary<int, Action<int, string>>
        {
            [11] = (tag, iapId) => Reply(0, iapId, 129),
            [12] = (tag, _) => bannerVisible = true,
            [13] = (tag, _) => bannerVisible = false,
            [35] = (tag, _) => bannerVisible = false,
            [17] = (tag, path) =>
            {
                if (!File.Exists(path)) return;
                Directory.CreateDirectory(AlbumFolder);
                File.Copy(path, Path.Combine(AlbumFolder, Path.GetFileName(path)), true);
            },
            [31] = (tag, _) => { Reply(0, "", 119); Reply(0, "", 120); },
            [51] = (tag, _) => { Reply(0, "", 54); Reply(0, "", 53); Reply(0, "", 55); },
            [139] = (tag, _) => Reply(0, "", 141),
            [140] = (tag, _) => Reply(0, "", 142),
            [3005] = (tag, _) =>
            {
                adCount++;
                nativeAdInfo = "standin-ad-" + adCount + "|0|A stand-in native ad|http://status.example/native_ad/standin-ad-" + adCount + ".png|Stand-in ad";
                Reply(0, "OnPullNativeAdSucceeded," + nativeAdInfo, 56);
            },
        };

        /// <summary>A static call on one of the bridge classes (AndroidJavaClass.CallStatic).</summary>
        public static object Call(string className, string method, object[] args)
        {
            switch (className + "." + method)
            {
                case "wj.utils.LBLibraryAndroidUnity.android_callaction_void":
                case "com.torvilor.jni.AdUtils.android_call_action_void":
                    Send((int)args[0], -1, (string)args[1]);
                    return null;
                case "wj.utils.LBLibraryAndroidUnity.android_callaction_void_callback":
                    Send((int)args[0], (int)args[1], (string)args[2]);
                    return null;
                case "wj.utils.LBLibraryAndroidUnity.android_callaction_retstring":
                case "com.torvilor.jni.ChannelUtils.android_call_action_return_string":
                    requests.Add(((int)args[0], (string)args[1]));
                    return answers.TryGetValue((int)args[0], out var answer) ? answer((string)args[1]) : "";
                default:
                    throw new InvalidOperationException("The stand-in phone has no Java method " + className + "." + method);
            }
        }

        static void Send(int action, int tag, string param)
        {
            requests.Add((action, param));
            if (actions.TryGetValue(action, out var act)) act(tag, param);
        }

        static void Reply(int tag, string value, int action) => EngineLoop.Post(() =>
            GameObject.Find("LBNativeReceiver")?.SendMessage("Native_Callback", tag + "#$#" + value + "#$#" + action, SendMessageOptions.DontRequireReceiver));
    }
}
