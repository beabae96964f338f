// Stand-in for UniRx's Button.OnClickAsObservable: the button's onClick as an observable; the
// listener goes when the subscription is disposed. Not UniRx's code.
using System;
using System.Reactive.Disposables;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return Rx.Create<Unit>(observer =>
            {
                UnityAction call = () => observer.OnNext(Unit.Default);
                button.onClick.AddListener(call);
                return Disposable.Create(() => button.onClick.RemoveListener(call));
            });
        }
    }
}
