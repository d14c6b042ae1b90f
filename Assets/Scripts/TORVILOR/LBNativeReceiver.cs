using UnityEngine;

namespace TORVILOR
{
    /// <summary>
    /// The object the phone's UnitySendMessage calls reach: it hands each "tag#$#value#$#action"
    /// message on to LBNative.Native_Callback. Created once with the native bridge.
    /// </summary>
    public class LBNativeReceiver : MonoBehaviour
    {
        public const string OBJECT_NAME = "LBNativeReceiver";

        public static void Create()
        {
            if (GameObject.Find(OBJECT_NAME))
                return;
            var go = new GameObject(OBJECT_NAME);
            go.AddComponent<LBNativeReceiver>();
            DontDestroyOnLoad(go);
        }

        void Native_Callback(string param)
        {
            LBNative.Instance.Native_Callback(param);
        }
    }
}
