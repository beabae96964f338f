/*
 * Drives a locked-level screen with three popups: the lock panel, a rate-us panel and an
 * arithmetic confirmation before purchases. Every button click passes through OnClick, which plays
 * a click sound and branches on the sender's instance ID, publishing broker messages for ads,
 * purchases and scene loads. The Set*Button methods let outside code grey out options and fill in
 * prices. answer and productToBuy are shared between ShowConfirmation and CheckConfirmation, and
 * showRateUs, set by SetWatchAdButton, decides whether Watch Ad first asks for a rating.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using DG.Tweening;

public class LockSceneView : MonoBehaviour
{
    public GameObject pnlLock;
    public GameObject pnlRateUs;

    [Header("Lock Panel")]
    public Button btnWatchAd;
    public Button btnBuyLevel;
    public Button btnBuyAll;
    public Button btnClose;

    public StoreProduct product;

    [Header("RateUs panel")]
    public Button btnRate;
    public Button btnLater;
    public Button btnCloseRate;

    [Header("Info text")]
    public Text txtAd;
    public Text txtNoAd;
    public Text txtBuy;
    public Text txtNoBuy;

    [Header("Confirmation popup")]
    public GameObject pnlConfirm;
    public Text txtQuestion;
    public Text txtAnswer;
    public Button btnOk;
    public Button btnCancel;

    private CompositeDisposable disposables;
    private int answer;
    private bool showRateUs = false;

    private StoreProduct productToBuy = StoreProduct.None;

    void OnEnable()
    {
        disposables = new CompositeDisposable();

        // Each subscription forwards its button's instance ID so one handler serves all buttons;
        // OnDisable disposes them, and re-enabling subscribes anew.
        btnWatchAd.OnClickAsObservable().Subscribe(_ => { OnClick(btnWatchAd.GetInstanceID()); }).AddTo(disposables);
        btnBuyLevel.OnClickAsObservable().Subscribe(_ => { OnClick(btnBuyLevel.GetInstanceID()); }).AddTo(disposables);
        btnBuyAll.OnClickAsObservable().Subscribe(_ => { OnClick(btnBuyAll.GetInstanceID()); }).AddTo(disposables);
        btnClose.OnClickAsObservable().Subscribe(_ => { OnClick(btnClose.GetInstanceID()); }).AddTo(disposables);
        btnOk.OnClickAsObservable().Subscribe(_ => { OnClick(btnOk.GetInstanceID()); }).AddTo(disposables);
        btnCancel.OnClickAsObservable().Subscribe(_ => { OnClick(btnCancel.GetInstanceID()); }).AddTo(disposables);

        btnRate.OnClickAsObservable().Subscribe(_ => { OnClick(btnRate.GetInstanceID()); }).AddTo(disposables);
        btnLater.OnClickAsObservable().Subscribe(_ => { OnClick(btnLater.GetInstanceID()); }).AddTo(disposables);
        // The close button on the rate panel reports btnLater's ID, so closing there takes the
        // same path as Later.
        btnCloseRate.OnClickAsObservable().Subscribe(_ => { OnClick(btnLater.GetInstanceID()); }).AddTo(disposables);
    }

    void OnDisable()
    {
        disposables.Dispose();
    }

    private void OnClick(int instanceID)
    {
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));

        if (instanceID == btnWatchAd.GetInstanceID())
        {
            // The rate panel opens instead of the ad only while showRateUs is set and the IsRated
            // preference is still 0; RateApp writes 1 there, so after rating the ad request is
            // always sent.
            if (showRateUs && PlayerPrefs.GetInt("IsRated", 0) == 0)
            {
                AnimatePopupOpen(pnlRateUs);
            } else
            {
                MessageBroker.Default.Publish(MessageBase.Create(this, 601, btnWatchAd));
            }
        } else if (instanceID == btnBuyLevel.GetInstanceID())
        {
            ShowConfirmation();
            // productToBuy is read only when OK is pressed, so setting it after the popup opens is
            // enough.
            productToBuy = product;
        } else if (instanceID == btnBuyAll.GetInstanceID())
        {
            ShowConfirmation();
            productToBuy = StoreProduct.Everything;
        } else if (instanceID == btnClose.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOAD_SCENE, "Menu"));
        } else if (instanceID == btnOk.GetInstanceID())
        {
            CheckConfirmation();
        } else if (instanceID == btnCancel.GetInstanceID())
        {
            AnimatePopupClose(pnlConfirm);
        } else if (instanceID == btnLater.GetInstanceID())
        {
            AnimatePopupClose(pnlRateUs);

            MessageBroker.Default.Publish(MessageBase.Create(this, 610));

        } else if (instanceID == btnRate.GetInstanceID())
        {
            RateApp();
            AnimatePopupClose(pnlRateUs);
            SwitchLockScreen();

            MessageBroker.Default.Publish(MessageBase.Create(this, 610));
        }
    }

    public void SwitchLockScreen()
    {
        // activeSelf stays true until a close tween finishes, so a second call during that 0.3 s
        // closes again rather than reopening.
        if (!pnlLock.activeSelf)
        {
            AnimatePopupOpen(pnlLock);
        } else
        {
            AnimatePopupClose(pnlLock);
        }
    }

    public void SetWatchAdButton(bool isAvailable, bool isFreeTryAvailable, bool isRated)
    {
        btnWatchAd.interactable = isAvailable;
        // Each button must hold a child named after itself plus an asterisk; Find returns null
        // otherwise and this line throws.
        btnWatchAd.transform.Find(btnWatchAd.gameObject.name + "*").gameObject.SetActive(isAvailable);
        btnWatchAd.transform.Find("imgLock").GetChild(0).gameObject.SetActive(isAvailable);
        btnWatchAd.transform.Find("Watch").GetComponent<Outline>().effectColor = isAvailable ? new Color(245f / 255f, 89f / 255f, 116f / 255f, 1f) : new Color(0.5f, 0.5f, 0.5f, 1f);
        txtAd.gameObject.SetActive(isAvailable);
        txtNoAd.gameObject.SetActive(!isAvailable);

        showRateUs = !isRated;

        // The name is assigned before the localize request so the request sees the new name: free
        // tries still available gives NoAdLeft, none gives NoFreeTryLeft.
        txtNoAd.gameObject.name = isFreeTryAvailable? "NoAdLeft" : "NoFreeTryLeft";

        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_TEXT, txtNoAd));
    }

    public void SetBuyButton(bool isAvailable, string price = "")
    {
        btnBuyLevel.interactable = isAvailable;
        btnBuyLevel.transform.Find(btnBuyLevel.gameObject.name + "*").gameObject.SetActive(isAvailable);
        // An empty price keeps whatever the label already shows.
        if (price != string.Empty) {
            btnBuyLevel.transform.Find("txtPrice").GetComponent<Text>().text = price; }
        btnBuyLevel.transform.Find("txtPrice").GetComponent<Outline>().effectColor = isAvailable ? new Color(151f / 255f, 206f / 255f, 55f / 255f, 1f) : new Color(0.5f, 0.5f, 0.5f, 1f);
        txtBuy.gameObject.SetActive(isAvailable);
        txtNoBuy.gameObject.SetActive(!isAvailable);
    }

    public void SetBuyAllButton(bool isAvailable, string price = "")
    {
        btnBuyAll.interactable = isAvailable;
        btnBuyAll.transform.Find(btnBuyAll.gameObject.name + "*").gameObject.SetActive(isAvailable);
        // The parent of the buy-all button also carries its own asterisk child, toggled the same
        // way.
        btnBuyAll.transform.parent.Find(btnBuyAll.transform.parent.gameObject.name + "*").gameObject.SetActive(isAvailable);
        if (price != string.Empty)
        {
            btnBuyAll.transform.Find("txtPrice").GetComponent<Text>().text = price;
        }
        btnBuyAll.transform.Find("txtPrice").GetComponent<Outline>().effectColor = isAvailable? new Color(151f / 255f, 206f / 255f, 55f / 255f, 1f) : new Color(0.5f, 0.5f, 0.5f, 1f);
        btnBuyAll.transform.parent.Find("GetEverything").GetComponent<Text>().color = isAvailable ? new Color(245f / 255f, 89f / 255f, 116f / 255f, 1f) : new Color(0.5f, 0.5f, 0.5f, 1f);
        
    }

    private void ShowConfirmation()
    {
        // Clearing the input field first means a retried question starts with an empty answer box.
        txtAnswer.transform.parent.GetComponent<InputField>().text = string.Empty;
        // Range with int arguments excludes the maximum, so a and b are 1 to 9 and the operator
        // index below is 0 or 1.
        int a = UnityEngine.Random.Range(1, 10);
        int b = UnityEngine.Random.Range(1, 10);
        string operand = string.Empty;
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:
                operand = "+";
                answer = a + b;
                break;
            case 1:
                operand = "-";
                // Subtraction can go negative: 3 and 7 give answer -4 and the question 3-7=?.
                answer = a - b;
                break;
        }
        txtQuestion.text = a + string.Empty + operand + string.Empty + b + "=?";
        AnimatePopupOpen(pnlConfirm);
    }

    private void CheckConfirmation()
    {
        // The typed text must match the integer's string exactly, so -4 matches but 04 or a
        // trailing space does not; any mismatch draws a new question instead of closing the popup.
        if (txtAnswer.text == answer.ToString())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, 503, productToBuy));
            AnimatePopupClose(pnlConfirm);
        } else
        {
            ShowConfirmation();
        }
    }

    private void RateApp()
    {
        PlayerPrefs.SetInt("IsRated", 1);
        Application.OpenURL("market://details?id=com.example.cookinggame");
    }

    private void AnimatePopupOpen(GameObject panel)
    {
        // Only the first child is scaled, so each panel needs its content under a single child.
        Transform trPanel = panel.transform.GetChild(0);
        // Scaling to zero before activation keeps the panel from flashing at full size for a frame
        // before the 0.3 s OutBack tween grows it back to 1.
        trPanel.transform.localScale = new Vector3(0, 0, 0);
        panel.SetActive(true);
        trPanel.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutBack, 1.25f);
    }

    private void AnimatePopupClose(GameObject panel)
    {
        Transform trPanel = panel.transform.GetChild(0);
        // The panel stays active while shrinking and is deactivated only when the tween completes.
        trPanel.DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InBack, 1.25f).OnComplete(() => 
        {
            panel.SetActive(false);
        });
    }
}
