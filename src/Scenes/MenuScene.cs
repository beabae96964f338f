/*
 * Builds the menu scene in code through the SceneParts helpers and stores each component it makes
 * in the fields of a MenuView and a StoreView, which the MenuController and StoreController then
 * reach through viewMain. Every pop-up starts inactive with its "body" as child 0. That lets Body
 * place buttons inside the pop-up, and lets Find resolve "body/..." paths within the confirm
 * pop-up. The managers are added only on a build with no MusicManager instance.
 */
using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// Builds the "Menu" scene: the start screen, the main menu with its seven level buttons, the
/// language, more-games, store and rate-us pop-ups, and, the first time, the managers kept
/// across scenes.
/// </summary>
public static class MenuScene
{
    public static void Build()
    {
        // Checking the instance stops a second build of the scene from adding another Managers
        // object with another copy of each manager.
        if (MusicManager.Instance == null)
        {
            GameObject managers = new GameObject("Managers");
            managers.AddComponent<MusicManager>();
            managers.AddComponent<SceneLoadingManager>();
            managers.AddComponent<LocalizationManager>();
            managers.AddComponent<StoreManager>();
            managers.AddComponent<InAppManager>();
            managers.AddComponent<AdManager>();
            managers.AddComponent<GameEditor>();
        }

        Transform canvas = new GameObject("Canvas").transform;
        MenuView view = Make<MenuView>("Menu", canvas);
        // Each controller gets its view in the same statement that creates it, so the field is
        // already set by the next frame.
        Make<MenuController>("MenuController", canvas).viewMain = view;

        // The level buttons stay active (their titles are looked up at start) and pop in from
        // scale 0; the start screen covers them until it is dismissed.
        Transform levels = Make("pnlLevels", canvas).transform;
        // The first four levels are not sold, so they get only the hidden visited marker and the
        // title. GuestMeeting, Lollipops and DishWashing also get the unlock marker, the starred
        // title and the icon with its lock.
        view.btnCleaning = Level("Cleaning", levels, false);
        view.btnCookie = Level("Cookie", levels, false);
        view.btnPorridge = Level("Porridge", levels, false);
        view.btnJam = Level("Jam", levels, false);
        view.btnGuestMeeting = Level("GuestMeeting", levels, true);
        view.btnLollipops = Level("Lollipops", levels, true);
        view.btnDishWashing = Level("DishWashing", levels, true);
        view.pnlStart = Make("pnlStart", canvas);
        Device.MarkCover(view.pnlStart);
        view.btnStart = Make<Button>("btnStart", view.pnlStart.transform);

        // The main menu and decorations panels start inactive; only the start screen shows at
        // first.
        view.pnlMenu = Make("pnlMenu", canvas, false);
        view.pnlDecorations = Make("pnlDecorations", canvas, false);
        Transform menu = view.pnlMenu.transform;
        view.btnMusic = Make<Button>("btnMusic", menu);
        Make("imgMusicOn", view.btnMusic.transform);
        view.btnLang = Make<Button>("btnLang", menu);
        // Makes one flag image per language under btnLang, one for each of the four language
        // buttons in the language pop-up.
        foreach (string code in new[] { "EN", "DE", "SP", "RU" })
        {
            Make("img" + code, view.btnLang.transform);
        }
        view.btnMoreGames = Make<Button>("btnMoreGames", menu);
        view.btnStore = Make<Button>("btnStore", menu);
        // The hand Image starts inactive and fully transparent, with alpha 0.
        view.rtHand = Make<Image>("rtHand", canvas, false).GetComponent<RectTransform>();
        view.rtHand.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);

        view.pnlLanguage = Popup("pnlLanguage", canvas);
        // Body returns child 0 of the pop-up, the "body" object Popup made, so these buttons sit
        // inside the pop-up's body.
        Transform language = Body(view.pnlLanguage);
        view.btnEN = Make<Button>("btnEN", language);
        view.btnDE = Make<Button>("btnDE", language);
        view.btnSP = Make<Button>("btnSP", language);
        view.btnRU = Make<Button>("btnRU", language);
        view.btnCloseLang = Make<Button>("btnCloseLang", language);

