// Stand-in for Unity's coroutine types: YieldInstruction, Coroutine, the WaitFor* instructions, CustomYieldInstruction
// and AsyncOperation, resumed by EngineLoop on simulated time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int yieldFrame;
        internal WaitKind kind;
        internal float resumeAt;
        internal object waitingFor;
        internal Coroutine() { }

        // True when what the coroutine waits for (in the normal coroutine phase) has come.
        internal bool Ready()
        {
            switch (kind)
            {
                case WaitKind.Frame: return true;
                case WaitKind.Seconds: return Time.time + 1e-4f >= resumeAt;
                case WaitKind.Realtime: return Time.unscaledTime + 1e-4f >= resumeAt;
                case WaitKind.Custom:
                    try { return !((CustomYieldInstruction)waitingFor).keepWaiting; }
                    catch (Exception e) { Debug.LogException(e); return true; }
                case WaitKind.Coroutine: return ((Coroutine)waitingFor).done;
                case WaitKind.Async: return ((AsyncOperation)waitingFor).isDone;
                default: return false;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.unscaledTime + waitTime;
                if (Time.unscaledTime + 1e-4f < until) return true;
                until = -1;
                return false;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float progressValue;
        bool doneFlag, allow = true;
        Action<AsyncOperation> completedHandlers;
        internal Action onActivation;          // stand-in: what activation does (scene loads use EngineLoop's queue)
        internal int finishFrame = -1;         // stand-in: the frame at which a plain operation completes

        public bool isDone => doneFlag;
        public float progress => doneFlag ? 1f : progressValue;
        public int priority { get; set; }
        public bool allowSceneActivation { get => allow; set => allow = value; }
        public event Action<AsyncOperation> completed
        {
            // A handler added after completion runs at once, as in Unity.
            add { if (doneFlag) value(this); else completedHandlers += value; }
            remove { completedHandlers -= value; }
        }

        internal AsyncOperation() { }
        // An operation that completes at the start of the next frame.
        internal static AsyncOperation NextFrame()
        {
            var op = new AsyncOperation { finishFrame = Time.frameCount + 1 };
            EngineLoop.operations.Add(op);
            return op;
        }
        internal void Tick()
        {
            if (finishFrame >= 0 && Time.frameCount >= finishFrame) { EngineLoop.operations.Remove(this); Complete(); }
        }
        internal void Complete()
        {
            if (doneFlag) return;
            if (onActivation != null) EngineLoop.Call(onActivation, onActivation.GetType().GetMethod("Invoke"), null);
            doneFlag = true;
            progressValue = 1f;
            var h = completedHandlers;
            completedHandlers = null;
            if (h != null) EngineLoop.Call(h, h.GetType().GetMethod("Invoke"), new object[] { this });
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object result;
        /// <summary>
        /// Returns null until the request completes, where Unity finishes the load at once when
        /// asset is read early.
        /// </summary>
        public Object asset => result;
    }
}
