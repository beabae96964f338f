using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the scene builders share: making an object by name under a parent, and the panels that
/// cover the screen.
/// </summary>
public static class SceneParts
{
    public static GameObject Make(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static T Make<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Make(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// A pop-up: inactive, covering the screen while shown, with its body as child(0).
    /// </summary>
    public static GameObject Popup(string name, Transform parent)
    {
        GameObject popup = Make(name, parent, false);
        Device.MarkCover(popup);
        Make("body", popup.transform);
        return popup;
    }

    public static Transform Body(GameObject popup)
    {
        return popup.transform.GetChild(0);
    }

    public static T Find<T>(GameObject root, string path)
    {
        return root.transform.Find(path).GetComponent<T>();
    }

    /// <summary>
    /// The parents' question before a purchase: its question, the answer field holding the
    /// answer's Text, and Ok and Cancel.
    /// </summary>
    public static GameObject ConfirmPopup(Transform parent)
    {
        GameObject popup = Popup("pnlConfirm", parent);
        Transform body = Body(popup);
        Make<Text>("txtQuestion", body);
        Make<Text>("txtAnswer", Make<InputField>("inpAnswer", body).transform);
        Make<Button>("btnOk", body);
        Make<Button>("btnCancel", body);
        return popup;
    }

    /// <summary>
    /// A product for sale: its parent (the grey overlay Image, the shine named after it with a
    /// coloured sprite, its title Text) and the buy button with its price.
    /// </summary>
    public static Button Product(string name, string buttonName, Transform parent)
    {
        GameObject product = Make<Image>(name, parent).gameObject;
        Make<Image>(name + "*", product.transform).sprite = new Sprite { name = "bgBlue" };
        Make<Text>("txt" + name, product.transform);
        Button button = Make<Button>(buttonName, product.transform);
        Make<Text>("txtPrice", button.transform).gameObject.AddComponent<Outline>();
        Make<Image>("btnBuy*", button.transform).sprite = new Sprite { name = "btnGreen" };
        return button;
    }

    /// <summary>
    /// The lock screen of a level sold in the store, with its rate-us and parents' question
    /// pop-ups, and its controller.
    /// </summary>
    public static LockSceneView LockScreen(Transform canvas, StoreProduct product)
    {
        LockSceneView view = Make<LockSceneView>("LockScene", canvas);
        Make<LockSceneController>("LockSceneController", canvas).viewMain = view;
        view.product = product;
        view.pnlLock = Popup("pnlLock", canvas);
        Transform body = Body(view.pnlLock);
        view.btnWatchAd = Make<Button>("btnWatchAd", body);
        Make("btnWatchAd*", view.btnWatchAd.transform);
        Make("imgLock", view.btnWatchAd.transform);
        Make<Outline>("Watch", view.btnWatchAd.transform);
        view.txtAd = Make<Text>("txtAd", body);
        view.txtNoAd = Make<Text>("txtNoAd", body);
        view.btnBuyLevel = Make<Button>("btnBuyLevel", body);
        Make("btnBuyLevel*", view.btnBuyLevel.transform);
        Make<Text>("txtPrice", view.btnBuyLevel.transform).gameObject.AddComponent<Outline>();
        view.txtBuy = Make<Text>("txtBuy", body);
        view.txtNoBuy = Make<Text>("txtNoBuy", body);
        Transform buyAll = Make("BuyAll", body).transform;
        Make("BuyAll*", buyAll);
        Make<Text>("GetEverything", buyAll);
        view.btnBuyAll = Make<Button>("btnBuyAll", buyAll);
        Make("btnBuyAll*", view.btnBuyAll.transform);
        Make<Text>("txtPrice", view.btnBuyAll.transform).gameObject.AddComponent<Outline>();
        view.btnClose = Make<Button>("btnClose", body);
        view.pnlRateUs = Popup("pnlRateUs", canvas);
        view.btnRate = Make<Button>("btnRate", Body(view.pnlRateUs));
        view.btnLater = Make<Button>("btnLater", Body(view.pnlRateUs));
        view.btnCloseRate = Make<Button>("btnCloseRate", Body(view.pnlRateUs));
        view.pnlConfirm = ConfirmPopup(canvas);
        view.txtQuestion = Find<Text>(view.pnlConfirm, "body/txtQuestion");
        view.txtAnswer = Find<Text>(view.pnlConfirm, "body/inpAnswer/txtAnswer");
        view.btnOk = Find<Button>(view.pnlConfirm, "body/btnOk");
        view.btnCancel = Find<Button>(view.pnlConfirm, "body/btnCancel");
        return view;
    }

    /// <summary>
    /// The speaker view with its speech bubble, blocking the given panels while Marie speaks.
    /// Marie starts hidden, off the screen on the right.
    /// </summary>
    public static SpeakerView Speaker(Transform canvas, GameObject marie, params GameObject[] mainPanels)
    {
        SpeakerView view = Make<SpeakerView>("Speaker", canvas);
        view.main_panels = mainPanels;
        view.objSpeechBubble = Make("objSpeechBubble", canvas, false);
        view.imgSpeechBubble = view.objSpeechBubble.AddComponent<Image>();
        view.txtSpeechBubble = Make<Text>("txtSpeechBubble", view.objSpeechBubble.transform);
        marie.AddComponent<SkeletonGraphic>();
        marie.GetComponent<RectTransform>().anchoredPosition = new Vector2(1000f, 0f);
        marie.SetActive(false);
        return view;
    }

    /// <summary>
    /// The decorations' store pop-up, for the decorations a level locks, and its controller.
    /// </summary>
    public static DecorationsView Decorations(Transform canvas)
    {
        DecorationsView view = Make<DecorationsView>("Decorations", canvas);
        Make<DecorationsController>("DecorationsController", canvas).viewMain = view;
        view.pnlStore = Popup("pnlDecorationStore", canvas);
        Transform body = Body(view.pnlStore);
        view.btnDecorationPack = Make<Button>("btnDecorationPack", body);
        Make<Text>("txtPrice", view.btnDecorationPack.transform);
        view.btnGetEverything = Make<Button>("btnGetEverything", body);
        Make<Text>("txtPrice", view.btnGetEverything.transform);
        view.btnCloseStore = Make<Button>("btnCloseStore", body);
        view.pnlConfirm = ConfirmPopup(canvas);
        view.txtQuestion = Find<Text>(view.pnlConfirm, "body/txtQuestion");
        view.txtAnswer = Find<Text>(view.pnlConfirm, "body/inpAnswer/txtAnswer");
        view.btnOk = Find<Button>(view.pnlConfirm, "body/btnOk");
        view.btnCancel = Find<Button>(view.pnlConfirm, "body/btnCancel");
        return view;
    }
}
