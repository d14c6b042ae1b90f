/*
 * Stand-in for the RSG promises plug-in: promises that resolve or reject once and run their
 * handlers in order, at once when already settled. Only the members the game calls.
 */
using System;
using System.Collections.Generic;

namespace RSG
{
    public interface IPromise
    {
        IPromise Then(Action onResolved);
        void Done(Action onResolved);
        IPromise Catch(Action<Exception> onRejected);
    }

    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);
        IPromise Then(Action<T> onResolved, Action<Exception> onRejected);
        IPromise<R> Then<R>(Func<T, IPromise<R>> onResolved);
        void Done(Action<T> onResolved);
        void Done(Action<T> onResolved, Action<Exception> onRejected);
        IPromise<T> Catch(Action<Exception> onRejected);
    }

    internal enum PromiseState { Pending, Resolved, Rejected }

    public class Promise<T> : IPromise<T>
    {
        private PromiseState mState;
        private T mValue;
        private Exception mError;
        private readonly List<Action> mHandlers = new List<Action>();

        public Promise() { }

        public Promise(Action<Action<T>, Action<Exception>> resolver)
        {
            try { resolver(Resolve, Reject); }
            catch (Exception e) { Reject(e); }
        }

        public void Resolve(T value)
        {
            if (mState != PromiseState.Pending) throw new InvalidOperationException("Promise already settled");
            mValue = value;
            Settle(PromiseState.Resolved);
        }

        public void Reject(Exception error)
        {
            if (mState != PromiseState.Pending) throw new InvalidOperationException("Promise already settled");
            mError = error;
            Settle(PromiseState.Rejected);
        }

        private void Settle(PromiseState state)
        {
            mState = state;
            var handlers = mHandlers.ToArray();
            mHandlers.Clear();
            foreach (var h in handlers) h();
        }

        private void OnSettled(Action handler)
        {
            if (mState == PromiseState.Pending) mHandlers.Add(handler);
            else handler();
        }

        public IPromise Then(Action<T> onResolved, Action<Exception> onRejected)
        {
            var next = new Promise();
            OnSettled(() =>
            {
                if (mState == PromiseState.Rejected)
                {
                    try { onRejected(mError); next.Resolve(); }
                    catch (Exception e) { next.Reject(e); }
                    return;
                }
                try { onResolved(mValue); next.Resolve(); }
                catch (Exception e) { next.Reject(e); }
            });
            return next;
        }

        public IPromise Then(Action<T> onResolved)
        {
            var next = new Promise();
            OnSettled(() =>
            {
                if (mState == PromiseState.Rejected) { next.Reject(mError); return; }
                try { onResolved(mValue); next.Resolve(); }
                catch (Exception e) { next.Reject(e); }
            });
            return next;
        }

        public IPromise<R> Then<R>(Func<T, IPromise<R>> onResolved)
        {
            var next = new Promise<R>();
            OnSettled(() =>
            {
                if (mState == PromiseState.Rejected) { next.Reject(mError); return; }
                try { onResolved(mValue).Done(next.Resolve, next.Reject); }
                catch (Exception e) { next.Reject(e); }
            });
            return next;
        }

        public void Done(Action<T> onResolved)
        {
            Done(onResolved, Promise.ReportUnhandled);
        }

        public void Done(Action<T> onResolved, Action<Exception> onRejected)
        {
            OnSettled(() =>
            {
                if (mState == PromiseState.Rejected) { onRejected(mError); return; }
                try { onResolved(mValue); }
                catch (Exception e) { Promise.ReportUnhandled(e); }
            });
        }

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            var next = new Promise<T>();
            OnSettled(() =>
            {
                if (mState == PromiseState.Resolved) { next.Resolve(mValue); return; }
                try { onRejected(mError); next.Resolve(default(T)); }
                catch (Exception e) { next.Reject(e); }
            });
            return next;
        }
    }

    /// <summary>Runs promises that wait on time; the game only holds one.</summary>
    public class PromiseTimer { }

    public class Promise : IPromise
    {
        private readonly Promise<bool> mInner = new Promise<bool>();

        public void Resolve() { mInner.Resolve(true); }

        public void Reject(Exception error) { mInner.Reject(error); }

        public IPromise Then(Action onResolved) { return mInner.Then(_ => onResolved()); }

        public void Done(Action onResolved) { mInner.Done(_ => onResolved()); }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var next = new Promise();
            mInner.Done(_ => next.Resolve(), e =>
            {
                try { onRejected(e); next.Resolve(); }
                catch (Exception inner) { next.Reject(inner); }
            });
            return next;
        }

        /// <summary>
        /// Rejections that reach Done without a handler, and exceptions thrown inside a Done
        /// handler, are written with Debug.LogException here; the RSG library raises its static
        /// Promise.UnhandledException event for them instead.
        /// </summary>
        internal static void ReportUnhandled(Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }
}
