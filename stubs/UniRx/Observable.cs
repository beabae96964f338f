// Stand-in for UniRx's Observable operators the game calls, handed on to System.Reactive, with
// timers on the engine's simulated game clock. Not UniRx's code.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        static readonly DateTimeOffset epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        static HistoricalScheduler clock = new HistoricalScheduler(epoch);
        static Subject<long> frames = new Subject<long>();

        // Called by the player loop once a frame.
        internal static void Tick()
        {
            clock.AdvanceTo(epoch + TimeSpan.FromSeconds(Time.time));
            frames.OnNext(Time.frameCount);
        }

        internal static void Reset()
        {
            clock = new HistoricalScheduler(epoch);
            frames = new Subject<long>();
        }

        public static IObservable<long> Timer(TimeSpan dueTime) { return Rx.Timer(dueTime, clock); }

        /// <summary>
        /// This stub gives every subscriber the same Time.frameCount values, unlike UniRx's
        /// EveryUpdate, which counts from zero for each subscription.
        /// </summary>
        public static IObservable<long> EveryUpdate() { return frames; }

        public static IObservable<T> Repeat<T>(this IObservable<T> source) { return Rx.Repeat(source); }

        // Repeats the source, stopping where it completes at once without a value (so it cannot spin).
        public static IObservable<T> RepeatSafe<T>(this IObservable<T> source)
        {
            return Rx.Create<T>(observer =>
            {
                var serial = new System.Reactive.Disposables.SerialDisposable();
                bool gotValue = true;
                Action subscribe = null;
                subscribe = () =>
                {
                    if (!gotValue) { observer.OnCompleted(); return; }
                    gotValue = false;
                    serial.Disposable = source.Subscribe(v => { gotValue = true; observer.OnNext(v); }, observer.OnError, () => subscribe());
                };
                subscribe();
                return serial;
            });
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.Where(source, predicate); }

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) { return Rx.Select(source, selector); }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source)
        {
            return System.ObservableExtensions.Subscribe(source);
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return System.ObservableExtensions.Subscribe(source, onNext);
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            return System.ObservableExtensions.Subscribe(source, onNext, onCompleted);
        }
    }
}
