/*
 * Runs the decorations screen: decoration buttons, a store panel and a confirmation popup that
 * asks a small sum before a purchase. Every button click is routed by instance ID into one
 * handler. That handler either starts a purchase flow or checks a decoration's lock icons. A
 * locked decoration is sent either to an ad unlock through the message broker or to the store
 * panel. Purchase and ad results come back through the public methods, which hide lock icons
 * according to the PlayerPrefs flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using GameAnalyticsSDK;

public class DecorationsView : MonoBehaviour
{
    #region PROPERTIES

    #region Store Fields
    [Header("Store")]
    public GameObject pnlStore;

    /// <summary>
    /// Filled at runtime through AddDecorations, which also rebuilds the click subscriptions so the
    /// new buttons are covered.
    /// </summary>
    [HideInInspector]
    public List<Button> btns_decoration = new List<Button>();
    public Button btnDecorationPack;
    public Button btnGetEverything;
    public Button btnCloseStore;
    #endregion Store Fields

    #region Store Confirmation Popup Fields
    [Header("Store Confirmation Popup")]
    public GameObject pnlConfirm;

    public Text txtQuestion;
    public Text txtAnswer;
    public Button btnOk;
    public Button btnCancel;

    /// <summary>
    /// Expected result of the current sum; it can be negative, for example 3 - 8 gives -5.
    /// </summary>
    private int answer;
    /// <summary>
    /// Set by the pack and everything buttons before the popup opens, then sent with message 503
    /// once the sum is answered correctly.
    /// </summary>
    private StoreProduct productToBuy = StoreProduct.None;
    #endregion Store Confirmation Popup Fields

    /// <summary>
    /// Decoration waiting for an ad result. While it is set, clicks on other ad-locked decorations
    /// do not start another ad request.
    /// </summary>
    private Button btnLockedByAd;
    /// <summary>
    /// Decoration that sent the user to the store; ResetLockedByStoreButton reads and clears it
    /// after a purchase.
    /// </summary>
    private Button btnLockedByStore;

    /// <summary>
    /// Holds every click subscription so that OnDisable and AddDecorations can drop them all at
    /// once.
    /// </summary>
    private CompositeDisposable disposables;
    #endregion PROPERTIES

    #region UNITY EVENTS
    private void OnEnable()
    {
        disposables = new CompositeDisposable();

        foreach (Button b in btns_decoration)
        {
            // The lambda captures the loop variable, and each iteration of a C# foreach gets its
            // own, so each subscription reports its own button.
            b
            .OnClickAsObservable()
            .Subscribe(_ => { OnClick(b.GetInstanceID()); })
            .AddTo(disposables);
        }

        #region Store
        btnDecorationPack
        .OnClickAsObservable()
        .Subscribe(_ => { OnClick(btnDecorationPack.GetInstanceID()); })
        .AddTo(disposables);

        btnGetEverything
        .OnClickAsObservable()
        .Subscribe(_ => { OnClick(btnGetEverything.GetInstanceID()); })
        .AddTo(disposables);

        btnCloseStore
        .OnClickAsObservable()
        .Subscribe(_ => { OnClick(btnCloseStore.GetInstanceID()); })
        .AddTo(disposables);
        #endregion Store

        #region Store Comfirmation Popup
        btnOk
        .OnClickAsObservable()
        .Subscribe(_ => { OnClick(btnOk.GetInstanceID()); })
        .AddTo(disposables);

        btnCancel
        .OnClickAsObservable()
        .Subscribe(_ => { OnClick(btnCancel.GetInstanceID()); })
        .AddTo(disposables);
        #endregion Store Comfirmation Popup
    }

    private void OnDisable()
    {
        disposables.Dispose();
    }
    #endregion UNITY EVENTS

    #region METHODS

    #region DELEGATES
    /// <summary>
    /// Store and popup IDs are handled first and then fall through. No decoration matches their
    /// IDs, so the loop below does nothing for them.
    /// </summary>
    private void OnClick(int instanceID)
    {
        if(instanceID == btnDecorationPack.GetInstanceID())
        {
            productToBuy = StoreProduct.DecorationPack;
            ShowConfirmation();
        }
        else if(instanceID == btnGetEverything.GetInstanceID())
        {
            productToBuy = StoreProduct.Everything;
            ShowConfirmation();
        }
        else if(instanceID == btnCloseStore.GetInstanceID())
        {
            AnimatePopupClose(pnlStore);
        }
        else if(instanceID == btnOk.GetInstanceID())
        {
            CheckConfirmation();
        }
        else if(instanceID == btnCancel.GetInstanceID())
        {
            AnimatePopupClose(pnlConfirm);
        }

        //No decoration locking check needed if store decorations pack is bought
        if(PlayerPrefs.GetInt("DecorationPack", 0) == 1)
        {
            return;
        }

        foreach (Button b in btns_decoration)
        {
            if(instanceID == b.GetInstanceID())
            {
                // The ad route is taken only when no other ad unlock is pending, ads are not
                // disabled and the ad icon is showing. Otherwise a visible lock icon sends the
                // user to the store. A decoration with neither icon showing gets no action.
                if(btnLockedByAd == null &&
                    PlayerPrefs.GetInt("DisableAds", 0) == 0 &&
                    b.transform.Find("imgAd") != null && //Null check for the decorations without unlock options
                    b.transform.Find("imgAd").gameObject.activeSelf)
                {
                    btnLockedByAd = b;
                    MessageBroker.Default.Publish( MessageBase.Create( this, 601, btnLockedByAd ));
                }
                else if(b.transform.Find("imgLock") != null && //Null check for the decorations without unlock options
                    b.transform.Find("imgLock").gameObject.activeSelf)
                {
                    btnLockedByStore = b;
                    GameAnalytics.NewDesignEvent("Decoration:RedirectedToStore:" + b.gameObject.name);
                    AnimatePopupOpen(pnlStore);
                }
                // Stops at the first match, because an instance ID belongs to one button.
                return;
            }
        }
    }
    #endregion DELEGATES

    #region TOOLS

    #region AVAILABILITY CONTROL
    /// <summary>
    /// Each store button needs a child named txtPrice that carries a Text component.
    /// </summary>
    public void SetStorePrices(string priceDecoration, string priceEverything)
    {
        btnDecorationPack
        .transform.Find("txtPrice")
        .GetComponent<Text>()
        .text = priceDecoration;


        btnGetEverything
        .transform.Find("txtPrice")
        .GetComponent<Text>()
        .text = priceEverything;
    }

    /// <summary>
    /// Buttons are added after the first enable, so the existing subscriptions are dropped and
    /// rebuilt to cover the new ones. While the object is disabled, its next OnEnable does that.
    /// </summary>
    public void AddDecorations(List<Button> decs)
    {
        btns_decoration.AddRange(decs);
        CheckDecorationsAvailability(); //If there are ads which will disappear due to "RemoveAds" product purcharse, these ads should be removed from the list
        if(disposables != null)
        {
            disposables.Dispose();
        }
        if(isActiveAndEnabled)
        {
            OnEnable();
        }
    }

    /// <summary>
    /// Ignores any button other than the pending one, so an ad result for a different decoration
    /// does not unlock this one.
    /// </summary>
    public void DisableAdOnDecoration(Button b)
    {
        if(btnLockedByAd == b)
        {
            GameAnalytics.NewDesignEvent("Decoration:OpenedByAdWatch:" + b.gameObject.name);
            btnLockedByAd.transform.Find("imgAd").gameObject.SetActive(false);
            btnLockedByAd = null;
        }
    }

    /// <summary>
    /// Clears the pending ad unlock but leaves the ad icon showing, so the decoration stays locked
    /// and can be clicked again.
    /// </summary>
    public void ResetLockedByAdButton(Button b)
    {
        if(btnLockedByAd == b)
        {
            btnLockedByAd = null;
        }
    }

    /// <summary>
    /// After a purchase that started from a locked decoration, it logs that decoration and forgets
    /// it. Otherwise it closes the store panel.
    /// </summary>
    public void ResetLockedByStoreButton()
    {
        if(btnLockedByStore != null)
        {
            GameAnalytics.NewDesignEvent("Decoration:OpenedByStorePurchase:" + btnLockedByStore.gameObject.name);
            btnLockedByStore = null;
        }
        else
        {
            AnimatePopupClose(pnlStore);
        }
    }

    /// <summary>
    /// With the pack owned, both the lock and the ad icons are hidden. With only ads disabled, just
    /// the ad icons are hidden and the store locks stay.
    /// </summary>
    public void CheckDecorationsAvailability()
    {
        foreach (Button b in btns_decoration)
        {            
            if (PlayerPrefs.GetInt("DecorationPack", 0) == 1)
            {
                if(b.transform.Find("imgLock") != null && //Null check for the decoration without unlock option
                    b.transform.Find("imgLock").gameObject.activeSelf)
                {
                    b.transform.Find("imgLock").gameObject.SetActive(false);
                }

                if (b.transform.Find("imgAd") != null && //Null check for the decoration without unlock option
                    b.transform.Find("imgAd").gameObject.activeSelf)
                {
                    b.transform.Find("imgAd").gameObject.SetActive(false);
                }
            }
            else if(
                PlayerPrefs.GetInt("DisableAds", 0) == 1 &&
                b.transform.Find("imgAd") != null && //Null check for the decoration without unlock option
                b.transform.Find("imgAd").gameObject.activeSelf)
            {
                b.transform.Find("imgAd").gameObject.SetActive(false);
            }
        }
    }
    #endregion AVAILABILITY CONTROL

    #region Store Confirmation
    private void ShowConfirmation()
    {
        // txtAnswer is the text child of an InputField, so the field itself is cleared to remove
        // the previous answer.
        txtAnswer
        .transform.parent
        .GetComponent<InputField>().text = string.Empty;
        
        // The integer Random.Range excludes its upper bound, so each operand is 1 to 9.
        int question1 = UnityEngine.Random.Range(1, 10);
        int question2 = UnityEngine.Random.Range(1, 10);

        string questionSign = string.Empty;

        // Gives 0 or 1 with equal chance. With 4 and 7, the sum is 11 and the difference is -3.
        switch (UnityEngine.Random.Range(0, 2))
        {
            //0 is "+", 1 is "-"
            case 0:
                answer = question1 + question2;
                questionSign = "+";
                break;
            case 1:
                answer = question1 - question2;
                questionSign = "-";
                break;
        }

        txtQuestion.text = question1 + " " + questionSign + " " + question2 + "=?";
        // Turned back on because a correct answer turns it off.
        btnOk.interactable = true;
        AnimatePopupOpen(pnlConfirm);
    }

    /// <summary>
    /// Compares the typed text with the answer as a string, so the user must type the minus sign
    /// for a negative result.
    /// </summary>
    private void CheckConfirmation()
    {
        //Ansewers match so continue Store Operation
        if(txtAnswer.text == answer.ToString())
        {
            MessageBroker.Default.Publish( MessageBase.Create( this, 503, productToBuy ));
            // Blocks a second publish of 503 while the popup is still shrinking.
            btnOk.interactable = false;
            AnimatePopupClose(pnlConfirm);
        }
        else
        {
            // A wrong answer gets a fresh question and keeps the popup open.
            ShowConfirmation();
        }
    }
    #endregion Store Confirmation

    #region PANEL TRANSITION
    private void AnimatePopupOpen(GameObject popup)
    {
        // The animated content is the panel's first child; the panel itself is only switched on
        // and off.
        Transform t = popup.transform.GetChild(0);
        DOTween.Kill(t);
        t.transform.localScale = new Vector3(0, 0, 0);
        popup.SetActive(true);
        t.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutBack, 1.25f);
    }

    /// <summary>
    /// The panel is deactivated only after the 0.3 s shrink ends. Reopening during that time kills
    /// the shrink, so its completion does not hide the reopened panel.
    /// </summary>
    private void AnimatePopupClose(GameObject popup)
    {
        Transform t = popup.transform.GetChild(0);
        t.DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InBack, 1.25f).OnComplete(
            delegate {
                popup.SetActive(false);
            }
        );
    }
    #endregion PANEL TRANSITION

    #endregion TOOLS
    #endregion METHODS
}
