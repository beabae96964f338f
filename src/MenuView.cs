/*
 * Runs a menu screen: a start panel, a main menu of level buttons, and pop-up panels for language,
 * store, more games and rating, plus a music toggle and a pointing-hand tip. OnEnable routes every
 * button's click stream into OnClick, which dispatches on the clicked button's instance ID; close
 * buttons pass the ID of the button that opened their panel, so the same toggle method both opens
 * and closes it. Effects leave the class as UniRx MessageBroker messages (sounds, localization,
 * scene loads, music, store refresh), while language, music, rating and level locks are read from
 * PlayerPrefs. Level launches wait 0.8 s through Invoke, carrying the chosen level in the shared
 * game_name field to CallGame.
 */
using UnityEngine;
using DG.Tweening;
using UniRx;
using System;
using DG.Tweening.Core;
using System.Collections.Generic;

/// <summary>
/// Public fields are serialized by Unity and grouped by Header in the Inspector; nothing here
/// null-checks them, so every referenced button, panel and logo must be assigned before OnEnable
/// wires the clicks.
/// </summary>
public class MenuView : MonoBehaviour
{
    [Header("Panels")]
    public GameObject pnlStart;
    public GameObject pnlMenu;
    public GameObject pnlMoreGames;
    public GameObject pnlStore;
    public GameObject pnlLanguage;
    public GameObject pnlDecorations;
    public GameObject pnlRateUs;
    [Header("Menu Panel")]
    public UnityEngine.UI.Button btnStart;
    public UnityEngine.UI.Button btnLang;
    public UnityEngine.UI.Button btnMusic;
    public UnityEngine.UI.Button btnMoreGames;
    public UnityEngine.UI.Button btnStore;
    public UnityEngine.UI.Button btnLollipops;
    public UnityEngine.UI.Button btnCookie;
    public UnityEngine.UI.Button btnPorridge;
    public UnityEngine.UI.Button btnJam;
    public UnityEngine.UI.Button btnGuestMeeting;
    public UnityEngine.UI.Button btnDishWashing;
    public UnityEngine.UI.Button btnCleaning;
    [Header("More Games Panel")]
    public UnityEngine.UI.Button btnCloseGames;
    public UnityEngine.UI.Button btnGame1;
    public UnityEngine.UI.Button btnGame2;
    public UnityEngine.UI.Button btnGame3;
    public UnityEngine.UI.Button btnGame4;
    [Header("Language Panel")]
    public UnityEngine.UI.Button btnCloseLang;
    public UnityEngine.UI.Button btnEN;
    public UnityEngine.UI.Button btnDE;
    public UnityEngine.UI.Button btnSP;
    public UnityEngine.UI.Button btnRU;
    [Header("Store Panel")]
    public UnityEngine.UI.Button btnCloseStore;
    [Header("RateUs Panel")]
    public UnityEngine.UI.Button btnCloseRateUs;
    public UnityEngine.UI.Button btnRateUsLater;
    public UnityEngine.UI.Button btnRateUs;

    [Header("Logo Bottom")]
    public GameObject logoRU;
    public GameObject logoEN;
    [Header("Logo Upper")]
    public GameObject logoRU2;
    public GameObject logoEN2;

    [Header("Effects")]
    public UnityEngine.ParticleSystem smallParticles;
    public RectTransform rtHand;
    /// <summary>
    /// Keeps ShowTip from starting a second hand sequence while one is playing; the sequence's
    /// OnComplete sets it back to false.
    /// </summary>
    bool isTipAnimating = false;

    /// <summary>
    /// Created fresh in each OnEnable and disposed in OnDisable, so click and timer subscriptions
    /// exist only while the component is enabled and are rebuilt on re-enable.
    /// </summary>
    private CompositeDisposable disposables;
    /// <summary>
    /// Name of the level waiting to be loaded; an empty string means nothing is pending and makes
    /// CallGame do nothing.
    /// </summary>
    private String game_name = String.Empty;

