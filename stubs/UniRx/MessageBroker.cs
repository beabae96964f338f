// Stand-in for UniRx's MessageBroker, Unit, CompositeDisposable and AddTo, handed on to
// System.Reactive. Not UniRx's code; only the members the game calls.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace UniRx
{
    public interface IMessageBroker
    {
        void Publish<T>(T message);
        IObservable<T> Receive<T>();
    }

    // Delivers each message at once to every current receiver of its type.
    public class MessageBroker : IMessageBroker
    {
        public static IMessageBroker Default { get; private set; } = new MessageBroker();

        readonly Dictionary<Type, object> subjects = new Dictionary<Type, object>();

        /// <summary>
        /// Unlike UniRx, this stub can replace Default with a new broker, so subscriptions taken
        /// from the old broker no longer get messages published through Default.
        /// </summary>
        internal static void Reset() { Default = new MessageBroker(); }

        Subject<T> SubjectOf<T>()
        {
            if (!subjects.TryGetValue(typeof(T), out object s)) subjects[typeof(T)] = s = new Subject<T>();
            return (Subject<T>)s;
        }

        public void Publish<T>(T message) { SubjectOf<T>().OnNext(message); }

        public IObservable<T> Receive<T>() { return SubjectOf<T>().AsObservable(); }
    }

    public struct Unit
    {
        public static Unit Default { get { return default(Unit); } }
    }

    public sealed class CompositeDisposable : IDisposable
    {
        readonly System.Reactive.Disposables.CompositeDisposable inner = new System.Reactive.Disposables.CompositeDisposable();

        public void Add(IDisposable item) { inner.Add(item); }

        public void Clear() { inner.Clear(); }

        public void Dispose() { inner.Dispose(); }

        public bool IsDisposed { get { return inner.IsDisposed; } }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        // Disposed when the object is destroyed.
        public static T AddTo<T>(this T disposable, UnityEngine.GameObject gameObject) where T : IDisposable
        {
            (gameObject.Find<Triggers.ObservableDestroyTrigger>() ?? gameObject.AddComponent<Triggers.ObservableDestroyTrigger>()).Add(disposable);
            return disposable;
        }
    }
}
