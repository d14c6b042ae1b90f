/*
 * Stand-in for the UniRx plug-in: reactive properties whose subscribers get the current value at
 * once and every changed value after, and AddTo, which disposes a subscription when its object is
 * destroyed. Only the members the game calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public class ReactiveProperty<T> : IObservable<T>
    {
        private T mValue;
        private readonly List<IObserver<T>> mObservers = new List<IObserver<T>>();

        public ReactiveProperty() { }

        public ReactiveProperty(T initialValue) { mValue = initialValue; }

        public T Value
        {
            get { return mValue; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(mValue, value)) return;
                mValue = value;
                foreach (var o in mObservers.ToArray()) o.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            mObservers.Add(observer);
            observer.OnNext(mValue);
            return new Subscription(() => mObservers.Remove(observer));
        }

        public override string ToString() { return mValue == null ? "null" : mValue.ToString(); }
    }

    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext));
        }

        class ActionObserver<T> : IObserver<T>
        {
            readonly Action<T> mOnNext;
            public ActionObserver(Action<T> onNext) { mOnNext = onNext; }
            public void OnNext(T value) { mOnNext(value); }
            /// <summary>
            /// The error is only logged; UniRx's Subscribe(onNext) rethrows errors that have no
            /// handler.
            /// </summary>
            public void OnError(Exception error) { Debug.LogException(error); }
            public void OnCompleted() { }
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null) { disposable.Dispose(); return disposable; }
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>() ?? gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            return disposable.AddTo(component == null ? null : component.gameObject);
        }
    }

    /// <summary>Disposes what was added to its object when the object is destroyed.</summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        private readonly List<IDisposable> mDisposables = new List<IDisposable>();

        /// <summary>
        /// Something added after OnDestroy has run stays in the list and is never disposed; UniRx's
        /// trigger disposes it at once in that case.
        /// </summary>
        public void Add(IDisposable disposable) { mDisposables.Add(disposable); }

        void OnDestroy()
        {
            foreach (var d in mDisposables) d.Dispose();
            mDisposables.Clear();
        }
    }

    class Subscription : IDisposable
    {
        Action mDispose;
        public Subscription(Action dispose) { mDispose = dispose; }
        public void Dispose() { mDispose?.Invoke(); mDispose = null; }
    }
}