    #region UnityCallbacks
    void Start()
    {
        // Unity calls OnEnable before Start, so the clicks are already wired when the icons are
        // first set here; unknown stored codes fall back to the English icons inside
        // ChangeLangIcon.
        ChangeLangIcon(IdentifyLang());
        // A missing key defaults to 1, so the music icon starts shown; this only sets the icon and
        // publishes no EVENT_SWITCH_MUSIC message.
        SetMusic(PlayerPrefs.GetInt("IsMusicOn", 1));
        // Applies the PlayerPrefs lock state to three level buttons before the scene-list request
        // goes out.
        SetLevelsAccessibility();
        
        // Asks other listeners for the list of loaded scenes; nothing here waits for an answer.
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_GET_LOADED_SCENES_LIST));
    }

    void OnEnable()
    {
        disposables = new CompositeDisposable();
        // Each handler passes its own button's instance ID, which OnClick compares against the
        // same IDs; IDs are unique per object for the session.
        btnStart.OnClickAsObservable().Subscribe((_) => { OnClick(btnStart.GetInstanceID()); }).AddTo(disposables);
        btnLang.OnClickAsObservable().Subscribe((_) => { OnClick(btnLang.GetInstanceID()); }).AddTo(disposables);
        btnMusic.OnClickAsObservable().Subscribe((_) => { OnClick(btnMusic.GetInstanceID()); }).AddTo(disposables);
        btnMoreGames.OnClickAsObservable().Subscribe((_) => { OnClick(btnMoreGames.GetInstanceID()); }).AddTo(disposables);
        btnStore.OnClickAsObservable().Subscribe((_) => { OnClick(btnStore.GetInstanceID()); }).AddTo(disposables);
        btnLollipops.OnClickAsObservable().Subscribe((_) => { OnClick(btnLollipops.GetInstanceID()); }).AddTo(disposables);
        btnCookie.OnClickAsObservable().Subscribe((_) => { OnClick(btnCookie.GetInstanceID()); }).AddTo(disposables);
        btnPorridge.OnClickAsObservable().Subscribe((_) => { OnClick(btnPorridge.GetInstanceID()); }).AddTo(disposables);
        btnJam.OnClickAsObservable().Subscribe((_) => { OnClick(btnJam.GetInstanceID()); }).AddTo(disposables);
        btnGuestMeeting.OnClickAsObservable().Subscribe((_) => { OnClick(btnGuestMeeting.GetInstanceID()); }).AddTo(disposables);
        btnDishWashing.OnClickAsObservable().Subscribe((_) => { OnClick(btnDishWashing.GetInstanceID()); }).AddTo(disposables);
        btnCleaning.OnClickAsObservable().Subscribe((_) => { OnClick(btnCleaning.GetInstanceID()); }).AddTo(disposables);

        btnGame1.OnClickAsObservable().Subscribe((_) => { OnClick(btnGame1.GetInstanceID()); }).AddTo(disposables);
        btnGame2.OnClickAsObservable().Subscribe((_) => { OnClick(btnGame2.GetInstanceID()); }).AddTo(disposables);
        btnGame3.OnClickAsObservable().Subscribe((_) => { OnClick(btnGame3.GetInstanceID()); }).AddTo(disposables);
        btnGame4.OnClickAsObservable().Subscribe((_) => { OnClick(btnGame4.GetInstanceID()); }).AddTo(disposables);

        // Uses btnMoreGames' ID, so OnClick runs SwitchMoreGames, which closes the panel because
        // it is active.
        btnCloseGames.OnClickAsObservable().Subscribe((_) => { OnClick(btnMoreGames.GetInstanceID()); }).AddTo(disposables);

        btnEN.OnClickAsObservable().Subscribe((_) => { OnClick(btnEN.GetInstanceID()); }).AddTo(disposables);
        btnDE.OnClickAsObservable().Subscribe((_) => { OnClick(btnDE.GetInstanceID()); }).AddTo(disposables);
        btnSP.OnClickAsObservable().Subscribe((_) => { OnClick(btnSP.GetInstanceID()); }).AddTo(disposables);
        btnRU.OnClickAsObservable().Subscribe((_) => { OnClick(btnRU.GetInstanceID()); }).AddTo(disposables);

        // Routed as btnLang so SwitchLang closes the language panel through the same toggle.
        btnCloseLang.OnClickAsObservable().Subscribe((_) => { OnClick(btnLang.GetInstanceID()); }).AddTo(disposables);

        // Routed as btnStore; SwitchStore sees the panel active and closes it without sending
        // another store update.
        btnCloseStore.OnClickAsObservable().Subscribe((_) => { OnClick(btnStore.GetInstanceID()); }).AddTo(disposables);

        // Close and "later" both map to btnCloseRateUs and only toggle the panel; only btnRateUs
        // below stores the rated flag.
        btnCloseRateUs.OnClickAsObservable().Subscribe((_) => { OnClick(btnCloseRateUs.GetInstanceID()); }).AddTo(disposables);
        btnRateUsLater.OnClickAsObservable().Subscribe((_) => { OnClick(btnCloseRateUs.GetInstanceID()); }).AddTo(disposables);
        btnRateUs.OnClickAsObservable().Subscribe((_) => { OnClick(btnRateUs.GetInstanceID()); }).AddTo(disposables);

        // Timer emits once after 30 s and Repeat resubscribes, giving a tick every 30 s while
        // enabled; ShowTip drops ticks while the start panel is up or a tip is already running.
        Observable.Timer(TimeSpan.FromSeconds(30)).Repeat().Subscribe((_) => { ShowTip(); }).AddTo(disposables);
    }

    void OnDisable()
    {
        // Ends every click subscription and the repeating tip timer registered in OnEnable.
        disposables.Dispose();
    }
    #endregion

    #region ButtonMethods
    /// <summary>
    /// If/else chain on instance ID, so the first matching button wins and an unknown ID does
    /// nothing. Panel switches are delayed by Invoke (0.2 s) and level or menu changes by 0.8 s, so
    /// the click sound and sparkles start before the screen changes.
    /// </summary>
    void OnClick(int instanceID)
    {
        if (instanceID == btnStart.GetInstanceID())
        {
            // ShowMainMenu toggles panels rather than setting them, so a second start tap would
            // flip them back; disabling the button prevents that, and nothing in this class
            // enables it again.
            btnStart.interactable = false;
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
            ShowSparks(btnStart);
            // 0.8 s lets the sparkle particles play on the start screen before it is hidden.
            Invoke(nameof(ShowMainMenu), 0.8f);
        }
        else if (instanceID == btnMusic.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            SwitchMusic();
        }
        else if (instanceID == btnLang.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            Invoke(nameof(SwitchLang), 0.2f);
        }
        else if (instanceID == btnCloseRateUs.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            // Both rating-close paths toggle the rating panel; since it is active, SwitchRateUs
            // animates it closed.
            Invoke(nameof(SwitchRateUs), 0.2f);
        }
        else if (instanceID == btnRateUs.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            // Saves the rated flag before opening the store page; OpenLink(5) has no own branch
            // and falls to its final else link.
            PlayerPrefs.SetInt("IsRated", 1);
            Invoke(nameof(SwitchRateUs), 0.2f);
            OpenLink(5);
        }
        else if (instanceID == btnStore.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            Invoke(nameof(SwitchStore), 0.2f);
        }
        else if (instanceID == btnMoreGames.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            // SwitchMoreGames opens or closes depending on the panel's current activeSelf when the
            // Invoke fires.
            Invoke(nameof(SwitchMoreGames), 0.2f);
        }
        else if (instanceID == btnGame1.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            // The four game buttons open their store pages at once, with no delay and the panel
            // left open.
            OpenLink(1);
        }
        else if (instanceID == btnGame2.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            OpenLink(2);
        }
        else if (instanceID == btnGame3.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            OpenLink(3);
        }
        else if (instanceID == btnGame4.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            OpenLink(4);
        }
        else if (instanceID == btnEN.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            // Sends the language code to the localization listeners and updates the flag icons at
            // once; the code is not written to PlayerPrefs here, so IdentifyLang only sees it if a
            // listener stores it.
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_SCENE, "en"));
            ChangeLangIcon("en");
        }
        else if (instanceID == btnDE.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_SCENE, "de"));
            ChangeLangIcon("de");
        }
        else if (instanceID == btnSP.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_SCENE, "sp"));
            ChangeLangIcon("sp");
        }
        else if (instanceID == btnRU.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_SCENE, "ru"));
            ChangeLangIcon("ru");
        }
        else if (instanceID == btnCleaning.GetInstanceID())
        {
            // Each level branch plays sparkles on its own button and schedules CallGame, which
            // reads game_name when it fires rather than now.
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
            ShowSparks(btnCleaning);
            // CallGame reads game_name only when the Invoke fires. If a second level is tapped
            // within 0.8 s, the first pending call publishes the most recent name and the later
            // ones find it cleared.
            game_name = "Cleaning";
            Invoke(nameof(CallGame), 0.8f);
        }
        else if (instanceID == btnCookie.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
            ShowSparks(btnCookie);
            game_name = "Cookie";
            Invoke(nameof(CallGame), 0.8f);

        }
        else if (instanceID == btnGuestMeeting.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
            ShowSparks(btnGuestMeeting);
            game_name = "GuestMeeting";
            Invoke(nameof(CallGame), 0.8f);

        }
        else if (instanceID == btnPorridge.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
            ShowSparks(btnPorridge);
            game_name = "Porridge";
            Invoke(nameof(CallGame), 0.8f);

        }
        else if (instanceID == btnDishWashing.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
            ShowSparks(btnDishWashing);
            game_name = "DishWashing";
            Invoke(nameof(CallGame), 0.8f);
        }
        else if (instanceID == btnJam.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
            ShowSparks(btnJam);
            game_name = "Jam";
            Invoke(nameof(CallGame), 0.8f);

        }
        else if (instanceID == btnLollipops.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
            ShowSparks(btnLollipops);
            game_name = "Lollipops";
            Invoke(nameof(CallGame), 0.8f);
        }
    }

    /// <summary>
    /// Publishes EVENT_LOAD_SCENE with the pending level name and clears it, so each Invoke loads
    /// at most one scene; with nothing pending it returns without publishing.
    /// </summary>
    public void CallGame()
    {
        if (game_name == String.Empty)
        {
            return;
        }
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOAD_SCENE, game_name));
        game_name = String.Empty;
    }

    /// <summary>
    /// Hides the start panel and shows the menu by toggling, which assumes start is visible and
    /// menu hidden on entry; the level buttons pop in 0.25 s later.
    /// </summary>
    public void ShowMainMenu()
    {
        SwitchStartMenu();
        SwitchMainMenu();
        Invoke(nameof(AnimateMainMenu), 0.25f);
    }

    public void SwitchStartMenu()
    {
        if (pnlStart.activeSelf)
        {
            pnlStart.SetActive(false);
        }
        else
        {
            pnlStart.SetActive(true);
        }
    }

    /// <summary>
    /// Decorations are tied to the menu panel and switched on and off with it.
    /// </summary>
    public void SwitchMainMenu()
    {
        if (pnlMenu.activeSelf)
        {
            pnlMenu.SetActive(false);
            pnlDecorations.SetActive(false);
        }
        else
        {
            pnlMenu.SetActive(true);
            pnlDecorations.SetActive(true);
        }
    }

    /// <summary>
    /// Only the value 1 shows the music icon; any other stored value hides it.
    /// </summary>
    private void SetMusic(int isMusicOn)
    {
        if (isMusicOn == 1)
        {
            btnMusic.transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            btnMusic.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Child 0 of btnMusic is the only record of the music state in this class: its visibility is
    /// flipped and the new on/off value is published to the music listener.
    /// </summary>
    public void SwitchMusic()
    {
        if (btnMusic.transform.GetChild(0).gameObject.activeSelf)
        {
            btnMusic.transform.GetChild(0).gameObject.SetActive(false);
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SWITCH_MUSIC, false));
        }
        else
        {
            btnMusic.transform.GetChild(0).gameObject.SetActive(true);
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SWITCH_MUSIC, true));
        }
    }

    /// <summary>
    /// Opening activates the panel before scaling it up; closing scales first and deactivates only
    /// in the tween's OnComplete, so activeSelf stays true for the 0.3 s close and a tap then runs
    /// the close path again.
    /// </summary>
    public void SwitchLang()
    {
        if (pnlLanguage.activeSelf)
        {
            AnimatePopupClose(pnlLanguage);
        }
        else
        {
            pnlLanguage.SetActive(true);
            AnimatePopupOpen(pnlLanguage);
        }
    }

    public void SwitchStore()
    {
        if (pnlStore.activeSelf)
        {
            AnimatePopupClose(pnlStore);
        }
        else
        {

            // The store update is published before the panel is shown, so listeners can refresh it
            // ahead of the opening tween.
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_UPDATE_STORE));
            pnlStore.SetActive(true);
            AnimatePopupOpen(pnlStore);
        }
    }

    public void SwitchMoreGames()
    {
        if (pnlMoreGames.activeSelf)
        {
            AnimatePopupClose(pnlMoreGames);
        }
        else
        {
            // Here the scale tween starts before SetActive; it still plays because it targets the
            // child transform, which is reset to zero first.
            AnimatePopupOpen(pnlMoreGames);
            pnlMoreGames.SetActive(true);
        }
    }

    public void SwitchRateUs()
    {
        if (pnlRateUs.activeSelf)
        {
            AnimatePopupClose(pnlRateUs);
        }
        else
        {
            AnimatePopupOpen(pnlRateUs);
            pnlRateUs.SetActive(true);
        }
    }

    /// <summary>
    /// All seven level buttons pop in at once over 0.8 s; the first tip is then scheduled 3 s
    /// later, independent of the 30 s timer.
    /// </summary>
    public void AnimateMainMenu()
    {
        AnimateButton(btnLollipops);
        AnimateButton(btnCookie);
        AnimateButton(btnPorridge);
        AnimateButton(btnJam);
        AnimateButton(btnGuestMeeting);
        AnimateButton(btnDishWashing);
        AnimateButton(btnCleaning);
        Invoke(nameof(ShowTip), 3f);
    }

    /// <summary>
    /// Disables the button's Animator so it cannot overwrite scale and rotation during the tweens.
    /// Starts at scale 0 and z rotation 359, then scales to 1.2 while rotating back to 0 over 0.5
    /// s; FastBeyond360 makes it spin through the full 359 degrees instead of the 1 degree short
    /// path. It then settles to 0.8 in 0.2 s and to 1 in 0.1 s before the Animator is turned back
    /// on.
    /// </summary>
    private void AnimateButton(UnityEngine.UI.Button b)
    {
        b.GetComponent<Animator>().enabled=false;
        b.GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
        b.transform.localRotation = Quaternion.Euler(0, 0, 359);
        b.gameObject.SetActive(true);
        b.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.5f);
        b.transform.DORotate(new Vector3(0, 0, 0),0.5f,RotateMode.FastBeyond360).OnComplete(()=>
        {
            b.transform.DOScale(new Vector2(0.8f, 0.8f), 0.2f)
           .OnComplete(() =>
           {
               b.transform.DOScale(new Vector2(1f, 1f), 0.1f)
               .OnComplete(() =>
               {
                   b.GetComponent<Animator>().enabled = true;
               });
           });
        });
    }

    /// <summary>
    /// Scales the popup's first child, not the popup itself, so each popup panel needs its content
    /// as child 0.
    /// </summary>
    public void AnimatePopupOpen(GameObject popup)
    {
        Transform child = popup.transform.GetChild(0);
        child.transform.localScale = new Vector3(0, 0, 0);
        // OutBack with overshoot 1.25 passes slightly beyond full size before settling at 1,
        // taking 0.3 s.
        child.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutBack, 1.25f);
    }

    public void AnimatePopupClose(GameObject popup)
    {
        Transform child = popup.transform.GetChild(0);
        // InBack pulls back a little before shrinking to zero; the panel is deactivated only once
        // the 0.3 s tween finishes.
        child.DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InBack, 1.25f).OnComplete(() =>
        {
            popup.SetActive(false);
        });
    }

    /// <summary>
    /// One shared particle system is moved to the tapped button and restarted, so a fast second tap
    /// moves the effect to the new button.
    /// </summary>
    public void ShowSparks(UnityEngine.UI.Button b)
    {
        smallParticles.gameObject.transform.position = b.transform.position;
        smallParticles.Play();
    }
    #endregion

    #region Languages
    /// <summary>
    /// A stored language always wins; without one, a Russian system language gives "ru" and every
    /// other language gives "en". The result is not saved.
    /// </summary>
    string IdentifyLang()
    {
        if (PlayerPrefs.HasKey("CurrentLanguage"))
        {
            return PlayerPrefs.GetString("CurrentLanguage");
        }
        else
        {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                return "ru";
            }
            else
            {
                return "en";
            }
        }
    }

    /// <summary>
    /// Unknown codes recurse once with "en", which matches a case, so the recursion ends there.
    /// </summary>
    public void ChangeLangIcon(string code)
    {
        switch (code)
        {
            case "en":
            {
                SetLangIcons(true, false, false, false);
                break;
            }
            case "de":
            {
                SetLangIcons(false, true, false, false);
                break;
            }
            case "sp":
            {
                SetLangIcons(false, false, true, false);
                break;
            }
            case "ru":
            {
                SetLangIcons(false, false, false, true);
                break;
            }
            default:
            {
                ChangeLangIcon("en");
                break;
            }
        }
    }

    /// <summary>
    /// Expects each language button to hold its check mark as child 0 and btnLang to hold four
    /// icons as children 0 to 3 in the order en, de, sp, ru. From ChangeLangIcon exactly one flag
    /// is true, so the English logos show for en, de and sp and the Russian logos only for ru.
    /// </summary>
    void SetLangIcons(bool en, bool de, bool sp, bool ru)
    {
        btnEN.transform.GetChild(0).gameObject.SetActive(en);
        btnDE.transform.GetChild(0).gameObject.SetActive(de);
        btnSP.transform.GetChild(0).gameObject.SetActive(sp);
        btnRU.transform.GetChild(0).gameObject.SetActive(ru);
        btnLang.transform.GetChild(0).gameObject.SetActive(en);
        btnLang.transform.GetChild(1).gameObject.SetActive(de);
        btnLang.transform.GetChild(2).gameObject.SetActive(sp);
        btnLang.transform.GetChild(3).gameObject.SetActive(ru);

        logoEN.SetActive(en || sp || de);
        logoEN2.SetActive(en || sp || de);
        logoRU.SetActive(ru);
        logoRU2.SetActive(ru);
    }
    #endregion

    #region MoreGames
    /// <summary>
    /// Numbers 1 to 4 open the matching game page; any other number, including the 5 sent by the
    /// rating button, opens the final link.
    /// </summary>
    public void OpenLink(int gameNum)
    {
        if (gameNum == 1)
        {
            Application.OpenURL("market://details?id=com.example.games.game1"); 
        }
        else if (gameNum == 2)
        {
            Application.OpenURL("market://details?id=com.example.games.game2"); 
        }
        else if (gameNum == 3)
        {
            Application.OpenURL("market://details?id=com.example.games.game3"); 
        }
        else if(gameNum == 4)
        {
            Application.OpenURL("market://details?id=com.example.games.game4"); 
        }
        else
        {
            Application.OpenURL("market://details?id=com.example.games.kitchen"); 
        }
    }
    #endregion

    #region Levels
    /// <summary>
    /// Only Lollipops, GuestMeeting and DishWashing are lockable here; a missing key reads as 0, so
    /// they start locked until the key is set to 1. The other four level buttons are not touched.
    /// </summary>
    public void SetLevelsAccessibility()
    {
        bool isActive;

        isActive = PlayerPrefs.GetInt("LevelLollipops", 0) == 1 ? true : false;
        SetLevelButton(btnLollipops, isActive);
        isActive = PlayerPrefs.GetInt("LevelGuestMeeting", 0) == 1 ? true : false;
        SetLevelButton(btnGuestMeeting, isActive);
        isActive = PlayerPrefs.GetInt("LevelDishWashing", 0) == 1 ? true : false;
        SetLevelButton(btnDishWashing, isActive);
    }

    /// <summary>
    /// For each scene name, a level button whose object name contains that name gets its "**" child
    /// shown. Lollipops, GuestMeeting and DishWashing also need their "*" unlock child active, so
    /// locked levels never get it. Contains matches substrings, so an empty name matches every
    /// button.
    /// </summary>
    public void SetMainMenuButtons(List<string> loadedScenes)
    {
        foreach (string item in loadedScenes)
        {
            if (btnCleaning.gameObject.name.Contains(item))
            {
                // Transform.Find looks only at direct children named exactly like the button plus
                // "**"; if it is missing, Find returns null and the gameObject access fails.
                btnCleaning.transform.Find(btnCleaning.gameObject.name+"**").gameObject.SetActive(true);
            }
            if (btnCookie.gameObject.name.Contains(item))
            {
                btnCookie.transform.Find(btnCookie.gameObject.name+"**").gameObject.SetActive(true);
            }
            if (btnDishWashing.gameObject.name.Contains(item) && btnDishWashing.transform.Find(btnDishWashing.gameObject.name+"*").gameObject.activeSelf)
            {
                btnDishWashing.transform.Find(btnDishWashing.gameObject.name+"**").gameObject.SetActive(true);
            }
            if (btnGuestMeeting.gameObject.name.Contains(item) && btnGuestMeeting.transform.Find(btnGuestMeeting.gameObject.name+"*").gameObject.activeSelf)
            {
                btnGuestMeeting.transform.Find(btnGuestMeeting.gameObject.name+"**").gameObject.SetActive(true);
            }
            if (btnPorridge.gameObject.name.Contains(item))
            {
                btnPorridge.transform.Find(btnPorridge.gameObject.name+"**").gameObject.SetActive(true);
            }
            if (btnLollipops.gameObject.name.Contains(item) && btnLollipops.transform.Find(btnLollipops.gameObject.name+"*").gameObject.activeSelf)
            {
                btnLollipops.transform.Find(btnLollipops.gameObject.name + "**").gameObject.SetActive(true);
            }
            if (btnJam.gameObject.name.Contains(item))
            {
                btnJam.transform.Find(btnJam.gameObject.name + "**").gameObject.SetActive(true);
            }
            
        }
    }

    /// <summary>
    /// Switches a level button between unlocked and locked looks: the "*" children and title
    /// highlight show when unlocked, the lock image shows when locked, and the title text turns
    /// gray (0.5, 0.5, 0.5) when locked.
    /// </summary>
    void SetLevelButton(UnityEngine.UI.Button b, bool isActive)
    {
        Color titleActive = new Color(1f, 0.5529412f, 0.69803923f, 1f);
        Color titleInactive = new Color(0.5f, 0.5f, 0.5f, 1f);
        b.transform.Find(b.gameObject.name + "*").gameObject.SetActive(isActive);
        b.transform.Find("imgTitle").Find("imgTitle*").gameObject.SetActive(isActive);
        b.transform.Find("imgTitle").GetComponentInChildren<UnityEngine.UI.Text>().color = isActive ? titleActive : titleInactive;
        b.transform.Find("imgIcon").Find("imgIcon*").gameObject.SetActive(isActive);
        b.transform.Find("imgIcon").Find("imgLock").gameObject.SetActive(!isActive);
    }
    #endregion

    #region Tip
    /// <summary>
    /// Picks the first level in the order Cleaning, Cookie, Porridge, Jam, GuestMeeting, Lollipops,
    /// DishWashing whose "**" child is hidden and animates a hand toward it.
    /// </summary>
    void ShowTip()
    {
        // Runs from the 30 s timer and from AnimateMainMenu, so this guard stops overlapping tips
        // and any tip shown over the start screen.
        if(pnlStart.activeSelf || isTipAnimating)
        {
            return ;
        }
        isTipAnimating = true;
        Vector2 hand_from = Vector2.zero;
        Vector2 hand_to = Vector2.zero;
        UnityEngine.UI.Button targetButton=null;

        if (!btnCleaning.transform.Find(btnCleaning.gameObject.name + "**").gameObject.activeSelf)
        {
            targetButton = btnCleaning;
            hand_to = btnCleaning.GetComponent<RectTransform>().anchoredPosition;
            // Right-side targets: the hand comes in from x 2500 and lands 200 up and right. For a
            // button at (100, -50) it ends at (300, 150).
            hand_to += new Vector2(200f, 200f);
            hand_from = new Vector2(2500f, 0f);
            rtHand.localScale = new Vector3(1, 1, 1);
        }
        else if (!btnCookie.transform.Find(btnCookie.gameObject.name + "**").gameObject.activeSelf)
        {
            targetButton = btnCookie;
            hand_to = btnCookie.GetComponent<RectTransform>().anchoredPosition;
            // Left-side targets: subtracting (200, -200) moves 200 left and 200 up, so (100, -50)
            // becomes (-100, 150). The hand starts at x -2500 and is mirrored with scale x -1.
            hand_to -= new Vector2(200f, -200f);
            hand_from = new Vector2(-2500f, 0f);
            rtHand.localScale = new Vector3(-1, 1, 1);
        }
        else if (!btnPorridge.transform.Find(btnPorridge.gameObject.name + "**").gameObject.activeSelf)
        {
            targetButton = btnPorridge;
            hand_to = btnPorridge.GetComponent<RectTransform>().anchoredPosition;
            hand_to -= new Vector2(200f, -200f);
            hand_from = new Vector2(-2500f, 0f);
            rtHand.localScale = new Vector3(-1, 1, 1);
        }
        else if (!btnJam.transform.Find(btnJam.gameObject.name + "**").gameObject.activeSelf)
        {
            targetButton = btnJam;
            hand_to = btnJam.GetComponent<RectTransform>().anchoredPosition;
            hand_to += new Vector2(200f, 200f);
            hand_from = new Vector2(2500f, 0f);
            rtHand.localScale = new Vector3(1, 1, 1);
        }
        else if (!btnGuestMeeting.transform.Find(btnGuestMeeting.gameObject.name + "**").gameObject.activeSelf)
        {
            targetButton = btnGuestMeeting;
            hand_to = btnGuestMeeting.GetComponent<RectTransform>().anchoredPosition;
            hand_to += new Vector2(200f, 200f);
            hand_from = new Vector2(2500f, 0f);
            rtHand.localScale = new Vector3(1, 1, 1);
        }
        else if (!btnLollipops.transform.Find(btnLollipops.gameObject.name + "**").gameObject.activeSelf)
        {
            targetButton = btnLollipops;
            hand_to = btnLollipops.GetComponent<RectTransform>().anchoredPosition;
            hand_to -= new Vector2(200f, -200f);
            hand_from = new Vector2(-2500f, 0f);
            rtHand.localScale = new Vector3(-1, 1, 1);
        }
        else if (!btnDishWashing.transform.Find(btnDishWashing.gameObject.name + "**").gameObject.activeSelf)
        {
            targetButton = btnDishWashing;
            hand_to = btnDishWashing.GetComponent<RectTransform>().anchoredPosition;
            hand_to += new Vector2(200f, 200f);
            hand_from = new Vector2(2500f, 0f);
            rtHand.localScale = new Vector3(1, 1, 1);
        }

        // When every level shows its "**" child, no tip is shown.
        if (targetButton == null)
        {
            return ;
        }

        rtHand.gameObject.SetActive(true);
        rtHand.anchoredPosition = hand_from;
        // The Animator is paused so it does not fight the pulse tweens; OnComplete turns it back
        // on.
        targetButton.GetComponent<Animator>().enabled = false;
        Sequence animSeq = DOTween.Sequence();
        // Timeline: 1 s fade-in joined with a single 300-unit jump to the target, then pulses to
        // 1.1, 0.8, 1.1 and 1 over 0.65 s, a 1 s hold, a 0.5 s fade-out and another 1 s hold, for
        // 4.15 s in all.
        animSeq
            .Append(rtHand.GetComponent<UnityEngine.UI.Image>().DOFade(1f, 1f))
            .Join(rtHand.DOJumpAnchorPos(hand_to, 300f, 1, 1f))
            .Append(targetButton.transform.DOScale(new Vector3(1.1f, 1.1f, 1), 0.15f))
            .Append(targetButton.transform.DOScale(new Vector3(0.8f, 0.8f, 1), 0.2f))
            .Append(targetButton.transform.DOScale(new Vector3(1.1f, 1.1f, 1), 0.2f))
            .Append(targetButton.transform.DOScale(new Vector3(1f, 1f, 1), 0.1f)).AppendInterval(1f)
            .Append(rtHand.GetComponent<UnityEngine.UI.Image>().DOFade(0, 0.5f)).AppendInterval(1f);
        // Clears the guard, hides the hand and restores the button's Animator, so the next timer
        // tick can start a new tip.
        animSeq.Play().OnComplete(() => {
            isTipAnimating = false;
            rtHand.gameObject.SetActive(false);
            targetButton.GetComponent<Animator>().enabled = true;
            animSeq.Kill();
        });
    }
    #endregion
}
