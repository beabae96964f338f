/*
 * Drives a Unity UI minigame in which the player cooks syrup, picks a lollipop mold, pours it,
 * adds sticks, freezes the form, feeds Marie and then brushes her teeth. SetCurrentStage,
 * SetPrevStage and CallShowStage are the public entry points; ShowStage starts the coroutine for
 * the chosen stage, which animates objects with DOTween and later publishes EVENT_STAGE_FINISHED
 * through the UniRx MessageBroker. Clicks, drags, pointer-enter and 2D trigger events are
 * subscribed in OnEnable or when a stage begins, and each one is routed by instance ID into
 * OnClick, OnBeginDrag, OnDrag, OnEndDrag, OnPointerEnter or OnTriggerEnter2D. These handlers
 * share the animating and dragging flags, which gate input and hint hands, and currentGameObject
 * and startPos, which record the item being dragged and where it returns to. An accepted drop
 * clears currentGameObject and sets animating, which makes DragEndCoroutine skip its
 * return-to-start branch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Several arrays are indexed with fixed numbers, so their inspector sizes must cover those
/// indices: tipHand needs 13 entries, lollipopShapes, lollipopsColors, waterFrames and
/// panMixtureFrames need five, jamFrames seven, ingredientsInPan three, and each cavity slider
/// array and sticks three.
/// </summary>
public class LollipopsGameView : MonoBehaviour
{
    /// <summary>
    /// currentStage picks the branch in ShowStage, the help-button hint in OnClick, the speech key
    /// in MarieHello and whether the toothbrush starts the brushing sound. While it stays None,
    /// ShowStage matches no case and does nothing.
    /// </summary>
    private LollipopsStage currentStage = LollipopsStage.None;
    /// <summary>
    /// Read by HideStage and HideMarie. HideMarie publishes the end of MarieAppearance only while
    /// prevStage is still None, so a greeting shown after prevStage has been set finishes without
    /// publishing.
    /// </summary>
    private LollipopsStage prevStage = LollipopsStage.None;

    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened instance and is already set
    /// when other scripts run their Start methods.
    /// </summary>
    public static LollipopsGameView Instance;
    /// <summary>
    /// Created anew in each OnEnable and disposed in OnDisable. Subscriptions added later, when a
    /// stage starts (pan, form, fridge form, edible lollipops), go into the same container, so
    /// OnDisable ends them as well.
    /// </summary>
    private CompositeDisposable disposables;
    /// <summary>
    /// Seconds each frame of the kettle and jam pour animations stays on screen. At 0.1 the
    /// kettle's stream frames take about 0.3 s before their final 0.5 s hold.
    /// </summary>
    private float animationDelay = 0.1f;
    /// <summary>
    /// Lollipops left for Marie to eat. Each eating coroutine lowers it by one: starting from 3,
    /// the third bite brings it to 0, which sets MarieFed and later starts MarieCongratulations,
    /// after which that coroutine adds one back.
    /// </summary>
    private int lollipopAmount = 3;
    /// <summary>
    /// Bacteria still on the teeth. OnClick lowers it for each tapped bacterium, and at 0 (seven
    /// taps from the initial value) it finishes SweetsRemoveFromTeeth.
    /// </summary>
    private int bacteriesAmount = 7;
    /// <summary>
    /// Dirt spots still on the teeth. A spot counts off when its alpha drops under 0.1, and at 0
    /// the brushing ends; the help button shows its dirt hint only while this is above 0.
    /// </summary>
    private int dirtiesAmount = 3;
    /// <summary>
    /// Fill colours for the poured stream, indexed by shapeIndex in PanCoroutine.
    /// </summary>
    [SerializeField] private Color[] lollipopsColors;
    /// <summary>
    /// Custom ease curve shared by the drag return tweens, the form's jump to the table and the
    /// pan's drop-in.
    /// </summary>
    public AnimationCurve bounce;

    [Header("Common")]
    public Button homeButton;
    public Button doneButton;
    public Button helpButton;
    /// <summary>
    /// Holds only the latest sparkle sequence. Sparkling reassigns it for each child, so earlier
    /// sequences keep running without a reference here.
    /// </summary>
    private Sequence animSeq;
    public GameObject backGround;
    [HideInInspector]
    public bool animating;
    [HideInInspector]
    public Button currentGameObject;
    /// <summary>
    /// World position of the dragged item when the drag began. DragEndCoroutine returns items here,
    /// and the kettle, scoop, pan, stick and toothbrush animations also move their item back to it.
    /// </summary>
    private Vector3 startPos;
    public GameObject gamePanel;
    public GameObject gameCanvas;
    public GameObject backgroundCanvas;
    /// <summary>
    /// Set in OnBeginDrag and cleared in OnEndDrag; hints are held back while it is true. The
    /// eating coroutines also clear it when a lollipop reaches Marie.
    /// </summary>
    private bool dragging;
    /// <summary>
    /// Hint hands by index: 0 kettle, 1 jam, 2 sugar, 3 scoop, 4 shape choice, 5 pan, 6 sticks, 7
    /// form to fridge, 8 form to table, 9 toothbrush for Marie, 10 bacteria, 11 dirt, 12 feeding.
    /// TipsOff hides every one of them.
    /// </summary>
    public GameObject[] tipHand;
    /// <summary>
    /// Shown when a drag begins unless animating, hidden when the drag ends and whenever a drop is
    /// accepted.
    /// </summary>
    public GameObject tipArrow;
    /// <summary>
    /// Moved instantly, with zero-duration tweens, at the shape choice, the pour, the sticks and
    /// the fridge steps.
    /// </summary>
    public GameObject tipArrowPosition;

    [Header("Marie")]
    public GameObject Marie;
    public GameObject MarieSpeech;
    public Text MarieSpeechText;
    public GameObject objSparkling;
    public GameObject MarieEating;
    public Button MarieEatingTrigger;
    public Image MarieEatingPanel;
    public GameObject MarieEatingCanvas;
    public GameObject MarieEatingBackgroundCanvas;
    public GameObject plate;
    /// <summary>
    /// Edible copies of the lollipop for each mold. BeforeMarieEating subscribes drags on and
    /// activates only the array that matches shapeIndex, and each button's child at index 1 is the
    /// part faded out as Marie eats.
    /// </summary>
    public Button[] circle;
    public Button[] chicken;
    public Button[] fir;
    public Button[] heart;
    public Button[] star;
    public GameObject MarieEatingSpeech;
    public Text MarieEatingSpeechText;
    public GameObject MarieMouth;

    [Header("LollipopShapeChoosingPanel")]
    public GameObject lollipopPanel;
    /// <summary>
    /// Mold images shown in the form, indexed 0 to 4 to match shapeIndex.
    /// </summary>
    public GameObject[] lollipopShapes;
    public Button form;
    /// <summary>
    /// Mold choice buttons. They are published in Start, react to a tap and to being dragged over
    /// the form, and are ignored while their imgAd or imgLock child is active.
    /// </summary>
    public Button[] lollipopButtons;

    [Header("CookingIngredients")]
    public Button pan;
    /// <summary>
    /// Layers shown in the pan: 0 is added by the kettle, 1 by the jam and 2 by the sugar.
    /// ScoopCoroutine fades all three out.
    /// </summary>
    public GameObject[] ingredientsInPan;
    /// <summary>
    /// Syrup frames crossfaded while stirring, 0 through 4; frame 4 remains and PanCoroutine lowers
    /// its height with each pour.
    /// </summary>
    public GameObject[] panMixtureFrames;
    public Button kettle;
    public GameObject[] waterFrames;
    public Button sugar;
    public GameObject sugarCube;
    public Button jam;
    /// <summary>
    /// Tweened from its current value to 0 over 0.8 s while the jam pours.
    /// </summary>
    public Slider jamSlider;
    public GameObject[] jamFrames;
    public Button scoop;
    public GameObject fireStove;

    [Header("Spilling")] 
    private int shapeIndex;
    /// <summary>
    /// Starts at 0; only values 1 to 3 have cases in PanCoroutine, and the third pour removes the
    /// pan.
    /// </summary>
    private int pourCount;
    /// <summary>
    /// Three cavity sliders per mold; PanCoroutine fills them to 1 in the order 2, 1, 0.
    /// </summary>
    public Slider[] circleSlider;
    public Slider[] chickenSlider;
    public Slider[] leavesSlider;
    public Slider[] heartSlider;
    public Slider[] starSlider;
    public GameObject[] sticks;
    /// <summary>
    /// The poured stream, filled from 0 to 1 while the pan tips and drained back to 0 afterwards.
    /// </summary>
    public Slider spillingSlider;
    /// <summary>
    /// Fill image of the stream. PanCoroutine sets its colour and switches fillOrigin to 0 while
    /// draining and back to 1 afterwards.
    /// </summary>
    public Image SliderColor;
    
    [Header("Sticking")]
    public Button sticksButton;
    public GameObject stickInCup;
    /// <summary>
    /// Sticks placed so far; StickToTheForm handles the values 1 to 3.
    /// </summary>
    private int sticksPlaced;

    [Header("Freezing")]
    private bool fridgeDoorOpened;
    public GameObject fridgeClosedDoor;
    /// <summary>
    /// Image shown in the fridge in place of form. It gets drag subscriptions only after the freeze
    /// timer, and dragging it moves form.
    /// </summary>
    public Button formInTheFridge;
    /// <summary>
    /// Drop target for the frozen form. FormToTheFridge turns on its raycastTarget so its
    /// pointer-enter can fire.
    /// </summary>
    public Button tableTrigger;

    [Header("Brushing Teeth")]
    public GameObject toothBrushingBackground;
    public Button toothBrushButton;
    public Button[] bacteries;
    public Button[] dirties;
    /// <summary>
    /// Set when the toothbrush drag begins and cleared when it ends. Scrubbing dirt and dropping
    /// the brush on Marie both need it.
    /// </summary>
    private bool toothBrushPicked;
    
    [Header("Shadows")]
    public GameObject panShadow;
    public GameObject kettleShadow;
    public GameObject jamShadow;

    [Header("ParticleSystem")] 
    public ParticleSystem bigParticle;
    public ParticleSystem eatingParticle;
    public ParticleSystem starParticle;

    public SkeletonAnimation MarieSkeletonAnimation;
    public SkeletonAnimation timerSkeletonAnimation;

    /// <summary>
    /// Each of these flags is set once the player reaches its step and is never cleared in this
    /// class; delayed and help-button hints test them so a finished step gets no hand.
    /// </summary>
    private bool sticksDone; //check for hint
    private bool formIsFreezing;//check for hint
    private bool formOnTheTable;//check for hint
    private bool teethBrushing;//check for hint
    private bool bacteriesCrushed;//check for hint
    private bool shapeChosen;//check for hint
    private bool sticked;//check for hint
    private bool MarieFed;//check for hint

    //=====================================================================
    //check for scroll view in the Shape Choosing stage
    public GameObject shapeScrollProduct;

    void Awake()
    {
        // Awake runs before any Start, so Instance is ready when other scripts start.
        Instance = this;
    }

    private void Start()
    {
        // Sends the shape buttons out with the EVENT_ADD_DECORATIONS message when the scene starts.
        List<Button> buttons = new List<Button>();
        // The list is a fresh copy of the array's references, so a receiver that adds to or
        // removes from it leaves lollipopButtons unchanged.
        buttons.AddRange(lollipopButtons);
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_ADD_DECORATIONS, buttons));
    }

    /// <summary>
    /// Subscribes the input sources that exist for the whole game. Each lambda only forwards its
    /// source's instance ID; the handlers decide from that ID and the shared flags what happens.
    /// The pan, form, fridge form and edible lollipops get their drag subscriptions later, when
    /// their stage starts.
    /// </summary>
    void OnEnable()
    {
        // A new container is needed on each enable because the previous one was disposed in
        // OnDisable, and a disposed CompositeDisposable disposes anything added to it straight
        // away.
        disposables = new CompositeDisposable();

        homeButton.OnClickAsObservable()
            .Subscribe(_ => OnClick(homeButton.GetInstanceID()))
            .AddTo(disposables);

        doneButton.OnClickAsObservable()
            .Subscribe(_ => OnClick(doneButton.GetInstanceID()))
            .AddTo(disposables);

        helpButton.OnClickAsObservable()
            .Subscribe(_ => OnClick(helpButton.GetInstanceID()))
            .AddTo(disposables);
        
        
        // foreach gives each iteration its own button variable in C# 5 and later, so every lambda
        // forwards the ID of its own button.
        foreach (var button in lollipopButtons)
        {
            button.OnClickAsObservable()
                .Subscribe(_ => OnClick(button.GetInstanceID()))
                .AddTo(disposables);
        }
        //---------------------------------------------------
        kettle.OnBeginDragAsObservable()
            .Subscribe(_ => OnBeginDrag(kettle.GetInstanceID()))
            .AddTo(disposables);

        kettle.OnDragAsObservable()
            .Subscribe(_ => OnDrag(kettle.GetInstanceID()))
            .AddTo(disposables);

        kettle.OnEndDragAsObservable()
            .Subscribe(_ => OnEndDrag(kettle.GetInstanceID()))
            .AddTo(disposables);
        //---------------------------------------------------
        jam.OnBeginDragAsObservable()
            .Subscribe(_ => OnBeginDrag(jam.GetInstanceID()))
            .AddTo(disposables);

        jam.OnDragAsObservable()
            .Subscribe(_ => OnDrag(jam.GetInstanceID()))
            .AddTo(disposables);

        jam.OnEndDragAsObservable()
            .Subscribe(_ => OnEndDrag(jam.GetInstanceID()))
            .AddTo(disposables);
        //---------------------------------------------------
        sugar.OnBeginDragAsObservable()
            .Subscribe(_ => OnBeginDrag(sugar.GetInstanceID()))
            .AddTo(disposables);

        sugar.OnDragAsObservable()
            .Subscribe(_ => OnDrag(sugar.GetInstanceID()))
            .AddTo(disposables);

        sugar.OnEndDragAsObservable()
            .Subscribe(_ => OnEndDrag(sugar.GetInstanceID()))
            .AddTo(disposables);
        //---------------------------------------------------
        scoop.OnBeginDragAsObservable()
            .Subscribe(_ => OnBeginDrag(scoop.GetInstanceID()))
            .AddTo(disposables);

        scoop.OnDragAsObservable()
            .Subscribe(_ => OnDrag(scoop.GetInstanceID()))
            .AddTo(disposables);

        scoop.OnEndDragAsObservable()
            .Subscribe(_ => OnEndDrag(scoop.GetInstanceID()))
            .AddTo(disposables);
        //---------------------------------------------------
        sticksButton.OnBeginDragAsObservable()
            .Subscribe(_ => OnBeginDrag(sticksButton.GetInstanceID()))
            .AddTo(disposables);

        sticksButton.OnDragAsObservable()
            .Subscribe(_ => OnDrag(sticksButton.GetInstanceID()))
            .AddTo(disposables);

        sticksButton.OnEndDragAsObservable()
            .Subscribe(_ => OnEndDrag(sticksButton.GetInstanceID()))
            .AddTo(disposables);

        //---------------------------------------------------
        toothBrushButton.OnBeginDragAsObservable()
            .Subscribe(_ => OnBeginDrag(toothBrushButton.GetInstanceID()))
            .AddTo(disposables);

        toothBrushButton.OnDragAsObservable()
            .Subscribe(_ => OnDrag(toothBrushButton.GetInstanceID()))
            .AddTo(disposables);

        toothBrushButton.OnEndDragAsObservable()
            .Subscribe(_ => OnEndDrag(toothBrushButton.GetInstanceID()))
            .AddTo(disposables);
        
        // Bacteria are removed by tapping, not by brushing.
        foreach (var button in bacteries)
        {
            button.OnClickAsObservable()
                .Subscribe(_ => OnClick(button.GetInstanceID()))
                .AddTo(disposables);
        }

        // A dirt spot reacts only when the selected object reported with the pointer event is the
        // toothbrush. The brush turns its raycastTarget off when its drag begins, so the spot
        // under the pointer, not the brush, receives the enter event.
        foreach (var dirty in dirties)
        {
            dirty.OnPointerEnterAsObservable()
                .Subscribe(data =>
                {
                    if (data.selectedObject == toothBrushButton.gameObject)
                    {
                        OnPointerEnter(dirty.GetInstanceID());
                    }
                }).AddTo(disposables);
        }

        //---------------------------------------------------
        pan.OnTriggerEnter2DAsObservable()
            .Subscribe(data =>
            {
                if (data.gameObject.tag == "Kettle")
                {
                    OnTriggerEnter2D(kettle.GetComponent<BoxCollider2D>());
                }
                else if (data.gameObject.tag == "Sugar")
                {
                    OnTriggerEnter2D(sugarCube.GetComponent<BoxCollider2D>());
                }
                else if (data.gameObject.tag == "Jam")
                {
                    OnTriggerEnter2D(jam.GetComponent<BoxCollider2D>());
                }
                else if (data.gameObject.tag == "Scoop")
                {
                    OnTriggerEnter2D(scoop.GetComponent<BoxCollider2D>());
                }
            }).AddTo(disposables);
        //---------------------------------------------------
        form.OnTriggerEnter2DAsObservable()
            .Subscribe(data =>
            {
                if (data.gameObject.tag == "Pan")
                {
                    OnTriggerEnter2D(pan.GetComponent<BoxCollider2D>());
                }
            }).AddTo(disposables);

        // Pointer-enter on the form handles two kinds of drop: a stick from the cup and a mold
        // button dragged out of the scroll list.
        form.OnPointerEnterAsObservable()
            .Subscribe(data =>
            {
                if (data.selectedObject == sticksButton.gameObject)
                {
                    OnPointerEnter(sticksButton.GetInstanceID());
                }
                foreach (var button in lollipopButtons)
                {
                    if (data.selectedObject == button.gameObject)
                    {
                        OnPointerEnter(button.GetInstanceID());
                    }
                }
            }).AddTo(disposables);

        //---------------------------------------------------
        formInTheFridge.OnPointerEnterAsObservable()
            .Subscribe(data =>
            {
                if (data.selectedObject == form.gameObject)
                {
                    OnPointerEnter(form.GetInstanceID());
                }
            }).AddTo(disposables);

        // The table reacts to the frozen form; its raycastTarget is turned on at the end of
        // FormToTheFridge.
        tableTrigger.OnPointerEnterAsObservable()
            .Subscribe(data =>
            {
                if (data.selectedObject == formInTheFridge.gameObject)
                {
                    OnPointerEnter(formInTheFridge.GetInstanceID());
                }
            }).AddTo(disposables);

        //---------------------------------------------------
        MarieEatingTrigger.OnPointerEnterAsObservable()
            .Subscribe(data =>
            {
                foreach (var button in circle)
                {
                    if (data.selectedObject == button.gameObject)
                    {
                        OnPointerEnter(button.GetInstanceID());
                    }
                }
                foreach (var button in chicken)
                {
                    if (data.selectedObject == button.gameObject)
                    {
                        OnPointerEnter(button.GetInstanceID());
                    }
                }
                foreach (var button in fir)
                {
                    if (data.selectedObject == button.gameObject)
                    {
                        OnPointerEnter(button.GetInstanceID());
                    }
                }
                foreach (var button in heart)
                {
                    if (data.selectedObject == button.gameObject)
                    {
                        OnPointerEnter(button.GetInstanceID());
                    }
                }
                foreach (var button in star)
                {
                    if (data.selectedObject == button.gameObject)
                    {
                        OnPointerEnter(button.GetInstanceID());
                    }
                }
            }).AddTo(disposables);

        // A second subscription on the same trigger catches the toothbrush, whose drop ends the
        // feeding stage.
        MarieEatingTrigger.OnPointerEnterAsObservable()
            .Subscribe(data =>
            {
                if (data.selectedObject == toothBrushButton.gameObject)
                {
                    OnPointerEnter(toothBrushButton.GetInstanceID());
                }
            }).AddTo(disposables);
        //---------------------------------------------------
    }

    void OnDisable()
    {
        // Ends every subscription in the container, including those added when a stage started.
        disposables.Dispose();
    }

    /// <summary>
    /// Only stores the stage; nothing is shown until CallShowStage runs.
    /// </summary>
    public void SetCurrentStage(LollipopsStage stage)
    {
        currentStage = stage;
    }

    public void SetPrevStage(LollipopsStage stage)
    {
        prevStage = stage;
    }

    /// <summary>
    /// Public entry that runs ShowStage for whatever currentStage holds at the moment of the call.
    /// </summary>
    public void CallShowStage()
    {
        ShowStage();
    }

    public void CallHideStage()
    {
        HideStage();
    }

    /// <summary>
    /// Starts the set-up for currentStage. Most cases start a coroutine that ends by publishing
    /// EVENT_STAGE_FINISHED; SyrupDone, SweetsRemoveFromTeeth and DirtiesRemoveFromTeeth set
    /// nothing up here.
    /// </summary>
    private void ShowStage()
    {
        switch (currentStage)
        {
            case LollipopsStage.MarieAppearance:
                StartCoroutine(MarieHello());
                break;
            case LollipopsStage.IngredientsAppearance:
                StartCoroutine(IngredientsAppearance());
                break;
            case LollipopsStage.SyrupDone:
                break;
            case LollipopsStage.ShapeChoosing:
                // Both slide over 1 s, the same second that ShapeChoosingCoroutine waits before
                // bringing in the mold panel.
                backGround.GetComponent<RectTransform>().DOAnchorPosX(850, 1f).SetEase(Ease.Linear);
                gamePanel.GetComponent<RectTransform>().DOAnchorPosX(1706, 1f).SetEase(Ease.Linear);                
                StartCoroutine(ShapeChoosingCoroutine());
                break;
            case LollipopsStage.SpillingStage:
                // A zero duration places the arrow at once.
                tipArrowPosition.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-500, -250), 0);
                StartCoroutine(PanAppearance());
                break;
            case LollipopsStage.StickingStage:
                MusicManager.Instance.PlaySound("ItemIn");
                sticksButton.gameObject.SetActive(true);
                // The stick cup slides in, and animating is cleared so the stick can be dragged
                // straight away.
                sticksButton.GetComponent<RectTransform>().DOAnchorPosX(-1000, 0.5f).SetEase(Ease.OutBack);
                animating = false;
                break;
            case LollipopsStage.Freezing:
                // Opening the fridge sets fridgeDoorOpened, which OnPointerEnter needs before it
                // accepts the form. The form's drag subscriptions are added only here, so before
                // this stage the form is a drop target that cannot be dragged; FormToTheFridge
                // later disables the trigger components these calls add.
                fridgeClosedDoor.SetActive(false);                
                MusicManager.Instance.PlaySound("Lollipops_Fridge_OpenClose");
                fridgeDoorOpened = true;
                form.OnBeginDragAsObservable()
                    .Subscribe(_ => OnBeginDrag(form.GetInstanceID()))
                    .AddTo(disposables);

                form.OnDragAsObservable()
                    .Subscribe(_ => OnDrag(form.GetInstanceID()))
                    .AddTo(disposables);

                form.OnEndDragAsObservable()
                    .Subscribe(_ => OnEndDrag(form.GetInstanceID()))
                    .AddTo(disposables);
                break;
            case LollipopsStage.MarieEating:
                StartCoroutine(BeforeMarieEating());
                break;
            case LollipopsStage.TeethBrushing:
                StartCoroutine(TeethBrushAppearance());
                break;
            case LollipopsStage.SweetsRemoveFromTeeth:
                break;
            case LollipopsStage.DirtiesRemoveFromTeeth:
                break;
        }
    }

    /// <summary>
    /// Every case is empty, so the call only reads prevStage.
    /// </summary>
    private void HideStage()
    {
        switch (prevStage)
        {
            case LollipopsStage.MarieAppearance:
                break;
            case LollipopsStage.IngredientsAppearance:
                break;
            case LollipopsStage.SyrupDone:
                break;
            case LollipopsStage.ShapeChoosing:
                break;
            case LollipopsStage.SpillingStage:
                break;
            case LollipopsStage.StickingStage:
                break;
            case LollipopsStage.Freezing:
                break;
            case LollipopsStage.MarieEating:
                break;
            case LollipopsStage.TeethBrushing:
                break;
            case LollipopsStage.SweetsRemoveFromTeeth:
                break;
            case LollipopsStage.DirtiesRemoveFromTeeth:
                break;
        }
    }
    
    /// <summary>
    /// Shows Marie with a speech bubble, both for the opening greeting and for the Freezing praise.
    /// The bubble and the text are set to alpha 0 first so their fades always start from
    /// transparent, and after 3.6 s HideMarie takes her away.
    /// </summary>
    private IEnumerator MarieHello()
    {
        Marie.SetActive(true);
        MarieSpeech.SetActive(true);
        yield return new WaitForSeconds(1f);
        // OutBack with overshoot 0.8 lets Marie pass her mark slightly before settling at x -1000;
        // the coroutine waits until the tween is killed, which DOTween does on completion by
        // default.
        Tween moveMarie = Marie.GetComponent<RectTransform>().DOAnchorPosX(-1000, 1).SetEase(Ease.OutBack, 0.8f, 1f);
        yield return moveMarie.WaitForKill();
        // Her Spine animation runs only while she is on screen; HideMarie freezes it again.
        Marie.GetComponent<SkeletonGraphic>().freeze = false;
        Color col = MarieSpeech.GetComponent<Image>().color;
        col.a = 0;
        MarieSpeech.GetComponent<Image>().color = col;
        Tween fadeSpeechImage = MarieSpeech.GetComponent<Image>().DOFade(1, 0.5f);
        yield return fadeSpeechImage.WaitForKill();
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Voice_Aha"));
        if (currentStage == LollipopsStage.MarieAppearance)
        {
            // The Text's GameObject name is changed to a key string right before the Text is
            // published with EVENT_LOCALIZE_TEXT; for any other stage the name is left as it was.
            MarieSpeechText.gameObject.name = "LetsMakeLollipops";
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_TEXT, MarieSpeechText));
        }
        else if (currentStage == LollipopsStage.Freezing)
        {
            MarieSpeechText.gameObject.name = "GoodJob";
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_TEXT, MarieSpeechText));
        }
        col = MarieSpeechText.color;
        col.a = 0;
        MarieSpeechText.color = col;
        MarieSpeechText.DOFade(1, 0.3f);
        // With the 0.3 s text fade running alongside, the text stays fully shown for about 3.3 s.
        yield return new WaitForSeconds(3.6f);
        HideMarie();
    }

    /// <summary>
    /// The bubble fades over 0.5 s, and only in its OnComplete does Marie slide out. She and the
    /// bubble are deactivated in the slide's own OnComplete, so nothing vanishes before it has left
    /// the screen.
    /// </summary>
    private void HideMarie()
    {
        if (prevStage == LollipopsStage.None)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, LollipopsStage.MarieAppearance));
        }
        Marie.GetComponent<SkeletonGraphic>().freeze = true;
        MarieSpeechText.DOFade(0, 0.3f);
        MarieSpeech.GetComponent<Image>().DOFade(0, 0.5f).OnComplete((() =>
        {
            Marie.GetComponent<RectTransform>().DOAnchorPosX(1500, 0.5f).SetEase(Ease.InBack, 0.8f, 2f).OnComplete(() =>
            {
                MarieSpeech.SetActive(false);
                Marie.SetActive(false);
            });
        }));
    }

    /// <summary>
    /// Starts an endless twinkle on the children of objSparkling. GetComponentInChildren checks the
    /// object itself first and so returns objSparkling's own RectTransform, and enumerating a
    /// Transform yields its direct children, so the loop runs once per direct child.
    /// </summary>
    private IEnumerator Sparkling()
    {
        objSparkling.SetActive(true);
        foreach (RectTransform rt in objSparkling.GetComponentInChildren<RectTransform>())
        {
            if (rt != objSparkling.GetComponent<RectTransform>())
            {
                // Each child first fades and shrinks to nothing over 0.2 s, so its loop always
                // starts from an invisible sparkle.
                rt.GetComponent<Image>().DOColor(new Color(1,1,1, 0), 0.2f);
                rt.DOScale(new Vector2(0, 0), 0.2f).OnComplete(() =>
                {
                    animSeq = DOTween.Sequence();
                    // Each sparkle grows to a random size between half and three times normal.
                    float scale = Random.Range(0.5f, 3f);
                    // angle is the Z rotation, a random value from 0 to 360
                    // degrees.
                    float angle = Random.Range(0f, 360f);
                    // A pause of 1 to 2 s is prepended to the sequence, and since loops replay the
                    // whole sequence it repeats every cycle. With a delay of 1.5 a cycle lasts 2.5
                    // s: 1.5 s idle, 0.5 s growing and 0.5 s shrinking.
                    float spawnDelay = Random.Range(1f, 2f);
                    animSeq.Append(rt.DOScale(new Vector2(scale, scale), 0.5f));
                    animSeq.Join(rt.DORotate(new Vector3(0, 0, angle), 0.5f, RotateMode.Fast));
                    animSeq.Join(rt.GetComponent<Image>().DOColor(new Color(1,1,1, 1), 0.5f));
                    animSeq.Append(rt.DOScale(new Vector2(0, 0), 0.5f));
                    animSeq.Join(rt.DORotate(new Vector3(0, 0, 0), 0.5f, RotateMode.Fast));
                    animSeq.Join(rt.GetComponent<Image>().DOColor(new Color(1,1,1, 0), 0.5f));
                    animSeq.PrependInterval(spawnDelay);
                    // -1 loops forever; no code in this class kills these sequences.
                    animSeq.Play().SetLoops(-1);
                    animSeq.OnPlay((() =>
                    {
                        objSparkling.SetActive(true);
                    }));
                });
            }
        }
        // Callers start this coroutine without waiting on it, so the final one-second wait delays
        // nothing.
        yield return new WaitForSeconds(1);
    }

    /// <summary>
    /// Dispatches every click by instance ID. The blocks are separate statements, not one chain, so
    /// each is checked in turn.
    /// </summary>
    private void OnClick(int instanceID)
    {
        // Home and done both play the click sound and load the "Menu" scene.
        if (instanceID == homeButton.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOAD_SCENE, "Menu"));
        }
        else if (instanceID == doneButton.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOAD_SCENE, "Menu"));
        }

        // Tapping a bacterium hides it, plays the star burst at its spot and counts it off.
        foreach (var b in bacteries)
        {
            if (instanceID == b.GetInstanceID())
            {
                bacteriesCrushed = true;
                starParticle.transform.position = b.transform.position;
                b.gameObject.SetActive(false);
                bacteriesAmount--;
                starParticle.Play();
                MusicManager.Instance.PlaySound("Sparkle");
                
                // The last bacterium hands the brush back: it slides in and takes raycasts again,
                // the sweets stage is published as finished, and the dirt hint is shown.
                if (bacteriesAmount <= 0)
                {
                    animating = false;
                    toothBrushButton.GetComponent<RectTransform>().DOAnchorPosX(-1000, 0.5f).SetEase(Ease.OutBack);
                    toothBrushButton.GetComponent<Image>().raycastTarget = true;
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, LollipopsStage.SweetsRemoveFromTeeth));
                    // animating was just cleared above, so only dragging can hold the hint back
                    // here.
                    if (!animating && !dragging)
                    {
                        tipHand[11].SetActive(true);
                    }
                }
            }
        }
        
        foreach (var l in lollipopButtons)
        {
            if (instanceID == l.GetInstanceID())
            {
                // Find returns null when the child is missing, hence the check before reading
                // activeSelf; a shown ad or lock badge makes the tap do nothing.
                if (l.transform.Find("imgAd") != null)
                {
                    if (l.transform.Find("imgAd").gameObject.activeSelf)
                    {
                        return;
                    }
                }
                if (l.transform.Find("imgLock") != null)
                {
                    if (l.transform.Find("imgLock").gameObject.activeSelf)
                    {
                        return;
                    }
                }
                // A tap picks the mold directly through LollipopTapped; dragging the same button
                // onto the form goes through LollipopChooseCoroutine instead.
                TipsOff();
                StartCoroutine(LollipopTapped(l));
            }
        }

        // The help button shows the current stage's hint only while no animation or drag is
        // running and, where a flag exists, the step is not done yet; stages without a case here
        // get none.
        if (instanceID == helpButton.GetInstanceID())
        {
            switch (currentStage)
            {
                case LollipopsStage.MarieAppearance:
                    break;
                case LollipopsStage.IngredientsAppearance:
                    if (!animating && !dragging)
                    {
                        // NextTipHand points at the first ingredient still present.
                        NextTipHand();
                    }
                    break;
                case LollipopsStage.SyrupDone:
                    break;
                case LollipopsStage.ShapeChoosing:
                    break;
                case LollipopsStage.SpillingStage:
                    if (!animating && !dragging)
                    {
                        tipHand[5].SetActive(true);
                    }
                    break;
                case LollipopsStage.StickingStage:
                    if (!animating && !dragging && !sticksDone)
                    {
                        tipHand[6].SetActive(true);
                    }
                    break;
                case LollipopsStage.Freezing:
                    if (!animating && !dragging && !formIsFreezing)
                    {
                        tipHand[7].SetActive(true);
                    }
                    break;
                case LollipopsStage.MarieEating:
                    break;
                case LollipopsStage.TeethBrushing:
                    break;
                case LollipopsStage.SweetsRemoveFromTeeth:
                    if (!animating && !dragging && !bacteriesCrushed)
                    {
                        tipHand[10].SetActive(true);
                    }
                    break;
                case LollipopsStage.DirtiesRemoveFromTeeth:
                    if (!animating && !dragging && dirtiesAmount > 0)
                    {
                        tipHand[11].SetActive(true);                        
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Handles drops: it is called with the dragged item's ID when the pointer carrying it enters a
    /// target. Each branch checks animating and currentGameObject, so an enter during an animation
    /// or from a finished drag is ignored.
    /// </summary>
    private void OnPointerEnter(int instanceID)
    {
        if (instanceID == sticksButton.GetInstanceID())
        {
            // StickToTheForm performs its own animating and currentGameObject checks.
            StartCoroutine(StickToTheForm(instanceID));
        }
        else if (instanceID == form.GetInstanceID())
        {
            if (!animating && currentGameObject == form)
            {
                // Before the door is open the drop is ignored and the form goes back when the drag
                // ends.
                if (fridgeDoorOpened)
                {
                    formIsFreezing = true;
                    StartCoroutine(FormToTheFridge());
                    // The arrow is moved for the next step, from the fridge to the table.
                    tipArrowPosition.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-550, -500), 0);
                }
            }
        }
        else if (instanceID == formInTheFridge.GetInstanceID())
        {
            if (!animating && currentGameObject == formInTheFridge)
            {
                // The arrow is hidden by an instant fade, not by deactivation.
                tipArrow.GetComponent<Image>().DOFade(0, 0);
                formOnTheTable = true;
                animating = true;
                currentGameObject = null;
                // animating is set and currentGameObject cleared before the jump, so the drag end
                // that follows does not send the form back into the fridge. The form lands on the
                // table at (-2300, -625) with one hop 100 units high.
                form.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-2300, -625), 100, 1, 0.5f).SetEase(bounce);
                StartCoroutine(Sparkling());
                bigParticle.GetComponent<RectTransform>().DOAnchorPosX(-600, 0);
                bigParticle.Play();
                MusicManager.Instance.PlaySound("CleanSparkle");
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, LollipopsStage.Freezing));
            }
        }
        
        // Dropping an edible lollipop on Marie starts the eating coroutine for its mold, which
        // checks the same conditions again.
        foreach (var c in circle)
        {
            if (instanceID == c.GetInstanceID())
            {
                if (!animating && currentGameObject == c)
                {
                    StartCoroutine(MarieCircleEatingCoroutine(instanceID));
                }
            }
        }
        foreach (var c in chicken)
        {
            if (instanceID == c.GetInstanceID())
            {
                if (!animating && currentGameObject == c)
                {
                    StartCoroutine(MarieChickenEatingCoroutine(instanceID));
                }
            }
        }
        foreach (var c in fir)
        {
            if (instanceID == c.GetInstanceID())
            {
                if (!animating && currentGameObject == c)
                {
                    StartCoroutine(MarieFirEatingCoroutine(instanceID));
                }
            }
        }
        foreach (var c in heart)
        {
            if (instanceID == c.GetInstanceID())
            {
                if (!animating && currentGameObject == c)
                {
                    StartCoroutine(MarieHeartEatingCoroutine(instanceID));
                }
            }
        }
        foreach (var c in star)
        {
            if (instanceID == c.GetInstanceID())
            {
                if (!animating && currentGameObject == c)
                {
                    StartCoroutine(MarieStarEatingCoroutine(instanceID));
                }
            }
        }

        foreach (var b in lollipopButtons)
        {
            if (instanceID == b.GetInstanceID())
            {
                // ScrollRectEx.itemHeld must be true, so a mold button passing over the form while
                // it is not held is ignored.
                if (!animating && ScrollRectEx.itemHeld)
                {
                    if (b.transform.Find("imgAd") != null)
                    {
                        if (b.transform.Find("imgAd").gameObject.activeSelf)
                        {
                            return;
                        }
                    }
                    if (b.transform.Find("imgLock") != null)
                    {
                        if (b.transform.Find("imgLock").gameObject.activeSelf)
                        {
                            return;
                        }
                    }
                    StartCoroutine(LollipopChooseCoroutine(b));
                }
            }
        }

        // Dropping the held toothbrush on Marie ends the feeding stage, and the brush's tilt is
        // reset at once.
        if (instanceID == toothBrushButton.GetInstanceID())
        {
            if (!animating && currentGameObject == toothBrushButton && toothBrushPicked)
            {
                animating = true;
                currentGameObject = null;
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, LollipopsStage.MarieEating));
                toothBrushButton.transform.DOLocalRotate(new Vector3(0, 0, 0), 0);
            }
        }

        foreach (var d in dirties)
        {
            // Each enter of the held brush on a spot takes 0.1 off its alpha. From alpha 1 it
            // takes about ten passes before the alpha is below 0.1 and the spot is hidden, counted
            // off and marked with a star burst.
            if (instanceID == d.GetInstanceID() && toothBrushPicked)
            {
                Color col = d.GetComponent<Image>().color;
                col.a -= 0.1f;
                d.GetComponent<Image>().color = col;
                if (col.a < 0.1f)
                {
                    d.gameObject.SetActive(false);
                    dirtiesAmount--;
                    starParticle.transform.position = d.transform.position;
                    starParticle.Play();
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
                    // The continuous brushing sound stops each time a spot disappears.
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, null));
                }

                // The check sits inside the spot loop, so it runs on a scrub pass, and the pass
                // that clears the last spot ends the game.
                if (dirtiesAmount <= 0)
                {
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, null));
                    animating = true;
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, LollipopsStage.TeethBrushing));
                    // Sparkle children 1 to 11 are placed around Marie's mouth before being shown,
                    // so objSparkling needs at least twelve children.
                    objSparkling.transform.GetChild(1).GetComponent<RectTransform>().DOAnchorPos(new Vector2(-63, 468), 0);
                    objSparkling.transform.GetChild(2).GetComponent<RectTransform>().DOAnchorPos(new Vector2(105, 377), 0);
                    objSparkling.transform.GetChild(3).GetComponent<RectTransform>().DOAnchorPos(new Vector2(116, 500), 0);
                    objSparkling.transform.GetChild(4).GetComponent<RectTransform>().DOAnchorPos(new Vector2(407, -671), 0);
                    objSparkling.transform.GetChild(5).GetComponent<RectTransform>().DOAnchorPos(new Vector2(-335, -670), 0);
                    objSparkling.transform.GetChild(6).GetComponent<RectTransform>().DOAnchorPos(new Vector2(-184, -606), 0);
                    objSparkling.transform.GetChild(7).GetComponent<RectTransform>().DOAnchorPos(new Vector2(-67, -637), 0);
                    objSparkling.transform.GetChild(8).GetComponent<RectTransform>().DOAnchorPos(new Vector2(105, -619), 0);
                    objSparkling.transform.GetChild(9).GetComponent<RectTransform>().DOAnchorPos(new Vector2(302, -612), 0);
                    objSparkling.transform.GetChild(10).GetComponent<RectTransform>().DOAnchorPos(new Vector2(243, -584), 0);
                    objSparkling.transform.GetChild(11).GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -566), 0);
                    objSparkling.SetActive(true);
                    // Two stage-finished messages go out back to back, TeethBrushing and then
                    // DirtiesRemoveFromTeeth.
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, LollipopsStage.DirtiesRemoveFromTeeth));
                    StartCoroutine(EndingScene());
                }
            }
        }
    }

    /// <summary>
    /// Every call hides the hint hands and sets dragging, even while animating. The branch for the
    /// item records startPos, sets currentGameObject and moves the item last among its siblings so
    /// it draws on top. Items that must hit a trigger get their BoxCollider2D switched on for the
    /// drag, and dragged images stop taking raycasts so pointer-enter events reach the target
    /// underneath.
    /// </summary>
    private void OnBeginDrag(int instanceID)
    {
        TipsOff();
        dragging = true;
        if (!animating)
        {
            tipArrow.SetActive(true);
        }
        if (instanceID == pan.GetInstanceID() && !animating)
        {
            // The pan grows to 1.8 while dragged and settles at 1.7 when it returns.
            pan.transform.DOScale(new Vector3(1.8f, 1.8f, 1f), 0.5f);
            startPos = pan.transform.position;
            currentGameObject = pan;
            panShadow.SetActive(false);
            pan.transform.SetAsLastSibling();
            pan.GetComponent<BoxCollider2D>().enabled = true;
            pan.GetComponent<Image>().raycastTarget = false;
        }
        else if (instanceID == kettle.GetInstanceID() && !animating)
        {
            // The negative X scale keeps the kettle mirrored while it grows; it returns to -1.7.
            kettle.transform.DOScale(new Vector3(-1.8f, 1.8f, 1f), 0.5f);
            startPos = kettle.transform.position;
            currentGameObject = kettle;
            kettleShadow.SetActive(false);
            kettle.transform.SetAsLastSibling();
            kettle.GetComponent<BoxCollider2D>().enabled = true;
            kettle.GetComponent<Image>().raycastTarget = false;
        }
        else if (instanceID == sugar.GetInstanceID() && !animating)
        {
            // The sugar button stays in place; the separate sugarCube is shown and dragged
            // instead.
            startPos = sugarCube.transform.position;
            currentGameObject = sugar;
            sugarCube.SetActive(true);
            sugarCube.transform.SetAsLastSibling();
            sugarCube.GetComponent<BoxCollider2D>().enabled = true;
        }
        else if (instanceID == jam.GetInstanceID() && !animating)
        {
            jam.transform.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.5f);
            startPos = jam.transform.position;
            currentGameObject = jam;
            jamShadow.SetActive(false);
            jam.transform.SetAsLastSibling();
            jam.GetComponent<BoxCollider2D>().enabled = true;
            jam.GetComponent<Image>().raycastTarget = false;
        }
        else if (instanceID == scoop.GetInstanceID() && !animating)
        {
            startPos = scoop.transform.position;
            currentGameObject = scoop;
            scoop.transform.SetAsLastSibling();
            scoop.GetComponent<BoxCollider2D>().enabled = true;
        }
        else if (instanceID == sticksButton.GetInstanceID() && !animating)
        {
            // The stick cup stays; stickInCup is the copy that follows the pointer.
            startPos = stickInCup.transform.position;
            currentGameObject = sticksButton;
            stickInCup.transform.SetAsLastSibling();
            stickInCup.SetActive(true);
            stickInCup.GetComponent<Image>().raycastTarget = false;
        }
        else if (instanceID == form.GetInstanceID() && !animating)
        {
            startPos = form.transform.position;
            currentGameObject = form;
            form.transform.SetAsLastSibling();
            form.GetComponent<Image>().raycastTarget = false;
        }
        else if (instanceID == formInTheFridge.GetInstanceID() && !animating)
        {
            // The fridge image is hidden and the real form is shown at 0.8 scale and dragged,
            // while currentGameObject stays formInTheFridge so OnDrag and the table drop recognise
            // this drag.
            formInTheFridge.GetComponent<Image>().enabled = false;
            form.gameObject.SetActive(true);
            form.transform.DOScale(new Vector3(0.8f, 0.8f, 1f), 0.5f);
            startPos = form.transform.position;
            currentGameObject = formInTheFridge;
            form.transform.SetAsLastSibling();
        }

        // Edible lollipops only need raycasts off and a sibling move; Marie's trigger reacts to
        // them by pointer-enter.
        foreach (var c in circle)
        {
            if (instanceID == c.GetInstanceID() && !animating)
            {
                c.GetComponent<Image>().raycastTarget = false;
                startPos = c.transform.position;
                currentGameObject = c;
                c.transform.SetAsLastSibling();
            }
        }
        
        foreach (var c in chicken)
        {
            if (instanceID == c.GetInstanceID() && !animating)
            {
                c.GetComponent<Image>().raycastTarget = false;
                startPos = c.transform.position;
                currentGameObject = c;
                c.transform.SetAsLastSibling();
            }
        }

        foreach (var c in fir)
        {
            if (instanceID == c.GetInstanceID() && !animating)
            {
                c.GetComponent<Image>().raycastTarget = false;
                startPos = c.transform.position;
                currentGameObject = c;
                c.transform.SetAsLastSibling();
            }
        }
        
        foreach (var c in heart)
        {
            if (instanceID == c.GetInstanceID() && !animating)
            {
                c.GetComponent<Image>().raycastTarget = false;
                startPos = c.transform.position;
                currentGameObject = c;
                c.transform.SetAsLastSibling();
            }
        }
        
        foreach (var c in star)
        {
            if (instanceID == c.GetInstanceID() && !animating)
            {
                c.GetComponent<Image>().raycastTarget = false;
                startPos = c.transform.position;
                currentGameObject = c;
                c.transform.SetAsLastSibling();
            }
        }

        if (instanceID == toothBrushButton.GetInstanceID() && !animating)
        {
            toothBrushPicked = true;
            toothBrushButton.GetComponent<Image>().raycastTarget = false;
            startPos = toothBrushButton.transform.position;
            currentGameObject = toothBrushButton;
            toothBrushButton.transform.SetAsLastSibling();
            // The brush tilts to -75 degrees while held, and the continuous brushing sound starts
            // only in the dirt stage.
            toothBrushButton.transform.DOLocalRotate(new Vector3(0f, 0, -75), 0.3f);
            if (currentStage == LollipopsStage.DirtiesRemoveFromTeeth)
            {
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_CONT_SOUND, "Lollipops_Tooth_Brushing"));
            }
        }
    }

    /// <summary>
    /// Moves the dragged item under the pointer on every drag event. Each branch turns the mouse
    /// position plus a pixel offset into a world point in front of Camera.main; with the pointer at
    /// (600, 400) the kettle goes to the world point for screen (550, 475). The offsets keep the
    /// item above and to one side of the finger.
    /// </summary>
    private void OnDrag(int instanceID)
    {
        if (instanceID == pan.GetInstanceID() && !animating && currentGameObject == pan)
        {
            Vector3 screenPos = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75,
                Input.mousePosition.z);
            // Input.mousePosition has z 0, so z is replaced by the distance from the camera at
            // which the point is placed.
            screenPos.z = 100;
            pan.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
        }
        else if (instanceID == kettle.GetInstanceID() && !animating && currentGameObject == kettle)
        {
            Vector3 screenPos = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75,
                Input.mousePosition.z);
            screenPos.z = 100;
            kettle.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
        }
        else if (instanceID == sugar.GetInstanceID() && !animating && currentGameObject == sugar)
        {
            Vector3 screenPos = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75,
                Input.mousePosition.z);
            screenPos.z = 100;
            sugarCube.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
        }
        else if (instanceID == jam.GetInstanceID() && !animating && currentGameObject == jam)
        {
            // The jam is offset to the right by 50 pixels instead of to the left.
            Vector3 screenPos = new Vector3(Input.mousePosition.x + 50, Input.mousePosition.y + 75,
                Input.mousePosition.z);
            screenPos.z = 100;
            jam.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
        }
        else if (instanceID == scoop.GetInstanceID() && !animating && currentGameObject == scoop)
        {
            Vector3 screenPos = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75,
                Input.mousePosition.z);
            screenPos.z = 100;
            scoop.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
        }
        else if (instanceID == sticksButton.GetInstanceID() && !animating && currentGameObject == sticksButton)
        {
            Vector3 screenPos = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75,
                Input.mousePosition.z);
            screenPos.z = 100;
            stickInCup.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
        }
        else if (instanceID == form.GetInstanceID() && !animating && currentGameObject == form)
        {
            // The form and the edible lollipops are offset only upward, by 50 pixels.
            Vector3 screenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y + 50, Input.mousePosition.z);
            screenPos.z = 100;
            form.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
        }
        else if (instanceID == formInTheFridge.GetInstanceID() && !animating && currentGameObject == formInTheFridge)
        {
            Vector3 screenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y + 50, Input.mousePosition.z);
            screenPos.z = 100;
            // While the drag comes from the fridge, form is the object moved even though the ID is
            // formInTheFridge's.
            form.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
        }

        foreach (var c in circle)
        {
            if (instanceID == c.GetInstanceID() && !animating && currentGameObject == c)
            {
                Vector3 screenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y + 50, Input.mousePosition.z);
                screenPos.z = 100;
                c.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
            }
        }
        
        foreach (var c in chicken)
        {
            if (instanceID == c.GetInstanceID() && !animating && currentGameObject == c)
            {
                Vector3 screenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y + 50, Input.mousePosition.z);
                screenPos.z = 100;
                c.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
            }
        }
        
        foreach (var c in fir)
        {
            if (instanceID == c.GetInstanceID() && !animating && currentGameObject == c)
            {
                Vector3 screenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y + 50, Input.mousePosition.z);
                screenPos.z = 100;
                c.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
            }
        }
        
        foreach (var c in heart)
        {
            if (instanceID == c.GetInstanceID() && !animating && currentGameObject == c)
            {
                Vector3 screenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y + 50, Input.mousePosition.z);
                screenPos.z = 100;
                c.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
            }
        }
        
        foreach (var c in star)
        {
            if (instanceID == c.GetInstanceID() && !animating && currentGameObject == c)
            {
                Vector3 screenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y + 50, Input.mousePosition.z);
                screenPos.z = 100;
                c.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
            }
        }

        if (instanceID == toothBrushButton.GetInstanceID() && !animating && currentGameObject == toothBrushButton)
        {
            // The toothbrush follows the pointer with no offset.
            Vector3 screenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
            screenPos.z = 100;
            toothBrushButton.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
        }
    }

    /// <summary>
    /// Clears the arrow and dragging, then lets DragEndCoroutine return the item. After an accepted
    /// drop none of its branches match, because the accepting handler already set animating and
    /// cleared currentGameObject.
    /// </summary>
    private void OnEndDrag(int instanceID)
    {
        tipArrow.SetActive(false);
        dragging = false;
        StartCoroutine(DragEndCoroutine(instanceID));
    }

    /// <summary>
    /// Dispatches a contact by the collider's tag. The callers in OnEnable pass this scene's own
    /// colliders, so the tags on kettle, jam, sugarCube, scoop and pan must match these strings.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D item)
    {
        if (item.tag == "Kettle")
        {
            StartCoroutine(KettleCoroutine());
        }
        else if (item.tag == "Jam")
        {
            StartCoroutine(JamCoroutine());
        }
        else if (item.tag == "Sugar")
        {
            StartCoroutine(SugarCoroutine());
        }
        else if (item.tag == "Scoop")
        {
            StartCoroutine(ScoopCoroutine());
        }
        else if (item.tag == "Pan")
        {
            // pourCount counts pours from the pan into the form, and its value selects the pan position
            // and the cavity filled in PanCoroutine.
            pourCount++;
            StartCoroutine(PanCoroutine());
        }
    }

    /// <summary>
    /// Sends a dropped item back to startPos when no target accepted it, then restores what
    /// OnBeginDrag turned off: colliders, raycast targets and shadows. Most branches wait for the
    /// return tween to be killed before re-enabling input, and several then show the hint for the
    /// same step again.
    /// </summary>
    private IEnumerator DragEndCoroutine(int instanceID)
    {
        if (instanceID == pan.GetInstanceID() && !animating && currentGameObject == pan)
        {
            pan.transform.DOScale(new Vector3(1.7f, 1.7f, 1f), 0.5f);
            // The collider goes off before the return so the pan cannot start a pour on its way
            // back.
            pan.GetComponent<BoxCollider2D>().enabled = false;
            Tween moveBack = pan.transform.DOMove(startPos, 0.5f).SetEase(bounce);
            yield return moveBack.WaitForKill();
            pan.GetComponent<Image>().raycastTarget = true;
            panShadow.SetActive(true);
        }
        else if (instanceID == kettle.GetInstanceID() && !animating && currentGameObject == kettle)
        {
            kettle.transform.DOScale(new Vector3(-1.7f, 1.7f, 1f), 0.5f);
            kettle.GetComponent<BoxCollider2D>().enabled = false;
            Tween moveBack = kettle.transform.DOMove(startPos, 0.5f).SetEase(bounce);
            yield return moveBack.WaitForKill();
            kettleShadow.SetActive(true);
            kettle.GetComponent<Image>().raycastTarget = true;
            NextTipHand();
        }
        else if (instanceID == sugar.GetInstanceID() && !animating && currentGameObject == sugar)
        {
            sugarCube.GetComponent<BoxCollider2D>().enabled = false;
            // The sugar cube returns without the bounce ease and is hidden; the sugar sound plays
            // even though nothing was added.
            Tween moveBack = sugarCube.transform.DOMove(startPos, 0.5f);
            MusicManager.Instance.PlaySound("sugar");
            yield return moveBack.WaitForKill();
            sugarCube.SetActive(false);
            NextTipHand();
        }
        else if (instanceID == jam.GetInstanceID() && !animating && currentGameObject == jam)
        {
            jam.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f);
            jam.GetComponent<BoxCollider2D>().enabled = false;
            Tween moveBack = jam.transform.DOMove(startPos, 0.5f).SetEase(bounce);
            yield return moveBack.WaitForKill();
            jamShadow.SetActive(true);
            jam.GetComponent<Image>().raycastTarget = true;
            NextTipHand();
        }
        else if (instanceID == scoop.GetInstanceID() && !animating && currentGameObject == scoop)
        {
            scoop.GetComponent<BoxCollider2D>().enabled = false;
            // This return tween is not awaited; the fixed 0.5 s wait matches its duration.
            scoop.transform.DOMove(startPos, 0.5f);
            yield return new WaitForSeconds(0.5f);
            if (!animating && !dragging)
            {
                tipHand[3].SetActive(true);
            }
        }
        else if (instanceID == sticksButton.GetInstanceID() && !animating && currentGameObject == sticksButton)
        {
            Tween moveBack = stickInCup.transform.DOJump(startPos, 200, 1, 0.5f);
            yield return moveBack.WaitForKill();
            stickInCup.SetActive(false);
            stickInCup.GetComponent<Image>().raycastTarget = true;
            tipHand[6].SetActive(true);
        }
        else if (instanceID == form.GetInstanceID() && !animating && currentGameObject == form)
        {
            Tween moveBack = form.transform.DOMove(startPos, 0.5f).SetEase(bounce);
            yield return moveBack.WaitForKill();
            form.GetComponent<Image>().raycastTarget = true;
            tipHand[7].SetActive(true);
        }
        else if (instanceID == formInTheFridge.GetInstanceID() && !animating && currentGameObject == formInTheFridge)
        {
            // The form shrinks back to the 0.4 by 0.15 size it has in the fridge, is hidden, and
            // the fridge image reappears.
            Tween moveBack = form.transform.DOMove(startPos, 0.5f);
            form.transform.DOScale(new Vector3(0.4f, 0.15f, 1f), 0.5f);
            yield return moveBack.WaitForKill();
            form.gameObject.SetActive(false);
            formInTheFridge.GetComponent<Image>().enabled = true;
            tipHand[8].SetActive(true);
        }
        
        // The waits sit inside the loops; the coroutine stops there for the matching lollipop and
        // afterwards finishes the remaining loops without a match.
        foreach (var c in circle)
        {
            if (instanceID == c.GetInstanceID() && !animating && currentGameObject == c)
            {
                Tween moveBack = c.transform.DOMove(startPos, 0.5f).SetEase(bounce);
                yield return moveBack.WaitForKill();
                c.GetComponent<Image>().raycastTarget = true;
            }
        }
        
        foreach (var c in chicken)
        {
            if (instanceID == c.GetInstanceID() && !animating && currentGameObject == c)
            {
                Tween moveBack = c.transform.DOMove(startPos, 0.5f).SetEase(bounce);
                yield return moveBack.WaitForKill();
                c.GetComponent<Image>().raycastTarget = true;
            }
        }

        foreach (var c in fir)
        {
            if (instanceID == c.GetInstanceID() && !animating && currentGameObject == c)
            {
                Tween moveBack = c.transform.DOMove(startPos, 0.5f).SetEase(bounce);
                yield return moveBack.WaitForKill();
                c.GetComponent<Image>().raycastTarget = true;
            }
        }

        foreach (var c in heart)
        {
            if (instanceID == c.GetInstanceID() && !animating && currentGameObject == c)
            {
                Tween moveBack = c.transform.DOMove(startPos, 0.5f).SetEase(bounce);
                yield return moveBack.WaitForKill();
                c.GetComponent<Image>().raycastTarget = true;
            }
        }

        foreach (var c in star)
        {
            if (instanceID == c.GetInstanceID() && !animating && currentGameObject == c)
            {
                Tween moveBack = c.transform.DOMove(startPos, 0.5f).SetEase(bounce);
                yield return moveBack.WaitForKill();
                c.GetComponent<Image>().raycastTarget = true;
            }
        }

        if (instanceID == toothBrushButton.GetInstanceID() && !animating && currentGameObject == toothBrushButton)
        {
            // Releasing the brush clears toothBrushPicked, so later spot enters do nothing, and
            // stops the brushing sound.
            toothBrushPicked = false;
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, null));
            Tween moveBack = toothBrushButton.transform.DOMove(startPos, 0.5f).SetEase(bounce);
            toothBrushButton.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.3f);
            yield return moveBack.WaitForKill();
            toothBrushButton.GetComponent<Image>().raycastTarget = true;
            if (currentStage == LollipopsStage.DirtiesRemoveFromTeeth)
            {
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, null));
            }
        }
    }

    /// <summary>
    /// Brings in the pan, kettle, sugar and jam one after another with a sound each, keeping
    /// animating true so nothing can be dragged meanwhile. The lead-in is 0.5 + 0.35 + 0.15 + 0.5 +
    /// 0.5 + 0.5 = 2.5 s before the stage is published as finished.
    /// </summary>
    private IEnumerator IngredientsAppearance()
    {
        animating = true;
        yield return new WaitForSeconds(0.5f);
        MusicManager.Instance.PlaySound("ItemIn");
        pan.GetComponent<RectTransform>().DOAnchorPosY(50, 0.5f).SetEase(bounce);
        yield return new WaitForSeconds(0.35f);
        // The punch squashes the pan as its bounce lands, 0.35 s into the drop.
        pan.transform.DOPunchScale(new Vector2(0.2f, -0.2f), 0.5f, 1, 1f);
        yield return new WaitForSeconds(0.15f);
        MusicManager.Instance.PlaySound("ItemIn");
        kettle.GetComponent<RectTransform>().DOAnchorPosX(-50, 0.5f).SetEase(Ease.OutBack);
        kettleShadow.GetComponent<RectTransform>().DOAnchorPosX(600, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.5f);
        MusicManager.Instance.PlaySound("ItemIn");
        sugar.GetComponent<RectTransform>().DOAnchorPosX(-600, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.5f);
        MusicManager.Instance.PlaySound("ItemIn");
        jam.GetComponent<RectTransform>().DOAnchorPosX(-895, 0.5f).SetEase(Ease.OutBack);
        jamShadow.GetComponent<RectTransform>().DOAnchorPosX(-100, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.5f);
        // PlayerPrefs.GetInt returns 0 for a missing key, so a run with no "LevelLollipops" saved
        // also publishes EVENT_SWITCH_LOCK_SCREEN.
        if (PlayerPrefs.GetInt("LevelLollipops") == 0)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SWITCH_LOCK_SCREEN));
        }

        animating = false;
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, LollipopsStage.IngredientsAppearance));
        // The first ingredient hint appears 3 s later if nothing is moving.
        yield return new WaitForSeconds(3f);
        NextTipHand();
    }

    /// <summary>
    /// Runs when the dragged kettle touches the pan. It claims the scene so the pending drag end
    /// does not send the kettle back, and turns the collider off against a second trigger. The
    /// kettle tilts over the pan, its stream frames play, the water layer rises, and the kettle
    /// returns to startPos, slides out and is destroyed.
    /// </summary>
    private IEnumerator KettleCoroutine()
    {
        tipArrow.SetActive(false);
        animating = true;
        currentGameObject = null;
        kettle.GetComponent<BoxCollider2D>().enabled = false;
        kettle.GetComponent<RectTransform>().DOAnchorPos(new Vector2(380, 735), 0.5f);
        kettle.transform.DOLocalRotate(new Vector3(0, 0, -25), 0.5f);
        yield return new WaitForSeconds(0.5f);
        MusicManager.Instance.PlaySound("pouringWater");
        // Frames 0 to 3 replace one another every animationDelay; frames 3 and 4 are shown
        // together for the final 0.5 s.
        waterFrames[0].SetActive(true);
        yield return new WaitForSeconds(animationDelay);
        waterFrames[1].SetActive(true);
        waterFrames[0].SetActive(false);
        ingredientsInPan[0].gameObject.SetActive(true);
        ingredientsInPan[0].transform.GetComponent<RectTransform>().DOAnchorPosY(40, 0.5f);
        yield return new WaitForSeconds(animationDelay);
        waterFrames[2].SetActive(true);
        waterFrames[1].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        waterFrames[3].SetActive(true);
        waterFrames[2].SetActive(false);
        waterFrames[4].SetActive(true);
        yield return new WaitForSeconds(0.5f);
        waterFrames[3].SetActive(false);
        waterFrames[4].SetActive(false);
        Tween moveKettle = kettle.transform.DOMove(startPos, 0.5f);
        kettle.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
        yield return moveKettle.WaitForKill();        
        kettle.transform.GetComponent<RectTransform>().DOAnchorPosX(-2500, 0.5f).SetEase(Ease.InBack);
        MusicManager.Instance.PlaySound("ItemOut");
        yield return new WaitForSeconds(0.5f);
        animating = false;
        // Destroy takes effect at the end of the frame; the 0.5 s wait that follows ensures the
        // check below sees it.
        Destroy(kettle.gameObject);
        yield return new WaitForSeconds(.5f);
        // Unity's overloaded bool makes a destroyed object test false, so whichever of the kettle,
        // jam and sugar coroutines finishes last sees all three gone and brings in the scoop.
        if (!kettle && !sugar && !jam)
        {
            MusicManager.Instance.PlaySound("ItemIn");
            scoop.GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(3f);
            if (!animating && !dragging)
            {
                tipHand[3].SetActive(true);
            }
        }
        // When the scoop was just brought in, NextTipHand finds no ingredient left and shows
        // nothing.
        yield return new WaitForSeconds(3f);
        if (!animating && !dragging)
        {
            NextTipHand();
        }
    }

    /// <summary>
    /// Same pattern as the kettle, for the jam jar. It tilts to -45 degrees over the pan, then to
    /// -90 over 0.8 s while jamSlider drains to 0 in the same 0.8 s and frames 0 to 6 play at
    /// animationDelay intervals; the jam layer appears with frame 5, about 0.5 s into the pour.
    /// </summary>
    private IEnumerator JamCoroutine()
    {
        tipArrow.SetActive(false);
        animating = true;
        currentGameObject = null;
        jam.GetComponent<BoxCollider2D>().enabled = false;
        Tween moveJam = jam.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(666, 500), 0.5f);
        jam.transform.DOLocalRotate(new Vector3(0, 0, -45), 0.5f);
        yield return moveJam.WaitForKill();    
        MusicManager.Instance.PlaySound("jam");
        jam.transform.DOLocalRotate(new Vector3(0, 0, -90), 0.8f);
        DOTween.To(() => jamSlider.value, x => jamSlider.value = x, 0, 0.8f);
        jamFrames[0].SetActive(true);
        yield return new WaitForSeconds(animationDelay);
        jamFrames[1].SetActive(true);
        jamFrames[0].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        jamFrames[1].SetActive(false);
        jamFrames[2].SetActive(true);
        yield return new WaitForSeconds(animationDelay);
        jamFrames[3].SetActive(true);
        jamFrames[2].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        jamFrames[4].SetActive(true);
        jamFrames[3].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        jamFrames[5].SetActive(true);
        jamFrames[4].SetActive(false);
        ingredientsInPan[1].gameObject.SetActive(true);
        ingredientsInPan[1].transform.GetComponent<RectTransform>().DOAnchorPosY(-65, 0.5f);
        yield return new WaitForSeconds(animationDelay);
        jamFrames[6].SetActive(true);
        jamFrames[5].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        jamFrames[6].SetActive(false);
        // The return is not awaited; the fixed 0.5 s wait equals its duration.
        jam.transform.DOMove(startPos, 0.5f);
        jam.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
        yield return new WaitForSeconds(0.5f);
        jam.transform.GetComponent<RectTransform>().DOAnchorPosX(-2500, 0.5f).SetEase(Ease.InBack);
        MusicManager.Instance.PlaySound("ItemOut");
        yield return new WaitForSeconds(0.5f);
        // Unlike the kettle, the jar is destroyed before animating is cleared.
        Destroy(jam.gameObject);
        animating = false;
        yield return new WaitForSeconds(.5f);
        // Same last-ingredient check as in KettleCoroutine.
        if (!kettle && !sugar && !jam)
        {
            MusicManager.Instance.PlaySound("ItemIn");
            scoop.GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(3f);
            if (!animating && !dragging)
            {
                tipHand[3].SetActive(true);
            }
        }
        yield return new WaitForSeconds(3f);
        if (!animating && !dragging)
        {
            NextTipHand();
        }
    }

    /// <summary>
    /// The sugar cube hops into the pan at (840, 175), shrinks to almost nothing and the sugar
    /// layer rises; then the sugar box slides out and both the box and the cube are destroyed.
    /// </summary>
    private IEnumerator SugarCoroutine()
    {
        tipArrow.SetActive(false);
        animating = true;
        currentGameObject = null;
        MusicManager.Instance.PlaySound("ItemJump");
        sugarCube.GetComponent<BoxCollider2D>().enabled = false;
        sugarCube.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(840, 175), 100, 1, 0.5f);
        yield return new WaitForSeconds(0.5f);
        sugarCube.transform.DOScale(new Vector2(0.01f, 0.01f), 0.5f);
        ingredientsInPan[2].SetActive(true);
        ingredientsInPan[2].GetComponent<RectTransform>().DOAnchorPosY(55, 0.5f);
        yield return new WaitForSeconds(0.5f);
        sugar.GetComponent<RectTransform>().DOAnchorPosX(-2500, 0.5f).SetEase(Ease.InBack);
        MusicManager.Instance.PlaySound("ItemOut");
        yield return new WaitForSeconds(0.5f);
        animating = false;
        Destroy(sugar.gameObject);
        Destroy(sugarCube.gameObject);
        yield return new WaitForSeconds(.5f);
        // Same last-ingredient check as in KettleCoroutine.
        if (!kettle && !sugar && !jam)
        {
            MusicManager.Instance.PlaySound("ItemIn");
            scoop.GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(3f);
            if (!animating && !dragging)
            {
                tipHand[3].SetActive(true);
            }
        }
        yield return new WaitForSeconds(3f);
        if (!animating && !dragging)
        {
            NextTipHand();
        }
    }

    /// <summary>
    /// Waits out the 1 s background slide started in ShowStage, then brings in the mold panel and
    /// the form. The shape hint follows 3 s later only if no mold has been chosen.
    /// </summary>
    private IEnumerator ShapeChoosingCoroutine()
    {
        yield return new WaitForSeconds(1f);
        tipArrowPosition.GetComponent<RectTransform>().DOAnchorPos(new Vector2(700, -250), 0);
        MusicManager.Instance.PlaySound("ItemIn");
        lollipopPanel.GetComponent<RectTransform>().DOAnchorPosX(-1400, 0.5f).SetEase(Ease.OutBack);
        form.GetComponent<RectTransform>().DOAnchorPosX(-1100, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(3f);
        if (!animating && !dragging && !shapeChosen)
        {
            tipHand[4].SetActive(true);
        }
    }

    /// <summary>
    /// Chooses a mold from a button dragged onto the form. It holds animating for its 1.5 s, throws
    /// the button off with a jump to (2500, -1100) while fading it, fades the chosen mold in on the
    /// form, slides the panel out, deactivates it and publishes ShapeChoosing as finished.
    /// </summary>
    private IEnumerator LollipopChooseCoroutine(Button l)
    {
        animating = true;
        shapeChosen = true;
        tipArrow.SetActive(false);
        l.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(2500, -1100), 100, 1, 0.5f);
        // The button's name maps to the shape index: "Lollipop" is 0 and "Lollipop1" to
        // "Lollipop4" are 1 to 4. Any other name leaves shapeIndex and the shapes unchanged.
        if (l.gameObject.name == "Lollipop")
        {
            lollipopShapes[0].gameObject.SetActive(true);
            lollipopShapes[0].GetComponent<Image>().DOFade(1, 0.5f);
            shapeIndex = 0;
        }
        else if (l.gameObject.name == "Lollipop1")
        {
            lollipopShapes[1].gameObject.SetActive(true);
            lollipopShapes[1].GetComponent<Image>().DOFade(1, 0.5f);
            shapeIndex = 1;
        }
        else if (l.gameObject.name == "Lollipop2")
        {
            lollipopShapes[2].gameObject.SetActive(true);
            lollipopShapes[2].GetComponent<Image>().DOFade(1, 0.5f);
            shapeIndex = 2;
        }
        else if (l.gameObject.name == "Lollipop3")
        {
            lollipopShapes[3].gameObject.SetActive(true);
            lollipopShapes[3].GetComponent<Image>().DOFade(1, 0.5f);
            shapeIndex = 3;
        }
        else if (l.gameObject.name == "Lollipop4")
        {
            lollipopShapes[4].gameObject.SetActive(true);
            lollipopShapes[4].GetComponent<Image>().DOFade(1, 0.5f);
            shapeIndex = 4;
        }
        bigParticle.Play();
        MusicManager.Instance.PlaySound("CleanSparkle");
        l.GetComponent<Image>().DOFade(0, 1f);
        yield return new WaitForSeconds(1f);
        lollipopPanel.transform.GetComponent<RectTransform>().DOAnchorPosX(-1700, 0.5f).SetEase(Ease.InBack, 0.8f, 1f);
        MusicManager.Instance.PlaySound("ItemOut");
        yield return new WaitForSeconds(0.5f);
        lollipopPanel.SetActive(false);
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, LollipopsStage.ShapeChoosing));
        animating = false;
    }

    /// <summary>
    /// The tap path for the same choice: the mold fades in over 1 s and the panel leaves, but the
    /// button is neither moved nor faded and animating is left untouched. Both paths set
    /// shapeChosen and publish ShapeChoosing as finished.
    /// </summary>
    private IEnumerator LollipopTapped(Button l)
    {
        shapeChosen = true;
        bigParticle.Play();
        MusicManager.Instance.PlaySound("CleanSparkle");
        if (l.gameObject.name == "Lollipop")
        {
            lollipopShapes[0].gameObject.SetActive(true);
            lollipopShapes[0].GetComponent<Image>().DOFade(1, 1f);
            shapeIndex = 0;
        }
        else if (l.gameObject.name == "Lollipop1")
        {
            lollipopShapes[1].gameObject.SetActive(true);
            lollipopShapes[1].GetComponent<Image>().DOFade(1, 1f);
            shapeIndex = 1;
        }
        else if (l.gameObject.name == "Lollipop2")
        {
            lollipopShapes[2].gameObject.SetActive(true);
            lollipopShapes[2].GetComponent<Image>().DOFade(1, 1f);
            shapeIndex = 2;
        }
        else if (l.gameObject.name == "Lollipop3")
        {
            lollipopShapes[3].gameObject.SetActive(true);
            lollipopShapes[3].GetComponent<Image>().DOFade(1, 1f);
            shapeIndex = 3;
        }
        else if (l.gameObject.name == "Lollipop4")
        {
            lollipopShapes[4].gameObject.SetActive(true);
            lollipopShapes[4].GetComponent<Image>().DOFade(1, 1f);
            shapeIndex = 4;
        }
        lollipopPanel.transform.GetComponent<RectTransform>().DOAnchorPosX(-1700, 0.5f).SetEase(Ease.InBack, 0.8f, 1f);
        MusicManager.Instance.PlaySound("ItemOut");
        yield return new WaitForSeconds(0.5f);
        lollipopPanel.SetActive(false);
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, LollipopsStage.ShapeChoosing));
    }

    /// <summary>
    /// Stirs the syrup once the scoop touches the pan. The scoop moves to (640, 200) and hides at
    /// 0.35 s, then six 0.6 s strokes alternate between x 1000 tilted 20 degrees and x 640 upright,
    /// while the syrup frames crossfade 0 to 4 and the stove flame fades in, dips to half and comes
    /// back. Afterwards the scoop reappears, returns, leaves and is destroyed, and SyrupDone is
    /// published.
    /// </summary>
    private IEnumerator ScoopCoroutine()
    {
        tipArrow.SetActive(false);
        animating = true;
        currentGameObject = null;
        scoop.GetComponent<BoxCollider2D>().enabled = false;
        Tween moveScoop = scoop.GetComponent<RectTransform>().DOAnchorPos(new Vector2(640, 200), 0.5f);
        yield return new WaitForSeconds(0.35f);
        scoop.GetComponent<Image>().enabled = false;
        yield return moveScoop.WaitForKill();
        scoop.transform.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0, 0, 20), 0.6f);
        scoop.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(1000, 200), 20, 1, 0.6f).SetEase(Ease.Linear);
        
        panMixtureFrames[0].SetActive(true);
        panMixtureFrames[0].GetComponent<Image>().DOFade(1, 0.6f);
        fireStove.SetActive(true);
        fireStove.GetComponent<Image>().DOFade(1, 1.2f).SetEase(Ease.Linear);
        // The continuous mixing sound runs until EVENT_STOP_CONT_SOUND after the last stroke.
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_CONT_SOUND, "PanMixing"));
        MusicManager.Instance.PlaySound("PanBoiling");
        yield return new WaitForSeconds(0.3f);
        // The three raw layers fade out over 0.3 s and are then deactivated, leaving only the
        // syrup frames.
        ingredientsInPan[0].GetComponent<Image>().DOFade(0, 0.3f);
        ingredientsInPan[1].GetComponent<Image>().DOFade(0, 0.3f);
        ingredientsInPan[2].GetComponent<Image>().DOFade(0, 0.3f);
        yield return new WaitForSeconds(0.3f);
        ingredientsInPan[0].gameObject.SetActive(false);
        ingredientsInPan[1].gameObject.SetActive(false);
        ingredientsInPan[2].gameObject.SetActive(false);
        panMixtureFrames[1].SetActive(true);
        panMixtureFrames[1].GetComponent<Image>().DOFade(1, 0.6f);
        panMixtureFrames[0].GetComponent<Image>().DOFade(0, 0.6f);
        
        scoop.transform.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0, 0, 0), 0.6f);
        scoop.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(640, 200), -20, 1, 0.6f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.6f);
        panMixtureFrames[2].SetActive(true);
        panMixtureFrames[2].GetComponent<Image>().DOFade(1, 0.6f);
        panMixtureFrames[1].GetComponent<Image>().DOFade(0, 0.6f);
        // Each frame is deactivated one step after it has faded out, so once stirring is under way
        // at most two frames are active at a time.
        panMixtureFrames[0].SetActive(false);
        scoop.transform.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0, 0, 20), 0.6f);
        scoop.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(1000, 200), 20, 1, 0.6f).SetEase(Ease.Linear);
        fireStove.GetComponent<Image>().DOFade(0.5f, 1.2f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.6f);
        panMixtureFrames[3].SetActive(true);
        panMixtureFrames[3].GetComponent<Image>().DOFade(1, 0.6f);
        panMixtureFrames[2].GetComponent<Image>().DOFade(0, 0.6f);
        scoop.transform.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0, 0, 0), 0.6f);
        scoop.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(640, 200), -20, 1, 0.6f).SetEase(Ease.Linear);
        panMixtureFrames[1].SetActive(false);
        yield return new WaitForSeconds(0.6f);
        panMixtureFrames[4].SetActive(true);
        panMixtureFrames[4].GetComponent<Image>().DOFade(1, 0.6f);
        panMixtureFrames[3].GetComponent<Image>().DOFade(0, 0.6f);
        panMixtureFrames[2].SetActive(false);
        scoop.transform.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0, 0, 20), 0.6f);
        scoop.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(1000, 200), 20, 1, 0.6f).SetEase(Ease.Linear);
        fireStove.GetComponent<Image>().DOFade(1f, 1.2f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.6f);
        scoop.transform.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0, 0, 0), 0.6f);
        scoop.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(640, 200), -20, 1, 0.6f).SetEase(Ease.Linear);
        panMixtureFrames[3].SetActive(false);
        yield return new WaitForSeconds(0.6f);
        scoop.GetComponent<Image>().enabled = true;
        // startPos still holds where the scoop drag began, so the scoop goes back there before
        // leaving.
        Tween moveBack = scoop.transform.DOMove(startPos, 0.5f).SetEase(Ease.OutBack);
        yield return moveBack.WaitForKill();    
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, null));
        MusicManager.Instance.PlaySound("ItemOut");
        scoop.GetComponent<RectTransform>().DOAnchorPosX(-2500, 0.5f).SetEase(Ease.InBack);
        fireStove.GetComponent<Image>().DOFade(0, 0.5f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.5f);
        fireStove.SetActive(false);
        Destroy(scoop.gameObject);
        animating = false;
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, LollipopsStage.SyrupDone));
    }

    /// <summary>
    /// Opens the spilling stage. The pan's drag subscriptions are added only now, so it could not
    /// be dragged during cooking. After 1 s the pan drops to y -500 at once, the form moves left to
    /// x -2300, and the pan with its shadow slides in and starts taking raycasts; the pan hint
    /// follows 2 s later.
    /// </summary>
    private IEnumerator PanAppearance()
    {
        pan.OnBeginDragAsObservable()
            .Subscribe(_ => OnBeginDrag(pan.GetInstanceID()))
            .AddTo(disposables);

        pan.OnDragAsObservable()
            .Subscribe(_ => OnDrag(pan.GetInstanceID()))
            .AddTo(disposables);

        pan.OnEndDragAsObservable()
            .Subscribe(_ => OnEndDrag(pan.GetInstanceID()))
            .AddTo(disposables);
        yield return new WaitForSeconds(1f);
        pan.GetComponent<RectTransform>().DOAnchorPosY(-500, 0);
        panShadow.SetActive(true);        
        form.GetComponent<RectTransform>().DOAnchorPosX(-2300, 0.5f).SetEase(Ease.InOutBack);
        yield return new WaitForSeconds(0.5f);
        MusicManager.Instance.PlaySound("ItemIn");
        pan.GetComponent<RectTransform>().DOAnchorPosX(-1000, 0.5f).SetEase(Ease.OutBack);
        panShadow.GetComponent<RectTransform>().DOAnchorPosX(-125, 0.5f).SetEase(Ease.OutBack);
        pan.GetComponent<Image>().raycastTarget = true;
        yield return new WaitForSeconds(2f);
        if (!animating && !dragging)
        {
            tipHand[5].SetActive(true);
        }
    }

    /// <summary>
    /// Pours one portion of syrup from the pan into the form. It claims the scene, tips the pan 60
    /// degrees at the position for this pour, colours and runs the stream, fills one cavity, drains
    /// the stream and moves the pan back upright to startPos. Each pour takes about 2.5 s; the
    /// third also sends the pan away and publishes SpillingStage as finished.
    /// </summary>
    private IEnumerator PanCoroutine()
    {
        tipArrow.SetActive(false);
        animating = true;
        currentGameObject = null;
        pan.GetComponent<BoxCollider2D>().enabled = false;
        // pourCount is the pour number. Each pour moves the pan further left (-1640, -1960, then -2300)
        // and shrinks the mixture left in it: Y scale 1.08, then 0.86, then 0.65.
        if (pourCount == 1)
        {
            MusicManager.Instance.PlaySound("ItemJump");
            pan.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-1640, -50), 0.5f);
            panMixtureFrames[4].transform.DOScaleY(1.08f, 2f);
        }
        else if(pourCount == 2)
        {
            MusicManager.Instance.PlaySound("ItemJump");
            pan.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-1960, -50), 0.5f);
            panMixtureFrames[4].transform.DOScaleY(0.86f, 2f);
        }
        else if (pourCount == 3)
        {
            MusicManager.Instance.PlaySound("ItemJump");
            pan.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-2300, -50), 0.5f);
            panMixtureFrames[4].transform.DOScaleY(0.65f, 2f);
        }
        pan.transform.DOLocalRotate(new Vector3(0, 0, 60), 0.5f);
        yield return new WaitForSeconds(0.5f);
        MusicManager.Instance.PlaySound("jam");
        // shapeIndex is set when a lollipop is chosen, and it also picks the matching entry
        // of lollipopsColors for the poured stream. lollipopsColors needs at least five entries.
        if (shapeIndex == 0)
        {
            SliderColor.color = lollipopsColors[0];
        }
        else if (shapeIndex == 1)
        {
            SliderColor.color = lollipopsColors[1];
        }
        else if (shapeIndex == 2)
        {
            SliderColor.color = lollipopsColors[2];
        }
        else if (shapeIndex == 3)
        {
            SliderColor.color = lollipopsColors[3];
        }
        else if (shapeIndex == 4)
        {
            SliderColor.color = lollipopsColors[4];
        }
        // The stream fills over 1 s; the cavity starts filling 0.5 s in and takes 1 s itself.
        DOTween.To(() => spillingSlider.value, x => spillingSlider.value = x, 1, 1f);
        yield return new WaitForSeconds(0.5f);
        // shapeIndex picks the shape's slider set, and pourCount picks the cavity. Pour 1 fills index 2, pour 2
        // fills index 1, and pour 3 fills index 0, following the pan as it moves left.
        if (shapeIndex == 0)
        {
            if (pourCount == 1)
            {
                DOTween.To(() => circleSlider[2].value, x => circleSlider[2].value = x, 1, 1f);
            }
            else if (pourCount == 2)
            {
                DOTween.To(() => circleSlider[1].value, x => circleSlider[1].value = x, 1, 1f);
            }
            else if (pourCount == 3)
            {
                DOTween.To(() => circleSlider[0].value, x => circleSlider[0].value = x, 1, 1f);
            }
        }
        else if (shapeIndex == 1)
        {
            if (pourCount == 1)
            {
                DOTween.To(() => chickenSlider[2].value, x => chickenSlider[2].value = x, 1, 1f);
            }
            else if (pourCount == 2)
            {
                DOTween.To(() => chickenSlider[1].value, x => chickenSlider[1].value = x, 1, 1f);
            }
            else if (pourCount == 3)
            {
                DOTween.To(() => chickenSlider[0].value, x => chickenSlider[0].value = x, 1, 1f);
            }
        }
        else if (shapeIndex == 2)
        {
            if (pourCount == 1)
            {
                DOTween.To(() => leavesSlider[2].value, x => leavesSlider[2].value = x, 1, 1f);
            }
            else if (pourCount == 2)
            {
                DOTween.To(() => leavesSlider[1].value, x => leavesSlider[1].value = x, 1, 1f);
            }
            else if (pourCount == 3)
            {
                DOTween.To(() => leavesSlider[0].value, x => leavesSlider[0].value = x, 1, 1f);
            }
        }
        else if (shapeIndex == 3)
        {
            SliderColor.color = lollipopsColors[3];
            if (pourCount == 1)
            {
                DOTween.To(() => heartSlider[2].value, x => heartSlider[2].value = x, 1, 1f);
            }
            else if (pourCount == 2)
            {
                DOTween.To(() => heartSlider[1].value, x => heartSlider[1].value = x, 1, 1f);
            }
            else if (pourCount == 3)
            {
                DOTween.To(() => heartSlider[0].value, x => heartSlider[0].value = x, 1, 1f);
            }
        }
        else if (shapeIndex == 4)
        {
            if (pourCount == 1)
            {
                DOTween.To(() => starSlider[2].value, x => starSlider[2].value = x, 1, 1f);
            }
            else if (pourCount == 2)
            {
                DOTween.To(() => starSlider[1].value, x => starSlider[1].value = x, 1, 1f);
            }
            else if (pourCount == 3)
            {
                DOTween.To(() => starSlider[0].value, x => starSlider[0].value = x, 1, 1f);
            }
        }
        yield return new WaitForSeconds(0.5f);
        // fillOrigin is 0 while the stream drains and 1 again afterwards, so draining and filling
        // start from different ends of the image.
        SliderColor.fillOrigin = 0;
        DOTween.To(() => spillingSlider.value, x => spillingSlider.value = x, 0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        pan.transform.DOMove(startPos, 0.5f);
        pan.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
        yield return new WaitForSeconds(0.5f);
        SliderColor.fillOrigin = 1;
        panShadow.SetActive(true);
        // Between pours the pan can be dragged again.
        animating = false;
        pan.GetComponent<Image>().raycastTarget = true;
        // On the third pour the pan and its shadow slide out and are destroyed, and 2 s later the
        // stick hint appears unless a stick was already tried.
        if (pourCount == 3)
        {
            animating = true;
            MusicManager.Instance.PlaySound("ItemOut");
            pan.GetComponent<RectTransform>().DOAnchorPosX(2500, 0.5f).SetEase(Ease.InBack);
            panShadow.GetComponent<RectTransform>().DOAnchorPosX(2500, 0.5f).SetEase(Ease.InBack);
            yield return new WaitForSeconds(0.5f);
            Destroy(pan.gameObject);
            Destroy(panShadow);
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, LollipopsStage.SpillingStage));
            yield return new WaitForSeconds(2f);
            if (!animating && !dragging && !sticked)
            {
                tipHand[6].SetActive(true);
            }
        }
        yield return new WaitForSeconds(2f);
        // After the third pour the destroyed pan tests false, so the pan hint is skipped.
        if (!animating && !dragging && pan)
        {
            tipHand[5].SetActive(true);
        }
    }

    /// <summary>
    /// Places one stick when the dragged stick enters the form. sticked is set before the guard, so
    /// any enter by the stick counts for the hint flag even if rejected. The stick copy hops to its
    /// slot, shrinks to 0.83 and tilts -2.25 degrees, and then the matching stick in the form
    /// appears.
    /// </summary>
    private IEnumerator StickToTheForm(int instanceID)
    {
        sticked = true;
        tipArrow.SetActive(false);
        if (instanceID == sticksButton.GetInstanceID() && !animating && currentGameObject == sticksButton)
        {
            animating = true;
            currentGameObject = null;
            // sticksPlaced counts sticks placed, up to three. They go into sticks[2], [1], [0] at x -978,
            // -1304 and -1636, the same right-to-left order in which the cavities were filled.
            sticksPlaced++;
            if (sticksPlaced == 1)
            {
                MusicManager.Instance.PlaySound("ItemJump");
                Tween move = stickInCup.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-978, -328), 100, 1, 0.5f);
                stickInCup.transform.DOLocalRotate(new Vector3(0, 0, -2.25f), 0.5f);
                stickInCup.transform.DOScale(new Vector2(0.83f, 0.83f), 0.5f);
                yield return move.WaitForKill();
                sticks[2].SetActive(true);
            }
            else if (sticksPlaced == 2)
            {
                MusicManager.Instance.PlaySound("ItemJump");
                Tween move = stickInCup.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-1304, -328), 100, 1, 0.5f);
                stickInCup.transform.DOLocalRotate(new Vector3(0, 0, -2.25f), 0.5f);
                stickInCup.transform.DOScale(new Vector2(0.83f, 0.83f), 0.5f);
                yield return move.WaitForKill();
                sticks[1].SetActive(true);
            }
            else if (sticksPlaced == 3)
            {
                MusicManager.Instance.PlaySound("ItemJump");
                Tween move = stickInCup.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-1636, -323), 100, 1, 0.5f);
                stickInCup.transform.DOLocalRotate(new Vector3(0, 0, -2.25f), 0.5f);
                stickInCup.transform.DOScale(new Vector2(0.83f, 0.83f), 0.5f);
                // Set before the wait so the help button can no longer show the stick hint during
                // the final animation.
                sticksDone = true;
                yield return move.WaitForKill();
                sticks[0].SetActive(true);
                stickInCup.SetActive(false);
                MusicManager.Instance.PlaySound("ItemOut");
                sticksButton.GetComponent<RectTransform>().DOAnchorPosX(2500, 0.5f).SetEase(Ease.InBack);
                
                yield return new WaitForSeconds(1f);
                
                // The arrow is moved for the fridge step before StickingStage is published.
                tipArrowPosition.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-150, 350), 0);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, LollipopsStage.StickingStage));
                animating = false;
                yield return new WaitForSeconds(3f);
                if (!animating && !dragging && !formIsFreezing)
                {
                    tipHand[7].SetActive(true);
                }
            }
            // Every accepted stick, the third included, ends here: the copy is hidden, scaled back
            // to 1.5, snapped to startPos and the scene is released. After the third, sticksDone
            // keeps the stick hint from showing.
            stickInCup.SetActive(false);
            stickInCup.transform.DOScale(new Vector2(1.5f, 1.5f), 0.5f);
            stickInCup.transform.DOMove(startPos, 0);
            animating = false;
            yield return new WaitForSeconds(3f);
            if (!animating && !dragging && !sticksDone)
            {
                tipHand[6].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Freezes the form. It jumps into the fridge at (-1925, 80), squashed to 0.4 by 0.15, and is
    /// hidden while the fridge image appears at once; its drag trigger components, added when
    /// ShowStage subscribed the drags, are disabled so it no longer drags. The door closes, the
    /// timer slides in, ticks, rings and slides out, and opening the door again about 7 s after the
    /// landing subscribes drags on the fridge image and lets the table take raycasts.
    /// </summary>
    private IEnumerator FormToTheFridge()
    {
        tipArrow.SetActive(false);
        animating = true;
        currentGameObject = null;
        fridgeClosedDoor.GetComponent<Image>().raycastTarget = false;
        MusicManager.Instance.PlaySound("ItemJump");
        Tween move = form.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-1925, 80), 100, 1, 0.5f);
        form.transform.DOScale(new Vector3(0.4f, 0.15f, 1f), 0.5f);
        yield return move.WaitForKill();
        form.gameObject.SetActive(false);
        formInTheFridge.GetComponent<Image>().DOFade(1, 0f);
        yield return new WaitForSeconds(1f);
        form.GetComponent<ObservableDragTrigger>().enabled = false;
        form.GetComponent<ObservableBeginDragTrigger>().enabled = false;
        form.GetComponent<ObservableEndDragTrigger>().enabled = false;
        fridgeClosedDoor.SetActive(true);
        MusicManager.Instance.PlaySound("Lollipops_Fridge_OpenClose");
        yield return new WaitForSeconds(1f);
        timerSkeletonAnimation.GetComponent<RectTransform>().DOAnchorPosX(1000, 0.5f).SetEase(Ease.OutBack);
        MusicManager.Instance.PlaySound("ItemIn");
        yield return new WaitForSeconds(0.5f);
        // Assigning AnimationName switches the timer's Spine skeleton to its "animation" clip.
        timerSkeletonAnimation.AnimationName = "animation";
        yield return new WaitForSeconds(0.4f);
        MusicManager.Instance.PlaySound("Clock");
        yield return new WaitForSeconds(2.8f);
        MusicManager.Instance.PlaySound("Alarm");
        yield return new WaitForSeconds(0.8f);
        timerSkeletonAnimation.GetComponent<RectTransform>().DOAnchorPosX(4000, 0.5f).SetEase(Ease.InBack);
        MusicManager.Instance.PlaySound("ItemOut");
        yield return new WaitForSeconds(0.5f);
        animating = false;
        fridgeClosedDoor.SetActive(false);
        formInTheFridge.OnBeginDragAsObservable()
            .Subscribe(_ => OnBeginDrag(formInTheFridge.GetInstanceID()))
            .AddTo(disposables);

        formInTheFridge.OnDragAsObservable()
            .Subscribe(_ => OnDrag(formInTheFridge.GetInstanceID()))
            .AddTo(disposables);

        formInTheFridge.OnEndDragAsObservable()
            .Subscribe(_ => OnEndDrag(formInTheFridge.GetInstanceID()))
            .AddTo(disposables);
        tableTrigger.GetComponent<Image>().raycastTarget = true;
        yield return new WaitForSeconds(3f);
        if (!animating && !dragging && !formOnTheTable)
        {
            tipHand[8].SetActive(true);
        }
    }

    /// <summary>
    /// Switches from the kitchen canvases to Marie's eating scene 4 s after the stage starts. Only
    /// the edible lollipops of the chosen mold get drag subscriptions and are shown, so the other
    /// molds' buttons stay inert. A second later the cover panel fades, the scene is released and
    /// the plate slides in, and the feeding hint follows 3 s after that.
    /// </summary>
    private IEnumerator BeforeMarieEating()
    {
        yield return new WaitForSeconds(4f);
        gameCanvas.SetActive(false);
        backgroundCanvas.SetActive(false);
        MarieEatingBackgroundCanvas.SetActive(true);
        MarieEatingCanvas.SetActive(true);
        objSparkling.SetActive(false);
        if (shapeIndex == 0)
        {
            foreach (var c in circle)
            {
                c.OnBeginDragAsObservable()
                    .Subscribe(_ => OnBeginDrag(c.GetInstanceID()))
                    .AddTo(disposables);

                c.OnDragAsObservable()
                    .Subscribe(_ => OnDrag(c.GetInstanceID()))
                    .AddTo(disposables);

                c.OnEndDragAsObservable()
                    .Subscribe(_ => OnEndDrag(c.GetInstanceID()))
                    .AddTo(disposables);
                c.gameObject.SetActive(true);
            }
        }
        else if (shapeIndex == 1)
        {
            foreach (var ch in chicken)
            {
                ch.OnBeginDragAsObservable()
                    .Subscribe(_ => OnBeginDrag(ch.GetInstanceID()))
                    .AddTo(disposables);

                ch.OnDragAsObservable()
                    .Subscribe(_ => OnDrag(ch.GetInstanceID()))
                    .AddTo(disposables);

                ch.OnEndDragAsObservable()
                    .Subscribe(_ => OnEndDrag(ch.GetInstanceID()))
                    .AddTo(disposables);
                ch.gameObject.SetActive(true);
            }
        }
        else if (shapeIndex == 2)
        {
            foreach (var f in fir)
            {
                f.OnBeginDragAsObservable()
                    .Subscribe(_ => OnBeginDrag(f.GetInstanceID()))
                    .AddTo(disposables);

                f.OnDragAsObservable()
                    .Subscribe(_ => OnDrag(f.GetInstanceID()))
                    .AddTo(disposables);

                f.OnEndDragAsObservable()
                    .Subscribe(_ => OnEndDrag(f.GetInstanceID()))
                    .AddTo(disposables);
                f.gameObject.SetActive(true);
            }
        }
        else if (shapeIndex == 3)
        {
            foreach (var h in heart)
            {
                h.OnBeginDragAsObservable()
                    .Subscribe(_ => OnBeginDrag(h.GetInstanceID()))
                    .AddTo(disposables);

                h.OnDragAsObservable()
                    .Subscribe(_ => OnDrag(h.GetInstanceID()))
                    .AddTo(disposables);

                h.OnEndDragAsObservable()
                    .Subscribe(_ => OnEndDrag(h.GetInstanceID()))
                    .AddTo(disposables);
                h.gameObject.SetActive(true);
            }
        }
        else if (shapeIndex == 4)
        {
            foreach (var st in star)
            {
                st.OnBeginDragAsObservable()
                    .Subscribe(_ => OnBeginDrag(st.GetInstanceID()))
                    .AddTo(disposables);

                st.OnDragAsObservable()
                    .Subscribe(_ => OnDrag(st.GetInstanceID()))
                    .AddTo(disposables);

                st.OnEndDragAsObservable()
                    .Subscribe(_ => OnEndDrag(st.GetInstanceID()))
                    .AddTo(disposables);
                st.gameObject.SetActive(true);
            }
        }
        yield return new WaitForSeconds(1f);
        MarieEatingPanel.GetComponent<Image>().DOFade(0, 1f);
        animating = false;
        MusicManager.Instance.PlaySound("ItemIn");
        plate.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -700), 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(3f);
        if (!animating && !dragging)
        {
            tipHand[12].SetActive(true);
        }
    }

    /// <summary>
    /// Feeds one lollipop to Marie. After the same checks as OnPointerEnter it claims the scene,
    /// jumps the lollipop to her mouth at (0, 285) over 1 s, plays eat2 or eat3, fades and shrinks
    /// the candy child, then slides the stick out and counts the lollipop off. The other four mold
    /// coroutines differ only in the array they search and in waiting 5.5 s instead of 5 s before
    /// Marie idles.
    /// </summary>
    private IEnumerator MarieCircleEatingCoroutine(int instanceID)
    {
        foreach (var c in circle)
        {
            if (instanceID == c.GetInstanceID() && !animating && currentGameObject == c)
            {
                dragging = false;
                animating = true;
                currentGameObject = null;
                Tween jump = c.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(0, 285), 100, 1, 1f);
                yield return jump.WaitForKill();
                // Random.Range with int bounds excludes the upper bound, so AnimIndex is 0 or 1
                // and each eating clip has an even chance.
                var AnimIndex = Random.Range(0, 2);
                if (AnimIndex == 0)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "eat2", false);
                }
                else if (AnimIndex == 1)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "eat3", false);
                }
                yield return new WaitForSeconds(0.5f);
                c.transform.GetChild(1).GetComponent<Image>().DOFade(0, 0.5f);
                c.transform.GetChild(1).DOScale(new Vector2(0, 0), 0.5f);
                eatingParticle.Play();
                MusicManager.Instance.PlaySound("NyamNyam");
                yield return new WaitForSeconds(0.5f);
                // The scene is released 1 s after the bite, so the next lollipop can be fed while
                // this one slides away.
                animating = false;
                c.GetComponent<RectTransform>().DOAnchorPosX(1500, 0.5f).SetEase(Ease.InBack);
                lollipopAmount--;
                yield return new WaitForSeconds(0.5f);
                c.gameObject.SetActive(false);
                // Reaching 0 marks Marie fed, which stops the later feeding hints.
                if (lollipopAmount == 0)
                {
                    MarieFed = true;
                }
                yield return new WaitForSeconds(5f);
                // Marie goes back to idle only if nothing is animating after the wait, so a bite
                // in progress keeps its eating clip.
                if (!animating)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "idle", true);
                    yield return new WaitForSeconds(3f);
                    if (!animating && !dragging && lollipopAmount > 0 && !MarieFed)
                    {
                        tipHand[12].SetActive(true);
                    }
                }
                // After congratulations start, the count is raised by one, so another coroutine
                // reaching this check later finds it above zero unless a further lollipop was
                // eaten in between.
                if (lollipopAmount <= 0)
                {
                    StartCoroutine(MarieCongratulations());
                    lollipopAmount++;
                }
            }
        }
    }

    /// <summary>
    /// Same steps as MarieCircleEatingCoroutine for the chicken mold, with a 5.5 s wait before
    /// idling.
    /// </summary>
    private IEnumerator MarieChickenEatingCoroutine(int instanceID)
    {
        foreach (var ch in chicken)
        {
            if (instanceID == ch.GetInstanceID() && !animating && currentGameObject == ch)
            {
                dragging = false;
                animating = true;
                currentGameObject = null;
                Tween jump = ch.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(0, 285), 100, 1, 1f);
                yield return jump.WaitForKill();
                var AnimIndex = Random.Range(0, 2);
                if (AnimIndex == 0)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "eat2", false);
                }
                else if (AnimIndex == 1)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "eat3", false);
                }
                yield return new WaitForSeconds(0.5f);
                ch.transform.GetChild(1).GetComponent<Image>().DOFade(0, 0.5f);
                ch.transform.GetChild(1).DOScale(new Vector2(0, 0), 0.5f);
                eatingParticle.Play();
                MusicManager.Instance.PlaySound("NyamNyam");
                yield return new WaitForSeconds(0.5f);
                animating = false;
                ch.GetComponent<RectTransform>().DOAnchorPosX(1500, 0.5f).SetEase(Ease.InBack);
                lollipopAmount--;
                yield return new WaitForSeconds(0.5f);
                ch.gameObject.SetActive(false);
                if (lollipopAmount == 0)
                {
                    MarieFed = true;
                }
                yield return new WaitForSeconds(5.5f);
                if (!animating)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "idle", true);
                    yield return new WaitForSeconds(3f);
                    if (!animating && !dragging && lollipopAmount > 0 && !MarieFed)
                    {
                        tipHand[12].SetActive(true);
                    }
                }
                if (lollipopAmount <= 0)
                {
                    StartCoroutine(MarieCongratulations());
                    lollipopAmount++;
                }
            }
        }
    }

    /// <summary>
    /// Same steps as MarieCircleEatingCoroutine for the fir mold, with a 5.5 s wait before idling.
    /// </summary>
    private IEnumerator MarieFirEatingCoroutine(int instanceID)
    {
        foreach (var f in fir)
        {
            if (instanceID == f.GetInstanceID() && !animating && currentGameObject == f)
            {
                dragging = false;
                animating = true;
                currentGameObject = null;
                Tween jump = f.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(0, 285), 100, 1, 1f);
                yield return jump.WaitForKill();
                var AnimIndex = Random.Range(0, 2);
                if (AnimIndex == 0)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "eat2", false);
                }
                else if (AnimIndex == 1)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "eat3", false);
                }
                yield return new WaitForSeconds(0.5f);
                f.transform.GetChild(1).GetComponent<Image>().DOFade(0, 0.5f);
                f.transform.GetChild(1).DOScale(new Vector2(0, 0), 0.5f);
                eatingParticle.Play();
                MusicManager.Instance.PlaySound("NyamNyam");
                yield return new WaitForSeconds(0.5f);
                animating = false;
                f.GetComponent<RectTransform>().DOAnchorPosX(1500, 0.5f).SetEase(Ease.InBack);
                lollipopAmount--;
                yield return new WaitForSeconds(0.5f);
                f.gameObject.SetActive(false);
                if (lollipopAmount == 0)
                {
                    MarieFed = true;
                }
                yield return new WaitForSeconds(5.5f);
                if (!animating)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "idle", true);
                    yield return new WaitForSeconds(3f);
                    if (!animating && !dragging && lollipopAmount > 0 && !MarieFed)
                    {
                        tipHand[12].SetActive(true);
                    }
                }
                if (lollipopAmount <= 0)
                {
                    StartCoroutine(MarieCongratulations());
                    lollipopAmount++;
                }
            }
        }
    }

    /// <summary>
    /// Same steps as MarieCircleEatingCoroutine for the heart mold, with a 5.5 s wait before
    /// idling.
    /// </summary>
    private IEnumerator MarieHeartEatingCoroutine(int instanceID)
    {
        foreach (var h in heart)
        {
            if (instanceID == h.GetInstanceID() && !animating && currentGameObject == h)
            {
                dragging = false;
                animating = true;
                currentGameObject = null;
                Tween jump = h.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(0, 285), 100, 1, 1f);
                yield return jump.WaitForKill();
                var AnimIndex = Random.Range(0, 2);
                if (AnimIndex == 0)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "eat2", false);
                }
                else if (AnimIndex == 1)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "eat3", false);
                }
                yield return new WaitForSeconds(0.5f);
                h.transform.GetChild(1).GetComponent<Image>().DOFade(0, 0.5f);
                h.transform.GetChild(1).DOScale(new Vector2(0, 0), 0.5f);
                eatingParticle.Play();
                MusicManager.Instance.PlaySound("NyamNyam");
                yield return new WaitForSeconds(0.5f);
                animating = false;
                h.GetComponent<RectTransform>().DOAnchorPosX(1500, 0.5f).SetEase(Ease.InBack);
                lollipopAmount--;
                yield return new WaitForSeconds(0.5f);
                h.gameObject.SetActive(false);
                if (lollipopAmount == 0)
                {
                    MarieFed = true;
                }
                yield return new WaitForSeconds(5.5f);
                if (!animating)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "idle", true);
                    yield return new WaitForSeconds(3f);
                    if (!animating && !dragging && lollipopAmount > 0 && !MarieFed)
                    {
                        tipHand[12].SetActive(true);
                    }
                }
                if (lollipopAmount <= 0)
                {
                    StartCoroutine(MarieCongratulations());
                    lollipopAmount++;
                }
            }
        }
    }

    /// <summary>
    /// Same steps as MarieCircleEatingCoroutine for the star mold, with a 5.5 s wait before idling.
    /// </summary>
    private IEnumerator MarieStarEatingCoroutine(int instanceID)
    {
        foreach (var st in star)
        {
            if (instanceID == st.GetInstanceID() && !animating && currentGameObject == st)
            {
                dragging = false;
                animating = true;
                currentGameObject = null;
                Tween jump = st.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(0, 285), 100, 1, 1f);
                yield return jump.WaitForKill();
                var AnimIndex = Random.Range(0, 2);
                if (AnimIndex == 0)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "eat2", false);
                }
                else if (AnimIndex == 1)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "eat3", false);
                }
                yield return new WaitForSeconds(0.5f);
                st.transform.GetChild(1).GetComponent<Image>().DOFade(0, 0.5f);
                st.transform.GetChild(1).DOScale(new Vector2(0, 0), 0.5f);
                eatingParticle.Play();
                MusicManager.Instance.PlaySound("NyamNyam");
                yield return new WaitForSeconds(0.5f);
                animating = false;
                st.GetComponent<RectTransform>().DOAnchorPosX(1500, 0.5f).SetEase(Ease.InBack);
                lollipopAmount--;
                yield return new WaitForSeconds(0.5f);
                st.gameObject.SetActive(false);
                if (lollipopAmount == 0)
                {
                    MarieFed = true;
                }
                yield return new WaitForSeconds(5.5f);
                if (!animating)
                {
                    MarieSkeletonAnimation.state.SetAnimation(0, "idle", true);
                    yield return new WaitForSeconds(3f);
                    if (!animating && !dragging && lollipopAmount > 0 && !MarieFed)
                    {
                        tipHand[12].SetActive(true);
                    }
                }
                if (lollipopAmount <= 0)
                {
                    StartCoroutine(MarieCongratulations());
                    lollipopAmount++;
                }
            }
        }
    }

    /// <summary>
    /// After 2 s Marie's bubble fades in from transparent with the "MyTeeth" key, a sound and a
    /// Spine animation on track 1, laid over the eating clips on track 0, and a second later the
    /// toothbrush slides in. The brush hint follows 3 s after that unless brushing has begun.
    /// </summary>
    private IEnumerator MarieCongratulations()
    {
        yield return new WaitForSeconds(2f);
        Color col = MarieEatingSpeech.GetComponent<Image>().color;
        col.a = 0;
        MarieEatingSpeech.GetComponent<Image>().color = col;
        Tween fadeIn = MarieEatingSpeech.GetComponent<Image>().DOFade(1, 0.5f);
        yield return fadeIn.WaitForKill();
        MusicManager.Instance.PlaySound("oi_ru");
        MarieEatingSpeechText.gameObject.name = "MyTeeth";
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_TEXT, MarieEatingSpeechText));
        MarieEatingSpeechText.DOFade(1, 0.3f);
        MarieSkeletonAnimation.state.SetAnimation(1, "u u u2", false);
        yield return new WaitForSeconds(1f);
        toothBrushButton.GetComponent<RectTransform>().DOAnchorPosX(-1000, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(3f);
        if (!animating && !dragging && !teethBrushing)
        {
            tipHand[9].SetActive(true);
        }
    }

    /// <summary>
    /// Opens the mouth close-up. The brush is snapped off screen at (-2800, -500) and unpicked so
    /// no earlier drag state carries over, Marie's mouth grows to 1.34 over 0.5 s, and then the
    /// brushing background replaces the eating canvas; the bacteria hint follows 3 s later.
    /// </summary>
    private IEnumerator TeethBrushAppearance()
    {
        animating = false;
        teethBrushing = true;
        toothBrushPicked = false;
        toothBrushButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-2800, -500), 0);
        MarieMouth.SetActive(true);
        Tween appear = MarieMouth.transform.DOScale(new Vector3(1.34f, 1.34f, 1f), 0.5f).SetEase(Ease.Linear);
        yield return appear.WaitForKill();
        toothBrushingBackground.SetActive(true);
        MarieEatingCanvas.SetActive(false);
        yield return new WaitForSeconds(3f);
        if (!animating && !dragging && !bacteriesCrushed)
        {
            tipHand[10].SetActive(true);
        }
    }

    /// <summary>
    /// Closes the game after the last spot. The brush returns to startPos and leaves, the bubble is
    /// hidden at once, and 3 s later the eating canvas comes back while the mouth shrinks away.
    /// Marie then says the "GoodJob" key with a fresh fade-in, and 4 s later the done button
    /// appears, whose click loads the menu through OnClick.
    /// </summary>
    private IEnumerator EndingScene()
    {
        MarieSkeletonAnimation.state.SetAnimation(1, "idle", true);
        toothBrushButton.transform.DOMove(startPos, 0.5f);
        toothBrushButton.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.3f);
        yield return new WaitForSeconds(0.5f);
        toothBrushButton.GetComponent<RectTransform>().DOAnchorPosX(-2500, 0.5f).SetEase(Ease.InBack);
        MarieEatingSpeech.GetComponent<Image>().DOFade(0, 0);
        MarieEatingSpeechText.DOFade(0, 0);
        yield return new WaitForSeconds(3f);
        MarieEatingCanvas.SetActive(true);
        toothBrushingBackground.SetActive(false);
        MarieMouth.transform.DOScale(new Vector3(0.001f, 0.001f, 1f), 0.5f).SetEase(Ease.Linear);
        objSparkling.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        toothBrushingBackground.SetActive(false);
        MusicManager.Instance.PlaySound("Voice_ura");
        Color col = MarieEatingSpeech.GetComponent<Image>().color;
        col.a = 0;
        MarieEatingSpeech.GetComponent<Image>().color = col;
        Tween fadeIn = MarieEatingSpeech.GetComponent<Image>().DOFade(1, 0.5f);
        yield return fadeIn.WaitForKill();
        MarieEatingSpeechText.gameObject.name = "GoodJob";
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_TEXT, MarieEatingSpeechText));
        MarieEatingSpeechText.DOFade(1, 0.3f);
        yield return new WaitForSeconds(4f);
        doneButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the hint for the first ingredient still present, in the order kettle, jam, sugar.
    /// Destroyed ingredients test false, so once all three are gone nothing is shown.
    /// </summary>
    private void NextTipHand()
    {
        if (!animating && !dragging)
        {
            if (kettle)
            {
                tipHand[0].SetActive(true);
            }
            else if (jam)
            {
                tipHand[1].SetActive(true);
            }
            else if (sugar)
            {
                tipHand[2].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hides every hint hand; called when a drag begins and when a mold is tapped.
    /// </summary>
    public void TipsOff()
    {
        foreach (GameObject item in tipHand)
        {
            item.SetActive(false);
        }        
    }

    /// <summary>
    /// Steps the mold list by 200 units: 1 moves it up while y is at most 110, and any other value
    /// moves it down while y is at least -110. From y 90, pressing 1 goes to 290, after which
    /// further presses of 1 do nothing; pressing 0 from 290 steps to 90, -110 and -310, where it
    /// stops. The check reads the current position, so a press during the 0.3 s tween uses the
    /// value mid-tween.
    /// </summary>
    public void ScrollButton(int value)
    {
        switch (value)
        {
            case 0:
            default:
                if (shapeScrollProduct.GetComponent<RectTransform>().anchoredPosition.y >= -110f)
                {
                    MusicManager.Instance.PlaySound("button_tap");
                    shapeScrollProduct.transform.GetComponent<RectTransform>().DOAnchorPosY(shapeScrollProduct.transform.GetComponent<RectTransform>().anchoredPosition.y - 200f, 0.3f);
                }
                break;
            case 1:
                if (shapeScrollProduct.GetComponent<RectTransform>().anchoredPosition.y <= 110f)
                {
                    MusicManager.Instance.PlaySound("button_tap");
                    shapeScrollProduct.transform.GetComponent<RectTransform>().DOAnchorPosY(shapeScrollProduct.transform.GetComponent<RectTransform>().anchoredPosition.y + 200f, 0.3f);
                }
                break;
        }
    }
}