        view.pnlMoreGames = Popup("pnlMoreGames", canvas);
        Transform games = Body(view.pnlMoreGames);
        view.btnGame1 = Make<Button>("btnGame1", games);
        view.btnGame2 = Make<Button>("btnGame2", games);
        view.btnGame3 = Make<Button>("btnGame3", games);
        view.btnGame4 = Make<Button>("btnGame4", games);
        view.btnCloseGames = Make<Button>("btnCloseGames", games);

        view.pnlStore = Popup("pnlStore", canvas);
        Transform store = Body(view.pnlStore);
        view.btnCloseStore = Make<Button>("btnCloseStore", store);
        // The StoreView sits on the store panel object itself.
        StoreView storeView = view.pnlStore.AddComponent<StoreView>();
        // Outside the store panel, so it hears the store's refresh before the panel opens.
        Make<StoreController>("StoreController", canvas).viewMain = storeView;
        // Product returns only the buy button. The product's Image parent, its "*" shine and its
        // "txt" title are the button's parent and siblings.
        storeView.btnNoAds = Product("NoAds", "btnNoAds", store);
        storeView.btnDecorationPack = Product("DecorationPack", "btnDecorationPack", store);
        storeView.btnDishWashingPack = Product("DishWashingPack", "btnDishWashingPack", store);
        storeView.btnCookingLollipopsPack = Product("CookingLollipopsPack", "btnCookingLollipopsPack", store);
        storeView.btnGuestMeetingPack = Product("GuestMeetingPack", "btnGuestMeetingPack", store);
        storeView.btnGetEverything = Product("GetEverything", "btnGetEverything", store);
        // ConfirmPopup returns only the pop-up's root, so its parts are found by their paths under
        // "body".
        storeView.pnlConfirm = ConfirmPopup(view.pnlStore.transform);
        storeView.txtQuestion = Find<Text>(storeView.pnlConfirm, "body/txtQuestion");
        storeView.txtAnswer = Find<Text>(storeView.pnlConfirm, "body/inpAnswer/txtAnswer");
        storeView.btnOk = Find<Button>(storeView.pnlConfirm, "body/btnOk");
        storeView.btnCancel = Find<Button>(storeView.pnlConfirm, "body/btnCancel");
        // The warning pop-up is a child of the store panel, like the confirm pop-up.
        storeView.pnlWarning = Popup("pnlWarning", view.pnlStore.transform);
        storeView.txtWarning = Make<Text>("txtWarning", Body(storeView.pnlWarning));
        storeView.btnCloseStore = Make<Button>("btnCloseWarning", Body(storeView.pnlWarning));

        view.pnlRateUs = Popup("pnlRateUs", canvas);
        Transform rate = Body(view.pnlRateUs);
        view.btnRateUs = Make<Button>("btnRateUs", rate);
        view.btnRateUsLater = Make<Button>("btnRateUsLater", rate);
        view.btnCloseRateUs = Make<Button>("btnCloseRateUs", rate);
    }

    /// <summary>
    /// A level button, named after its scene, with its visited marker and, for a level sold in
    /// the store, its unlock marker, title and icon. Its title Text is named after the level, its
    /// localisation key.
    /// </summary>
    static Button Level(string scene, Transform levels, bool sold)
    {
        // For example, Level("Jam", levels, false) makes btnJam, an inactive child btnJam**, and
        // imgTitle holding a Text named "Jam".
        Button button = Make<Button>("btn" + scene, levels);
        button.transform.localScale = Vector3.zero;
        Make(button.name + "**", button.transform, false);
        Transform title = Make("imgTitle", button.transform).transform;
        Make<Text>(scene, title);
        if (sold)
        {
            // A sold level adds, for example, btnGuestMeeting* next to btnGuestMeeting**, with
            // imgIcon* and imgLock under imgIcon.
            Make(button.name + "*", button.transform);
            Make("imgTitle*", title);
            Transform icon = Make("imgIcon", button.transform).transform;
            Make("imgIcon*", icon);
            Make("imgLock", icon);
        }
        return button;
    }
}
