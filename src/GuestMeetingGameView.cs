/*
 * Runs a staged table-setting game on Unity UI. Chairs, a tablecloth, four main dishes, plates,
 * spoons and cups are dragged onto target areas, plates are decorated, and the dressing and
 * colouring stages are handed to their own views. An outside controller sets prevStage and
 * currentStage, then calls CallHideStage and CallShowStage. This class reports a finished stage by
 * publishing EVENT_STAGE_FINISHED on the UniRx MessageBroker, and it sends sounds and scene loads
 * the same way. OnEnable puts every click, drag and pointer-enter stream into one
 * CompositeDisposable, and each handler gets only an instance ID, which it matches against the
 * known buttons. The drag, drop and timer handlers share startPos, currentlyDragged, placedObject,
 * isAnimating and isDragging, so a placement acts on the item that begin-drag recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using System;
using System.Linq;

/// <summary>
/// Drives the whole guest-preparation scene. The flow runs ChairsPlacing, TableclothSpreading,
/// ServingMainDishes, ServingPlates, ServingSpoons, ServingCups, Sparkling, then Coloring and
/// Congratulation. Each stage ends by publishing EVENT_STAGE_FINISHED, and whoever listens moves the stage
/// on.
/// </summary>
public class GuestMeetingGameView : MonoBehaviour {
    #region MAIN OBJECTS
    /// <summary>
    /// Custom ease used when each main dish is pulled into the middle of its slot in
    /// OnPointerEnter.
    /// </summary>
    [Header("Animation")]
    public AnimationCurve bounce;

    [Header("Menu")]
    public Button btnHelp;
    /// <summary>
    /// Home publishes EVENT_LOAD_SCENE with "Menu" straight from OnClick.
    /// </summary>
    public Button btnHome;
    /// <summary>
    /// Toggled by SwitchButtonDone. A click slides it out, and DoneClick runs only after that slide
    /// ends.
    /// </summary>
    public Button btnDone;

    public GameObject objCanvasServing;

    [Header("Main Panels")]
    public GameObject pnlTableChairs;
    public GameObject pnlTableServing;
    public GameObject pnlServing;

    [Header("Chairs")]
    public Button[] chairs;

    [Header("Tablecloth")]
    public Button btnSpreadTablecloth;
    /// <summary>
    /// Its children are the tablecloth variants, found by the same names as the option buttons.
    /// Child 0 is the cloth shown after spreading and after a delete.
    /// </summary>
    public Button btnTable;
    /// <summary>
    /// Activated once the cloth lands, together with the Done and delete buttons.
    /// </summary>
    public GameObject pnlTableclothOptions;
    public GameObject objTableclothOptions;
    public GameObject objTableclothScroll;
    /// <summary>
    /// Puts back child 0 of btnTable, and HideStage slides it off to x=-370.
    /// </summary>
    public Button btnDeleteTablecloth;
    public Button btnTableBounds;
    /// <summary>
    /// These two shift objTableclothScroll sideways by 300 units per click.
    /// </summary>
    public Button btnUpTablecloth;
    public Button btnDownTablecloth;

    [Header("Serving")]
    public GameObject pnlMainDishes;
    /// <summary>
    /// Served in a fixed chain: samovar, pie, bagels, sugar. Each landing reveals the next dish,
    /// and the sugar's landing ends the stage.
    /// </summary>
    public Button btnSamovar;
    public Button btnPie;
    public Button btnBagels;
    public Button btnSugar;
    /// <summary>
    /// Drop area for the main dishes. Its pointer-enter handler maps the selected dish to
    /// OnPointerEnter.
    /// </summary>
    public Button btnServingBounds;
    
    [Header("Plates")]
    public GameObject pnlPlates;
    /// <summary>
    /// Only plates[0] is animated in at stage start. After each decorated plate, CheckPlatesStage
    /// slides in the first inactive one.
    /// </summary>
    public Button[] plates;
    /// <summary>
    /// The four bounds are shared by plates, spoons and cups. A bound's
    /// ObservablePointerEnterTrigger is switched off once something lands there and is switched
    /// back on by EnbaleTriggerForDishes for the next stage.
    /// </summary>
    public Button btnPlateBound1;
    public Button btnPlateBound2;
    public Button btnPlateBound3;
    public Button btnPlateBound4;

    [Header("Spoons")]
    public GameObject pnlSpoons;
    /// <summary>
    /// The spoons stage ends when the number placed equals this array's length.
    /// </summary>
    public Button[] spoons;

    [Header("Cups")]
    public GameObject pnlCups;
    /// <summary>
    /// Its first child holds the cup buttons. CreateCup adds each replacement cup under the same
    /// child.
    /// </summary>
    public GameObject objCupsOptions;

    [Header("Sprakling")]
    public GameObject objSparkling;
    /// <summary>
    /// particleBig plays on cloth changes and sparkle loops. particleSmall is moved onto each
    /// placed item before it plays.
    /// </summary>
    public ParticleSystem particleBig;
    public ParticleSystem particleBig2;
    public ParticleSystem particleSmall;

    [Header("Plate Options")]
    public GameObject pnlPlateOptions;
    /// <summary>
    /// These slide in from x=-1000 in ShowPlateOptions and are hidden at once in HidePlateOptions.
    /// </summary>
    public GameObject objPlateOptions;
    public GameObject objPlateSubOptions;
    /// <summary>
    /// Tab buttons. Each shows one of the four option scrolls and hides the rest, and the open tab
    /// also decides what btnDeletePlateDesign clears.
    /// </summary>
    public Button btnBrush;
    public Button btnColor;
    public Button btnSticker;
    public Button btnPattern;
    [Space(15)]
    public Button btnDeletePlateDesign;
    [Space(15)]
    public GameObject objScrollBrush;
    public GameObject objScrollColor;
    public GameObject objScrollSticker;
    public GameObject objScrollPattern;
    /// <summary>
    /// Both buttons move all four scrolls together, so the tabs stay at one scroll offset.
    /// </summary>
    public Button btnUpPlateOptions;
    public Button btnDownPlateOptions;
    [Space(15)]
    public Button btnPlate;
    /// <summary>
    /// Instantiated under MaskBrush at the pointer on each drag event over btnPlate while the brush
    /// tab is open.
    /// </summary>
    public GameObject pfbBrush;
    #endregion

    [Header("Tips")]
    public RectTransform rtHand;
    [Header("Marie")]
    public SpeakerView viewSpeaker;
    /// <summary>
    /// Passed to SetSpeaker with each line of speech.
    /// </summary>
    public GameObject objMarie;
    [Header("Colorbook view")]
    public GuestMeetingColoringView viewColorbook;
    [Header("Dressing view")]
    public DressingView viewDressing;

    /// <summary>
    /// Set from outside through SetCurrentStage. ShowStage, ShowTips, DoneClick, IsTipRequired and
    /// ShowSpeechBubble all branch on it.
    /// </summary>
    private GuestMeetingStage currentStage = GuestMeetingStage.None;
    /// <summary>
    /// Read by CallHideStage and HideStage to tear down the stage being left.
    /// </summary>
    private GuestMeetingStage prevStage = GuestMeetingStage.None;

    /// <summary>
    /// World position of the item at begin-drag. OnEndDrag tweens an unplaced item back there, and
    /// CreateCup puts the replacement cup there. CheckPlatesStage and the first bound's spoon
    /// callback overwrite it with an anchored position.
    /// </summary>
    private Vector3 startPos = Vector3.zero;

    /// <summary>
    /// One flag per chair, in chairs order. ShowTips hints at the first chair still false.
    /// </summary>
    private List<bool> placedChairs = new List<bool>();
    /// <summary>
    /// Filled in OnEnable from objTableclothScroll, inactive buttons included, and matched against
    /// clicks in OnClick.
    /// </summary>
    private List<Button> tablecloths = new List<Button>();
    /// <summary>
    /// The plate, spoon or cup picked up last. The bound handlers place it, DoneClick decorates it
    /// and CreateCup replaces it in the cup row.
    /// </summary>
    private Button currentlyDragged;
    /// <summary>
    /// The last item placed. The same item can't be placed twice in a row, and OnDrag and OnEndDrag
    /// leave it where it landed.
    /// </summary>
    private Button placedObject;

    /// <summary>
    /// True while a placement tween runs. Drags of dishes and serving items are ignored until the
    /// tween's OnComplete clears it.
    /// </summary>
    private bool isAnimating;
    /// <summary>
    /// The looping hint. HideTips kills it before a new one is built.
    /// </summary>
    private Sequence animSeq;

    /// <summary>
    /// Counters compared with the array lengths, or with four for cups, to decide when a stage is
    /// finished.
    /// </summary>
    private int placedChairsNum;
    private int placedPlatesNum;
    private int placedSpoonsNum;
    private int placedCupsNum;

    /// <summary>
    /// Set at begin-drag and cleared on end-drag, when a chair slide ends or when a placement ends.
    /// IsTipRequired hides hints while it is true.
    /// </summary>
    private bool isDragging = false;

    /// <summary>
    /// Toggled by ShowTips and HideTips. It stops the timer from starting a second hint and decides
    /// what the help button does.
    /// </summary>
    private bool isHelpTurnedOn = false;

    /// <summary>
    /// White means no brush picked yet, and OnDrag paints on btnPlate only when this colour differs
    /// from white.
    /// </summary>
    private Color brushCol = Color.white;

    /// <summary>
    /// Cup buttons in the row. CreateCup swaps each placed cup for a fresh one, so the row keeps
    /// the same number.
    /// </summary>
    private List<Button> cups = new List<Button>();

    /// <summary>
    /// Size of the cup at begin-drag. It goes to the replacement because the placed cup is resized
    /// to its slot.
    /// </summary>
    private Vector2 startSize = Vector2.zero;

    /// <summary>
    /// Chair count seen at the previous timer tick. It starts at -1, so a first tick with 0 chairs
    /// stores 0, and a next tick with still 0 chairs shows the hint: two quiet ticks bring it up.
    /// </summary>
    private int lastTipCounterHelper = -1;

    /// <summary>
    /// Holds every subscription made here, including later cup and sticker ones. It is replaced on
    /// each enable.
    /// </summary>
    private CompositeDisposable disposables;

    /// <summary>
    /// Gathers all decoration buttons and publishes them once, after OnEnable has filled the lists.
    /// </summary>
    void Start () {
        // One false flag per chair; GetLength(0) is the array's length.
        placedChairs = Enumerable.Repeat(false, chairs.GetLength(0)).ToList();
        List<Button> buttons = new List<Button>();
        buttons.AddRange(tablecloths);
        buttons.AddRange(cups);
        // The true argument also collects buttons that are inactive at start, such as the scrolls
        // of closed tabs.
        buttons.AddRange(objScrollBrush.GetComponentsInChildren<Button>(true));
        buttons.AddRange(objScrollColor.GetComponentsInChildren<Button>(true));
        buttons.AddRange(objScrollSticker.GetComponentsInChildren<Button>(true));
        // The list mixes tablecloths, cups and the four plate-option scrolls.
        buttons.AddRange(objScrollPattern.GetComponentsInChildren<Button>(true));
        // OnEnable runs before Start, so tablecloths and cups are already filled when this list
        // is built. The list goes to the EVENT_ADD_DECORATIONS listeners.
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_ADD_DECORATIONS, buttons));
    }

    /// <summary>
    /// Wires every input stream to the four handlers OnClick, OnBeginDrag, OnDrag, OnEndDrag, plus
    /// OnPointerEnter through the bounds, and starts the hint timer.
    /// </summary>
    void OnEnable () {
        // A fresh container is needed because OnDisable disposed the previous one, and UniRx
        // disposes at once anything added to a disposed CompositeDisposable.
        disposables = new CompositeDisposable();
        // Each handler gets only the instance ID and finds the button by comparing IDs. A click
        // that no branch matches only plays the click sound.
        btnHome.OnClickAsObservable().Subscribe(_ => { OnClick(btnHome.GetInstanceID()); } ).AddTo (disposables);
        btnDone.OnClickAsObservable().Subscribe(_ => { OnClick(btnDone.GetInstanceID()); } ).AddTo (disposables);
        btnHelp.OnClickAsObservable().Subscribe(_ => { OnClick(btnHelp.GetInstanceID()); } ).AddTo (disposables);

        foreach (Button b in chairs) {
            // Chairs need no end-drag, because the whole placement happens in OnBeginDrag. The
            // foreach gives each lambda its own b.
            b.OnBeginDragAsObservable().Subscribe(_ => { OnBeginDrag(b.GetInstanceID()); }).AddTo (disposables);
            b.OnDragAsObservable().Subscribe(_ => { OnDrag(b.GetInstanceID()); }).AddTo (disposables);
        }

        // An enter on the bounds counts only when the selected object is the tablecloth, so moving
        // the pointer over it with nothing picked up does nothing.
        btnTableBounds.OnPointerEnterAsObservable().Subscribe(data=>{ if (data.selectedObject == btnSpreadTablecloth.gameObject) { OnPointerEnter(btnSpreadTablecloth.GetInstanceID()); } }).AddTo(disposables);
        btnUpTablecloth.OnClickAsObservable().Subscribe(_=>{ OnClick(btnUpTablecloth.GetInstanceID()); }).AddTo(disposables);
        btnDownTablecloth.OnClickAsObservable().Subscribe(_ => { OnClick(btnDownTablecloth.GetInstanceID()); }).AddTo(disposables);
        // The cloth needs begin, drag and end: begin records startPos, drag follows the pointer
        // and end returns it unless a placement is running.
        btnSpreadTablecloth.OnBeginDragAsObservable().Subscribe(_ => { OnBeginDrag(btnSpreadTablecloth.GetInstanceID()); }).AddTo (disposables);
        btnSpreadTablecloth.OnDragAsObservable().Subscribe(_ => { OnDrag(btnSpreadTablecloth.GetInstanceID()); }).AddTo (disposables);
        btnSpreadTablecloth.OnEndDragAsObservable().Subscribe(_ => { OnEndDrag(btnSpreadTablecloth.GetInstanceID()); }).AddTo (disposables);
        // Buttons are collected before their click subscriptions, and OnClick searches the same
        // list.
        foreach (Button b in objTableclothScroll.GetComponentsInChildren<Button>(true)) {
            tablecloths.Add(b);
        }
        foreach (Button b in tablecloths) {
            b.OnClickAsObservable().Subscribe ( _ => { OnClick(b.GetInstanceID()); }).AddTo (disposables);
        }
        btnDeleteTablecloth.OnClickAsObservable().Subscribe(_=>{ OnClick(btnDeleteTablecloth.GetInstanceID()); }).AddTo(disposables);

        // The selected object decides which dish is being dropped. Any other selection is ignored.
        btnServingBounds.OnPointerEnterAsObservable().Subscribe(data=>{ if (data.selectedObject == btnSamovar.gameObject) { OnPointerEnter(btnSamovar.GetInstanceID()); } else if (data.selectedObject == btnSugar.gameObject) { OnPointerEnter(btnSugar.GetInstanceID()); } else if (data.selectedObject == btnPie.gameObject) { OnPointerEnter(btnPie.GetInstanceID()); } else if (data.selectedObject == btnBagels.gameObject) { OnPointerEnter(btnBagels.GetInstanceID()); } }).AddTo(disposables);
        // Dish drag triggers are switched off by RemoveTriggerObservables once the dish is placed.
        btnSamovar.OnBeginDragAsObservable().Subscribe(_ => { OnBeginDrag(btnSamovar.GetInstanceID()); }).AddTo (disposables);
        btnSamovar.OnDragAsObservable().Subscribe(_ => { OnDrag(btnSamovar.GetInstanceID()); }).AddTo (disposables);
        btnSamovar.OnEndDragAsObservable().Subscribe(_ => { OnEndDrag(btnSamovar.GetInstanceID()); }).AddTo (disposables);
        btnBagels.OnBeginDragAsObservable().Subscribe(_ => { OnBeginDrag(btnBagels.GetInstanceID()); }).AddTo (disposables);
        btnBagels.OnDragAsObservable().Subscribe(_ => { OnDrag(btnBagels.GetInstanceID()); }).AddTo (disposables);
        btnBagels.OnEndDragAsObservable().Subscribe(_ => { OnEndDrag(btnBagels.GetInstanceID()); }).AddTo (disposables);
        btnPie.OnBeginDragAsObservable().Subscribe(_ => { OnBeginDrag(btnPie.GetInstanceID()); }).AddTo (disposables);
        btnPie.OnDragAsObservable().Subscribe(_ => { OnDrag(btnPie.GetInstanceID()); }).AddTo (disposables);
        btnPie.OnEndDragAsObservable().Subscribe(_ => { OnEndDrag(btnPie.GetInstanceID()); }).AddTo (disposables);
        btnSugar.OnBeginDragAsObservable().Subscribe(_ => { OnBeginDrag(btnSugar.GetInstanceID()); }).AddTo (disposables);
        btnSugar.OnDragAsObservable().Subscribe(_ => { OnDrag(btnSugar.GetInstanceID()); }).AddTo (disposables);
        btnSugar.OnEndDragAsObservable().Subscribe(_ => { OnEndDrag(btnSugar.GetInstanceID()); }).AddTo (disposables);

        // Plates, spoons and cups all need end-drag, so an item dropped outside a bound returns to
        // startPos.
        foreach (Button b in plates) {
            b.OnBeginDragAsObservable().Subscribe(_ => { OnBeginDrag(b.GetInstanceID()); }).AddTo (disposables);
            b.OnDragAsObservable().Subscribe(_ => { OnDrag(b.GetInstanceID()); }).AddTo (disposables);
            b.OnEndDragAsObservable().Subscribe(_ => { OnEndDrag(b.GetInstanceID()); }).AddTo (disposables);
        }
        foreach (Button b in spoons) {
            b.OnBeginDragAsObservable().Subscribe(_ => { OnBeginDrag(b.GetInstanceID()); }).AddTo (disposables);
            b.OnDragAsObservable().Subscribe(_ => { OnDrag(b.GetInstanceID()); }).AddTo (disposables);
            b.OnEndDragAsObservable().Subscribe(_ => { OnEndDrag(b.GetInstanceID()); }).AddTo (disposables);
        }
        // Cups come only from the first child of objCupsOptions, the same parent CreateCup uses.
        foreach (Button b in objCupsOptions.transform.GetChild(0).GetComponentsInChildren<Button>(true)) {
            cups.Add(b);
        }
        foreach (Button b in cups) {
            // b.GetComponent<Button>() is b itself here, so these are the cup's own drag streams.
            b.GetComponent<Button>().OnBeginDragAsObservable().Subscribe(_ => { OnBeginDrag(b.GetInstanceID()); }).AddTo (disposables);
            b.GetComponent<Button>().OnDragAsObservable().Subscribe(_ => { OnDrag(b.GetInstanceID()); }).AddTo (disposables);
            b.GetComponent<Button>().OnEndDragAsObservable().Subscribe(_ => { OnEndDrag(b.GetInstanceID()); }).AddTo (disposables);
        }

        // Checks spoons, then cups, then plates. A cup with an active imgAd or imgLock child is
        // refused. After a hit the event's selectedObject is set to null, which clears the
        // EventSystem selection, so other bounds see no match until another item is picked up.
        btnPlateBound1.OnPointerEnterAsObservable().Subscribe(data=>{ 
            foreach (Button b in spoons) if (data.selectedObject == b.gameObject) {
                    OnPointerEnter(btnPlateBound1.GetInstanceID()); data.selectedObject = null;
                    return;
            } 
            foreach (Button b in cups) if (data.selectedObject == b.gameObject) {
                if (b.transform.Find( "imgAd") != null && b.transform.Find( "imgAd").gameObject.activeSelf) {
                    return;
                }
                if (b.transform.Find( "imgLock") != null && b.transform.Find( "imgLock").gameObject.activeSelf) {
                    return;
                }
                OnPointerEnter(btnPlateBound1.GetInstanceID());
                data.selectedObject = null;
                return;
            }
            foreach (Button b in plates) if (data.selectedObject == b.gameObject) {
                OnPointerEnter(btnPlateBound1.GetInstanceID()); data.selectedObject = null;
                return;
            }
        }).AddTo(disposables);
        // Same rules as the first bound, but it reports btnPlateBound2, so the item goes to
        // imgShape2.
        btnPlateBound2.OnPointerEnterAsObservable().Subscribe(data=>{ 
            foreach (Button b in spoons) if (data.selectedObject == b.gameObject) {
                    OnPointerEnter(btnPlateBound2.GetInstanceID()); data.selectedObject = null;
                    return;
            } 
            foreach (Button b in cups) if (data.selectedObject == b.gameObject) {
                if (b.transform.Find( "imgAd") != null && b.transform.Find( "imgAd").gameObject.activeSelf) {
                    return;
                }
                if (b.transform.Find( "imgLock") != null && b.transform.Find( "imgLock").gameObject.activeSelf) {
                    return;
                }
                OnPointerEnter(btnPlateBound2.GetInstanceID());
                data.selectedObject = null;
                return;
            }
            foreach (Button b in plates) if (data.selectedObject == b.gameObject) {
                OnPointerEnter(btnPlateBound2.GetInstanceID()); data.selectedObject = null;
                return;
            }
        }).AddTo(disposables);
        // Same rules as the first bound for imgShape3. The handler mirrors spoons and cups placed
        // here.
        btnPlateBound3.OnPointerEnterAsObservable().Subscribe(data=>{ 
            foreach (Button b in spoons) if (data.selectedObject == b.gameObject) {
                    OnPointerEnter(btnPlateBound3.GetInstanceID()); data.selectedObject = null;
                    return;
            } 
            foreach (Button b in cups) if (data.selectedObject == b.gameObject) {
                if (b.transform.Find( "imgAd") != null && b.transform.Find( "imgAd").gameObject.activeSelf) {
                    return;
                }
                if (b.transform.Find( "imgLock") != null && b.transform.Find( "imgLock").gameObject.activeSelf) {
                    return;
                }
                OnPointerEnter(btnPlateBound3.GetInstanceID());
                data.selectedObject = null;
                return;
            }
            foreach (Button b in plates) if (data.selectedObject == b.gameObject) {
                OnPointerEnter(btnPlateBound3.GetInstanceID()); data.selectedObject = null;
                return;
            }
        }).AddTo(disposables);
        // Same rules as the first bound for imgShape4. Spoons and cups placed here are mirrored
        // too.
        btnPlateBound4.OnPointerEnterAsObservable().Subscribe(data=>{ 
            foreach (Button b in spoons) if (data.selectedObject == b.gameObject) {
                    OnPointerEnter(btnPlateBound4.GetInstanceID()); data.selectedObject = null;
                    return;
            } 
            foreach (Button b in cups) if (data.selectedObject == b.gameObject) {
                if (b.transform.Find( "imgAd") != null && b.transform.Find( "imgAd").gameObject.activeSelf) {
                    return;
                }
                if (b.transform.Find( "imgLock") != null && b.transform.Find( "imgLock").gameObject.activeSelf) {
                    return;
                }
                OnPointerEnter(btnPlateBound4.GetInstanceID());
                data.selectedObject = null;
                return;
            }
            foreach (Button b in plates) if (data.selectedObject == b.gameObject) {
                OnPointerEnter(btnPlateBound4.GetInstanceID()); data.selectedObject = null;
                return;
            }
        }).AddTo(disposables);

        // Tab, scroll and option buttons of the plate designer all go through OnClick.
        btnBrush.OnClickAsObservable().Subscribe(_ => { OnClick(btnBrush.GetInstanceID()); }).AddTo (disposables);
        btnColor.OnClickAsObservable().Subscribe(_ => { OnClick(btnColor.GetInstanceID()); }).AddTo (disposables);
        btnSticker.OnClickAsObservable().Subscribe(_ => { OnClick(btnSticker.GetInstanceID()); }).AddTo (disposables);
        btnPattern.OnClickAsObservable().Subscribe(_ => { OnClick(btnPattern.GetInstanceID()); }).AddTo (disposables);
        btnUpPlateOptions.OnClickAsObservable().Subscribe(_ => { OnClick(btnUpPlateOptions.GetInstanceID()); }).AddTo (disposables);
        btnDownPlateOptions.OnClickAsObservable().Subscribe(_ => { OnClick(btnDownPlateOptions.GetInstanceID()); }).AddTo (disposables);
        // Option buttons are found including inactive ones, since only one scroll is shown at a
        // time.
        foreach (Button b in objScrollColor.GetComponentsInChildren<Button>(true)) {
            b.OnClickAsObservable().Subscribe(_ => { OnClick(b.GetInstanceID()); }).AddTo (disposables);
        }
        foreach (Button b in objScrollPattern.GetComponentsInChildren<Button>(true)) {
            b.OnClickAsObservable().Subscribe(_ => { OnClick(b.GetInstanceID()); }).AddTo (disposables);
        }
        foreach (Button b in objScrollSticker.GetComponentsInChildren<Button>(true)) {
            b.OnClickAsObservable().Subscribe(_ => { OnClick(b.GetInstanceID()); }).AddTo (disposables);
        }
        foreach (Button b in objScrollBrush.GetComponentsInChildren<Button>(true)) {
            b.OnClickAsObservable().Subscribe(_ => { OnClick(b.GetInstanceID()); }).AddTo (disposables);
        }
        // Painting happens in OnDrag for btnPlate, and this button has no begin or end drag.
        btnPlate.OnDragAsObservable().Subscribe(_ => { OnDrag(btnPlate.GetInstanceID()); }).AddTo (disposables);
        // Stickers kept from before a disable already carry their drag trigger, which
        // AddStickerObservable skips, so their drags are subscribed again here.
        foreach (Transform t in btnPlate.transform.Find("MaskSticker")) {
            // Each sticker's lambda passes its own GameObject to OnStickerDrag.
            t.GetComponent<Button>().OnDragAsObservable().Subscribe(_=>{ OnStickerDrag(t.gameObject); }).AddTo(disposables);
        }
        // The delete button's effect depends on which tab scroll is active when clicked.
        btnDeletePlateDesign.OnClickAsObservable().Subscribe(_=>{ OnClick(btnDeletePlateDesign.GetInstanceID()); }).AddTo(disposables);
        // Observable.Repeat resubscribes to the five-second timer after each firing, so
        // IsTipRequired runs every five seconds until OnDisable.
        Observable.Repeat( Observable.Timer(TimeSpan.FromSeconds(5)) ).Subscribe(_ => IsTipRequired()).AddTo (disposables);
    }

    void OnDisable() {
        // Ends every subscription at once: input, timer, and those added later by AddCupObservable
        // and AddStickerObservable.
        disposables.Dispose();
    }

    /// <summary>
    /// Only stores the value; nothing is hidden until CallHideStage runs.
    /// </summary>
    public void SetPrevStage(GuestMeetingStage stage) {
        prevStage = stage;
    }

    /// <summary>
    /// Only stores the value; CallShowStage must follow.
    /// </summary>
    public void SetCurrentStage(GuestMeetingStage stage) {
        currentStage = stage;
    }

    /// <summary>
    /// Stages with panels here get ShowStage and then ShowTips through Invoke, with the tips 0.5
    /// seconds later, or 1 second for spoons and cups. Dressing and Coloring go to their own views.
    /// Sparkling and Congratulation show at once with no tips, and None does nothing.
    /// </summary>
    public void CallShowStage() {
        switch (currentStage) {
            case GuestMeetingStage.Greeting: 
                // Invoke takes the method name as a string, so renaming ShowStage or ShowTips
                // breaks these calls without a compile error.
                Invoke("ShowStage", 0.5f);
                Invoke("ShowTips", 1f);
                break;
            case GuestMeetingStage.Dressing: 
                // Dressing never reaches ShowStage, so it gets no hint from ShowTips.
                viewDressing.ShowDressing();
                break;
            case GuestMeetingStage.ChairsPlacing: 
                Invoke("ShowStage", 1.5f);
                Invoke("ShowTips", 2f);
                break;
            case GuestMeetingStage.TableclothSpreading: 
                Invoke("ShowStage", 0.5f);
                Invoke("ShowTips", 1f);
                break;
            case GuestMeetingStage.ServingMainDishes: 
                Invoke("ShowStage", 0.5f);
                Invoke("ShowTips", 1f);
                break;
            case GuestMeetingStage.ServingPlates: 
                Invoke("ShowStage", 0.5f);
                Invoke("ShowTips", 1f);
                break;
            case GuestMeetingStage.ServingSpoons: 
                Invoke("ShowStage", 0.5f);
                Invoke("ShowTips", 1.5f);
                break;
            case GuestMeetingStage.ServingCups: 
                Invoke("ShowStage", 0.5f);
                Invoke("ShowTips", 1.5f);
                break;
            case GuestMeetingStage.Sparkling: 
                // Sparkling runs ShowStage right away, and that reports the stage as finished in
                // the same call.
                ShowStage();
                break;
            case GuestMeetingStage.Coloring: 
                viewColorbook.ShowColorbook();
                break;
            case GuestMeetingStage.Congratulation:
                ShowStage();
                break;   
        }
    }

    /// <summary>
    /// Works from prevStage, not currentStage. HideStage has no Greeting case, so for Greeting only
    /// the lock check 3.5 seconds later has an effect.
    /// </summary>
    public void CallHideStage() {
        switch (prevStage) {
            case GuestMeetingStage.Greeting: 
                HideStage();
                // Called by name after 3.5 seconds, so renaming CheckLevelAvailability breaks it
                // silently.
                Invoke("CheckLevelAvailability", 3.5f);
                break;
            case GuestMeetingStage.Dressing: 
                viewDressing.HideDressing();
                break;
            case GuestMeetingStage.Coloring: 
                viewColorbook.HideColorbook();
                break;
            default:
                HideStage();
                break;
        }
    }

    /// <summary>
    /// A missing or zero LevelGuestMeeting entry in PlayerPrefs counts as locked and publishes
    /// EVENT_SWITCH_LOCK_SCREEN with no payload.
    /// </summary>
    void CheckLevelAvailability() {
        if (PlayerPrefs.GetInt("LevelGuestMeeting", 0) == 0) {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SWITCH_LOCK_SCREEN, null));
        }
    }
    #region Stages
    /// <summary>
    /// Builds each stage's entrance. Items start off screen and tween back to their layout
    /// positions, saved just before they are moved away.
    /// </summary>
    void ShowStage() {
       // This local hides the startPos field, so the entrance animations leave the drag start
       // position alone.
       Vector2 startPos;
        switch (currentStage) {
            case GuestMeetingStage.Greeting:
                ShowSpeechBubble();
                break;
            case GuestMeetingStage.ChairsPlacing:
                // The chairs stage also shows the serving panel and the help button for the rest
                // of the game.
                pnlServing.SetActive(true);
                btnHelp.gameObject.SetActive(true);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Voice_Prazdnik"));

                // The table group starts 1200 units below and rises to its layout y. OnPlay
                // activates it when the tween begins.
                startPos = btnTable.transform.parent.GetComponent<RectTransform>().anchoredPosition;
                btnTable.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(startPos.x, -1200);
                btnTable.transform.parent.GetComponent<RectTransform>().DOAnchorPosY(startPos.y, 0.5f).SetEase(Ease.OutBack).OnPlay(()=>{
                    btnTable.transform.parent.gameObject.SetActive(true);
                });

                foreach (Button b in chairs) {
                    RectTransform rt = null;
                    // A chair inside a "Shadow" parent is moved through the parent, so the shadow
                    // travels with it.
                    if (b.transform.parent.gameObject.name.Contains("Shadow")) {
                        rt = b.transform.parent.GetComponent<RectTransform>();
                    } else {
                        rt = b.GetComponent<RectTransform>();
                    }
                    startPos = rt.anchoredPosition;
                    // Chairs on the right enter from x=2500, the rest from x=-2500. A chair laid
                    // out at x=-670 slides from -2500 to -670 in 0.5 seconds.
                    float x = rt.anchoredPosition.x > 0 ? 2500f : -2500;
                    rt.anchoredPosition = new Vector2(x, startPos.y);
                    rt.DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack).OnPlay(()=>{
                        rt.gameObject.SetActive(true);
                    });
                }
                break;
            case GuestMeetingStage.TableclothSpreading:
                // The cloth drops from y=2500 to its layout position.
                startPos = btnSpreadTablecloth.GetComponent<RectTransform>().anchoredPosition;
                btnSpreadTablecloth.GetComponent<RectTransform>().anchoredPosition = new Vector2(startPos.x, 2500);
                btnSpreadTablecloth.gameObject.SetActive(true);
                btnSpreadTablecloth.GetComponent<RectTransform>().DOAnchorPosY(startPos.y, 0.5f).SetEase(Ease.OutBack);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
                break;
            case GuestMeetingStage.ServingMainDishes:
                // The samovar enters from x=-2500 while its parent Image fades in from alpha 0.
                // The other dishes follow one by one from OnPointerEnter.
                startPos = btnSamovar.GetComponent<RectTransform>().anchoredPosition;
                btnSamovar.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500, startPos.y);
                btnSamovar.transform.parent.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
                pnlMainDishes.SetActive(true);
                btnSamovar.transform.parent.GetComponent<Image>().DOFade(1, 0.5f);
                btnSamovar.GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
                break;
            case GuestMeetingStage.ServingPlates:
                // Only plates[0] slides in here. Later plates are shown by CheckPlatesStage.
                startPos = plates[0].GetComponent<RectTransform>().anchoredPosition;
                plates[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500, startPos.y);
                // animation for shadows
                foreach(Transform t in pnlPlates.transform.Find("Shapes")) {
                    t.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
                }
                // Alpha is zeroed before the panel becomes active, so the target shapes fade in
                // rather than appearing at full opacity.
                pnlPlates.SetActive(true);
                foreach(Transform t in pnlPlates.transform.Find("Shapes")) {
                    t.GetComponent<Image>().DOFade(1f, 0.5f);
                }
                // OutBack overshoots the target slightly before settling, as in the other
                // entrances.
                plates[0].GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
                break;
            case GuestMeetingStage.ServingSpoons:
                startPos = spoons[0].GetComponent<RectTransform>().anchoredPosition;
                spoons[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500, startPos.y);
                // animation for shadows
                foreach(Transform t in pnlSpoons.transform.Find("Shapes")) {
                    t.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
                }
                pnlSpoons.SetActive(true);
                foreach(Transform t in pnlSpoons.transform.Find("Shapes")) {
                    t.GetComponent<Image>().DOFade(1f, 0.5f);
                }
                spoons[0].GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
                // The previous stage switched each bound's trigger off as items landed, so they
                // are switched on again one second after the spoons appear.
                Invoke("EnbaleTriggerForDishes", 1f);
                break;
            case GuestMeetingStage.ServingCups:
                // The cup row rises from y=-1000.
                startPos = objCupsOptions.GetComponent<RectTransform>().anchoredPosition;
                objCupsOptions.GetComponent<RectTransform>().anchoredPosition = new Vector2(startPos.x, -1000);
                // animation for shadows
                foreach(Transform t in pnlCups.transform.Find("Shapes")) {
                    t.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
                }
                objCupsOptions.SetActive(true);
                foreach(Transform t in pnlCups.transform.Find("Shapes")) {
                    t.GetComponent<Image>().DOFade(1f, 0.5f);
                }
                objCupsOptions.GetComponent<RectTransform>().DOAnchorPosY(startPos.y, 0.5f).SetEase(Ease.OutBack);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
                // pnlCups is activated after its shapes were set to alpha 0 and their fades had
                // started.
                pnlCups.SetActive(true);
                Invoke("EnbaleTriggerForDishes", 1f);
                break;
            case GuestMeetingStage.Sparkling:
                // Both sounds start before the sparkle objects are set up.
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Voice_ura"));
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "CleanSparkle"));
                // Loops over the direct children of the first RectTransform that
                // GetComponentInChildren returns. Each child first fades out and shrinks to zero
                // in 0.2 seconds.
                foreach (RectTransform rt in objSparkling.GetComponentInChildren<RectTransform>()) {
                    if (rt != objSparkling.GetComponent<RectTransform>()) {
                        Color col = rt.GetComponent<Image>().color;
                        col.a = 0;
                        rt.GetComponent<Image>().DOColor(col, 0.2f);
                        // After that, each child loops forever: a random wait of 1 to 2 seconds,
                        // then growth to a random scale of 0.5 to 3 with a random turn and a
                        // fade-in over 0.5 seconds, then a shrink, a turn back and a fade-out over
                        // 0.5 seconds.
                        rt.DOScale(new Vector2(0, 0), 0.2f).OnComplete(()=>{
                            Sequence mySequence = DOTween.Sequence();
                            float x = UnityEngine.Random.Range(0.5f, 3f);
                            float z = UnityEngine.Random.Range(0f, 360f);
                            float delay = UnityEngine.Random.Range(1f, 2f);
                            // Color is a struct, so each DOColor call takes the alpha set just
                            // before it: 1 for the fade-in and 0 for the fade-out.
                            col.a = 1;
                            mySequence.Append(rt.DOScale(new Vector2(x, x), 0.5f));
                            mySequence.Join(rt.DORotate(new Vector3(0, 0, z), 0.5f));
                            mySequence.Join(rt.GetComponent<Image>().DOColor(col, 0.5f));
                            col.a = 0;
                            mySequence.Append(rt.DOScale(new Vector2(0, 0), 0.5f));
                            mySequence.Join(rt.DORotate(new Vector3(0, 0, 0), 0.5f));
                            mySequence.Join(rt.GetComponent<Image>().DOColor(col, 0.5f));
                            // The prepended wait is part of the sequence, so it repeats on every
                            // loop and the children stay out of step.
                            mySequence.PrependInterval(delay);
                            // The OnPlay callback starts particleBig and shows objSparkling.
                            mySequence.SetLoops(-1).Play().OnPlay(()=>{particleBig.Play();objSparkling.SetActive(true);});
                        });
                    }
                }
                // The stage is reported as finished at once, while the sparkle loops keep running.
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, GuestMeetingStage.Sparkling));
                break;
            case GuestMeetingStage.Congratulation:
                // The bubble waits 3 seconds, and ShowSpeechBubble picks the default line for this
                // stage.
                Invoke("ShowSpeechBubble", 3f);   
                break;  
        }
    }

    /// <summary>
    /// Tears down the stage in prevStage. Stages without a case here leave their objects as they
    /// are.
    /// </summary>
    void HideStage() {
        switch (prevStage) {
            case GuestMeetingStage.Dressing: 
                viewDressing.HideDressing();
                break;
            case GuestMeetingStage.TableclothSpreading:
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemOut"));
                // The delete button slides to x=-370 and the options to y=-1500. Each is then
                // hidden and put back at its saved position, so the next show starts from the
                // layout.
                Vector2 startPos = btnDeleteTablecloth.GetComponent<RectTransform>().anchoredPosition;
                btnDeleteTablecloth.GetComponent<RectTransform>().DOAnchorPosX(-370f, 0.3f).SetEase(Ease.InBack).OnComplete(()=>{
                    btnDeleteTablecloth.gameObject.SetActive(false);
                    btnDeleteTablecloth.GetComponent<RectTransform>().anchoredPosition = startPos;       
                });
                // The same offsets are used by OnPointerEnter for the entrance, so exit and
                // entrance mirror each other.
                Vector2 optionsStartPos = objTableclothOptions.GetComponent<RectTransform>().anchoredPosition;
                objTableclothOptions.GetComponent<RectTransform>().DOAnchorPosY(-1500, 0.3f).SetEase(Ease.InBack).OnComplete(()=>{
                    objTableclothOptions.gameObject.SetActive(false);
                    objTableclothOptions.GetComponent<RectTransform>().anchoredPosition = optionsStartPos;       
                });
                break;
            case GuestMeetingStage.ServingCups:
                // The cup row is hidden at once, without a tween. Placed cups were reparented to
                // pnlCups and stay visible.
                objCupsOptions.SetActive(false);
                break;  
        }
    }
    #endregion

    /// <summary>
    /// Builds a looping sequence for currentStage: fade in, wait 0.5 s, move for 1 s, wait, fade
    /// out, wait, about 3.5 seconds per loop. Stages not listed get an empty sequence but still
    /// mark help as on.
    /// </summary>
    void ShowTips() {
        // Clearing first kills any running hint, so two loops never drive the hand at once.
        HideTips();
        isHelpTurnedOn=true;
        animSeq = DOTween.Sequence();
        Vector2 startPos = Vector2.zero;
        Vector2 endPos = Vector2.zero;
        switch (currentStage) {
            case GuestMeetingStage.ChairsPlacing: 
                // If every chair is placed, id stays 0 and both positions stay zero, so chair 0's
                // hint runs in place.
                int id = 0;
                for (int i = 0; i < placedChairs.Count; i++) {
                    if (!placedChairs[i]) {
                        id = i;
                        // The hint child starts at its own anchored position and drifts 150 units
                        // left, for example from (0,0) to (-150,0).
                        startPos = chairs[i].transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition;
                        endPos = startPos;
                        endPos.x-=150;
                        break;
                    }
                }
               chairs[id].transform.GetChild(0).gameObject.SetActive(true);
                animSeq.Append(chairs[id].transform.GetChild(0).GetComponent<RectTransform>().DOAnchorPos(startPos, 0));
                // Chair hints fade only to half alpha; the hand hints fade to full.
                animSeq.Append(chairs[id].transform.GetChild(0).GetComponent<Image>().DOFade(0.5f, 0.5f)).AppendInterval(0.5f);
                animSeq.Append(chairs[id].transform.GetChild(0).GetComponent<RectTransform>().DOAnchorPos(endPos, 1f)).AppendInterval(0.5f);
                animSeq.Append(chairs[id].transform.GetChild(0).GetComponent<Image>().DOFade(0f, 0.5f)).AppendInterval(0.5f);
                animSeq.SetLoops(-1).Play();
                break;
            case GuestMeetingStage.TableclothSpreading: 
                rtHand.gameObject.SetActive(true);
                // The hand starts 150 right of and 150 above the cloth and moves to (150,0). A
                // cloth at (0,600) gives a path from (150,750) to (150,0).
                startPos = btnSpreadTablecloth.GetComponent<RectTransform>().anchoredPosition;
                startPos.x+=150;
                startPos.y+=150;    
                endPos = Vector3.zero;
                endPos.x+=150;
                rtHand.GetComponent<RectTransform>().anchoredPosition = startPos;
                animSeq.Append(rtHand.GetComponent<RectTransform>().DOAnchorPos(startPos, 0));
                animSeq.Append(rtHand.GetComponent<Image>().DOFade(1, 0.5f)).AppendInterval(0.5f);
                animSeq.Append(rtHand.GetComponent<RectTransform>().DOAnchorPos(endPos, 1f)).AppendInterval(0.5f);
                animSeq.Append(rtHand.GetComponent<Image>().DOFade(0f, 0.5f)).AppendInterval(0.5f);
                animSeq.SetLoops(-1).Play();
                break;
            case GuestMeetingStage.ServingMainDishes:
                rtHand.gameObject.SetActive(true);
                // Fixed start (-720,470), offset to (-570,620), ending at (150,0) over the dish
                // area.
                startPos = new Vector2(-720, 470);
                startPos.x+=150;
                startPos.y+=150;
                endPos = Vector3.zero;
                endPos.x+=150;
                rtHand.GetComponent<RectTransform>().anchoredPosition = startPos;
                animSeq.Append(rtHand.GetComponent<RectTransform>().DOAnchorPos(startPos, 0));
                animSeq.Append(rtHand.GetComponent<Image>().DOFade(1, 0.5f)).AppendInterval(0.5f);
                animSeq.Append(rtHand.GetComponent<RectTransform>().DOAnchorPos(endPos, 1f)).AppendInterval(0.5f);
                animSeq.Append(rtHand.GetComponent<Image>().DOFade(0f, 0.5f)).AppendInterval(0.5f);
                animSeq.SetLoops(-1).Play();
                break;
            case GuestMeetingStage.ServingPlates:
                rtHand.gameObject.SetActive(true);
                startPos = new Vector2(-720, 470);
                startPos.x+=150;
                startPos.y+=150;
                // Targets the first bound still free, checked in order 1 to 4, plus 150 on each
                // axis. With no bound free the end is (150,150).
                if (btnPlateBound1.GetComponent<ObservablePointerEnterTrigger>().enabled) {
                    endPos = btnPlateBound1.GetComponent<RectTransform>().anchoredPosition;
                } else if (btnPlateBound2.GetComponent<ObservablePointerEnterTrigger>().enabled) {
                    endPos = btnPlateBound2.GetComponent<RectTransform>().anchoredPosition;
                } else if (btnPlateBound3.GetComponent<ObservablePointerEnterTrigger>().enabled) {
                    endPos = btnPlateBound3.GetComponent<RectTransform>().anchoredPosition;
                } else if (btnPlateBound4.GetComponent<ObservablePointerEnterTrigger>().enabled) {
                    endPos = btnPlateBound4.GetComponent<RectTransform>().anchoredPosition;
                }
                endPos.x+=150;
                endPos.y+=150;
                rtHand.GetComponent<RectTransform>().anchoredPosition = startPos;
                animSeq.Append(rtHand.GetComponent<RectTransform>().DOAnchorPos(startPos, 0));
                animSeq.Append(rtHand.GetComponent<Image>().DOFade(1, 0.5f)).AppendInterval(0.5f);
                animSeq.Append(rtHand.GetComponent<RectTransform>().DOAnchorPos(endPos, 1f)).AppendInterval(0.5f);
                animSeq.Append(rtHand.GetComponent<Image>().DOFade(0f, 0.5f)).AppendInterval(0.5f);
                animSeq.SetLoops(-1).Play();
                break;
            case GuestMeetingStage.ServingSpoons:
                rtHand.gameObject.SetActive(true);
                startPos = new Vector2(-720, 470);
                startPos.x+=150;
                startPos.y+=150;
                if (btnPlateBound1.GetComponent<ObservablePointerEnterTrigger>().enabled) {
                    endPos = btnPlateBound1.GetComponent<RectTransform>().anchoredPosition;
                } else if (btnPlateBound2.GetComponent<ObservablePointerEnterTrigger>().enabled) {
                    endPos = btnPlateBound2.GetComponent<RectTransform>().anchoredPosition;
                } else if (btnPlateBound3.GetComponent<ObservablePointerEnterTrigger>().enabled) {
                    endPos = btnPlateBound3.GetComponent<RectTransform>().anchoredPosition;
                } else if (btnPlateBound4.GetComponent<ObservablePointerEnterTrigger>().enabled) {
                    endPos = btnPlateBound4.GetComponent<RectTransform>().anchoredPosition;
                }
                endPos.x+=150;
                endPos.y+=150;
                rtHand.GetComponent<RectTransform>().anchoredPosition = startPos;
                animSeq.Append(rtHand.GetComponent<RectTransform>().DOAnchorPos(startPos, 0));
                animSeq.Append(rtHand.GetComponent<Image>().DOFade(1, 0.5f)).AppendInterval(0.5f);
                animSeq.Append(rtHand.GetComponent<RectTransform>().DOAnchorPos(endPos, 1f)).AppendInterval(0.5f);
                animSeq.Append(rtHand.GetComponent<Image>().DOFade(0f, 0.5f)).AppendInterval(0.5f);
                animSeq.SetLoops(-1).Play();
                break;
            case GuestMeetingStage.ServingCups:
                rtHand.gameObject.SetActive(true);
                // Cups start from a fixed (-332,-555) without the 150 offset, and prefer bound 2,
                // then 1, 3 and 4.
                startPos = new Vector2(-332, -555);
                if (btnPlateBound2.GetComponent<ObservablePointerEnterTrigger>().enabled) {
                    endPos = btnPlateBound2.GetComponent<RectTransform>().anchoredPosition;
                } else if (btnPlateBound1.GetComponent<ObservablePointerEnterTrigger>().enabled) {
                    endPos = btnPlateBound1.GetComponent<RectTransform>().anchoredPosition;
                } else if (btnPlateBound3.GetComponent<ObservablePointerEnterTrigger>().enabled) {
                    endPos = btnPlateBound3.GetComponent<RectTransform>().anchoredPosition;
                } else if (btnPlateBound4.GetComponent<ObservablePointerEnterTrigger>().enabled) {
                    endPos = btnPlateBound4.GetComponent<RectTransform>().anchoredPosition;
                }
                endPos.x+=150;
                endPos.y+=150;
                rtHand.GetComponent<RectTransform>().anchoredPosition = startPos;
                animSeq.Append(rtHand.GetComponent<RectTransform>().DOAnchorPos(startPos, 0));
                animSeq.Append(rtHand.GetComponent<Image>().DOFade(1, 0.5f)).AppendInterval(0.5f);
                animSeq.Append(rtHand.GetComponent<RectTransform>().DOAnchorPos(endPos, 1f)).AppendInterval(0.5f);
                animSeq.Append(rtHand.GetComponent<Image>().DOFade(0f, 0.5f)).AppendInterval(0.5f);
                animSeq.SetLoops(-1).Play();
                break;
        }   
    }

    /// <summary>
    /// Resets every hint: kills the loop, hides the hand at alpha 0, and hides and recentres any
    /// chair hint left visible, so the next ShowTips starts clean.
    /// </summary>
    void HideTips() {
        isHelpTurnedOn=false;
        animSeq.Kill();
        rtHand.GetComponent<Image>().DOFade(0, 0);
        rtHand.gameObject.SetActive(false);
        foreach (Button b in chairs) {
            if (b.transform.GetChild(0).gameObject.activeSelf) {
                b.transform.GetChild(0).gameObject.SetActive(false);
                b.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }
        }
    }

    /// <summary>
    /// Called by name through Invoke, so its spelling must match the strings in ShowStage.
    /// </summary>
    void EnbaleTriggerForDishes() {
        btnPlateBound1.GetComponent<ObservablePointerEnterTrigger>().enabled = true;
        btnPlateBound2.GetComponent<ObservablePointerEnterTrigger>().enabled = true;
        btnPlateBound3.GetComponent<ObservablePointerEnterTrigger>().enabled = true;
        btnPlateBound4.GetComponent<ObservablePointerEnterTrigger>().enabled = true;
    }

    /// <summary>
    /// Every click first plays the click sound, even when the target then refuses it. Option lists
    /// are searched before the fixed buttons, and each list branch returns on a match.
    /// </summary>
    void OnClick(int instanceID) {
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
        foreach (Button b in tablecloths) {
            if (instanceID == b.GetInstanceID()) {
                // Options marked with an active imgAd or imgLock child do nothing.
                if (b.transform.Find( "imgAd") != null && b.transform.Find( "imgAd").gameObject.activeSelf) {
                    return;
                }
                if (b.transform.Find( "imgLock") != null && b.transform.Find( "imgLock").gameObject.activeSelf) {
                    return;
                }
                // If the chosen cloth is already on the table nothing changes. Otherwise each
                // visible cloth fades out and is reset to scale (0,0,1), so it can grow in next
                // time.
                foreach (Transform child in btnTable.transform) {
                    if (child.gameObject.activeSelf) {
                        if (child.gameObject.name == b.gameObject.name) {
                            return; 
                        }
                        child.GetComponent<Image>().DOFade(0, 0.2f).OnComplete(()=>{ 
                            child.gameObject.SetActive(false);
                            child.transform.localScale = new Vector3(0, 0, 1);
                        });
                    }
                }
                // Sound and particles play only for a real change of cloth.
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "CleanSparkle"));
                particleBig.Play();
                // btnTable must have a child with exactly this option's name; the cloth fades in
                // over 0.2 s and grows over 0.5 s.
                btnTable.transform.Find(b.gameObject.name).gameObject.SetActive(true);
                btnTable.transform.Find(b.gameObject.name).GetComponent<Image>().DOFade(1, 0.2f);
                btnTable.transform.Find(b.gameObject.name).DOScale(new Vector3(1, 1, 1), 0.5f);
                return;
            }
        }
        // Without the true argument only active buttons are searched, and the clicked button lies
        // in the open scroll.
        foreach (Button b in objScrollColor.GetComponentsInChildren<Button>()) {
            if (b.GetInstanceID() == instanceID) {
                if (b.transform.Find( "imgAd") != null && b.transform.Find( "imgAd").gameObject.activeSelf) {
                    return;
                }
                if (b.transform.Find( "imgLock") != null && b.transform.Find( "imgLock").gameObject.activeSelf) {
                    return;
                }
                Color col = Color.white;
                // The first child's name is read as an HTML colour after a leading #. For example,
                // a child named FF0000 gives red.
                ColorUtility.TryParseHtmlString("#"+ b.gameObject.transform.GetChild(0).name, out col);
                btnPlate.GetComponent<Image>().color = col;
                return;
            }
        }
        foreach (Button b in objScrollPattern.GetComponentsInChildren<Button>()) {
            if (b.GetInstanceID() == instanceID) {
                if (b.transform.Find( "imgAd") != null && b.transform.Find( "imgAd").gameObject.activeSelf) {
                    return;
                }
                if (b.transform.Find( "imgLock") != null && b.transform.Find( "imgLock").gameObject.activeSelf) {
                    return;
                }
                // Shows only the MaskPattern child named like the option and hides the rest, so
                // one pattern is shown at a time.
                btnPlate.transform.Find("MaskPattern").gameObject.SetActive(true);
                foreach (Transform child in btnPlate.transform.Find("MaskPattern")) {
                    if (child.gameObject.name == b.gameObject.name) {
                        child.gameObject.SetActive(true);
                        continue;
                    } else {
                        child.gameObject.SetActive(false);
                    }
                }
                return;
            }
        }
        foreach (Button b in objScrollSticker.GetComponentsInChildren<Button>()) {
            if (b.GetInstanceID() == instanceID) {
                if (b.transform.Find( "imgAd") != null && b.transform.Find( "imgAd").gameObject.activeSelf) {
                    return;
                }
                if (b.transform.Find( "imgLock") != null && b.transform.Find( "imgLock").gameObject.activeSelf) {
                    return;
                }
                btnPlate.transform.Find("MaskSticker").gameObject.SetActive(true);
                // Builds a 250 by 250 template with a random position (x from -610 to 610, y from
                // -150 to 150), a random angle and the option's sprite. It is cloned under
                // MaskSticker and the template destroyed.
                GameObject go = new GameObject();
                go.name = "imgSticker";
                go.AddComponent<RectTransform>();
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(250, 250);
                go.GetComponent<RectTransform>().anchoredPosition = new Vector2(UnityEngine.Random.Range(-610f, 610f), UnityEngine.Random.Range(150f, -150f));
                go.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f));
                go.AddComponent<Image>();
                go.GetComponent<Image>().sprite = b.GetComponent<Image>().sprite;
                go.GetComponent<Image>().preserveAspect = true;
                go.AddComponent<Button>();
                // Each click adds one more sticker, so stickers pile up until deleted or copied
                // off by DoneClick.
                Instantiate(go, btnPlate.transform.Find("MaskSticker"));
                Destroy(go);
                // Half a second later AddStickerObservable gives the new sticker its drag
                // subscription.
                Invoke("AddStickerObservable", 0.5f);
                return;
            }
        }
        foreach (Button b in objScrollBrush.GetComponentsInChildren<Button>()) {
            if (b.GetInstanceID() == instanceID) {
                if (b.transform.Find( "imgAd") != null && b.transform.Find( "imgAd").gameObject.activeSelf) {
                    return;
                }
                if (b.transform.Find( "imgLock") != null && b.transform.Find( "imgLock").gameObject.activeSelf) {
                    return;
                }
                btnPlate.transform.Find("MaskBrush").gameObject.SetActive(true);
                // brushCol takes the colour named by the first child, and OnDrag paints only when
                // the result is not white.
                ColorUtility.TryParseHtmlString("#"+ b.transform.GetChild(0).gameObject.name, out brushCol);
                return;
            }
        }

        // Does nothing while the default cloth (child 0) is already shown. Otherwise it fades out
        // the others and shows child 0 the same way a chosen cloth appears.
        if (instanceID == btnDeleteTablecloth.GetInstanceID()) {
            if (btnTable.transform.GetChild(0).gameObject.activeSelf) {
                return;
            }
            foreach (Transform child in btnTable.transform) {
                    if (child.gameObject.activeSelf) {
                        child.GetComponent<Image>().DOFade(0, 0.2f).OnComplete(()=>{ 
                            child.gameObject.SetActive(false);
                            child.transform.localScale = new Vector3(0, 0, 1);
                        });
                    }
                }
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "CleanSparkle"));
            particleBig.Play();
            btnTable.transform.GetChild(0).gameObject.SetActive(true);
            btnTable.transform.GetChild(0).GetComponent<Image>().DOFade(1, 0.2f);
            btnTable.transform.GetChild(0).DOScale(new Vector3(1, 1, 1), 0.5f);
        } else if (instanceID == btnBrush.GetInstanceID()) {
            // The open tab also chooses what btnDeletePlateDesign clears.
            objScrollBrush.SetActive(true);
            objScrollColor.SetActive(false);
            objScrollSticker.SetActive(false);
            objScrollPattern.SetActive(false);
        } else if (instanceID == btnColor.GetInstanceID()) {
            objScrollBrush.SetActive(false);
            objScrollColor.SetActive(true);
            objScrollSticker.SetActive(false);
            objScrollPattern.SetActive(false);
        } else if (instanceID == btnSticker.GetInstanceID()) {
            objScrollBrush.SetActive(false);
            objScrollColor.SetActive(false);
            objScrollSticker.SetActive(true);
            objScrollPattern.SetActive(false);
        } else if (instanceID == btnPattern.GetInstanceID()) {
            objScrollBrush.SetActive(false);
            objScrollColor.SetActive(false);
            objScrollSticker.SetActive(false);
            objScrollPattern.SetActive(true);
        } else if (instanceID == btnDone.GetInstanceID()) {
            SwitchButtonDone();
        } else if (instanceID == btnHelp.GetInstanceID()) {
            // Toggles the hint with the same flag the timer reads.
            if (!isHelpTurnedOn) {
                ShowTips();
            } else {
                HideTips();
            }
        } else if (instanceID == btnDeletePlateDesign.GetInstanceID()) {
            // Clears only the open tab's design: brush strokes and stickers are destroyed, the
            // colour returns to white and patterns are hidden.
            if (objScrollBrush.activeSelf) {
                foreach (Transform child in btnPlate.transform.Find("MaskBrush")) {
                    Destroy(child.gameObject);
                }
                btnPlate.transform.Find("MaskBrush").gameObject.SetActive(false);
            } else if (objScrollColor.activeSelf) {
                 btnPlate.transform.GetComponent<Image>().color = Color.white;
            } else if (objScrollSticker.activeSelf) {
                foreach (Transform child in btnPlate.transform.Find("MaskSticker")) {
                    Destroy(child.gameObject);
                }
                btnPlate.transform.Find("MaskSticker").gameObject.SetActive(false);
            } else if (objScrollPattern.activeSelf) {
                foreach (Transform child in btnPlate.transform.Find("MaskPattern")) {
                    child.gameObject.SetActive(false);
                }
                btnPlate.transform.Find("MaskPattern").gameObject.SetActive(false);
            }
        } else if (instanceID == btnHome.GetInstanceID()) {
            // Leaves the scene straight away, without the Done flow.
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOAD_SCENE, "Menu"));
        } else if (instanceID == btnUpTablecloth.GetInstanceID()) {
            // Moves 300 units from the current x, not from the end of a running tween, so quick
            // repeated clicks add to wherever the strip has reached.
            objTableclothScroll.transform.GetComponent<RectTransform>().DOAnchorPosX(objTableclothScroll.transform.GetComponent<RectTransform>().anchoredPosition.x+300, 0.3f);
        } else if (instanceID == btnDownTablecloth.GetInstanceID()) {
            objTableclothScroll.transform.GetComponent<RectTransform>().DOAnchorPosX(objTableclothScroll.transform.GetComponent<RectTransform>().anchoredPosition.x-300, 0.3f);
        } else if (instanceID == btnUpPlateOptions.GetInstanceID()) {
            // Value 0 moves each scroll's content down 300 units and value 1 moves it up, and all
            // four move together.
            ScrollButton(objScrollBrush, 0);
            ScrollButton(objScrollColor, 0);
            ScrollButton(objScrollSticker, 0);
            ScrollButton(objScrollPattern, 0);
        } else if (instanceID == btnDownPlateOptions.GetInstanceID()) {
            ScrollButton(objScrollBrush, 1);
            ScrollButton(objScrollColor, 1);
            ScrollButton(objScrollSticker, 1);
            ScrollButton(objScrollPattern, 1);
        }
    }

    /// <summary>
    /// Toggles btnDone. Hidden, it slides in from x=370; shown, it slides out and DoneClick runs
    /// only when that tween ends.
    /// </summary>
    public void SwitchButtonDone() {
        if (!btnDone.gameObject.activeSelf) {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
            btnDone.GetComponent<Image>().raycastTarget = true;
            Vector2 startPos = btnDone.GetComponent<RectTransform>().anchoredPosition;
            btnDone.GetComponent<RectTransform>().anchoredPosition = new Vector2(370, startPos.y);
            btnDone.gameObject.SetActive(true);
            btnDone.GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
        } else {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Success"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemOut"));
            // Turning off raycasts keeps a second click from starting another exit during the 0.5
            // second tween.
            btnDone.GetComponent<Image>().raycastTarget = false;
            Vector2 startPos = btnDone.GetComponent<RectTransform>().anchoredPosition;
            btnDone.GetComponent<RectTransform>().DOAnchorPosX(370, 0.5f).SetEase(Ease.InBack).OnComplete(()=>{
                // The saved position is restored after hiding, so the next slide-in lands at the
                // layout x.
                btnDone.GetComponent<RectTransform>().anchoredPosition = startPos;
                btnDone.gameObject.SetActive(false);
                DoneClick();
            });
        }
    }

    /// <summary>
    /// Acts on currentStage. Stages finished by placement (chairs, main dishes, spoons, cups) have
    /// no case here.
    /// </summary>
    void DoneClick() {
        switch (currentStage) {
           case GuestMeetingStage.Greeting:
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, GuestMeetingStage.Greeting));
                break;
            case GuestMeetingStage.Dressing:
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, GuestMeetingStage.Dressing));
                break;
            case GuestMeetingStage.TableclothSpreading:
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, GuestMeetingStage.TableclothSpreading));
                break;
            case GuestMeetingStage.ServingPlates:
                // Runs only while the decoration panel for the plate just placed is open.
                if (pnlPlateOptions.activeSelf) {
                    // A non-white colour moves to the placed plate, and btnPlate goes back to
                    // white for the next one.
                    if (btnPlate.GetComponent<Image>().color != Color.white) {
                        currentlyDragged.GetComponent<Image>().color = btnPlate.GetComponent<Image>().color;
                        btnPlate.GetComponent<Image>().color = Color.white;
                    }
                    if (btnPlate.transform.Find("MaskBrush").gameObject.activeSelf) {
                        GameObject go = btnPlate.transform.Find("MaskBrush").gameObject;
                        // The brush layer is copied into the placed plate, and its anchors are
                        // stretched over the plate.
                        GameObject copy = Instantiate(go, currentlyDragged.transform);
                        copy.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0); 
                        copy.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                        // difx is btnPlate's width over the placed plate's width. With a 1000-wide
                        // btnPlate and a 325.94-wide plate it is about 3.07, so a stroke at
                        // (300,0) sized 60 lands at about (97.8,0) sized about 19.6.
                        float difx = Mathf.Abs(go.transform.parent.GetComponent<RectTransform>().sizeDelta.x / currentlyDragged.GetComponent<RectTransform>().sizeDelta.x);
                        foreach (Transform child in copy.transform) {
                            Vector2 xy = child.GetComponent<RectTransform>().anchoredPosition;
                            child.GetComponent<RectTransform>().anchoredPosition = new Vector2(xy.x/difx, xy.y/difx);
                            Vector2 size = child.GetComponent<RectTransform>().sizeDelta;
                            child.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x/difx, size.y/difx);
                        }
                        // The originals are cleared after copying, so btnPlate is empty for the
                        // next plate.
                        foreach (Transform child in go.transform) {
                            Destroy(child.gameObject);
                        }
                        go.gameObject.SetActive(false);
                    }
                    if (btnPlate.transform.Find("MaskPattern").gameObject.activeSelf) {
                        GameObject go = btnPlate.transform.Find("MaskPattern").gameObject;
                        GameObject copy = Instantiate(go, currentlyDragged.transform);
                        copy.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0); 
                        copy.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                        // Inactive patterns are removed from the copy. The chosen one keeps its
                        // size, since this layer is not rescaled.
                        foreach (Transform child in copy.transform) {
                            if (!child.gameObject.activeSelf) {
                                 Destroy(child.gameObject);
                            }
                        }
                        // Only the shown pattern needs hiding in the original, since the others
                        // are already inactive.
                        foreach (Transform child in go.transform) {
                            if (child.gameObject.activeSelf) {
                                child.gameObject.SetActive(false);
                            }
                        }
                        go.gameObject.SetActive(false);
                    }
                    if (btnPlate.transform.Find("MaskSticker").gameObject.activeSelf) {
                        GameObject go = btnPlate.transform.Find("MaskSticker").gameObject;
                        // Stickers get the same width-ratio rescale as brush strokes, so they keep
                        // their place on the smaller plate.
                        GameObject copy = Instantiate(go, currentlyDragged.transform);
                        float difx = Mathf.Abs(go.transform.parent.GetComponent<RectTransform>().sizeDelta.x / currentlyDragged.GetComponent<RectTransform>().sizeDelta.x);
                        Debug.Log(difx);
                        foreach (Transform child in copy.transform) {
                            Vector2 xy = child.GetComponent<RectTransform>().anchoredPosition;
                            child.GetComponent<RectTransform>().anchoredPosition = new Vector2(xy.x/difx, xy.y/difx);
                            Vector2 size = child.GetComponent<RectTransform>().sizeDelta;
                            child.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x/difx, size.y/difx);
                        }
                        copy.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0); 
                        copy.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                        foreach (Transform child in go.transform) {
                            Destroy(child.gameObject);
                        }
                        go.gameObject.SetActive(false);
                    }
                    // Each SetAsLastSibling moves a child to the end. The final order draws the
                    // brush and pattern copies under imgPlate, the stickers above it and Overlay
                    // on top.
                    currentlyDragged.transform.Find("imgPlate").SetAsLastSibling();
                    if (currentlyDragged.transform.Find("MaskSticker(Clone)") != null) {
                        currentlyDragged.transform.Find("MaskSticker(Clone)").SetAsLastSibling();
                    }
                    currentlyDragged.transform.Find("Overlay").SetAsLastSibling();
                    // The sparkle plays at the placed plate's world position.
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
                    particleSmall.transform.position = currentlyDragged.transform.position;
                    particleSmall.Play();
                    // Closes the panel, then CheckPlatesStage either reports the stage or brings
                    // in the next plate.
                    HidePlateOptions();
                    CheckPlatesStage();
                }
                break;
            case GuestMeetingStage.Sparkling:
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, GuestMeetingStage.Sparkling));
                break;
            case GuestMeetingStage.Coloring:
                // Finishes only once the colouring view shows its frame options.
                if (viewColorbook.objFrameOptions.activeSelf) {
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, GuestMeetingStage.Coloring));
                }
                break;
            case GuestMeetingStage.Congratulation:
                // The final Done returns to the menu scene.
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOAD_SCENE, "Menu"));
                break;
        }
    }

    /// <summary>
    /// OnDragAsObservable adds an ObservableDragTrigger, so stickers that already hold one are
    /// skipped and get no second subscription.
    /// </summary>
    void AddStickerObservable() {
        foreach (Transform t in btnPlate.transform.Find("MaskSticker")) {
            if (t.GetComponent<ObservableDragTrigger>() == null) {
                t.GetComponent<Button>().OnDragAsObservable().Subscribe(_=>{ OnStickerDrag(t.gameObject); }).AddTo(disposables);
            }
        }
    }

    /// <summary>
    /// Depth 100 is the distance from Camera.main used to turn the pointer's screen position into a
    /// world position, as in the other drag handlers.
    /// </summary>
    void OnStickerDrag(GameObject sticker) {
        Vector3 mousePosition = Input.mousePosition;
        mousePosition.z = 100;
        sticker.transform.position = Camera.main.ScreenToWorldPoint(mousePosition);
    }

    /// <summary>
    /// Marks a drag and hides hints for every item. Chairs are placed right here. Plates, spoons
    /// and cups record where they started and become currentlyDragged, and dishes and the cloth
    /// record only their start.
    /// </summary>
    void OnBeginDrag(int instanceID) {
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
        isDragging = true;
        HideTips();
        // chairNumber is a 1-based index into chairs. It chooses the slide target and marks
        // placedChairs[chairNumber-1].
        int chairNumber = 0;
        foreach (Button b in chairs) { 
            chairNumber++;
            if (instanceID == b.GetInstanceID()) {
                placedChairs[chairNumber-1] = true;
                placedChairsNum++;
                // Taking the chair's Image out of raycasts stops it from being dragged again, so
                // each chair is counted once.
                b.GetComponent<Image>().raycastTarget = false;
                // Targets: chair 1 to x=-670, chair 2's parent to -986, chair 3 to 700 and chair
                // 4's parent to 949. Each slide clears isDragging when it ends.
                switch (chairNumber) {
                    case 1:
                        b.GetComponent<RectTransform>().DOAnchorPosX(-670, 0.5f).OnComplete(()=>{
                            isDragging = false;
                        });
                        break;
                    case 2: 
                        b.transform.parent.GetComponent<RectTransform>().DOAnchorPosX(-986, 0.5f).OnComplete(()=>{
                            isDragging = false;
                        });
                        break;
                    case 3:
                        b.GetComponent<RectTransform>().DOAnchorPosX(700, 0.5f).OnComplete(()=>{
                            isDragging = false;
                        });
                        break;
                    case 4: 
                        b.transform.parent.GetComponent<RectTransform>().DOAnchorPosX(949, 0.5f).OnComplete(()=>{
                            isDragging = false;
                        });
                        break;
                }
                // When the count reaches the number of chairs, the stage finishes at once, before
                // the last slide ends.
                if (placedChairsNum == chairs.GetLength(0)) {
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, GuestMeetingStage.ChairsPlacing));
                }
            }
        }
        foreach (Button b in spoons) {
            if (instanceID == b.GetInstanceID()) {
                startPos = b.transform.position;
                currentlyDragged = b;
                // Turning off blocksRaycasts lets the raycast under the pointer reach the bound
                // below, and that bound's pointer-enter event places the item.
                b.GetComponent<CanvasGroup>().blocksRaycasts = false;
            }
        }
        foreach (Button b in cups) {
            if (instanceID == b.GetInstanceID()) {
                // Ad-marked or locked cups return here, before currentlyDragged changes, so they
                // can't be picked up.
                if (b.transform.Find( "imgAd") != null && b.transform.Find( "imgAd").gameObject.activeSelf) {
                    return;
                }
                if (b.transform.Find( "imgLock") != null && b.transform.Find( "imgLock").gameObject.activeSelf) {
                    return;
                }
                // startSize is kept for the replacement cup that CreateCup makes.
                startSize = b.GetComponent<RectTransform>().sizeDelta;
                startPos = b.transform.position;
                currentlyDragged = b;
                b.GetComponent<CanvasGroup>().blocksRaycasts = false;
            }
        }
        foreach (Button b in plates) {
            if (instanceID == b.GetInstanceID()) {
                startPos = b.transform.position;
                currentlyDragged = b;
                b.GetComponent<CanvasGroup>().blocksRaycasts = false;
            }
        }
        if (instanceID == btnSpreadTablecloth.GetInstanceID()) {
            startPos = btnSpreadTablecloth.transform.position;
        } else if (instanceID == btnSamovar.GetInstanceID() && !isAnimating) {
            startPos = btnSamovar.transform.position;
        } else if (instanceID == btnBagels.GetInstanceID() && !isAnimating) {
            startPos = btnBagels.transform.position;
        } else if (instanceID == btnPie.GetInstanceID() && !isAnimating) {
            startPos = btnPie.transform.position;
        } else if (instanceID == btnSugar.GetInstanceID() && !isAnimating) {
            startPos = btnSugar.transform.position;
        }
    }

    /// <summary>
    /// Moves the dragged item to the pointer unless it is the placed object or a placement is
    /// running. On btnPlate, with the brush tab open and a brush colour chosen, it stamps one
    /// pfbBrush per drag event instead.
    /// </summary>
    void OnDrag(int instanceID) {
        foreach (Button b in spoons) {
            if (instanceID == b.GetInstanceID() && placedObject != b && !isAnimating) {
                Vector3 mousePosition = Input.mousePosition;
                mousePosition.z = 100;
                b.transform.position = Camera.main.ScreenToWorldPoint(mousePosition);
            }
        }
        foreach (Button b in cups) {
            if (instanceID == b.GetInstanceID() && placedObject != b && !isAnimating) {
                // Locked or ad-marked cups stay put while dragged.
                if (b.transform.Find( "imgAd") != null && b.transform.Find( "imgAd").gameObject.activeSelf) {
                    return;
                }
                if (b.transform.Find( "imgLock") != null && b.transform.Find( "imgLock").gameObject.activeSelf) {
                    return;
                }
                Vector3 mousePosition = Input.mousePosition;
                mousePosition.z = 100;
                b.transform.position = Camera.main.ScreenToWorldPoint(mousePosition);
            }
        }
        foreach (Button b in plates) {
            if (instanceID == b.GetInstanceID() && placedObject != b && !isAnimating) {
                Vector3 mousePosition = Input.mousePosition;
                mousePosition.z = 100;
                b.transform.position = Camera.main.ScreenToWorldPoint(mousePosition);
            }
        }
        if (instanceID == btnSpreadTablecloth.GetInstanceID()) {
            Vector3 mousePosition = Input.mousePosition;
            mousePosition.z = 100;
            btnSpreadTablecloth.transform.position = Camera.main.ScreenToWorldPoint(mousePosition);
        } else if (instanceID == btnSamovar.GetInstanceID() && !isAnimating) {
            Vector3 mousePosition = Input.mousePosition;
            mousePosition.z = 100;
            btnSamovar.transform.position = Camera.main.ScreenToWorldPoint(mousePosition); 
        } else if (instanceID == btnBagels.GetInstanceID() && !isAnimating) {
            Vector3 mousePosition = Input.mousePosition;
            mousePosition.z = 100;
            btnBagels.transform.position = Camera.main.ScreenToWorldPoint(mousePosition);
        } else if (instanceID == btnPie.GetInstanceID() && !isAnimating) {
            Vector3 mousePosition = Input.mousePosition;
            mousePosition.z = 100;
            btnPie.transform.position = Camera.main.ScreenToWorldPoint(mousePosition);
        } else if (instanceID == btnSugar.GetInstanceID() && !isAnimating) {
            Vector3 mousePosition = Input.mousePosition;
            mousePosition.z = 100;
            btnSugar.transform.position = Camera.main.ScreenToWorldPoint(mousePosition);
        } else if (instanceID == btnPlate.GetInstanceID() && objScrollBrush.activeSelf && brushCol != Color.white) {
            Vector3 mousePosition = Input.mousePosition;
            mousePosition.z = 100;
            // Each stroke is a separate object, and the delete button or DoneClick removes them.
            GameObject go = Instantiate(pfbBrush, btnPlate.transform.Find("MaskBrush"));
            go.transform.position = Camera.main.ScreenToWorldPoint(mousePosition);
            go.GetComponent<Image>().color = brushCol;
        }
    }

    /// <summary>
    /// Returns an unplaced plate, spoon or cup to startPos in 0.5 seconds and restores its
    /// raycasts. A placed one keeps raycasts off.
    /// </summary>
    void OnEndDrag(int instanceID) {
        isDragging = false;
        foreach (Button b in spoons) {
            if (instanceID == b.GetInstanceID() && placedObject != b) {
                b.transform.DOMove(startPos, 0.5f);
                b.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
        }
        foreach (Button b in cups) {
            if (instanceID == b.GetInstanceID() && placedObject != b) {
                if (b.transform.Find( "imgAd") != null && b.transform.Find( "imgAd").gameObject.activeSelf) {
                    return;
                }
                if (b.transform.Find( "imgLock") != null && b.transform.Find( "imgLock").gameObject.activeSelf) {
                    return;
                }
                b.transform.DOMove(startPos, 0.5f);
                b.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
        }
        foreach (Button b in plates) {
            if (instanceID == b.GetInstanceID() && placedObject != b) {
                b.transform.DOMove(startPos, 0.5f);
                b.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
        }
        // A placed dish gets no end-drag any more, since its triggers are disabled. The cloth
        // returns only if no placement is running.
        if (instanceID == btnSpreadTablecloth.GetInstanceID() && !isAnimating) {
            btnSpreadTablecloth.transform.DOMove(startPos, 0.5f);
        } else if (instanceID == btnSamovar.GetInstanceID() && !isAnimating) {
            btnSamovar.transform.DOMove(startPos, 0.5f);
        }else if (instanceID == btnBagels.GetInstanceID() && !isAnimating) {
            btnBagels.transform.DOMove(startPos, 0.5f);
        } else if (instanceID == btnPie.GetInstanceID() && !isAnimating) {
            btnPie.transform.DOMove(startPos, 0.5f);
        } else if (instanceID == btnSugar.GetInstanceID() && !isAnimating) {
            btnSugar.transform.DOMove(startPos, 0.5f);
        }
    }

    /// <summary>
    /// Called with the ID of the item for the cloth and dishes, or of the bound for plates, spoons
    /// and cups. placedObject stops a second enter from placing the same item twice.
    /// </summary>
    void OnPointerEnter(int instanceID) {
        if (instanceID == btnSpreadTablecloth.GetInstanceID() && placedObject != btnSpreadTablecloth) {
            placedObject = btnSpreadTablecloth;
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "CleanSparkle"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND));
            isAnimating = true;
            Sequence mySequence = DOTween.Sequence();
            // Cloth sequence: a bounce to (0,-100), a fade-out, then table child 0 is shown and
            // grows, and then the options, Done and delete buttons come in. The player must press
            // Done to finish the stage.
            mySequence.Append(btnSpreadTablecloth.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -100), 0.5f).SetEase(Ease.OutBounce));
            // The dragged cloth is hidden here, and isAnimating clears, before the table cloth
            // grows.
            mySequence.Append(btnSpreadTablecloth.GetComponent<Image>().DOFade(0, 0.2f).OnComplete(()=>{
                particleBig.Play();
                isAnimating = false;
                btnSpreadTablecloth.gameObject.SetActive(false);
                btnTable.transform.GetChild(0).gameObject.SetActive(true);
            }));
            mySequence.Append(btnTable.transform.GetChild(0).DOScale(new Vector3(1, 1, 1), 0.5f).OnComplete(()=>{
                pnlTableclothOptions.SetActive(true);
                // Done slides in from x=370, as in SwitchButtonDone, with raycasts turned on.
                Vector2 startPos = btnDone.GetComponent<RectTransform>().anchoredPosition;
                btnDone.GetComponent<RectTransform>().anchoredPosition = new Vector2(370, startPos.y);
                btnDone.GetComponent<Image>().raycastTarget = true;
                btnDone.gameObject.SetActive(true);
                btnDone.GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
                startPos = btnDeleteTablecloth.GetComponent<RectTransform>().anchoredPosition;
                // Delete slides in from x=-370 and the options from y=-1500, the same offsets
                // HideStage uses to send them away.
                btnDeleteTablecloth.GetComponent<RectTransform>().anchoredPosition = new Vector2(-370, startPos.y);
                btnDeleteTablecloth.gameObject.SetActive(true);
                btnDeleteTablecloth.GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
                startPos = objTableclothOptions.GetComponent<RectTransform>().anchoredPosition;
                objTableclothOptions.GetComponent<RectTransform>().anchoredPosition = new Vector2(startPos.x, -1500);
                objTableclothOptions.GetComponent<RectTransform>().DOAnchorPosY(startPos.y, 0.5f).SetEase(Ease.OutBack);
            }));
        } else if (instanceID == btnSamovar.GetInstanceID() && btnSamovar != placedObject) {
            // The dish chain relies on each dish becoming visible only after the previous one
            // lands.
            placedObject = btnSamovar;
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND));
            // Switching off the dish's drag triggers stops further drags.
            RemoveTriggerObservables(btnSamovar);
            isAnimating = true;
            btnSamovar.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.5f).SetEase(bounce).OnComplete(()=>{
                particleSmall.transform.position = btnSamovar.transform.parent.transform.position;
                particleSmall.Play();
                isAnimating = false;
                // Disabling the parent Image hides the slot once the dish fills it.
                btnSamovar.transform.parent.gameObject.GetComponent<Image>().enabled = false;
                isDragging = false;
                // The next dish enters from x=-2500 while its parent Image fades in, as the
                // samovar did in ShowStage.
                Vector2 startPos = btnPie.GetComponent<RectTransform>().anchoredPosition;
                btnPie.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500, startPos.y);
                btnPie.transform.parent.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                btnPie.transform.parent.gameObject.SetActive(true);
                btnPie.transform.parent.GetComponent<Image>().DOFade(1, 0.5f);
                btnPie.GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
            });
        } else if (instanceID == btnPie.GetInstanceID() && btnPie != placedObject) {
            placedObject = btnPie;
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND));
            RemoveTriggerObservables(btnPie);
            isAnimating = true;
            btnPie.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.5f).SetEase(bounce).OnComplete(()=>{
                particleSmall.transform.position = btnPie.transform.parent.transform.position;
                particleSmall.Play();
                isAnimating = false;
                btnPie.transform.parent.gameObject.GetComponent<Image>().enabled = false;
                isDragging = false;
                Vector2 startPos = btnBagels.GetComponent<RectTransform>().anchoredPosition;
                btnBagels.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500, startPos.y);
                btnBagels.transform.parent.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                btnBagels.transform.parent.gameObject.SetActive(true);
                btnBagels.transform.parent.GetComponent<Image>().DOFade(1, 0.5f);
                btnBagels.GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
            });
        } else if (instanceID == btnBagels.GetInstanceID() && btnBagels != placedObject) {
            placedObject = btnBagels;
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND));
            RemoveTriggerObservables(btnBagels);
            isAnimating = true;
            btnBagels.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.5f).SetEase(bounce).OnComplete(()=>{
                particleSmall.transform.position = btnBagels.transform.parent.transform.position;
                particleSmall.Play();
                isAnimating = false;
                btnBagels.transform.parent.gameObject.GetComponent<Image>().enabled = false;
                isDragging = false;
                Vector2 startPos = btnSugar.GetComponent<RectTransform>().anchoredPosition;
                btnSugar.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500, startPos.y);
                btnSugar.transform.parent.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                btnSugar.transform.parent.gameObject.SetActive(true);
                btnSugar.transform.parent.GetComponent<Image>().DOFade(1, 0.5f);
                btnSugar.GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
            });
        } else if (instanceID == btnSugar.GetInstanceID() && btnSugar != placedObject) {
            placedObject = btnSugar;
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND));
            RemoveTriggerObservables(btnSugar);
            isAnimating = true;
            btnSugar.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.5f).SetEase(bounce).OnComplete(()=>{
                particleSmall.transform.position = btnSugar.transform.parent.transform.position;
                particleSmall.Play();
                isAnimating = false;
                btnSugar.transform.parent.gameObject.GetComponent<Image>().enabled = false;
                isDragging = false;
                // Sugar is the last dish, so its landing ends the stage.
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, GuestMeetingStage.ServingMainDishes));
            });
        } else if (instanceID == btnPlateBound1.GetInstanceID()) {
            // The item's drag triggers and this bound's trigger are switched off before the name
            // checks, and isAnimating stays true until a placement tween ends.
            RemoveTriggerObservables(currentlyDragged);
            btnPlateBound1.GetComponent<ObservablePointerEnterTrigger>().enabled = false;
            isAnimating = true;
            // The item's name decides its kind: "btnPlate", "btnSpoon" or "Cup". Each kind moves
            // to the matching imgShape under its own panel and is resized for that slot.
            if (currentlyDragged.gameObject.name.Contains("btnPlate") && currentlyDragged != placedObject) {
                placedObject = currentlyDragged;
                placedPlatesNum++;
                Vector3 where = pnlPlates.transform.Find("Shapes").Find( "imgShape" + 1 ).position;
                // Bounds 1 and 3 use the smaller plate size and bounds 2 and 4 the larger one.
                currentlyDragged.GetComponent<RectTransform>().DOSizeDelta(new Vector2(325.94f, 131.95f), 0.5f);
                currentlyDragged.transform.DOMove(where, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{
                    // The plate's shape is hidden and the decoration panel opens. The plate count
                    // alone doesn't end the stage; DoneClick does that through CheckPlatesStage.
                    ShowPlateOptions();
                    isAnimating = false;
                    isDragging = false;
                    pnlPlates.transform.Find( "Shapes").Find( "imgShape" + 1 ).gameObject.SetActive(false);
                });
            } else if (currentlyDragged.gameObject.name.Contains("btnSpoon") && currentlyDragged != placedObject) {
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND));
                placedObject = currentlyDragged;
                placedSpoonsNum++;
                // The spoon count is checked before the tween, so the stage may be reported while
                // the last spoon is still moving.
                CheckSpoonsStage();
                Vector3 where = pnlSpoons.transform.Find("Shapes").Find( "imgShape" + 1 ).position;
                currentlyDragged.GetComponent<RectTransform>().DOSizeDelta(new Vector2(217.7f, 45.04f), 0.5f);
                currentlyDragged.transform.DOMove(where, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{
                    pnlSpoons.transform.Find( "Shapes").Find( "imgShape" + 1 ).gameObject.SetActive(false);
                    particleSmall.transform.position = placedObject.transform.position;
                    particleSmall.Play();
                    isAnimating = false;
                    isDragging = false;
                    // Brings in the first inactive spoon from x=-2500, using the shared startPos
                    // field as scratch.
                    foreach (Button b in spoons) {
                        if (!b.gameObject.activeSelf) {
                            startPos = b.GetComponent<RectTransform>().anchoredPosition;
                            b.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500, startPos.y);
                            b.gameObject.SetActive(true);     
                            b.GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
                            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));   
                            return;
                        }
                    }
                });
            } else if (currentlyDragged.gameObject.name.Contains("Cup") && currentlyDragged != placedObject) {     
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND));
                placedObject = currentlyDragged;
                placedCupsNum++;
                CheckCupsStage();
                Vector3 where = pnlCups.transform.Find("Shapes").Find( "imgShape" + 1 ).position;
                // Reparenting takes the cup out of the row, so hiding the row later leaves it on
                // the table.
                currentlyDragged.transform.SetParent(pnlCups.transform);
                currentlyDragged.GetComponent<RectTransform>().DOSizeDelta(new Vector2(203.53f, 165.84f), 0.5f);
                currentlyDragged.transform.DOMove(where, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{
                    pnlCups.transform.Find( "Shapes").Find( "imgShape" + 1 ).gameObject.SetActive(false);
                    particleSmall.transform.position = placedObject.transform.position;
                    particleSmall.Play();
                    isAnimating = false;
                    isDragging = false;
                    // A fresh cup takes its place in the row.
                    CreateCup();
                });
            }
        } else if (instanceID == btnPlateBound2.GetInstanceID()) {
            // Second bound: same steps as the first, with larger spoon and cup sizes.
            RemoveTriggerObservables(currentlyDragged);
            btnPlateBound2.GetComponent<ObservablePointerEnterTrigger>().enabled = false;
            isAnimating = true;
            if (currentlyDragged.gameObject.name.Contains("btnPlate") && currentlyDragged != placedObject) {
                placedObject = currentlyDragged;
                placedPlatesNum++;
                Vector3 where = pnlPlates.transform.Find("Shapes").Find( "imgShape" + 2 ).position;
                currentlyDragged.GetComponent<RectTransform>().DOSizeDelta(new Vector2(457.97f, 184.29f), 0.5f);
                currentlyDragged.transform.DOMove(where, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{
                    ShowPlateOptions();
                    isAnimating = false;
                    isDragging = false;
                    pnlPlates.transform.Find( "Shapes").Find( "imgShape" + 2 ).gameObject.SetActive(false);
                });
            } else if (currentlyDragged.gameObject.name.Contains("btnSpoon") && currentlyDragged != placedObject) {
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND));
                placedObject = currentlyDragged;
                placedSpoonsNum++;
                CheckSpoonsStage();
                Vector3 where = pnlSpoons.transform.Find("Shapes").Find( "imgShape" + 2 ).position;
                currentlyDragged.GetComponent<RectTransform>().DOSizeDelta(new Vector2(319.89f, 66.18f), 0.5f);
                currentlyDragged.transform.DOMove(where, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{
                    pnlSpoons.transform.Find( "Shapes").Find( "imgShape" + 2 ).gameObject.SetActive(false);
                    particleSmall.transform.position = placedObject.transform.position;
                    particleSmall.Play();
                    isAnimating = false;
                    isDragging = false;
                    // Here the next spoon is only activated, without the slide-in used for the
                    // first bound.
                    foreach (Button b in spoons) {
                        if (!b.gameObject.activeSelf) {
                            b.gameObject.SetActive(true);     
                            return;
                        }
                    }
                });
            } else if (currentlyDragged.gameObject.name.Contains("Cup") && currentlyDragged != placedObject) {
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND));
                placedObject = currentlyDragged;
                placedCupsNum++;
                CheckCupsStage();
                Vector3 where = pnlCups.transform.Find("Shapes").Find( "imgShape" + 2 ).position;
                currentlyDragged.transform.SetParent(pnlCups.transform);
                currentlyDragged.GetComponent<RectTransform>().DOSizeDelta(new Vector2(261.7f, 213.24f), 0.5f);
                currentlyDragged.transform.DOMove(where, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{
                    pnlCups.transform.Find( "Shapes").Find( "imgShape" + 2 ).gameObject.SetActive(false);
                    particleSmall.transform.position = placedObject.transform.position;
                    particleSmall.Play();
                    isAnimating = false;
                    isDragging = false;
                    CreateCup();
                });
            }
        } else if (instanceID == btnPlateBound3.GetInstanceID()) {
            // Third bound: same steps, with spoons and cups mirrored.
            RemoveTriggerObservables(currentlyDragged);
            btnPlateBound3.GetComponent<ObservablePointerEnterTrigger>().enabled = false;
            isAnimating = true;
            if (currentlyDragged.gameObject.name.Contains("btnPlate") && currentlyDragged != placedObject) {
                placedObject = currentlyDragged;
                placedPlatesNum++;
                Vector3 where = pnlPlates.transform.Find("Shapes").Find( "imgShape" + 3 ).position;
                currentlyDragged.GetComponent<RectTransform>().DOSizeDelta(new Vector2(325.94f, 131.95f), 0.5f);
                currentlyDragged.transform.DOMove(where, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{
                    ShowPlateOptions();
                    isAnimating = false;
                    isDragging = false;
                    pnlPlates.transform.Find( "Shapes").Find( "imgShape" + 3 ).gameObject.SetActive(false);
                });
            } else if (currentlyDragged.gameObject.name.Contains("btnSpoon") && currentlyDragged != placedObject) {
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND));
                // Spoons and cups placed on bounds 3 and 4 are mirrored by a negative x scale.
                currentlyDragged.transform.localScale = new Vector2(-1, 1);
                placedObject = currentlyDragged;
                placedSpoonsNum++;
                CheckSpoonsStage();
                Vector3 where = pnlSpoons.transform.Find("Shapes").Find( "imgShape" + 3 ).position;
                currentlyDragged.GetComponent<RectTransform>().DOSizeDelta(new Vector2(217.7f, 45.04f), 0.5f);
                currentlyDragged.transform.DOMove(where, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{
                    pnlSpoons.transform.Find( "Shapes").Find( "imgShape" + 3 ).gameObject.SetActive(false);
                    particleSmall.transform.position = placedObject.transform.position;
                    particleSmall.Play();
                    isAnimating = false;
                    isDragging = false;
                    foreach (Button b in spoons) {
                        if (!b.gameObject.activeSelf) {
                            b.gameObject.SetActive(true);     
                            return;
                        }
                    }
                });
            } else if (currentlyDragged.gameObject.name.Contains("Cup") && currentlyDragged != placedObject) {
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND));
                currentlyDragged.transform.localScale = new Vector2(-1, 1);
                placedObject = currentlyDragged;
                placedCupsNum++;
                CheckCupsStage();
                Vector3 where = pnlCups.transform.Find("Shapes").Find( "imgShape" + 3 ).position;
                currentlyDragged.transform.SetParent(pnlCups.transform);
                currentlyDragged.GetComponent<RectTransform>().DOSizeDelta(new Vector2(206.87f, 168.55f), 0.5f);
                currentlyDragged.transform.DOMove(where, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{
                    pnlCups.transform.Find( "Shapes").Find( "imgShape" + 3 ).gameObject.SetActive(false);
                    particleSmall.transform.position = placedObject.transform.position;
                    particleSmall.Play();
                    isAnimating = false;
                    isDragging = false;
                    CreateCup();
                });
            }
        } else if (instanceID == btnPlateBound4.GetInstanceID()) {
            // Fourth bound: same steps, mirrored, with the larger sizes.
            RemoveTriggerObservables(currentlyDragged);
            btnPlateBound4.GetComponent<ObservablePointerEnterTrigger>().enabled = false;
            isAnimating = true;
            if (currentlyDragged.gameObject.name.Contains("btnPlate") && currentlyDragged != placedObject) {
                placedObject = currentlyDragged;
                placedPlatesNum++;
                Vector3 where = pnlPlates.transform.Find("Shapes").Find( "imgShape" + 4 ).position;
                currentlyDragged.GetComponent<RectTransform>().DOSizeDelta(new Vector2(457.97f, 184.29f), 0.5f);
                currentlyDragged.transform.DOMove(where, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{
                    ShowPlateOptions();
                    isAnimating = false;
                    isDragging = false;
                    pnlPlates.transform.Find( "Shapes").Find( "imgShape" + 4 ).gameObject.SetActive(false);
                });
            } else if (currentlyDragged.gameObject.name.Contains("btnSpoon") && currentlyDragged != placedObject) {
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND));
                currentlyDragged.transform.localScale = new Vector2(-1, 1);
                placedObject = currentlyDragged;
                placedSpoonsNum++;
                CheckSpoonsStage();
                Vector3 where = pnlSpoons.transform.Find("Shapes").Find( "imgShape" + 4 ).position;
                currentlyDragged.GetComponent<RectTransform>().DOSizeDelta(new Vector2(319.89f, 66.18f), 0.5f);
                currentlyDragged.transform.DOMove(where, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{
                    pnlSpoons.transform.Find( "Shapes").Find( "imgShape" + 4 ).gameObject.SetActive(false);
                    particleSmall.transform.position = placedObject.transform.position;
                    particleSmall.Play();
                    isAnimating = false;
                    isDragging = false;
                    foreach (Button b in spoons) {
                        if (!b.gameObject.activeSelf) {
                            b.gameObject.SetActive(true);     
                            return;
                        }
                    }
                });
            } else if (currentlyDragged.gameObject.name.Contains("Cup") && currentlyDragged != placedObject) {
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND));
                currentlyDragged.transform.localScale = new Vector2(-1, 1);
                placedObject = currentlyDragged;
                placedCupsNum++;
                CheckCupsStage();
                Vector3 where = pnlCups.transform.Find("Shapes").Find( "imgShape" + 4 ).position;
                currentlyDragged.transform.SetParent(pnlCups.transform);
                currentlyDragged.GetComponent<RectTransform>().DOSizeDelta(new Vector2(256.3f, 208.85f), 0.5f);
                currentlyDragged.transform.DOMove(where, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{
                    pnlCups.transform.Find( "Shapes").Find( "imgShape" + 4 ).gameObject.SetActive(false);
                    particleSmall.transform.position = placedObject.transform.position;
                    particleSmall.Play();
                    isAnimating = false;
                    isDragging = false;
                    CreateCup();
                });
            }
        }
    }

    /// <summary>
    /// Disabling UniRx trigger components stops the EventSystem from sending them events. The item
    /// must already have been subscribed, or GetComponent returns null.
    /// </summary>
    void RemoveTriggerObservables(Button b) {
        b.GetComponent<ObservableBeginDragTrigger>().enabled=false;
        b.GetComponent<ObservableDragTrigger>().enabled=false;
        b.GetComponent<ObservableEndDragTrigger>().enabled=false;
    }

    /// <summary>
    /// Called after each decorated plate. It may report the stage, and it always slides in the
    /// first inactive plate, if any, from x=-2500.
    /// </summary>
    void CheckPlatesStage() {
        if (placedPlatesNum == plates.GetLength(0)) {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, GuestMeetingStage.ServingPlates));
        }
        foreach (Button b in plates) {
            if (!b.gameObject.activeSelf) {
                startPos = b.GetComponent<RectTransform>().anchoredPosition;
                b.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500, startPos.y);
                b.gameObject.SetActive(true);
                b.GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
                return;
            }
        }
    }

    void CheckSpoonsStage() {
        if (placedSpoonsNum == spoons.GetLength(0)) {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, GuestMeetingStage.ServingSpoons));
        }
    }

    void CheckCupsStage() {
        // One cup goes to each of the four bounds; the row may offer more cups (ad or locked ones).
        if (placedCupsNum == 4) {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, GuestMeetingStage.ServingCups));
        }
    }

    /// <summary>
    /// Hides hints and the help button, then slides in Done from x=370 and the option panels and
    /// delete button from x=-1000.
    /// </summary>
    void ShowPlateOptions() {
        HideTips();
        btnHelp.gameObject.SetActive(false);
        Vector2 startPos = btnDone.GetComponent<RectTransform>().anchoredPosition;
        btnDone.GetComponent<RectTransform>().anchoredPosition = new Vector2(370, startPos.y);
        btnDone.GetComponent<Image>().raycastTarget = true;
        btnDone.gameObject.SetActive(true);
        btnDone.GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
        startPos = objPlateOptions.GetComponent<RectTransform>().anchoredPosition;
        objPlateOptions.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1000, startPos.y);
        objPlateOptions.SetActive(true);
        objPlateOptions.GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
        startPos = objPlateSubOptions.GetComponent<RectTransform>().anchoredPosition;
        objPlateSubOptions.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1000, startPos.y);
        objPlateSubOptions.SetActive(true);
        objPlateSubOptions.GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
        startPos = btnDeletePlateDesign.GetComponent<RectTransform>().anchoredPosition;
        btnDeletePlateDesign.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1000, startPos.y);
        btnDeletePlateDesign.gameObject.SetActive(true);
        btnDeletePlateDesign.GetComponent<RectTransform>().DOAnchorPosX(startPos.x, 0.5f).SetEase(Ease.OutBack);
        // The parent panel is activated last; DoneClick checks it to know decoration is under way.
        pnlPlateOptions.SetActive(true);
    }

    /// <summary>
    /// Hides everything at once, without tweens, and brings the help button back.
    /// </summary>
    void HidePlateOptions() {
        btnHelp.gameObject.SetActive(true);
        btnDone.gameObject.SetActive(false);
        pnlPlateOptions.SetActive(false);
        btnDeletePlateDesign.gameObject.SetActive(false);
        objPlateSubOptions.SetActive(false);
        objPlateOptions.SetActive(false);
    }

    /// <summary>
    /// Replaces the placed cup in the options row with a fresh copy that has the same name,
    /// position, size and sprite. This keeps cups.Count unchanged.
    /// </summary>
    void CreateCup() {
        // Built from the placed cup's sprite and anchored position, with the size it had before
        // being resized to its slot.
        Transform obj = currentlyDragged.transform;
        GameObject go = new GameObject();
        go.AddComponent<RectTransform>();
        go.GetComponent<RectTransform>().anchoredPosition = obj.GetComponent<RectTransform>().anchoredPosition;
        go.GetComponent<RectTransform>().sizeDelta = startSize;
        go.AddComponent<Image>();
        go.GetComponent<Image>().sprite = obj.GetComponent<Image>().sprite;
        go.GetComponent<Image>().preserveAspect = true;
        go.AddComponent<Button>();
        // The CanvasGroup is needed because OnBeginDrag sets blocksRaycasts on it. The new cup has
        // no imgAd or imgLock child, so those checks never refuse it.
        go.AddComponent<CanvasGroup>();
        GameObject copy = Instantiate(go, objCupsOptions.transform.GetChild(0));
        // startPos is the world position where the placed cup was picked up, so the new cup
        // appears in the same place in the row.
        copy.transform.position = startPos;
        // The name is copied so that the "Cup" check still matches the new button.
        copy.gameObject.name = currentlyDragged.gameObject.name;
        Destroy(go);
        // AddCupObservable subscribes the last list element, so the add must come just before it.
        cups.Remove(currentlyDragged);
        cups.Add(copy.GetComponent<Button>());
        AddCupObservable();
    }

    /// <summary>
    /// Subscribes the newest cup; joining disposables lets OnDisable end these subscriptions too.
    /// </summary>
    void AddCupObservable() {
        Button b = cups[cups.Count-1];
        b.GetComponent<Button>().OnBeginDragAsObservable().Subscribe(_ => { OnBeginDrag(b.GetInstanceID()); }).AddTo (disposables);
        b.GetComponent<Button>().OnDragAsObservable().Subscribe(_ => { OnDrag(b.GetInstanceID()); }).AddTo (disposables);
        b.GetComponent<Button>().OnEndDragAsObservable().Subscribe(_ => { OnEndDrag(b.GetInstanceID()); }).AddTo (disposables);
    }

    /// <summary>
    /// Skips while a hint runs or a drag is on, hiding the hint if dragging. For chairs it shows
    /// the hint when the count is unchanged since the last tick; for the cloth, only while no cloth
    /// is on the table. Other stages never hint on their own.
    /// </summary>
    void IsTipRequired() {
        if (isHelpTurnedOn || isDragging) {
            if (isDragging) {
                   HideTips();
            }
            return;
        }
        switch (currentStage) {
            case GuestMeetingStage.ChairsPlacing:
                if (lastTipCounterHelper == placedChairsNum) {
                    ShowTips();
                } else {
                    lastTipCounterHelper = placedChairsNum;
                }
                break;
            case GuestMeetingStage.TableclothSpreading:
                // Any active child of btnTable means a cloth is spread, so no hint is needed.
                foreach(Transform child in btnTable.transform) {
                    if (child.gameObject.activeSelf) {
                        return;
                    }
                }
                ShowTips();
                break;
        }
    }

    /// <summary>
    /// Any value other than 1 is handled as 0.
    /// </summary>
    void ScrollButton(GameObject objScroll, int value) {
        switch (value) {
            case 0: 
            default:
                objScroll.transform.GetChild(0).transform.GetComponent<RectTransform>().DOAnchorPosY(objScroll.transform.GetChild(0).transform.GetComponent<RectTransform>().anchoredPosition.y - 300, 0.3f);
                break;
            case 1:
                objScroll.transform.GetChild(0).transform.GetComponent<RectTransform>().DOAnchorPosY(objScroll.transform.GetChild(0).transform.GetComponent<RectTransform>().anchoredPosition.y + 300, 0.3f);
                break;
        }
    }

    /// <summary>
    /// Public and also called by name through Invoke from ShowStage. Greeting and ChairsPlacing get
    /// their own lines and voice, and every other stage gets "Great" with no voice.
    /// </summary>
    public void ShowSpeechBubble() {
        switch (currentStage) {
            case GuestMeetingStage.Greeting:
                viewSpeaker.SetSpeaker("LetsDressUp", objMarie, "Voice_Aha");
                break;
            case GuestMeetingStage.ChairsPlacing:
                viewSpeaker.SetSpeaker("LetsSortDishes", objMarie, "Voice_Aha");
                break;
            default: 
                viewSpeaker.SetSpeaker("Great", objMarie, string.Empty);
                break;  
        }
        // The speaker shows whichever line was just set.
        viewSpeaker.ShowSpeaker();
    }

    /// <summary>
    /// Congratulation goes through the Done button toggle. Every other stage calls DoneClick
    /// directly, skipping the button animation.
    /// </summary>
    public void CheckStage() {
        if (currentStage == GuestMeetingStage.Congratulation) {
            SwitchButtonDone();
        } else {
            DoneClick();
        }
    }
}
