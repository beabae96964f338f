/*
 * Keeps the lock screen in step with broker messages. Five message IDs are subscribed, each with
 * its own filtered stream, and every one leads into a single handler. That handler opens the lock
 * screen with ad and price options, refreshes the ad button, and closes the screen after an ad or
 * a purchase. It also records a rating.
 */
using UnityEngine.UI;
using UnityEngine;
using UniRx;

public class LockSceneController : MonoBehaviour
{
    #region PROPERTIES
    public LockSceneView viewMain;
    private CompositeDisposable disposables;
    #endregion PROPETIES

    #region UNITY EVENTS
    private void OnEnable()
    {
        disposables = new CompositeDisposable();

        // Each ID has its own subscription, and all of them are added to one CompositeDisposable
        // that OnDisable disposes.
        MessageBroker.Default.Receive<MessageBase>()
        .Where(msg => msg.id == 701)
        .Subscribe(msg => { OnMessage(msg); })
        .AddTo(disposables);

        MessageBroker.Default.Receive<MessageBase>()
        .Where(msg => msg.id == 605)
        .Subscribe(msg => { OnMessage(msg); })
        .AddTo(disposables);

        MessageBroker.Default.Receive<MessageBase>()
        .Where(msg => msg.id == 602)
        .Subscribe(msg => { OnMessage(msg); })
        .AddTo(disposables);

        MessageBroker.Default.Receive<MessageBase>()
        .Where(msg => msg.id == 102)
        .Subscribe(msg => { OnMessage(msg); })
        .AddTo(disposables);


        MessageBroker.Default.Receive<MessageBase>()
        .Where(msg => msg.id == 610)
        .Subscribe(msg => { OnMessage(msg); })
        .AddTo(disposables);
    }

    private void OnDisable()
    {
        disposables.Dispose();
    }
    #endregion UNITY EVENTS

    #region METHODS
    private void OnMessage(MessageBase msg)
    {
        // Opening: the buy buttons count as connected only when the store reports a connection and
        // the device has network reachability.
        if(msg.id == 701)
        {
            viewMain.SwitchLockScreen();
            viewMain.SetWatchAdButton(AdManager.Instance.IsRewardedAdAvailable(), true, SceneLoadingManager.Instance.IsRated);

            string price = string.Empty;
            bool hasConnection = InAppManager.Instance.IsConnected() && Application.internetReachability != NetworkReachability.NotReachable;

            // Prices are looked up through the product ID of the view's own product and of the
            // everything bundle.
            price = InAppManager.Instance.GetLocalizedProductPrice( StoreManager.Instance.GetProductID(viewMain.product) );
            viewMain.SetBuyButton(hasConnection, price);

            price = InAppManager.Instance.GetLocalizedProductPrice( StoreManager.Instance.GetProductID( StoreProduct.Everything ));
            viewMain.SetBuyAllButton(hasConnection, price);
        }
        else if(msg.id == 605)
        {
            // The ad button is refreshed only while the lock panel is showing.
            if(viewMain.pnlLock.activeSelf)
            {
                viewMain.SetWatchAdButton(AdManager.Instance.IsRewardedAdAvailable(), true, SceneLoadingManager.Instance.IsRated);
            }
        }
        else if(msg.id == 602)
        {
            // Only an ad result for the view's own watch-ad button marks the trial played and
            // closes the lock.
            if(msg.data != null && (Button)msg.data == viewMain.btnWatchAd)
            {
                SceneLoadingManager.Instance.IsTrialScenePlayed = true;
                viewMain.SetWatchAdButton(false, false, false);
                viewMain.SwitchLockScreen();
            }
        }
        else if(msg.id == 102)
        {
            // Purchase results are ignored while the lock panel is hidden.
            if(viewMain.pnlLock.activeSelf)
            {
                // The everything bundle clears both buy buttons; the view's own product clears
                // only the single one, and other products change nothing.
                if((StoreProduct)msg.data == StoreProduct.Everything)
                {
                    viewMain.SetBuyButton(false, string.Empty);
                    viewMain.SetBuyAllButton(false, string.Empty);
                    viewMain.SwitchLockScreen();
                }
                else if((StoreProduct)msg.data == viewMain.product)
                {
                    viewMain.SetBuyButton(false, string.Empty);
                    viewMain.SwitchLockScreen();
                }
            }
        }
        else if(msg.id == 610)
        {
            // Only sets the flag; the next 701 or 605 message passes it to SetWatchAdButton.
            SceneLoadingManager.Instance.IsRated = true;
        }
    }
    #endregion METHODS
}
