/*
 * Subscribes DecorationsView to the broker's decoration, ad and purchase messages while the
 * controller is enabled, and disposes every subscription when it is disabled, so a disabled
 * controller stops updating the view. Each message's data is cast to the type its handler needs: a
 * List<Button> for new decorations, and the Button concerned for ad results.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Routes the decorations' messages to DecorationsView: new decorations, ad results and
/// purchases.
/// </summary>
public class DecorationsController : MonoBehaviour
{
    public DecorationsView viewMain;

    private CompositeDisposable disposables;

    void OnEnable()
    {
        disposables = new CompositeDisposable();
        // A message with a matching id but data of another type throws InvalidCastException inside
        // the subscription.
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_ADD_DECORATIONS).Subscribe(msg => viewMain.AddDecorations((List<Button>)msg.data)).AddTo(disposables);
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_REWARDED_AD_FINISHED).Subscribe(msg => viewMain.DisableAdOnDecoration((Button)msg.data)).AddTo(disposables);
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_AD_ABORTED_OR_FAILED).Subscribe(msg => viewMain.ResetLockedByAdButton((Button)msg.data)).AddTo(disposables);
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_DECORATIONS_PURCHASED).Subscribe(_ =>
        {
            viewMain.CheckDecorationsAvailability();
            viewMain.ResetLockedByStoreButton();
        }).AddTo(disposables);
        // Buying no-ads only rechecks availability, and the store lock stays as it is.
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_ADS_PURCHASED).Subscribe(_ => viewMain.CheckDecorationsAvailability()).AddTo(disposables);
        // Prices are read again on every enable, so InAppManager and StoreManager must already
        // have their instances by then, or this line throws.
        viewMain.SetStorePrices(
            InAppManager.Instance.GetLocalizedProductPrice(StoreManager.Instance.GetProductID(StoreProduct.DecorationPack)),
            InAppManager.Instance.GetLocalizedProductPrice(StoreManager.Instance.GetProductID(StoreProduct.Everything)));
    }

    void OnDisable()
    {
        disposables.Dispose();
    }
}
