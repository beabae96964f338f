// Stand-in for UniRx's trigger components (UniRx.Triggers): each is a component added on first
// use that turns one engine event into an observable. The engine delivers events only to enabled
// triggers on active objects. Not UniRx's code; only the triggers the game calls.
using System;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        /// <summary>
        /// This subject never completes, so subscribers get no OnCompleted when the object is
        /// destroyed; UniRx's triggers complete their streams on destroy.
        /// </summary>
        [NonSerialized] readonly Subject<PointerEventData> subject = new Subject<PointerEventData>();

        protected void Raise(PointerEventData eventData) { subject.OnNext(eventData); }

        internal IObservable<PointerEventData> Events { get { return subject; } }
    }

    public class ObservablePointerDownTrigger : ObservableTriggerBase, IPointerDownHandler
    {
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) { Raise(eventData); }
    }

    public class ObservablePointerUpTrigger : ObservableTriggerBase, IPointerUpHandler
    {
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) { Raise(eventData); }
    }

    public class ObservablePointerClickTrigger : ObservableTriggerBase, IPointerClickHandler
    {
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) { Raise(eventData); }
    }

    public class ObservablePointerEnterTrigger : ObservableTriggerBase, IPointerEnterHandler
    {
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) { Raise(eventData); }
    }

    public class ObservableBeginDragTrigger : ObservableTriggerBase, IBeginDragHandler
    {
        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData) { Raise(eventData); }
    }

    public class ObservableDragTrigger : ObservableTriggerBase, IDragHandler
    {
        void IDragHandler.OnDrag(PointerEventData eventData) { Raise(eventData); }
    }

    public class ObservableEndDragTrigger : ObservableTriggerBase, IEndDragHandler
    {
        void IEndDragHandler.OnEndDrag(PointerEventData eventData) { Raise(eventData); }
    }

    public class ObservableTrigger2DTrigger : MonoBehaviour
    {
        [NonSerialized] readonly Subject<Collider2D> enter = new Subject<Collider2D>();

        internal IObservable<Collider2D> Enter { get { return enter; } }

        void OnTriggerEnter2D(Collider2D other) { enter.OnNext(other); }
    }

    // Disposes what is added to it when its object is destroyed (UniRx's AddTo(GameObject)).
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        [NonSerialized] readonly CompositeDisposable disposables = new CompositeDisposable();

        internal void Add(IDisposable disposable) { disposables.Add(disposable); }

        /// <summary>
        /// The engine stub sends OnDestroy only to components that were awoken, so items added on
        /// an object that never became active are not disposed here; UniRx still disposes them once
        /// the object is gone.
        /// </summary>
        void OnDestroy() { disposables.Dispose(); }
    }

    public static class ObservableTriggerExtensions
    {
        static T Trigger<T>(Component component) where T : Component
        {
            // A null component is not checked here and fails on this line, unlike UniRx, which
            // returns an empty observable for it.
            T trigger = component.gameObject.Find<T>();
            return trigger != null ? trigger : component.gameObject.AddComponent<T>();
        }

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component) { return Trigger<ObservablePointerDownTrigger>(component).Events; }
        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component) { return Trigger<ObservablePointerUpTrigger>(component).Events; }
        public static IObservable<PointerEventData> OnPointerClickAsObservable(this Component component) { return Trigger<ObservablePointerClickTrigger>(component).Events; }
        public static IObservable<PointerEventData> OnPointerEnterAsObservable(this Component component) { return Trigger<ObservablePointerEnterTrigger>(component).Events; }
        public static IObservable<PointerEventData> OnBeginDragAsObservable(this Component component) { return Trigger<ObservableBeginDragTrigger>(component).Events; }
        public static IObservable<PointerEventData> OnDragAsObservable(this Component component) { return Trigger<ObservableDragTrigger>(component).Events; }
        public static IObservable<PointerEventData> OnEndDragAsObservable(this Component component) { return Trigger<ObservableEndDragTrigger>(component).Events; }
        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this Component component) { return Trigger<ObservableTrigger2DTrigger>(component).Enter; }
        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this GameObject gameObject) { return Trigger<ObservableTrigger2DTrigger>(gameObject.transform).Enter; }
    }
}
