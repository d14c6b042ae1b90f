/*
 * Stand-in for Unity's AndroidJavaClass (the JNI proxy of a Java class): there is no Java here, so
 * each static call goes to the stand-in phone (StandIn.Phone), which answers the game's Java bridge
 * classes by action number.
 */
using System;

namespace UnityEngine
{
    public class AndroidJavaClass : IDisposable
    {
        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args) => StandIn.Phone.Call(className, methodName, args);

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) =>
            (ReturnType)(object)StandIn.Phone.Call(className, methodName, args);

        public void Dispose() { }
    }
}
