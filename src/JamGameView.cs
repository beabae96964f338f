/*
 * Runs a jam-making mini game on one Unity UI view. Marie names a random fruit, and the player
 * catches that fruit in a sliding basket. The player then cooks it by dragging fruit, kettle,
 * sugar, scoop, pan and cap onto targets, fills a jar with a second scoop and spoon-feeds a bear.
 * An outside controller sets the stage and calls CallShowStage, and the view reports each finished
 * step by publishing EVENT_STAGE_FINISHED on the UniRx MessageBroker. Pointer and trigger events
 * come in through UniRx observables and go to shared drag and trigger handlers, which tell objects
 * apart by instance ID or by tag. A successful drop starts a coroutine that plays the step with
 * DOTween, updates a counter and clears currentGameObject, while the animating and dragging flags
 * gate further input and the delayed hint hands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using Spine.Unity;

public class JamGameView : MonoBehaviour
{
    /// <summary>
    /// Set to whichever instance ran Awake last, so other code can reach this view without holding
    /// a reference; the shown code never clears it, even when the object is disabled or destroyed.
    /// </summary>
    public static JamGameView Instance;
    /// <summary>
    /// Created fresh in OnEnable and disposed in OnDisable. Subscriptions made later, such as the
    /// pan drag listeners added in ScoopCoroutine and the tutorial button listener in HideMarie,
    /// join the same bag and end with it.
    /// </summary>
    private CompositeDisposable disposables;

    [Header("Menu")]
    public Button homeButton;
    public Button tutorialDoneButton;
    public Button doneButton;
    public Button helpButton;

    /// <summary>
    /// The tipHand entries are hint hands indexed by step, as the code uses them: 0 basket fruit, 1
    /// kettle, 2 sugar, 3 first scoop, 4 pan to stove, 5 cap, 6 second scoop to pan, 7 second scoop
    /// to jar, 8 wooden spoon to jam, 9 spoon to bear, so at least ten entries are needed. TipsOff
    /// hides them all at once.
    /// </summary>
    [Header("Tips")]
    public GameObject[] tipHand;
    public GameObject tipArrow;
    /// <summary>
    /// The step coroutines move tipArrowPosition to the next drop target before the next drag.
    /// tipArrow itself is shown only between a drag's begin and its end.
    /// </summary>
    public Transform tipArrowPosition;

    [Header("Marie")]
    public SpeakerView viewSpeaker;
    public GameObject Marie;
    public GameObject MarieSpeech;
    public Text MarieSpeechText;
    /// <summary>
    /// Sparkling reassigns this for every child it animates, so it ends up holding the sequence of
    /// the last child whose shrink tween finished.
    /// </summary>
    private Sequence animSeq;
    public GameObject objSparkling;

    /// <summary>
    /// The basket is dragged sideways during the catching game, then slides aside and becomes the
    /// source of fruit during cooking. Like any Unity object it tests false once destroyed, and
    /// later steps use that to know every fruit has been used.
    /// </summary>
    [Header("JamMiniGame")]
    public Button basket;
    public GameObject basketInner;
    /// <summary>
    /// Both symbol arrays are indexed by selectedIngredient, so each needs four entries in the same
    /// fruit order the if chains use: 0 cherry, 1 apple, 2 raspberry, 3 strawberry.
    /// </summary>
    public GameObject[] ingredientSymbol;
    public GameObject[] ingredientSymbolOnBasket;
    /// <summary>
    /// These are templates for falling items. CollectingIngredientCreation copies entry
    /// selectedIngredient, so entries 0 to 3 must be the four fruits in that order.
    /// OtherIngredientCreation may copy any index from 0 to 8, so at least nine entries are needed.
    /// </summary>
    public GameObject[] otherIngredients;
    public GameObject gamePanel;
    public Text number;
    /// <summary>
    /// Each basket fruit array holds three sprites. One appears for every two catches (at catches
    /// 2, 4 and 6), and one is hidden for every two fruits taken out again during cooking.
    /// </summary>
    public GameObject[] raspberryInBasket;
    public GameObject[] strawberryInBasket;
    public GameObject[] appleInBasket;
    public GameObject[] cherryInBasket;
    /// <summary>
    /// Catch progress from 0 to 1, raised in six steps by OnTriggerEnter2D.
    /// </summary>
    public Slider slider;
    /// <summary>
    /// PlacingObjects fades and then hides both arrows when cooking starts, so two entries are
    /// needed.
    /// </summary>
    public GameObject[] arrow;
    /// <summary>
    /// Index 0 to 3 of the fruit picked when the MarieAppearance stage is shown. It chooses the
    /// branch in every per-fruit if chain and indexes every per-fruit array.
    /// </summary>
    private int selectedIngredient;
    /// <summary>
    /// Count of items spawned so far. Its parity makes IngredientCoroutine alternate between a
    /// wanted fruit (even) and a decoy (odd).
    /// </summary>
    private int spawnedIngredients;
    /// <summary>
    /// Wanted fruits caught by the basket. Reaching 6 ends the spawn loop, and the values 2, 4 and
    /// 6 switch on basket sprites.
    /// </summary>
    private int caughtIngredients;

    [Header("Cooking")]
    public Button basketTouch;
    public Button sugar;
    public GameObject sugarShadow;
    public Button kettle;
    public GameObject kettleShadow;
    public GameObject pan;
    public GameObject panFront;
    public GameObject panShadow;
    public GameObject panTrigger;
    public Button scoop;
    public GameObject ingredientCherry;
    public GameObject ingredientApple;
    public GameObject ingredientRaspberry;
    public GameObject ingredientStrawberry;
    /// <summary>
    /// Fruits dropped into the pan so far. OnTriggerEnter2D increments it before
    /// CollectedIngredientCoroutine reads it. OnBeginDrag and DragEndCoroutine read it to pick
    /// which basket sprite to hide or restore.
    /// </summary>
    private int collectedIngredientAmount;
    /// <summary>
    /// Five pouring frames that KettleCoroutine plays in order, animationDelay apart.
    /// </summary>
    public GameObject[] waterFrames;
    /// <summary>
    /// Entry 0 is the water layer that KettleCoroutine raises and ScoopCoroutine hides again when
    /// mixing starts.
    /// </summary>
    public GameObject[] ingredientsInPan;
    /// <summary>
    /// Its sortingOrder is raised while something is poured or dropped into the pan (to 4, or to 2
    /// while jam is scooped) and set back to -11 afterwards, so it sorts higher only during those
    /// motions.
    /// </summary>
    public SpriteRenderer bluePanFront;
    /// <summary>
    /// Pan fruit sprites shown by CollectedIngredientCoroutine. Cherry and raspberry use three
    /// entries, shown at drop counts 1, 3 and 5. Apple and strawberry use five entries, shown at
    /// counts 1 to 5. ScoopCoroutine hides every entry of the chosen fruit.
    /// </summary>
    public GameObject[] cherryInpan;
    public GameObject[] appleInpan;
    public GameObject[] raspberryInpan;
    public GameObject[] strawberryInpan;
    public Button stove;
    public Button cap;
    public Slider jamSlider;
    public Button secondScoop;
    public GameObject ingredientInSecondScoop;
    public Slider jamInSecondScoop;
    /// <summary>
    /// scooped counts jam taken from the pan and jamToTheBank counts scoops poured into the jar.
    /// The pan and jar steps alternate, so scooped is equal to jamToTheBank or one ahead of it, and
    /// both reach 3 at the end.
    /// </summary>
    private int scooped, jamToTheBank;
    /// <summary>
    /// Seven jar-filling frames that JamToTheBankCoroutine plays in order.
    /// </summary>
    public GameObject[] jamFrames;
    /// <summary>
    /// Jar sticker per fruit; ShowStage picks one by selectedIngredient when cooking starts.
    /// </summary>
    public GameObject[] stickers;
    /// <summary>
    /// panOnStove, capOnPan and scoopOnPan decide which hint hand may show. CapCoroutine clears
    /// scoopOnPan and panOnStove, and the jam steps set them again, so these flags are reused
    /// across phases. dragging is true between a drag's begin and end, and the step coroutines also
    /// reset it.
    /// </summary>
    private bool panOnStove, dragging, capOnPan, scoopOnPan;
    /// <summary>
    /// The object whose drag began last while animating was false. OnDrag and DragEndCoroutine act
    /// only on it. Every success coroutine sets it to null, so the end of a successful drag does
    /// not send the object back to startPos.
    /// </summary>
    private Button currentGameObject;
    /// <summary>
    /// World position of the dragged object when its drag began. A missed drop returns the object
    /// there, and the kettle, sugar, scoop and spoon also go back there after their step.
    /// </summary>
    private Vector3 startPos;
    /// <summary>
    /// True while a step animation runs. The drag handlers ignore input while it is set, and most
    /// hint checks require it to be false.
    /// </summary>
    public bool animating;

    [Header("Bear Feeding")]
    public GameObject gameCanvas;
    public GameObject backgroundCanvas;
    public GameObject bearCanvas;
    public GameObject bearSpoonCanvas;
    public Button woodenSpoon;
    public Slider bearJamSlider;
    /// <summary>
    /// Bear jar sticker per fruit, indexed by selectedIngredient.
    /// </summary>
    public GameObject[] bearJamSticker;
    public GameObject jamInSpoon;
    /// <summary>
    /// Spoonfuls taken from the bear jar. Its value before the increment picks the jar level 0.66,
    /// 0.33 or 0, and reaching 3 ends the feeding.
    /// </summary>
    private int bearJamAmount;
    public Button bearMouth;
    /// <summary>
    /// True from the moment the spoon holds jam until the bear eats it. WoodenSpoonJamming acts
    /// only when it is false and BearEating only when it is true, so the two alternate. After the
    /// third feeding it is left true.
    /// </summary>
    private bool spoonJammed;

    [Header("ParticleSystem")]
    public ParticleSystem starParticle;
    public ParticleSystem sugarParticle;
    public ParticleSystem bearParticle;
    public SkeletonAnimation skeletonAnimation;
    public SkeletonAnimation capSkeletonAnimation;
    public SkeletonAnimation bearSkeletonAnimation;

    /// <summary>
    /// Stage set by the outside controller through SetCurrentStage. ShowStage, the help button, the
    /// speech text and DoneClick all branch on it.
    /// </summary>
    private JamStage currentStage = JamStage.None;
    /// <summary>
    /// Read only by HideMarie, to decide what follows Marie leaving.
    /// </summary>
    private JamStage prevStage = JamStage.None;
    /// <summary>
    /// Set when help is pressed during CollectIngredients. Closing the tutorial afterwards then
    /// only resumes time, instead of reporting MarieAppearance as finished again.
    /// </summary>
    private bool tutorialReopened;
    /// <summary>
    /// Seconds between frames of the water and jam frame animations.
    /// </summary>
    private float animationDelay = 0.1f;
    /// <summary>
    /// Cooking steps left: six fruits plus the kettle and the sugar. All three cooking coroutines
    /// decrement it. KettleCoroutine and SugarCoroutine end cooking when it reaches 0, while
    /// CollectedIngredientCoroutine instead checks that basket, kettle and sugar are all destroyed.
    /// </summary>
    private int ingredientsAmount = 8;
    /// <summary>
    /// Fruits still in the basket for cooking. When it reaches 0 the basket slides out and is
    /// destroyed.
    /// </summary>
    private int ingredientsInBasket = 6;

    /// <summary>
    /// Unity runs Awake before this object's OnEnable, so Instance is set before any listener is
    /// wired.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Wires every button and draggable to the shared handlers. Each lambda passes its own object's
    /// instance ID, and the handler compares that ID against each field to find the sender. The
    /// pan's drag events are not wired here; ScoopCoroutine subscribes them, so the pan cannot be
    /// dragged before mixing is done.
    /// </summary>
    void OnEnable()
    {
        disposables = new CompositeDisposable();
        homeButton.OnClickAsObservable().Subscribe(_ => OnClick(homeButton.GetInstanceID())).AddTo(disposables);
        doneButton.OnClickAsObservable().Subscribe(_ => OnClick(doneButton.GetInstanceID())).AddTo(disposables);
        helpButton.OnClickAsObservable().Subscribe(_ => OnClick(helpButton.GetInstanceID())).AddTo(disposables);
        tutorialDoneButton.OnClickAsObservable().Subscribe(_ => OnClick(tutorialDoneButton.GetInstanceID())).AddTo(disposables);

        // The basket has only a drag listener, with no begin or end, because during catching it
        // just follows the pointer horizontally.
        basket.OnDragAsObservable().Subscribe(_ => OnDrag(basket.GetInstanceID())).AddTo(disposables);

        kettle.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(kettle.GetInstanceID())).AddTo(disposables);
        kettle.OnDragAsObservable().Subscribe(_ => OnDrag(kettle.GetInstanceID())).AddTo(disposables);
        kettle.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(kettle.GetInstanceID())).AddTo(disposables);

        sugar.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(sugar.GetInstanceID())).AddTo(disposables);
        sugar.OnDragAsObservable().Subscribe(_ => OnDrag(sugar.GetInstanceID())).AddTo(disposables);
        sugar.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(sugar.GetInstanceID())).AddTo(disposables);

        scoop.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(scoop.GetInstanceID())).AddTo(disposables);
        scoop.OnDragAsObservable().Subscribe(_ => OnDrag(scoop.GetInstanceID())).AddTo(disposables);
        scoop.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(scoop.GetInstanceID())).AddTo(disposables);

        basketTouch.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(basketTouch.GetInstanceID())).AddTo(disposables);
        basketTouch.OnDragAsObservable().Subscribe(_ => OnDrag(basketTouch.GetInstanceID())).AddTo(disposables);
        basketTouch.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(basketTouch.GetInstanceID())).AddTo(disposables);

        cap.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(cap.GetInstanceID())).AddTo(disposables);
        cap.OnDragAsObservable().Subscribe(_ => OnDrag(cap.GetInstanceID())).AddTo(disposables);
        cap.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(cap.GetInstanceID())).AddTo(disposables);

        secondScoop.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(secondScoop.GetInstanceID())).AddTo(disposables);
        secondScoop.OnDragAsObservable().Subscribe(_ => OnDrag(secondScoop.GetInstanceID())).AddTo(disposables);
        secondScoop.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(secondScoop.GetInstanceID())).AddTo(disposables);

        woodenSpoon.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(woodenSpoon.GetInstanceID())).AddTo(disposables);
        woodenSpoon.OnDragAsObservable().Subscribe(_ => OnDrag(woodenSpoon.GetInstanceID())).AddTo(disposables);
        woodenSpoon.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(woodenSpoon.GetInstanceID())).AddTo(disposables);

        // Relays objects touching the pan into OnTriggerEnter2D by passing the matching
        // draggable's own collider. OnTriggerEnter2D then branches on that collider's tag, so the
        // tag of the passed object picks the step.
        pan.OnTriggerEnter2DAsObservable()
            .Subscribe(data => {
                if (data.gameObject.tag == "Kettle")
                {
                    OnTriggerEnter2D(kettle.GetComponent<BoxCollider2D>());
                }
                else if (data.gameObject.tag == "Sugar")
                {
                    OnTriggerEnter2D(sugar.GetComponent<BoxCollider2D>());
                }
                else if (data.gameObject.tag == "Scoop")
                {
                    OnTriggerEnter2D(scoop.GetComponent<BoxCollider2D>());
                }
                else if (data.gameObject.tag == "CookingIngredient")
                {
                    OnTriggerEnter2D(ingredientCherry.GetComponent<BoxCollider2D>());
                }
                else if (data.gameObject.tag == "CookingIngredient")
                {
                    OnTriggerEnter2D(ingredientApple.GetComponent<BoxCollider2D>());
                }
                else if (data.gameObject.tag == "CookingIngredient")
                {
                    OnTriggerEnter2D(ingredientRaspberry.GetComponent<BoxCollider2D>());
                }
                else if (data.gameObject.tag == "CookingIngredient")
                {
                    OnTriggerEnter2D(ingredientStrawberry.GetComponent<BoxCollider2D>());
                }
                else if (data.gameObject.tag == "Cap")
                {
                    OnTriggerEnter2D(cap.GetComponent<BoxCollider2D>());
                }
                else if (data.gameObject.tag == "ScoopPlayer")
                {
                    // The second scoop is tagged ScoopPlayer while empty and Player while full, so
                    // only an empty scoop reaches this branch. OnTriggerEnter2D then reads the
                    // same tag and starts a jam pickup.
                    OnTriggerEnter2D(secondScoop.GetComponent<BoxCollider2D>());
                }
            });

        // The stove reacts only to the pan, and passes panTrigger's collider, whose tag then picks
        // the step in OnTriggerEnter2D.
        stove.OnTriggerEnter2DAsObservable()
            .Subscribe(data => {
                if (data.gameObject.tag == "Pan")
                {
                    OnTriggerEnter2D(panTrigger.GetComponent<BoxCollider2D>());
                }
            });

        // The jar slider reacts only to a full second scoop, which JamTakingCoroutine tagged
        // Player. It forwards the scoop's collider, so the Player tag leads to a pour.
        jamSlider.OnTriggerEnter2DAsObservable()
            .Subscribe(data =>
            {
                if (data.gameObject.tag == "Player")
                {
                    OnTriggerEnter2D(secondScoop.GetComponent<BoxCollider2D>());
                }
            });

        // The spoon has two separate listeners. Touching the jam jar forwards bearJamSlider's
        // collider, and touching the bear forwards bearMouth's. The spoonJammed guards inside
        // WoodenSpoonJamming and BearEating keep the order jam, then bear.
        woodenSpoon.OnTriggerEnter2DAsObservable()
            .Subscribe(data =>
            {
                if (data.gameObject.tag == "Jam")
                {
                    OnTriggerEnter2D(bearJamSlider.GetComponent<BoxCollider2D>());
                }
            });

        // bearMouth's collider is enabled only after the spoon is filled, and is disabled again
        // when eating starts.
        woodenSpoon.OnTriggerEnter2DAsObservable()
            .Subscribe(data =>
            {
                if (data.gameObject.tag == "Bear")
                {
                    OnTriggerEnter2D(bearMouth.GetComponent<BoxCollider2D>());
                }
            });
    }

    /// <summary>
    /// Disposing ends every listener in the bag, including the ones added after OnEnable. OnEnable
    /// builds a new bag each time, so the view can be enabled again.
    /// </summary>
    void OnDisable()
    {
        disposables.Dispose();
    }

    /// <summary>
    /// Only stores the stage; nothing changes on screen until CallShowStage.
    /// </summary>
    public void SetCurrentStage(JamStage stage)
    {
        currentStage = stage;
    }

    /// <summary>
    /// Stored for HideMarie, which reacts to the stage that came before Marie's speech.
    /// </summary>
    public void SetPrevStage(JamStage stage)
    {
        prevStage = stage;
    }

    /// <summary>
    /// Public entry for the controller; runs the set-up for whatever currentStage holds.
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
    /// Starts each stage from currentStage. Stages that need set-up start coroutines here; the
    /// others are driven by the coroutine that ended the step before them.
    /// </summary>
    private void ShowStage()
    {
        switch (currentStage)
        {
            case JamStage.MarieAppearance:
                {
                    animating = true;
                    ShowSpeechBubble();
                    // Random.Range with int bounds excludes the upper bound, so the result is 0 to
                    // 3, one per fruit. The basket then shows that fruit's symbol.
                    selectedIngredient = UnityEngine.Random.Range(0, 4);
                    ingredientSymbolOnBasket[selectedIngredient].SetActive(true);
                }
                break;
            case JamStage.NumberCount:
                {
                    animating = false;
                    StartCoroutine(NumberCoroutine());
                }
                break;
            case JamStage.CollectIngredients:
                {
                    // Each run spawns one item, waits two seconds and starts the next run, until
                    // six wanted fruits are caught.
                    StartCoroutine("IngredientCoroutine");
                }
                break;
            case JamStage.MarieCongrats:
                {
                    ShowSpeechBubble();
                }
                break;
            case JamStage.JamCooking:
                {
                    // PlacingObjects brings in the basket, kettle, sugar and pan one after
                    // another.
                    StartCoroutine(PlacingObjects());

                    // Shows the jar sticker that matches the fruit; the sticker index equals
                    // selectedIngredient.
                    if (selectedIngredient == 0)
                    {
                        stickers[0].SetActive(true);
                    }
                    else if (selectedIngredient == 1)
                    {
                        stickers[1].SetActive(true);
                    }
                    else if (selectedIngredient == 2)
                    {
                        stickers[2].SetActive(true);
                    }
                    else if (selectedIngredient == 3)
                    {
                        stickers[3].SetActive(true);
                    }
                }
                break;
            // No set-up here. The scoop, stove, cap, second scoop and jar are slid in by
            // KettleCoroutine, SugarCoroutine, CollectedIngredientCoroutine, ScoopCoroutine and
            // CapCoroutine as each earlier step ends.
            case JamStage.JamMixing:
                {
                }
                break;
            case JamStage.ClosingJamWithCap:
                {
                }
                break;
            case JamStage.JamReady:
                {
                }
                break;
            case JamStage.SpillingJamToTheBank:
                {
                }
                break;
            case JamStage.BearFeeding:
                {
                    // BearAppearance swaps canvases after two seconds, and the bear jar gets the
                    // sticker of the same fruit.
                    StartCoroutine(BearAppearance());

                    if (selectedIngredient == 0)
                    {
                        bearJamSticker[0].SetActive(true);
                    }
                    else if (selectedIngredient == 1)
                    {
                        bearJamSticker[1].SetActive(true);
                    }
                    else if (selectedIngredient == 2)
                    {
                        bearJamSticker[2].SetActive(true);
                    }
                    else if (selectedIngredient == 3)
                    {
                        bearJamSticker[3].SetActive(true);
                    }
                }
                break;
            default:
                break;
        }
    }


    private void HideStage()
    {
        switch (currentStage)
        {
            case JamStage.MarieAppearance:
                {

                }
                break;
            case JamStage.NumberCount:
                {

                }
                break;
            case JamStage.CollectIngredients:
                {

                }
                break;
            case JamStage.MarieCongrats:
                {

                }
                break;
            case JamStage.JamCooking:
                {

                }
                break;
            case JamStage.JamMixing:
                {

                }
                break;
            case JamStage.ClosingJamWithCap:
                {

                }
                break;
            case JamStage.JamReady:
                {

                }
                break;
            case JamStage.SpillingJamToTheBank:
                {

                }
                break;
            case JamStage.BearFeeding:
                {

                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows Marie for currentStage. It sets the speech text, slides Marie in, fades the bubble in,
    /// shows the fruit symbol, and after 3.6 seconds hands over to HideMarie.
    /// </summary>
    IEnumerator MarieHello()
    {
        Marie.SetActive(true);
        MarieSpeech.SetActive(true);

        if (currentStage == JamStage.MarieAppearance)
        {
            // The text object's name is set before the localize event is published with the Text
            // itself, so the name is what differs between the stages.
            MarieSpeechText.gameObject.name = "LetsCollect";
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_TEXT, MarieSpeechText));
        }
        else if (currentStage == JamStage.MarieCongrats)
        {
            // Moves the text to y 0 at once (zero duration) before the congratulation is shown.
            MarieSpeechText.GetComponent<RectTransform>().DOAnchorPosY(0f, 0f);
            MarieSpeechText.gameObject.name = "Excellent";
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_TEXT, MarieSpeechText));
        }
        else if (currentStage == JamStage.SpillingJamToTheBank)
        {
            MarieSpeechText.gameObject.name = "WellDone";
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_TEXT, MarieSpeechText));
        }
        else if (currentStage == JamStage.BearFeeding)
        {
            MarieSpeechText.gameObject.name = "Delicious";
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_TEXT, MarieSpeechText));
        }

        // After a one-second pause, the slide to x -1000 is awaited in full before the bubble
        // appears.
        yield return new WaitForSeconds(1);
        yield return Marie.GetComponent<RectTransform>().DOAnchorPosX(-1000, 1f).SetEase(Ease.OutBack, 0.8f, 1f).WaitForKill();

        // Unfreezes the SkeletonGraphic so Marie animates while she speaks; HideMarie freezes it
        // again.
        Marie.GetComponent<SkeletonGraphic>().freeze = false;

        // Alpha is set to 0 first, so the fade always runs from transparent to opaque whatever the
        // earlier alpha was.
        var speechImage = MarieSpeech.GetComponent<Image>();
        var color = speechImage.color;
        color.a = 0f;
        speechImage.color = color;
        yield return MarieSpeech.GetComponent<Image>().DOFade(1f, 0.5f).WaitForKill();
        ingredientSymbol[selectedIngredient].SetActive(true);
        var speechText = MarieSpeechText.GetComponent<Text>();
        color = speechText.color;
        color.a = 0f;
        speechText.color = color;
        MarieSpeechText.GetComponent<Text>().DOFade(1f, 0.3f);

        // The bubble stays up for 3.6 seconds before HideMarie.
        yield return new WaitForSeconds(3.6f);

        HideMarie();
    }

    /// <summary>
    /// Ends Marie's appearance. It first reports or starts what comes next based on prevStage, then
    /// fades the text, symbol and bubble, and slides Marie off to x 1500 before deactivating her.
    /// </summary>
    private void HideMarie()
    {
        // After the catching game, the MarieCongrats stage reports itself finished. After the jar
        // is filled, the bear scene starts instead.
        if (prevStage == JamStage.CollectIngredients)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, JamStage.MarieCongrats));
        }
        else if (prevStage == JamStage.SpillingJamToTheBank)
        {
            StartCoroutine(BearAppearance());
        }

        Marie.GetComponent<SkeletonGraphic>().freeze = true;
        MarieSpeechText.GetComponent<Text>().DOFade(0f, 0.3f);
        ingredientSymbol[selectedIngredient].GetComponent<Image>().DOFade(0f, 0.3f);
        // The slide out starts only when the bubble fade ends, and Marie and the bubble are
        // deactivated only when the slide ends.
        MarieSpeech.GetComponent<Image>().DOFade(0f, 0.5f).OnComplete(() =>
        {
            Marie.GetComponent<RectTransform>().DOAnchorPosX(1500, 0.5f).SetEase(Ease.InBack, 0.8f, 2f).OnComplete(() =>
            {
                MarieSpeech.SetActive(false);
                Marie.SetActive(false);
            });
        });

        tutorialDoneButton.OnClickAsObservable().Subscribe(_ => OnClick(tutorialDoneButton.GetInstanceID())).AddTo(disposables);
    }

    /// <summary>
    /// Shows objSparkling and makes each of its direct children twinkle without end, with a random
    /// size, angle and delay. One second later it plays two sounds.
    /// </summary>
    IEnumerator Sparkling()
    {
        objSparkling.SetActive(true);
        // GetComponentInChildren also searches the object itself, so it returns objSparkling's own
        // RectTransform. Enumerating a Transform walks its direct children.
        foreach (RectTransform rt in objSparkling.GetComponentInChildren<RectTransform>())
        {
            if (rt != objSparkling.GetComponent<RectTransform>())
            {
                rt.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 0f), 0.2f);
                // Each child first fades and shrinks to nothing in 0.2 seconds, and only then is
                // its looping sequence built.
                rt.DOScale(new Vector2(0f, 0f), 0.2f).OnComplete(() =>
                {
                    animSeq = DOTween.Sequence();
                    // Example: scaleRandom 2, randomRotation 90 and randomDelay 1.5 give 1.5 s of
                    // idle time, then 0.5 s growing to scale 2 while turning to 90 degrees and
                    // fading in, then 0.5 s back to scale 0, 0 degrees and transparent.
                    var scaleRandom = UnityEngine.Random.Range(0.5f, 3f);
                    var randomRotation = UnityEngine.Random.Range(0f, 360f);
                    var randomDelay = UnityEngine.Random.Range(1f, 2f);
                    animSeq.Append(rt.DOScale(new Vector2(scaleRandom, scaleRandom), 0.5f));
                    animSeq.Join(rt.DORotate(new Vector3(0f, 0f, randomRotation), 0.5f));
                    animSeq.Join(rt.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 1f), 0.5f));
                    animSeq.Append(rt.DOScale(new Vector2(0f, 0f), 0.5f));
                    animSeq.Join(rt.DORotate(new Vector3(0f, 0f, 0f), 0.5f));
                    animSeq.Join(rt.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 0f), 0.5f));
                    // The delay is prepended before looping, so every restart waits again.
                    // SetLoops(-1) repeats without end, and OnPlay makes sure the parent is active
                    // when the sequence plays.
                    animSeq.PrependInterval(randomDelay).Play().SetLoops(-1, LoopType.Restart).OnPlay(() => objSparkling.SetActive(true));
                });
            }
        }
        yield return new WaitForSeconds(1f);
        MusicManager.Instance.PlaySound("Voice_ura");
        MusicManager.Instance.PlaySound("CleanSparkle");
    }
    /// <summary>
    /// Hides every hint hand. Called when a drag begins (unless animating) and on every drag move.
    /// </summary>
    private void TipsOff()
    {
        foreach (var hand in tipHand)
        {
            hand.SetActive(false);
        }
    }

    /// <summary>
    /// Finds the clicked button by comparing instance IDs, one branch per button.
    /// </summary>
    private void OnClick(int instanceID)
    {
        if (instanceID == homeButton.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOAD_SCENE, "Menu"));
            // Time scale is set back to 1 when leaving, so a pause from the help tutorial does not
            // carry into the menu.
            Time.timeScale = 1f;
        }
        else if (instanceID == tutorialDoneButton.GetInstanceID())
        {
            tutorialDoneButton.gameObject.SetActive(false);
            // The first close reports MarieAppearance finished. After help has reopened the
            // tutorial, closing it only unpauses.
            if (!tutorialReopened)
            {
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, JamStage.MarieAppearance));
            }
            else
            {
                Time.timeScale = 1f;
            }
        }
        else if (instanceID == doneButton.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            SwitchButtonDone();
        }
        else if (instanceID == helpButton.GetInstanceID())
        {
            // Help shows the hint for the step in progress. In the cooking and bear stages it
            // shows nothing while animating or dragging.
            switch (currentStage)
            {
                case JamStage.MarieAppearance:
                    {
                    }
                    break;
                case JamStage.NumberCount:
                    {
                    }
                    break;
                case JamStage.CollectIngredients:
                    {
                        tutorialReopened = true;
                        tutorialDoneButton.gameObject.SetActive(true);
                        // A time scale of 0 stops WaitForSeconds waits from advancing, so the
                        // spawn loop pauses until the tutorial is closed.
                        Time.timeScale = 0f;
                    }
                    break;
                case JamStage.MarieCongrats:
                    {
                    }
                    break;
                case JamStage.JamCooking:
                    {
                        // Unity objects test false once destroyed, so this picks the first source
                        // still present: the basket, then the kettle, then the sugar.
                        if (!animating && !dragging && basket) { tipHand[0].SetActive(true); }
                        else if (!animating && !dragging && !basket && kettle) { tipHand[1].SetActive(true); }
                        else if (!animating && !dragging && !basket && !kettle && sugar) { tipHand[2].SetActive(true); }
                    }
                    break;
                case JamStage.JamMixing:
                    {
                        if (!animating && !dragging && !scoopOnPan) { tipHand[3].SetActive(true); }
                    }
                    break;
                case JamStage.ClosingJamWithCap:
                    {
                        // Before the pan is on the stove the pan hint shows. Once it is there, the
                        // cap hint shows until the cap is on.
                        if (!animating && !panOnStove && !dragging)
                        {
                            tipHand[4].SetActive(true);
                        }
                        else if (!animating && !dragging && !capOnPan)
                        {
                            tipHand[5].SetActive(true);
                        }
                    }
                    break;
                case JamStage.JamReady:
                    {
                        JammingTipHand();
                    }
                    break;
                case JamStage.SpillingJamToTheBank:
                    {
                        JammingTipHand();
                    }
                    break;
                case JamStage.BearFeeding:
                    {
                        // Spoon-to-jam hint, shown only while the spoon is empty.
                        if (!animating && !dragging && !spoonJammed)
                        {
                            tipHand[8].SetActive(true);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Starts a drag. It hides hints unless animating and shows the target arrow. For the object
    /// matching instanceID it records startPos, makes it currentGameObject, enables its collider
    /// and moves it to the top. Every branch requires animating to be false, so a drag that begins
    /// during a step animation is not taken up.
    /// </summary>
    private void OnBeginDrag(int instanceID)
    {
        dragging = true;
        if (!animating) TipsOff();
        // tipArrow is shown even while animating; OnEndDrag hides it.
        tipArrow.SetActive(true);
        if (instanceID == kettle.GetInstanceID() && !animating)
        {
            // Kettle and sugar grow while held (to 1.8 and 0.9) and shrink back to 1.7 and 0.8 in
            // DragEndCoroutine. Their colliders are on only during a drag, so only a held object
            // can trigger a step.
            kettle.transform.DOScale(new Vector3(1.8f, 1.8f, 1f), 0.5f);
            kettle.GetComponent<BoxCollider2D>().enabled = true;
            startPos = kettle.transform.position;
            // With raycastTarget false, the held image does not catch UI raycasts. It is set back
            // to true once the object returns.
            kettle.GetComponent<Image>().raycastTarget = false;
            // SetAsLastSibling draws the object above its UI siblings while it is held.
            kettle.transform.SetAsLastSibling();
            currentGameObject = kettle;
            kettleShadow.SetActive(false);
        }
        else if (instanceID == sugar.GetInstanceID() && !animating)
        {
            sugar.transform.DOScale(new Vector3(0.9f, 0.9f, 1f), 0.5f);
            sugar.GetComponent<BoxCollider2D>().enabled = true;
            startPos = sugar.transform.position;
            sugar.GetComponent<Image>().raycastTarget = false;
            sugar.transform.SetAsLastSibling();
            currentGameObject = sugar;
            sugarShadow.SetActive(false);
        }
        else if (instanceID == scoop.GetInstanceID() && !animating)
        {
            scoop.GetComponent<BoxCollider2D>().enabled = true;
            startPos = scoop.transform.position;
            scoop.transform.SetAsLastSibling();
            currentGameObject = scoop;
        }
        else if (instanceID == basketTouch.GetInstanceID() && !animating)
        {
            // A drag from basketTouch moves one fruit object of the chosen kind. When
            // collectedIngredientAmount is 1, 3 or 5, the basket sprite for that pair is hidden.
            // Trace over drags at counts 0 to 5: nothing, [0], nothing, [1], nothing, [2]. So each
            // sprite leaves with the second fruit of its pair.
            if (selectedIngredient == 0)
            {
                if (collectedIngredientAmount == 1)
                {
                    ingredientCherry.SetActive(true);
                    cherryInBasket[0].SetActive(false);
                    startPos = ingredientCherry.transform.position;
                    currentGameObject = basketTouch;
                    ingredientCherry.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientCherry.transform.SetAsLastSibling();
                }
                else if (collectedIngredientAmount == 3)
                {
                    ingredientCherry.SetActive(true);
                    cherryInBasket[1].SetActive(false);
                    startPos = ingredientCherry.transform.position;
                    currentGameObject = basketTouch;
                    ingredientCherry.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientCherry.transform.SetAsLastSibling();
                }
                else if (collectedIngredientAmount == 5)
                {
                    ingredientCherry.SetActive(true);
                    cherryInBasket[2].SetActive(false);
                    startPos = ingredientCherry.transform.position;
                    currentGameObject = basketTouch;
                    ingredientCherry.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientCherry.transform.SetAsLastSibling();
                }
                else
                {
                    ingredientCherry.SetActive(true);
                    startPos = ingredientCherry.transform.position;
                    currentGameObject = basketTouch;
                    ingredientCherry.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientCherry.transform.SetAsLastSibling();
                }
            }
            else if (selectedIngredient == 1)
            {
                if (collectedIngredientAmount == 1)
                {
                    ingredientApple.SetActive(true);
                    appleInBasket[0].SetActive(false);
                    startPos = ingredientApple.transform.position;
                    currentGameObject = basketTouch;
                    ingredientApple.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientApple.transform.SetAsLastSibling();
                }
                else if (collectedIngredientAmount == 3)
                {
                    ingredientApple.SetActive(true);
                    appleInBasket[1].SetActive(false);
                    startPos = ingredientApple.transform.position;
                    currentGameObject = basketTouch;
                    ingredientApple.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientApple.transform.SetAsLastSibling();
                }
                else if (collectedIngredientAmount == 5)
                {
                    ingredientApple.SetActive(true);
                    appleInBasket[2].SetActive(false);
                    startPos = ingredientApple.transform.position;
                    currentGameObject = basketTouch;
                    ingredientApple.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientApple.transform.SetAsLastSibling();
                }
                else
                {
                    ingredientApple.SetActive(true);
                    startPos = ingredientApple.transform.position;
                    currentGameObject = basketTouch;
                    ingredientApple.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientApple.transform.SetAsLastSibling();
                }
            }
            else if (selectedIngredient == 2)
            {
                if (collectedIngredientAmount == 1)
                {
                    ingredientRaspberry.SetActive(true);
                    raspberryInBasket[0].SetActive(false);
                    startPos = ingredientRaspberry.transform.position;
                    currentGameObject = basketTouch;
                    ingredientRaspberry.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientRaspberry.transform.SetAsLastSibling();
                }
                else if (collectedIngredientAmount == 3)
                {
                    ingredientRaspberry.SetActive(true);
                    raspberryInBasket[1].SetActive(false);
                    startPos = ingredientRaspberry.transform.position;
                    currentGameObject = basketTouch;
                    ingredientRaspberry.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientRaspberry.transform.SetAsLastSibling();
                }
                else if (collectedIngredientAmount == 5)
                {
                    ingredientRaspberry.SetActive(true);
                    raspberryInBasket[2].SetActive(false);
                    startPos = ingredientRaspberry.transform.position;
                    currentGameObject = basketTouch;
                    ingredientRaspberry.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientRaspberry.transform.SetAsLastSibling();
                }
                else
                {
                    ingredientRaspberry.SetActive(true);
                    startPos = ingredientRaspberry.transform.position;
                    currentGameObject = basketTouch;
                    ingredientRaspberry.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientRaspberry.transform.SetAsLastSibling();
                }
            }
            else if (selectedIngredient == 3)
            {
                if (collectedIngredientAmount == 1)
                {
                    ingredientStrawberry.SetActive(true);
                    strawberryInBasket[0].SetActive(false);
                    startPos = ingredientStrawberry.transform.position;
                    currentGameObject = basketTouch;
                    ingredientStrawberry.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientStrawberry.transform.SetAsLastSibling();
                }
                else if (collectedIngredientAmount == 3)
                {
                    ingredientStrawberry.SetActive(true);
                    strawberryInBasket[1].SetActive(false);
                    startPos = ingredientStrawberry.transform.position;
                    currentGameObject = basketTouch;
                    ingredientStrawberry.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientStrawberry.transform.SetAsLastSibling();
                }
                else if (collectedIngredientAmount == 5)
                {
                    ingredientStrawberry.SetActive(true);
                    strawberryInBasket[2].SetActive(false);
                    startPos = ingredientStrawberry.transform.position;
                    currentGameObject = basketTouch;
                    ingredientStrawberry.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientStrawberry.transform.SetAsLastSibling();
                }
                else
                {
                    ingredientStrawberry.SetActive(true);
                    startPos = ingredientStrawberry.transform.position;
                    currentGameObject = basketTouch;
                    ingredientStrawberry.GetComponent<BoxCollider2D>().enabled = true;
                    ingredientStrawberry.transform.SetAsLastSibling();
                }
            }
        }
        else if (instanceID == pan.GetComponent<Button>().GetInstanceID() && !animating)
        {
            // The pan touches the stove through panTrigger's collider, and panShadow is hidden
            // while the pan is held.
            panTrigger.GetComponent<BoxCollider2D>().enabled = true;
            startPos = pan.transform.position;
            pan.transform.SetAsLastSibling();
            currentGameObject = pan.GetComponent<Button>();
            panShadow.SetActive(false);
        }
        else if (instanceID == cap.GetInstanceID() && !animating)
        {
            // The cap plays a pick-up sound here, and DragEndCoroutine plays a put-down sound if
            // it is dropped off target.
            cap.GetComponent<BoxCollider2D>().enabled = true;
            startPos = cap.transform.position;
            cap.GetComponent<Image>().raycastTarget = false;
            cap.transform.SetAsLastSibling();
            currentGameObject = cap;
            MusicManager.Instance.PlaySound("CapTaking");
        }
        else if (instanceID == secondScoop.GetInstanceID() && !animating)
        {
            secondScoop.GetComponent<BoxCollider2D>().enabled = true;
            startPos = secondScoop.transform.position;
            secondScoop.transform.SetAsLastSibling();
            currentGameObject = secondScoop;
        }
        else if (instanceID == woodenSpoon.GetInstanceID() && !animating)
        {
            woodenSpoon.GetComponent<BoxCollider2D>().enabled = true;
            startPos = woodenSpoon.transform.position;
            currentGameObject = woodenSpoon;
        }
    }

    /// <summary>
    /// Moves the held object with the pointer on each drag event. The basket follows only in x; the
    /// other objects follow with an offset. Each branch after the basket also requires
    /// currentGameObject to be that object, so a drag begun while animating moves nothing.
    /// </summary>
    private void OnDrag(int instanceID)
    {
        TipsOff();
        if (instanceID == basket.GetInstanceID() && !animating)
        {
            // Only the x of the pointer's world position is copied, and BasketControl then clamps
            // it.
            var screenP = Input.mousePosition;
            var worldP = Camera.main.ScreenToWorldPoint(new Vector3(screenP.x, screenP.y, 100));
            var objectPos = basket.transform.position;
            objectPos.x = worldP.x;
            basket.transform.position = objectPos;
            BasketControl();
        }
        else if (instanceID == kettle.GetInstanceID() && !animating && currentGameObject == kettle)
        {
            // The object is placed 50 pixels left of and 75 pixels above the pointer. Example: a
            // pointer at (500, 300) maps the screen point (450, 375) into the world at depth 100.
            Vector3 mPos = new Vector3(Input.mousePosition.x - 50f, Input.mousePosition.y + 75f, Input.mousePosition.z);
            mPos.z = 100;
            kettle.transform.position = Camera.main.ScreenToWorldPoint(mPos);
        }
        else if (instanceID == sugar.GetInstanceID() && !animating && currentGameObject == sugar)
        {
            Vector3 mPos = new Vector3(Input.mousePosition.x - 50f, Input.mousePosition.y + 75f, Input.mousePosition.z);
            mPos.z = 100;
            sugar.transform.position = Camera.main.ScreenToWorldPoint(mPos);
        }
        else if (instanceID == scoop.GetInstanceID() && !animating && currentGameObject == scoop)
        {
            Vector3 mPos = new Vector3(Input.mousePosition.x - 50f, Input.mousePosition.y + 75f, Input.mousePosition.z);
            mPos.z = 100;
            scoop.transform.position = Camera.main.ScreenToWorldPoint(mPos);
        }
        else if (instanceID == basketTouch.GetInstanceID() && !animating && currentGameObject == basketTouch)
        {
            if (selectedIngredient == 0)
            {
                Vector3 mPos = new Vector3(Input.mousePosition.x - 50f, Input.mousePosition.y + 75f, Input.mousePosition.z);
                // Fruit is mapped at depth 9 rather than 100, so it lands at a different distance
                // from the camera than the other held objects.
                mPos.z = 9;
                ingredientCherry.transform.position = Camera.main.ScreenToWorldPoint(mPos);
            }
            else if (selectedIngredient == 1)
            {
                Vector3 mPos = new Vector3(Input.mousePosition.x - 50f, Input.mousePosition.y + 75f, Input.mousePosition.z);
                mPos.z = 9;
                ingredientApple.transform.position = Camera.main.ScreenToWorldPoint(mPos);
            }
            else if (selectedIngredient == 2)
            {
                Vector3 mPos = new Vector3(Input.mousePosition.x - 50f, Input.mousePosition.y + 75f, Input.mousePosition.z);
                mPos.z = 9;
                ingredientRaspberry.transform.position = Camera.main.ScreenToWorldPoint(mPos);
            }
            else if (selectedIngredient == 3)
            {
                Vector3 mPos = new Vector3(Input.mousePosition.x - 50f, Input.mousePosition.y + 75f, Input.mousePosition.z);
                mPos.z = 9;
                ingredientStrawberry.transform.position = Camera.main.ScreenToWorldPoint(mPos);
            }
        }
        else if (instanceID == pan.GetComponent<Button>().GetInstanceID() && !animating && currentGameObject == pan.GetComponent<Button>())
        {
            Vector3 mPos = new Vector3(Input.mousePosition.x - 50f, Input.mousePosition.y + 75f, Input.mousePosition.z);
            mPos.z = 100;
            pan.GetComponent<Button>().transform.position = Camera.main.ScreenToWorldPoint(mPos);
        }
        else if (instanceID == cap.GetInstanceID() && !animating && currentGameObject == cap)
        {
            Vector3 mPos = new Vector3(Input.mousePosition.x - 50f, Input.mousePosition.y + 75f, Input.mousePosition.z);
            mPos.z = 100;
            cap.transform.position = Camera.main.ScreenToWorldPoint(mPos);
        }
        else if (instanceID == secondScoop.GetInstanceID() && !animating && currentGameObject == secondScoop)
        {
            Vector3 mPos = new Vector3(Input.mousePosition.x - 50f, Input.mousePosition.y + 75f, Input.mousePosition.z);
            mPos.z = 100;
            secondScoop.transform.position = Camera.main.ScreenToWorldPoint(mPos);
        }
        else if (instanceID == woodenSpoon.GetInstanceID() && !animating && currentGameObject == woodenSpoon)
        {
            Vector3 mPos = new Vector3(Input.mousePosition.x - 50f, Input.mousePosition.y + 75f, Input.mousePosition.z);
            mPos.z = 100;
            woodenSpoon.transform.position = Camera.main.ScreenToWorldPoint(mPos);
        }
    }

    /// <summary>
    /// Clears the drag state at once and leaves the rest to a coroutine, because sending objects
    /// back waits on tweens.
    /// </summary>
    private void OnEndDrag(int instanceID)
    {
        tipArrow.SetActive(false);
        dragging = false;
        StartCoroutine(DragEndCoroutine(instanceID));
    }

    /// <summary>
    /// Sends a dropped object back when the drop did not start a step. A successful drop already
    /// fired its trigger during the drag, setting currentGameObject to null and animating to true,
    /// so these checks fail and the object stays with its step animation.
    /// </summary>
    IEnumerator DragEndCoroutine(int instanceID)
    {
        if (instanceID == kettle.GetInstanceID() && !animating && currentGameObject == kettle)
        {
            kettle.transform.DOScale(new Vector3(1.7f, 1.7f, 1f), 0.5f);
            kettle.GetComponent<BoxCollider2D>().enabled = false;
            // The shadow and the raycast target come back only after the return move has finished.
            yield return kettle.transform.DOMove(startPos, 0.5f).WaitForKill();
            kettleShadow.SetActive(true);
            kettle.GetComponent<Image>().raycastTarget = true;
            // Hint for the next source: the basket while it exists, otherwise the kettle.
            if (basket) { tipHand[0].SetActive(true); }
            else if (!basket) { tipHand[1].SetActive(true); }
            else if (!kettle && !basket && sugar) { tipHand[2].SetActive(true); }
        }
        else if (instanceID == sugar.GetInstanceID() && !animating && currentGameObject == sugar)
        {
            sugar.transform.DOScale(new Vector3(0.8f, 0.8f, 1f), 0.5f);
            sugar.GetComponent<BoxCollider2D>().enabled = false;
            yield return sugar.transform.DOMove(startPos, 0.5f).WaitForKill();
            sugarShadow.SetActive(true);
            sugar.GetComponent<Image>().raycastTarget = true;
            if (basket) { tipHand[0].SetActive(true); }
            else if (!basket && kettle) { tipHand[1].SetActive(true); }
            else if (!basket && !kettle) { tipHand[2].SetActive(true); }
        }
        else if (instanceID == scoop.GetInstanceID() && !animating && currentGameObject == scoop)
        {
            scoop.GetComponent<BoxCollider2D>().enabled = false;
            // The scoop, like the second scoop below, moves back without waiting, and its hint
            // shows at once.
            scoop.transform.DOMove(startPos, 0.5f);
            tipHand[3].SetActive(true);
        }
        else if (instanceID == basketTouch.GetInstanceID() && !animating && currentGameObject == basketTouch)
        {
            // Returns the fruit to where the drag began and hides it. It also shows again the
            // basket sprite that OnBeginDrag hid for the same collectedIngredientAmount.
            if (selectedIngredient == 0)
            {
                if (collectedIngredientAmount == 1)
                {
                    ingredientCherry.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientCherry.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientCherry.SetActive(false);
                    cherryInBasket[0].SetActive(true);
                }
                else if (collectedIngredientAmount == 3)
                {
                    ingredientCherry.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientCherry.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientCherry.SetActive(false);
                    cherryInBasket[1].SetActive(true);
                }
                else if (collectedIngredientAmount == 5)
                {
                    ingredientCherry.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientCherry.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientCherry.SetActive(false);
                    cherryInBasket[2].SetActive(true);
                }
                else
                {
                    ingredientCherry.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientCherry.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientCherry.SetActive(false);
                }
            }
            else if (selectedIngredient == 1)
            {
                if (collectedIngredientAmount == 1)
                {
                    ingredientApple.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientApple.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientApple.SetActive(false);
                    appleInBasket[0].SetActive(true);
                }
                else if (collectedIngredientAmount == 3)
                {
                    ingredientApple.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientApple.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientApple.SetActive(false);
                    appleInBasket[1].SetActive(true);
                }
                else if (collectedIngredientAmount == 5)
                {
                    ingredientApple.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientApple.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientApple.SetActive(false);
                    appleInBasket[2].SetActive(true);
                }
                else
                {
                    ingredientApple.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientApple.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientApple.SetActive(false);
                }
            }
            else if (selectedIngredient == 2)
            {
                if (collectedIngredientAmount == 1)
                {
                    ingredientRaspberry.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientRaspberry.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientRaspberry.SetActive(false);
                    raspberryInBasket[0].SetActive(true);
                }
                else if (collectedIngredientAmount == 3)
                {
                    ingredientRaspberry.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientRaspberry.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientRaspberry.SetActive(false);
                    raspberryInBasket[1].SetActive(true);
                }
                else if (collectedIngredientAmount == 5)
                {
                    ingredientRaspberry.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientRaspberry.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientRaspberry.SetActive(false);
                    raspberryInBasket[2].SetActive(true);
                }
                else
                {
                    ingredientRaspberry.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientRaspberry.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientRaspberry.SetActive(false);
                }
            }
            else if (selectedIngredient == 3)
            {
                if (collectedIngredientAmount == 1)
                {
                    ingredientStrawberry.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientStrawberry.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientStrawberry.SetActive(false);
                    strawberryInBasket[0].SetActive(true);
                }
                else if (collectedIngredientAmount == 3)
                {
                    ingredientStrawberry.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientStrawberry.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientStrawberry.SetActive(false);
                    strawberryInBasket[1].SetActive(true);
                }
                else if (collectedIngredientAmount == 5)
                {
                    ingredientStrawberry.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientStrawberry.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientStrawberry.SetActive(false);
                    strawberryInBasket[2].SetActive(true);
                }
                else
                {
                    ingredientStrawberry.GetComponent<BoxCollider2D>().enabled = false;
                    yield return ingredientStrawberry.transform.DOMove(startPos, 0.5f).WaitForKill();
                    ingredientStrawberry.SetActive(false);
                }
            }
            // Hint 0 shows after any returned fruit, whichever fruit it was.
            tipHand[0].SetActive(true);
        }
        else if (instanceID == pan.GetComponent<Button>().GetInstanceID() && !animating && currentGameObject == pan.GetComponent<Button>())
        {
            panTrigger.GetComponent<BoxCollider2D>().enabled = false;
            yield return pan.transform.DOMove(startPos, 0.5f).WaitForKill();
            panShadow.SetActive(true);
            tipHand[4].SetActive(true);
        }
        else if (instanceID == cap.GetInstanceID() && !animating && currentGameObject == cap)
        {
            cap.GetComponent<BoxCollider2D>().enabled = false;
            yield return cap.transform.DOMove(startPos, 0.5f).WaitForKill();
            MusicManager.Instance.PlaySound("CapPlacing");
            cap.GetComponent<Image>().raycastTarget = true;
            tipHand[5].SetActive(true);
        }
        else if (instanceID == secondScoop.GetInstanceID() && !animating && currentGameObject == secondScoop)
        {
            secondScoop.GetComponent<BoxCollider2D>().enabled = false;
            secondScoop.transform.DOMove(startPos, 0.5f);
            // Second scoop hint: the pan before anything has been scooped, the jar after the first
            // scoop. Later counts are handled by JammingTipHand.
            if (scooped == 0 && jamToTheBank == 0)
            {
                tipHand[6].SetActive(true);
            }
            else if (scooped == 1 && jamToTheBank == 0)
            {
                tipHand[7].SetActive(true);
            }
        }
        else if (instanceID == woodenSpoon.GetInstanceID() && !animating && currentGameObject == woodenSpoon)
        {
            woodenSpoon.GetComponent<BoxCollider2D>().enabled = false;
            woodenSpoon.transform.DOMove(startPos, 0.5f);
            // The spoon's hint waits for its 0.5 s return. spoonJammed chooses between the jam
            // hint and the bear hint.
            yield return new WaitForSeconds(0.5f);
            if (!animating && !dragging && !spoonJammed) { tipHand[8].SetActive(true); }
            else if (!animating && !dragging && spoonJammed) { tipHand[9].SetActive(true); }
        }
    }

    /// <summary>
    /// Clamps the basket's anchored x to the range -1000 to 1000, the same range falling items
    /// spawn in. Example: a drag to x 1200 is set back to 1000.
    /// </summary>
    private void BasketControl()
    {
        if (basket.GetComponent<RectTransform>().anchoredPosition.x > 1000f)
        {
            Vector3 anchored = basket.GetComponent<RectTransform>().anchoredPosition;
            anchored.x = 1000f;
            basket.GetComponent<RectTransform>().anchoredPosition = anchored;
        }
        else if (basket.GetComponent<RectTransform>().anchoredPosition.x < -1000f)
        {
            Vector3 anchored = basket.GetComponent<RectTransform>().anchoredPosition;
            anchored.x = -1000f;
            basket.GetComponent<RectTransform>().anchoredPosition = anchored;
        }
    }

    /// <summary>
    /// Handles every catch and drop. Calls come from the relays in OnEnable and the spawn
    /// functions, and Unity also calls a method of this name for trigger contacts of this object's
    /// own collider. It branches on the collider's tag; apart from catches, each branch only counts
    /// and starts the step coroutine.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D item)
    {
        if (item.tag == "CollectingIngredients")
        {
            MusicManager.Instance.PlaySuccessVoice();
            MusicManager.Instance.PlaySound("BasketDrop");
            starParticle.transform.position = basket.transform.position;
            starParticle.Play();
            // The count is raised before the sprite and slider checks, so the first catch reads 1.
            caughtIngredients++;
            // Basket sprite k appears at catch 2(k+1): catch 2 shows [0], catch 4 shows [1], catch
            // 6 shows [2].
            if (selectedIngredient == 0)
            {
                if (caughtIngredients == 2)
                {
                    cherryInBasket[0].SetActive(true);
                }
                else if (caughtIngredients == 4)
                {
                    cherryInBasket[1].SetActive(true);
                }
                else if (caughtIngredients == 6)
                {
                    cherryInBasket[2].SetActive(true);
                }
            }
            else if (selectedIngredient == 1)
            {
                if (caughtIngredients == 2)
                {
                    appleInBasket[0].SetActive(true);
                }
                else if (caughtIngredients == 4)
                {
                    appleInBasket[1].SetActive(true);
                }
                else if (caughtIngredients == 6)
                {
                    appleInBasket[2].SetActive(true);
                }
            }
            else if (selectedIngredient == 2)
            {
                if (caughtIngredients == 2)
                {
                    raspberryInBasket[0].SetActive(true);
                }
                else if (caughtIngredients == 4)
                {
                    raspberryInBasket[1].SetActive(true);
                }
                else if (caughtIngredients == 6)
                {
                    raspberryInBasket[2].SetActive(true);
                }
            }
            else if (selectedIngredient == 3)
            {
                if (caughtIngredients == 2)
                {
                    strawberryInBasket[0].SetActive(true);
                }
                else if (caughtIngredients == 4)
                {
                    strawberryInBasket[1].SetActive(true);
                }
                else if (caughtIngredients == 6)
                {
                    strawberryInBasket[2].SetActive(true);
                }
            }
            // The slider steps by 0.17 per catch, and the sixth catch sets it to 1 rather than
            // 1.02. Example: catch 4 tweens it to 0.68 over one second.
            if (caughtIngredients == 1)
            {
                DOTween.To(() => { return slider.value; }, x => { slider.value = x; }, 0.17f, 1f);
            }
            else if (caughtIngredients == 2)
            {
                DOTween.To(() => { return slider.value; }, x => { slider.value = x; }, 0.34f, 1f);
            }
            else if (caughtIngredients == 3)
            {
                DOTween.To(() => { return slider.value; }, x => { slider.value = x; }, 0.51f, 1f);
            }
            else if (caughtIngredients == 4)
            {
                DOTween.To(() => { return slider.value; }, x => { slider.value = x; }, 0.68f, 1f);
            }
            else if (caughtIngredients == 5)
            {
                DOTween.To(() => { return slider.value; }, x => { slider.value = x; }, 0.85f, 1f);
            }
            else if (caughtIngredients == 6)
            {
                DOTween.To(() => { return slider.value; }, x => { slider.value = x; }, 1f, 1f);
            }
            // The caught item is destroyed at once, which also ends its basket listener, since
            // that listener was added to the item with AddTo.
            Destroy(item.gameObject);
        }
        else if (item.tag == "OtherIngredients")
        {
            MusicManager.Instance.PlayFailVoice();
            MusicManager.Instance.PlaySound("BasketDrop");
            // A decoy only shakes the basket; no counter changes.
            basketInner.transform.DOPunchRotation(new Vector3(0, 0, 10), 0.5f, 10, 1);
            Destroy(item.gameObject);
        }
        else if (item.tag == "CookingIngredient")
        {
            // Raised before the coroutine reads it to choose the pan sprite.
            collectedIngredientAmount++;
            StartCoroutine(CollectedIngredientCoroutine());
        }
        else if (item.tag == "Kettle")
        {
            StartCoroutine(KettleCoroutine());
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
            StartCoroutine(PanCoroutine());
        }
        else if (item.tag == "Cap")
        {
            StartCoroutine(CapCoroutine());
        }
        else if (item.tag == "Player")
        {
            // A pour is counted before JamToTheBankCoroutine reads the count to set the jar level.
            jamToTheBank++;
            StartCoroutine(JamToTheBankCoroutine());
        }
        else if (item.tag == "ScoopPlayer")
        {
            // A pickup is counted before JamTakingCoroutine checks for the third scoop.
            scooped++;
            StartCoroutine(JamTakingCoroutine());
        }
        else if (item.tag == "Jam")
        {
            StartCoroutine(WoodenSpoonJamming());
        }
        else if (item.tag == "Bear")
        {
            StartCoroutine(BearEating());
        }
    }

    /// <summary>
    /// After a one-second pause, counts 3, 2, 1 and then reports NumberCount finished. Each digit
    /// fades in over 0.5 s while growing to twice its size, then fades out and snaps back to size
    /// 1.
    /// </summary>
    IEnumerator NumberCoroutine()
    {
        yield return new WaitForSeconds(1f);
        number.gameObject.SetActive(true);
        number.text = "3";
        var fadeInThree = number.DOFade(1f, 0.5f);
        number.transform.DOScale(new Vector2(2f, 2f), 1f);
        yield return fadeInThree.WaitForKill();
        yield return number.DOFade(0f, 0.5f).WaitForKill();
        number.transform.DOScale(new Vector2(1f, 1f), 0f);
        number.text = "2";
        var fadeInTwo = number.DOFade(1f, 0.5f);
        number.transform.DOScale(new Vector2(2f, 2f), 1f);
        yield return fadeInTwo.WaitForKill();
        yield return number.DOFade(0f, 0.5f).WaitForKill();
        number.transform.DOScale(new Vector2(1f, 1f), 0f);
        number.text = "1";
        var fadeInOne = number.DOFade(1f, 0.5f);
        // For the last digit, the float overload scales uniformly to 2 over two seconds. Its fade
        // out is not awaited; a one-second wait follows instead.
        number.transform.DOScale(2f, 2f);
        yield return fadeInOne.WaitForKill();
        number.DOFade(0f, 0.5f);
        yield return new WaitForSeconds(1f);
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, JamStage.NumberCount));
    }

    /// <summary>
    /// Spawns one decoy: a new UI image copying a random non-chosen template, with a 150 by 150
    /// trigger collider, dropped from y 1500 at a random x.
    /// </summary>
    private void OtherIngredientCreation()
    {
        // Picks an index from 0 to 8 that is not the chosen fruit.
        int num = RandomExcept(0, 9, selectedIngredient);
        GameObject new_ingredient = new GameObject();
        new_ingredient.AddComponent<Image>();
        new_ingredient.GetComponent<Image>().sprite = otherIngredients[num].GetComponent<Image>().sprite;
        new_ingredient.AddComponent<BoxCollider2D>();
        new_ingredient.GetComponent<BoxCollider2D>().isTrigger = true;
        new_ingredient.GetComponent<BoxCollider2D>().size = new Vector2(150f, 150f);
        new_ingredient.tag = "OtherIngredients";
        new_ingredient.transform.SetParent(gamePanel.transform);
        new_ingredient.transform.localScale = otherIngredients[num].transform.localScale;
        // sizeDelta copies the template's rect size and localScale copies its scale, so the copy
        // matches the template on screen.
        new_ingredient.GetComponent<RectTransform>().sizeDelta = new Vector2(otherIngredients[num].GetComponent<RectTransform>().rect.width, otherIngredients[num].GetComponent<RectTransform>().rect.height);
        var posX = UnityEngine.Random.Range(-1000f, 1000f);
        var startPosY = 1500f;
        new_ingredient.GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, startPosY);
        // Each spawned item adds its own listener to the basket. The listener checks that this
        // item still exists and forwards that item's collider, so dispatch in OnTriggerEnter2D
        // follows the item's tag. It is released when the item is destroyed.
        basket.OnTriggerEnter2DAsObservable()
            .Subscribe(data =>
            {
                if (data.gameObject.tag == "OtherIngredients" && new_ingredient)
                {
                    OnTriggerEnter2D(new_ingredient.GetComponent<BoxCollider2D>());
                }
            }).AddTo(new_ingredient);
        // The linear fall from 1500 to -1400 takes two seconds, and Destroy is timed to two
        // seconds, so an uncaught item disappears as it reaches the bottom.
        new_ingredient.GetComponent<RectTransform>().DOAnchorPosY(-1400, 2f).SetEase(Ease.Linear);
        if (new_ingredient)
        {
            Destroy(new_ingredient, 2f);
        }
    }

    /// <summary>
    /// Spawns the wanted fruit the same way as a decoy, but from template selectedIngredient and
    /// tagged CollectingIngredients.
    /// </summary>
    private void CollectingIngredientCreation()
    {
        GameObject new_ingredient = new GameObject();
        new_ingredient.AddComponent<Image>();
        new_ingredient.GetComponent<Image>().sprite = otherIngredients[selectedIngredient].GetComponent<Image>().sprite;
        new_ingredient.AddComponent<BoxCollider2D>();
        new_ingredient.GetComponent<BoxCollider2D>().isTrigger = true;
        new_ingredient.GetComponent<BoxCollider2D>().size = new Vector2(150f, 150f);
        new_ingredient.tag = "CollectingIngredients";
        new_ingredient.transform.SetParent(gamePanel.transform);
        new_ingredient.transform.localScale = otherIngredients[selectedIngredient].transform.localScale;
        new_ingredient.GetComponent<RectTransform>().sizeDelta = new Vector2(otherIngredients[selectedIngredient].GetComponent<RectTransform>().rect.width, otherIngredients[selectedIngredient].GetComponent<RectTransform>().rect.height);
        var posX = UnityEngine.Random.Range(-1000f, 1000f);
        var startPosY = 1500f;
        new_ingredient.GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, startPosY);
        // Works like the decoy listener: each fruit forwards its own collider while it still
        // exists.
        basket.OnTriggerEnter2DAsObservable()
            .Subscribe(data =>
            {
                if (data.gameObject.tag == "CollectingIngredients" && new_ingredient)
                {
                    OnTriggerEnter2D(new_ingredient.GetComponent<BoxCollider2D>());
                }
            }).AddTo(new_ingredient);
        new_ingredient.GetComponent<RectTransform>().DOAnchorPosY(-1400, 2f).SetEase(Ease.Linear);
        if (new_ingredient)
        {
            Destroy(new_ingredient, 2f);
        }
    }

    /// <summary>
    /// Returns a random int in [min, max) other than except, by moving a hit to the next value and
    /// wrapping to 0 at max. Example: with min 0, max 9 and except 2, a draw of 2 becomes 3, and
    /// every other draw is returned as it is.
    /// </summary>
    public int RandomExcept(int min, int max, int except)
    {
        int rand = UnityEngine.Random.Range(min, max);
        if (rand == except)
            rand = (rand + 1) % max;
        return rand;
    }

    /// <summary>
    /// Spawns one item, waits two seconds, then either starts itself again or ends catching. Even
    /// spawn counts give the wanted fruit and odd ones a decoy, so six catches need at least eleven
    /// spawns (indices 0 to 10).
    /// </summary>
    IEnumerator IngredientCoroutine()
    {
        if (spawnedIngredients % 2 == 0) { CollectingIngredientCreation(); }
        else if (spawnedIngredients % 2 == 1) { OtherIngredientCreation(); }
        spawnedIngredients++;
        yield return new WaitForSeconds(2f);
        if (caughtIngredients < 6)
        {
            StartCoroutine(IngredientCoroutine());
        }
        else if (caughtIngredients >= 6)
        {
            // Once six are caught, the basket's drag trigger is turned off, sparkles start and
            // CollectIngredients is reported finished.
            basket.GetComponent<ObservableDragTrigger>().enabled = false;
            StartCoroutine(Sparkling());
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, JamStage.CollectIngredients));
        }
    }

    /// <summary>
    /// Sets up cooking. It hides the catch arrows and the slider, then slides in the basket, kettle
    /// and sugar one after another, waiting for each. Then it slides in the pan. Three seconds
    /// later it shows the basket hint if fruit remains and nothing is moving.
    /// </summary>
    IEnumerator PlacingObjects()
    {
        arrow[0].GetComponent<Image>().DOFade(0f, 0.5f);
        arrow[1].GetComponent<Image>().DOFade(0f, 0.5f);
        slider.gameObject.SetActive(false);
        bluePanFront.gameObject.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        objSparkling.SetActive(false);
        arrow[0].SetActive(false);
        arrow[1].SetActive(false);
        var dotweenerBasket = basket.GetComponent<RectTransform>().DOAnchorPosX(900, 0.5f).SetEase(Ease.InOutBack);
        MusicManager.Instance.PlaySound("ItemIn");
        yield return dotweenerBasket.WaitForKill();
        // basketTouch becomes active only after the basket reaches x 900, so fruit cannot be taken
        // out before it is in place.
        basketTouch.gameObject.SetActive(true);
        var dotweenerKettle = kettle.GetComponent<RectTransform>().DOAnchorPosX(-940, 0.5f).SetEase(Ease.OutBack, 0.5f);
        kettleShadow.GetComponent<RectTransform>().DOAnchorPosX(-875, 0.5f).SetEase(Ease.OutBack, 0.5f);
        MusicManager.Instance.PlaySound("ItemIn");
        yield return dotweenerKettle.WaitForKill();
        var dotweenerSugar = sugar.GetComponent<RectTransform>().DOAnchorPosX(-390, 0.5f).SetEase(Ease.OutBack, 0.5f);
        sugarShadow.GetComponent<RectTransform>().DOAnchorPosX(-340, 0.5f).SetEase(Ease.OutBack, 0.5f);
        MusicManager.Instance.PlaySound("ItemIn");
        yield return dotweenerSugar.WaitForKill();
        pan.GetComponent<RectTransform>().DOAnchorPosX(185, 0.5f).SetEase(Ease.OutBack, 0.5f);
        panShadow.GetComponent<RectTransform>().DOAnchorPosX(180, 0.5f).SetEase(Ease.OutBack, 0.5f);
        panFront.GetComponent<RectTransform>().DOAnchorPosX(199, 0.5f).SetEase(Ease.OutBack, 0.5f);
        MusicManager.Instance.PlaySound("ItemIn");
        yield return new WaitForSeconds(3f);
        if (ingredientsInBasket > 0 && !animating && !dragging) {tipHand[0].SetActive(true);}
    }

    /// <summary>
    /// Pours the kettle into the pan. It moves and tilts the kettle, plays five water frames and
    /// raises the water layer. Then it returns the kettle, slides it out, destroys it and counts
    /// one cooking step as done.
    /// </summary>
    IEnumerator KettleCoroutine()
    {
        // Clearing currentGameObject first makes the pending DragEndCoroutine skip the return to
        // startPos.
        currentGameObject = null;
        animating = true;
        tipArrow.SetActive(false);
        kettle.GetComponent<BoxCollider2D>().enabled = false;
        var kettleToPan = kettle.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(650f, 205f), 0.5f);
        kettle.transform.DOLocalRotate(new Vector3(0f, 0f, 25f), 0.5f);

        yield return kettleToPan.WaitForKill();
        MusicManager.Instance.PlaySound("pouringWater");
        // Frames swap every animationDelay (0.1 s). Frames 3 and 4 stay on together for half a
        // second while the water layer rises.
        waterFrames[0].SetActive(true);
        yield return new WaitForSeconds(animationDelay);
        waterFrames[1].SetActive(true);
        waterFrames[0].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        waterFrames[2].SetActive(true);
        waterFrames[1].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        waterFrames[3].SetActive(true);
        waterFrames[2].SetActive(false);
        waterFrames[4].SetActive(true);
        ingredientsInPan[0].SetActive(true);
        ingredientsInPan[0].transform.GetComponent<RectTransform>().DOAnchorPosY(-390f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        waterFrames[3].SetActive(false);
        waterFrames[4].SetActive(false);
        var kettleBack = kettle.transform.DOMove(startPos, 0.5f);
        kettle.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.5f);

        yield return kettleBack.WaitForKill();
        kettle.transform.GetComponent<RectTransform>().DOAnchorPosX(2000f, 0.5f).SetEase(Ease.InBack);
        MusicManager.Instance.PlaySound("ItemOut");
        yield return new WaitForSeconds(0.5f);
        // Once destroyed, the kettle tests false, which the hint checks and
        // CollectedIngredientCoroutine rely on.
        Destroy(kettle.gameObject);
        animating = false;
        dragging = false;
        // Example: if the kettle comes last, after six fruits and the sugar, this takes the count
        // from 1 to 0, so the scoop slides in and JamCooking is reported.
        ingredientsAmount--;
        if (ingredientsAmount <= 0)
        {
            scoop.transform.GetComponent<RectTransform>().DOAnchorPosX(-755, 0.5f).SetEase(Ease.OutBack);
            MusicManager.Instance.PlaySound("ItemIn");
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, JamStage.JamCooking));
            yield return new WaitForSeconds(3f);
            if (!animating && !dragging && !scoopOnPan) { tipHand[3].SetActive(true); }
        }
        yield return new WaitForSeconds(3f);
        // Three seconds later the hint goes to the next source still present.
        if (!animating && !dragging && !kettle && basket) { tipHand[0].SetActive(true); }
        else if (!animating && !dragging && !kettle && !basket && sugar) { tipHand[2].SetActive(true); }
    }

    /// <summary>
    /// Pours sugar in the same way as the kettle. The sugar jumps over the pan and tilts further
    /// for two seconds while the particle plays, then returns, slides out and is destroyed.
    /// </summary>
    IEnumerator SugarCoroutine()
    {
        currentGameObject = null;
        sugar.GetComponent<BoxCollider2D>().enabled = false;
        animating = true;
        tipArrow.SetActive(false);
        currentGameObject = null;
        var tween = sugar.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-60f, 15f), 100f, 1, .5f);
        sugar.transform.DOLocalRotate(new Vector3(0f, 0f, -20f), 0.5f);
        yield return tween.WaitForKill();
        // bluePanFront is raised to order 4 during the pour and dropped back to -11 as the sugar
        // returns.
        bluePanFront.sortingOrder = 4;
        sugarParticle.Play();
        sugar.transform.DOLocalRotate(new Vector3(0f, 0f, -40f), 2f);
        MusicManager.Instance.PlaySound("SugarMany");
        yield return new WaitForSeconds(2f);
        var sugarBack = sugar.transform.DOMove(startPos, 0.5f);
        sugar.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.5f);
        bluePanFront.sortingOrder = -11;
        yield return sugarBack.WaitForKill();
        sugar.transform.GetComponent<RectTransform>().DOAnchorPosX(2000f, 0.5f).SetEase(Ease.InBack);
        MusicManager.Instance.PlaySound("ItemOut");
        yield return new WaitForSeconds(0.5f);
        Destroy(sugar.gameObject);
        animating = false;
        dragging = false;
        ingredientsAmount--;
        if (ingredientsAmount <= 0)
        {
            scoop.transform.GetComponent<RectTransform>().DOAnchorPosX(-755, 0.5f).SetEase(Ease.OutBack);
            MusicManager.Instance.PlaySound("ItemIn");
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, JamStage.JamCooking));
            yield return new WaitForSeconds(3f);
            if (!animating && !dragging && !scoopOnPan) { tipHand[3].SetActive(true); }
        }
        yield return new WaitForSeconds(3f);
        if (!animating && !dragging && !sugar && basket) { tipHand[0].SetActive(true); }
        else if (!animating && !dragging && !sugar && !basket && kettle) { tipHand[1].SetActive(true); }
    }

    /// <summary>
    /// Drops the held fruit into the pan, shows the pan sprite for the current count, resets the
    /// fruit for the next drag and updates the counters. When the basket is empty it slides out and
    /// is destroyed, and if the kettle and sugar are gone too, cooking ends here.
    /// </summary>
    IEnumerator CollectedIngredientCoroutine()
    {
        animating = true;
        tipArrow.SetActive(false);
        currentGameObject = null;
        bluePanFront.sortingOrder = 4;
        // The fruit jumps in an arc 400 high to (175, -650) over half a second. Its collider is
        // switched off first so it cannot trigger again on the way.
        if (selectedIngredient == 0)
        {
            ingredientCherry.GetComponent<BoxCollider2D>().enabled = false;
            ingredientCherry.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(175f, -650f), 400f, 1, .5f);
        }
        else if (selectedIngredient == 1)
        {
            ingredientApple.GetComponent<BoxCollider2D>().enabled = false;
            ingredientApple.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(175f, -650f), 400f, 1, .5f);
        }
        else if (selectedIngredient == 2)
        {
            ingredientRaspberry.GetComponent<BoxCollider2D>().enabled = false;
            ingredientRaspberry.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(175f, -650f), 400f, 1, .5f);
        }
        else if (selectedIngredient == 3)
        {
            ingredientStrawberry.GetComponent<BoxCollider2D>().enabled = false;
            ingredientStrawberry.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(175f, -650f), 400f, 1, .5f);
        }
        MusicManager.Instance.PlaySound("ItemJump");
        yield return new WaitForSeconds(0.5f);
        bluePanFront.sortingOrder = -11;
        // Example for cherry: drops 1, 3 and 5 show cherryInpan[0], [1] and [2], and drops 2, 4
        // and 6 show nothing new. Apple and strawberry show one sprite per drop for drops 1 to 5.
        if (selectedIngredient == 0)
        {
            ingredientCherry.SetActive(false);
            if (collectedIngredientAmount == 1)
            {
                cherryInpan[0].SetActive(true);
            }
            else if (collectedIngredientAmount == 3)
            {
                cherryInpan[1].SetActive(true);
            }
            else if (collectedIngredientAmount == 5)
            {
                cherryInpan[2].SetActive(true);
            }
        }
        else if (selectedIngredient == 1)
        {
            ingredientApple.SetActive(false);
            if (collectedIngredientAmount == 1)
            {
                appleInpan[0].SetActive(true);
            }
            else if (collectedIngredientAmount == 2)
            {
                appleInpan[1].SetActive(true);
            }
            else if (collectedIngredientAmount == 3)
            {
                appleInpan[2].SetActive(true);
            }
            else if (collectedIngredientAmount == 4)
            {
                appleInpan[3].SetActive(true);
            }
            else if (collectedIngredientAmount == 5)
            {
                appleInpan[4].SetActive(true);
            }
        }
        else if (selectedIngredient == 2)
        {
            ingredientRaspberry.SetActive(false);
            if (collectedIngredientAmount == 1)
            {
                raspberryInpan[0].SetActive(true);
            }
            else if (collectedIngredientAmount == 3)
            {
                raspberryInpan[1].SetActive(true);
            }
            else if (collectedIngredientAmount == 5)
            {
                raspberryInpan[2].SetActive(true);
            }
        }
        else if (selectedIngredient == 3)
        {
            ingredientStrawberry.SetActive(false);
            if (collectedIngredientAmount == 1)
            {
                strawberryInpan[0].SetActive(true);
            }
            else if (collectedIngredientAmount == 2)
            {
                strawberryInpan[1].SetActive(true);
            }
            else if (collectedIngredientAmount == 3)
            {
                strawberryInpan[2].SetActive(true);
            }
            else if (collectedIngredientAmount == 4)
            {
                strawberryInpan[3].SetActive(true);
            }
            else if (collectedIngredientAmount == 5)
            {
                strawberryInpan[4].SetActive(true);
            }
        }
        yield return new WaitForSeconds(0.05f);
        // The fruit object snaps back to (900, -600) at once, ready for the next drag from the
        // basket.
        if (selectedIngredient == 0)
        {
            ingredientCherry.GetComponent<RectTransform>().DOAnchorPos(new Vector2(900f, -600f), 0f);
        }
        else if (selectedIngredient == 1)
        {
            ingredientApple.GetComponent<RectTransform>().DOAnchorPos(new Vector2(900f, -600f), 0f);
        }
        else if (selectedIngredient == 2)
        {
            ingredientRaspberry.GetComponent<RectTransform>().DOAnchorPos(new Vector2(900f, -600f), 0f);
        }
        else if (selectedIngredient == 3)
        {
            ingredientStrawberry.GetComponent<RectTransform>().DOAnchorPos(new Vector2(900f, -600f), 0f);
        }
        animating = false;
        dragging = false;
        // Both counters drop: ingredientsInBasket for the basket, and ingredientsAmount for the
        // cooking total that the kettle and sugar check.
        ingredientsInBasket--;
        ingredientsAmount--;
        // The basket tests false once destroyed, so this block runs only for the last fruit.
        if (ingredientsInBasket <= 0 && basket)
        {
            basketTouch.GetComponent<Image>().raycastTarget = false;
            basket.GetComponent<Image>().raycastTarget = false;
            var basketOut = basket.GetComponent<RectTransform>().DOAnchorPosX(2500f, 0.5f).SetEase(Ease.InBack, 0.7f);
            MusicManager.Instance.PlaySound("ItemOut");
            yield return basketOut.WaitForKill();
            Destroy(basket.gameObject);
            tipHand[0].SetActive(false);
            yield return new WaitForSeconds(0.5f);
            // Cooking ends here only when the basket was the last of the three sources to be used.
            if (!basket && !kettle && !sugar)
            {
                scoop.transform.GetComponent<RectTransform>().DOAnchorPosX(-755, 0.5f).SetEase(Ease.OutBack);
                MusicManager.Instance.PlaySound("ItemIn");
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, JamStage.JamCooking));
                yield return new WaitForSeconds(3f);
                if (!animating && !dragging && !scoopOnPan) { tipHand[3].SetActive(true); }
            }
        }
        yield return new WaitForSeconds(3f);
        // Hint for the first source still present, three seconds later.
        if (!animating && !dragging && basket) { tipHand[0].SetActive(true); }
        else if (!animating && !dragging && !basket && kettle) { tipHand[1].SetActive(true); }
        else if (!animating && !dragging && !basket && !kettle && sugar) { tipHand[2].SetActive(true); }
    }

    /// <summary>
    /// Mixes the pan. It moves the scoop in, plays the mixing animation, hides the water and fruit
    /// sprites, waits for the mix and reports JamMixing finished. Then it sends the scoop away,
    /// brings in the stove and makes the pan draggable.
    /// </summary>
    IEnumerator ScoopCoroutine()
    {
        scoopOnPan = true;
        currentGameObject = null;
        animating = true;
        tipArrow.SetActive(false);
        yield return scoop.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(290f, -190f), 0.5f).WaitForKill();
        MusicManager.Instance.PlaySound("PanMixing");
        // Sets the pan skeleton to its mixing animation; the 2.63 s wait below covers it.
        skeletonAnimation.AnimationName = "kipit4";
        yield return new WaitForSeconds(0.03f);
        ingredientsInPan[0].SetActive(false);
        panFront.SetActive(false);
        scoop.GetComponent<Image>().enabled = false;
        if (selectedIngredient == 0)
        {
            foreach (var ing in cherryInpan)
            {
                ing.SetActive(false);
            }
        }
        else if (selectedIngredient == 1)
        {
            foreach (var ing in appleInpan)
            {
                ing.SetActive(false);
            }
        }
        else if (selectedIngredient == 2)
        {
            foreach (var ing in raspberryInpan)
            {
                ing.SetActive(false);
            }
        }
        else if (selectedIngredient == 3)
        {
            foreach (var ing in strawberryInpan)
            {
                ing.SetActive(false);
            }
        }
        // While its image is hidden, the scoop is moved and made unclickable, so it cannot be
        // grabbed during mixing.
        scoop.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(360f, -245f), 0f);
        scoop.GetComponent<Image>().raycastTarget = false;
        yield return new WaitForSeconds(2.63f);
        scoop.GetComponent<Image>().raycastTarget = true;
        scoop.GetComponent<Image>().enabled = true;
        scoop.transform.DOMove(startPos, 0.5f);
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, JamStage.JamMixing));
        yield return new WaitForSeconds(0.5f);
        scoop.transform.GetComponent<RectTransform>().DOAnchorPosX(-2500f, 0.5f).SetEase(Ease.InBack);
        tipArrowPosition.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-790f, -200f);
        pan.GetComponent<Image>().raycastTarget = true;
        MusicManager.Instance.PlaySound("ItemOut");
        yield return new WaitForSeconds(0.5f);
        scoop.gameObject.SetActive(false);
        stove.gameObject.SetActive(true);
        stove.GetComponent<BoxCollider2D>().enabled = false;
        stove.GetComponent<RectTransform>().DOAnchorPosX(-870f, 0.5f).SetEase(Ease.OutBack, 0.7f);
        yield return new WaitForSeconds(0.5f);
        // The pan's drag listeners are added only now and join disposables, so the pan becomes
        // draggable for the first time after mixing.
        pan.GetComponent<Button>().OnBeginDragAsObservable().Subscribe(_ =>
        {
            OnBeginDrag(pan.GetComponent<Button>().GetInstanceID());
        }).AddTo(disposables);
        pan.GetComponent<Button>().OnDragAsObservable().Subscribe(_ =>
        {
            OnDrag(pan.GetComponent<Button>().GetInstanceID());
        }).AddTo(disposables);
        pan.GetComponent<Button>().OnEndDragAsObservable().Subscribe(_ =>
        {
            OnEndDrag(pan.GetComponent<Button>().GetInstanceID());
        }).AddTo(disposables);
        // The stove contact goes through panTrigger. The pan's own collider stays off while it is
        // carried, and PanCoroutine turns it on again once the pan is on the stove.
        panTrigger.GetComponent<BoxCollider2D>().enabled = true;
        stove.GetComponent<BoxCollider2D>().enabled = true;
        pan.GetComponent<BoxCollider2D>().enabled = false;
        animating = false;
        dragging = false;
        yield return new WaitForSeconds(3f);
        // Pan hint if the pan is still not on the stove three seconds later.
        if (!animating && !panOnStove && !dragging) { tipHand[4].SetActive(true); }
    }

    /// <summary>
    /// Places the pan on the stove, brings in the cap, and turns off the pan's drag trigger
    /// components so the pan stays where it is.
    /// </summary>
    IEnumerator PanCoroutine()
    {
        panOnStove = true;
        currentGameObject = null;
        animating = true;
        tipArrow.SetActive(false);
        panTrigger.GetComponent<BoxCollider2D>().enabled = false;
        RectTransform rect = pan.GetComponent<RectTransform>();
        // onStovePos is the pan's place on the stove. The startPos field still holds the drag
        // origin.
        Vector2 onStovePos = new Vector2(-860f, -170f);
        rect.DOJumpAnchorPos(onStovePos, 100f, 1, .5f);
        MusicManager.Instance.PlaySound("PanPlacing");
        yield return new WaitForSeconds(0.5f);
        tipArrowPosition.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-840f, 350f);
        cap.GetComponent<RectTransform>().DOAnchorPosX(860f, 0.5f).SetEase(Ease.OutBack);
        // Disabled event components no longer receive pointer events, so the pan's drag listeners
        // stop firing.
        pan.GetComponent<ObservableDragTrigger>().enabled = false;
        pan.GetComponent<ObservableBeginDragTrigger>().enabled = false;
        pan.GetComponent<ObservableEndDragTrigger>().enabled = false;
        animating = false;
        dragging = false;
        // The pan's collider comes back on so the cap can touch it.
        pan.GetComponent<BoxCollider2D>().enabled = true;
        yield return new WaitForSeconds(3f);
        if (!animating && !dragging && !capOnPan) { tipHand[5].SetActive(true); }
    }

    /// <summary>
    /// Reports ClosingJamWithCap at once, lands the cap on the pan and lets the pan boil for 5.5
    /// seconds. Then it lifts and removes the cap, brings in the second scoop and the jar, and
    /// reports JamReady.
    /// </summary>
    IEnumerator CapCoroutine()
    {
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, JamStage.ClosingJamWithCap));
        capOnPan = true;
        currentGameObject = null;
        animating = true;
        tipArrow.SetActive(false);
        cap.GetComponent<BoxCollider2D>().enabled = false;
        RectTransform rect = cap.GetComponent<RectTransform>();
        Vector2 onPanPos = new Vector2(-870f, 140f);
        rect.DOJumpAnchorPos(onPanPos, 100f, 1, .5f);
        MusicManager.Instance.PlaySound("CapPlacing");
        cap.transform.DOPunchRotation(new Vector3(0f, 0f, 10), 0.5f, 1, 1f);
        yield return new WaitForSeconds(0.5f);
        capSkeletonAnimation.AnimationName = "animation2";
        capSkeletonAnimation.AnimationName = "cap";
        skeletonAnimation.AnimationName = "kipit5";
        MusicManager.Instance.PlaySound("PanBoiling");
        yield return new WaitForSeconds(5.5f);
        // The flags cleared here are reused later: JamTakingCoroutine sets scoopOnPan and
        // JamToTheBankCoroutine sets panOnStove.
        scoopOnPan = false;
        animating = false;
        dragging = false;
        panOnStove = false;
        cap.GetComponent<RectTransform>().DOAnchorPosY(450f, 0.5f);
        cap.transform.DOLocalRotate(new Vector3(0f, 0f, 25f), 0.5f);
        yield return new WaitForSeconds(0.5f);
        MusicManager.Instance.PlaySound("ItemOut");
        cap.GetComponent<RectTransform>().DOAnchorPosX(-2500f, 0.5f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.5f);
        cap.gameObject.SetActive(false);
        MusicManager.Instance.PlaySound("ItemIn");
        secondScoop.GetComponent<RectTransform>().DOAnchorPosX(250f, 0.5f).SetEase(Ease.OutBack, 0.6f);
        yield return new WaitForSeconds(0.5f);
        // bluePanFront is moved to the pan's place on the stove for the scooping step.
        bluePanFront.GetComponent<RectTransform>().anchoredPosition = new Vector2(-846.4f, -144.8f);
        jamSlider.gameObject.GetComponent<RectTransform>().DOAnchorPosX(925, 0.5f).SetEase(Ease.OutBack);
        MusicManager.Instance.PlaySound("ItemIn");
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, JamStage.JamReady));
        yield return new WaitForSeconds(3f);
        // First jam hint, shown only if nothing has been scooped yet.
        if (!animating && !dragging && scooped == 0 && !scoopOnPan) { tipHand[6].SetActive(true); }
    }

    /// <summary>
    /// Fills the second scoop from the pan, lifts it and points the arrow at the jar.
    /// </summary>
    IEnumerator JamTakingCoroutine()
    {
        scoopOnPan = true;
        currentGameObject = null;
        secondScoop.GetComponent<BoxCollider2D>().enabled = false;
        animating = true;
        tipArrow.SetActive(false);
        // Retagging to Player marks the scoop as full: the jar slider relay now accepts it, and
        // the pan relay's ScoopPlayer branch no longer matches.
        secondScoop.tag = "Player";
        bluePanFront.sortingOrder = 2;
        yield return secondScoop.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-840f, 160f), 200f, 1, .5f).WaitForKill();
        // A zero-duration tween sets the scoop's jam level to full at once.
        DOTween.To(() => { return jamInSecondScoop.value; }, x => { jamInSecondScoop.value = x; }, 1f, 0f);
        if (scooped == 3)
        {
            skeletonAnimation.AnimationName = "animation2";
        }
        secondScoop.GetComponent<RectTransform>().DOAnchorPosY(480f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        tipArrowPosition.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(900f, -250f);
        bluePanFront.sortingOrder = -11;
        animating = false;
        secondScoop.GetComponent<BoxCollider2D>().enabled = true;
        yield return new WaitForSeconds(3f);
        JammingTipHand();
    }

    /// <summary>
    /// Pours the full scoop into the jar. It tilts the scoop, retags it as empty, and drains it
    /// over 0.7 s while seven frames play. Then it raises the jar level and brings the scoop back.
    /// After the third pour everything slides out and Marie speaks.
    /// </summary>
    IEnumerator JamToTheBankCoroutine()
    {
        panOnStove = true;
        currentGameObject = null;
        animating = true;
        tipArrow.SetActive(false);
        secondScoop.GetComponent<BoxCollider2D>().enabled = false;
        secondScoop.GetComponent<RectTransform>().DOAnchorPos(new Vector2(730f, 300f), 0.5f);
        secondScoop.transform.DOLocalRotate(new Vector3(0f, 0f, -24f), 0.5f);
        yield return new WaitForSeconds(0.5f);
        MusicManager.Instance.PlaySound("jam");
        // Back to ScoopPlayer, so the next contact with the pan counts as a pickup.
        secondScoop.tag = "ScoopPlayer";
        DOTween.To(() => { return jamInSecondScoop.value; }, x => { jamInSecondScoop.value = x; }, 0f, 0.7f);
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
        // Jar level by pour count: 1 goes to 0.33, 2 to 0.66 and 3 to 1.
        if (jamToTheBank == 1)
        {
            DOTween.To(() => { return jamSlider.value; }, x => { jamSlider.value = x; }, 0.33f, 1f);
        }
        if (jamToTheBank == 2)
        {
            DOTween.To(() => { return jamSlider.value; }, x => { jamSlider.value = x; }, 0.66f, 1f);
        }
        if (jamToTheBank == 3)
        {
            DOTween.To(() => { return jamSlider.value; }, x => { jamSlider.value = x; }, 1f, 1f);
        }
        yield return new WaitForSeconds(animationDelay);
        jamFrames[4].SetActive(true);
        jamFrames[3].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        jamFrames[5].SetActive(true);
        jamFrames[4].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        jamFrames[6].SetActive(true);
        jamFrames[5].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        jamFrames[6].SetActive(false);
        secondScoop.GetComponent<RectTransform>().DOAnchorPos(new Vector2(250f, -300f), 0.5f);
        secondScoop.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.5f);
        yield return new WaitForSeconds(0.5f);
        tipArrowPosition.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-840f, 350f);
        secondScoop.GetComponent<BoxCollider2D>().enabled = true;
        // With fewer than three scoops, the scoop stays usable and a hint follows. Otherwise the
        // scoop's collider goes off, the scoop, stove and pan slide away, and animating is left
        // true so no drag can start.
        if (scooped < 3)
        {
            animating = false;
            yield return new WaitForSeconds(3f);
            JammingTipHand();
        }
        else
        {
            secondScoop.GetComponent<BoxCollider2D>().enabled = false;
            secondScoop.GetComponent<RectTransform>().DOAnchorPosX(-2500f, 0.5f).SetEase(Ease.InBack);
            stove.GetComponent<RectTransform>().DOAnchorPosX(-2500f, 0.5f).SetEase(Ease.InBack);
            pan.GetComponent<RectTransform>().DOAnchorPosX(-2500f, 0.5f).SetEase(Ease.InBack);
            MusicManager.Instance.PlaySound("ItemOut");
            yield return new WaitForSeconds(0.5f);
            jamSlider.gameObject.GetComponent<RectTransform>().DOAnchorPosX(0f, 0.5f).SetEase(Ease.InOutBack);
            MusicManager.Instance.PlaySound("ItemOut");
            yield return new WaitForSeconds(0.5f);
            ShowSpeechBubble();
            objSparkling.SetActive(true);
            animating = true;
        }
    }

    /// <summary>
    /// Switches from the kitchen canvases to the bear canvases after two seconds, slides in the
    /// bear jar and then the spoon, allows input again and later shows the spoon hint.
    /// </summary>
    IEnumerator BearAppearance()
    {
        yield return new WaitForSeconds(2f);
        gameCanvas.SetActive(false);
        backgroundCanvas.SetActive(false);
        bearCanvas.SetActive(true);
        bearSpoonCanvas.SetActive(true);
        tipArrowPosition.gameObject.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-120f, -20f), 0f);
        yield return new WaitForSeconds(1f);
        bearJamSlider.GetComponent<RectTransform>().DOAnchorPosX(-85f, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.5f);
        woodenSpoon.GetComponent<RectTransform>().DOAnchorPosX(-350f, 0.5f).SetEase(Ease.OutBack);
        animating = false;
        yield return new WaitForSeconds(3f);
        if (!animating && !dragging && !spoonJammed) { tipHand[8].SetActive(true); }
    }

    /// <summary>
    /// Fills the spoon from the bear jar, once per feeding; it does nothing while the spoon already
    /// holds jam.
    /// </summary>
    IEnumerator WoodenSpoonJamming()
    {
        if (!spoonJammed)
        {
            animating = true;
            currentGameObject = null;
            woodenSpoon.GetComponent<BoxCollider2D>().enabled = false;
            woodenSpoon.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-250f, -65f), 0.5f);
            woodenSpoon.transform.DOLocalRotate(new Vector3(0f, 0f, -35f), 0.5f);
            yield return new WaitForSeconds(0.5f);
            woodenSpoon.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.5f);
            // The count before this spoonful picks the jar level: 0 goes to 0.66, 1 to 0.33 and 2
            // to 0.
            if (bearJamAmount == 0)
            {
                DOTween.To(() => { return bearJamSlider.value; }, x => { bearJamSlider.value = x; }, 0.66f, 1f);
            }
            else if (bearJamAmount == 1)
            {
                DOTween.To(() => { return bearJamSlider.value; }, x => { bearJamSlider.value = x; }, 0.33f, 1f);
            }
            else if (bearJamAmount == 2)
            {
                DOTween.To(() => { return bearJamSlider.value; }, x => { bearJamSlider.value = x; }, 0f, 1f);
            }
            jamInSpoon.SetActive(true);
            bearJamAmount++;
            yield return new WaitForSeconds(0.5f);
            woodenSpoon.GetComponent<RectTransform>().DOAnchorPosY(250f, 0.5f);
            yield return new WaitForSeconds(0.5f);
            // The arrow moves toward the bear and turns to -80 degrees; BearEating moves it back.
            tipArrowPosition.gameObject.GetComponent<RectTransform>().DOAnchorPos(new Vector2(775f, 300f), 0f);
            tipArrowPosition.gameObject.transform.DOLocalRotate(new Vector3(0f, 0f, -80f), 0f);
            animating = false;
            spoonJammed = true;
            // Only from now on can the spoon trigger the bear.
            bearMouth.GetComponent<BoxCollider2D>().enabled = true;
            yield return new WaitForSeconds(3f);
            if (!animating && !dragging && spoonJammed) { tipHand[9].SetActive(true); }
        }
    }

    /// <summary>
    /// Feeds the bear. It moves the spoon to the mouth, plays the bear animation and particles,
    /// then empties and returns the spoon. After the third feeding it locks the spoon and shows
    /// Marie's speech.
    /// </summary>
    IEnumerator BearEating()
    {
        if (spoonJammed)
        {
            bearMouth.GetComponent<BoxCollider2D>().enabled = false;
            animating = true;
            currentGameObject = null;
            woodenSpoon.GetComponent<BoxCollider2D>().enabled = false;
            woodenSpoon.GetComponent<RectTransform>().DOAnchorPos(new Vector2(325f, 400f), 0.5f);
            yield return new WaitForSeconds(0.5f);
            woodenSpoon.transform.DOLocalRotate(new Vector3(0f, 0f, 17f), 1f);
            bearSkeletonAnimation.AnimationName = "idle";
            MusicManager.Instance.PlaySound("BearEating");
            yield return new WaitForSeconds(0.5f);
            bearParticle.Play();
            jamInSpoon.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            woodenSpoon.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.5f);
            woodenSpoon.transform.DOMove(startPos, 0.5f);
            tipArrowPosition.gameObject.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-120f, -20f), 0f);
            tipArrowPosition.gameObject.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0f);
            spoonJammed = false; 
            animating = false; 
            yield return new WaitForSeconds(1f);
            bearSkeletonAnimation.AnimationName = "idle2";
            // With spoonJammed, animating and dragging all set and the spoon unclickable, no
            // further drag or hint can start.
            if (bearJamAmount >= 3)
            {
                spoonJammed = true;
                animating = true;
                dragging = true;
                woodenSpoon.GetComponent<Image>().raycastTarget = false;
                objSparkling.SetActive(true);
                ShowSpeechBubble();
            }
            yield return new WaitForSeconds(3f);
            if (!animating && !dragging && !spoonJammed) { tipHand[8].SetActive(true); }
        }
    }

    /// <summary>
    /// Picks the jam hint from the two counters. Equal counts show hand 6 (scoop from the pan), and
    /// scooped one ahead shows hand 7 (pour into the jar). Example: scooped 2 and jamToTheBank 1
    /// shows hand 7.
    /// </summary>
    private void JammingTipHand()
    {
        if (!animating && !dragging)
        {
            if (scooped == 0 && jamToTheBank == 0)
            {
                tipHand[6].SetActive(true);
            }
            else if (scooped == 1 && jamToTheBank == 0)
            {
                tipHand[7].SetActive(true);
            }
            else if (scooped == 1 && jamToTheBank == 1)
            {
                tipHand[6].SetActive(true);
            }
            else if (scooped == 2 && jamToTheBank == 1)
            {
                tipHand[7].SetActive(true);
            }
            else if (scooped == 2 && jamToTheBank == 2)
            {
                tipHand[6].SetActive(true);
            }
            else if (scooped == 3 && jamToTheBank == 2)
            {
                tipHand[7].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Sets Marie's text key and voice for currentStage and shows the speaker. Any stage other than
    /// the three named ones gets Delicious with no voice.
    /// </summary>
    public void ShowSpeechBubble()
    {
        if (currentStage == JamStage.MarieAppearance)
        {
            viewSpeaker.SetSpeaker("LetsCollect", Marie, "Voice_Aha"); 
            // Invoke calls the method by name. The toggles at 1.5 s and 5 s show the fruit symbol
            // and then hide it again when it starts hidden.
            Invoke("SwitchIngridientInSpeechBubble", 1.5f);
            Invoke("SwitchIngridientInSpeechBubble", 5f);
        }
        else if (currentStage == JamStage.MarieCongrats)
        {
            viewSpeaker.SetSpeaker("Excellent", Marie, "Voice_Aha");
        }
        else if (currentStage == JamStage.SpillingJamToTheBank)
        {
            viewSpeaker.SetSpeaker("WellDone", Marie, "Voice_Aha");
        }
        else
        {
            viewSpeaker.SetSpeaker("Delicious", Marie, string.Empty);
        }
        viewSpeaker.ShowSpeaker();
    }

    /// <summary>
    /// In BearFeeding, finishing goes through the done button's slide animation; other stages
    /// finish directly.
    /// </summary>
    public void CheckStage()
    {
        if (currentStage == JamStage.BearFeeding)
        {
            SwitchButtonDone();
        }
        else
        {
            DoneClick();
        }
    }

    /// <summary>
    /// Toggles the done button. When hidden, it is placed at x 370 and slides to its layout x. When
    /// shown, it slides to 370, then its position is restored, it is hidden and DoneClick runs.
    /// </summary>
    public void SwitchButtonDone()
    {
        if (!doneButton.gameObject.activeSelf)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
            doneButton.GetComponent<Image>().raycastTarget = true;
            Vector2 shownPos = doneButton.GetComponent<RectTransform>().anchoredPosition;
            // The saved position is the laid-out one, so the slide ends where the button belongs.
            doneButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(370f, shownPos.y);
            doneButton.gameObject.SetActive(true);
            doneButton.GetComponent<RectTransform>().DOAnchorPosX(shownPos.x, 0.5f).SetEase(Ease.OutBack);
        }
        else
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Success"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemOut"));
            doneButton.GetComponent<Image>().raycastTarget = false;
            // This local startPos hides the field of the same name, so the drag origin is left
            // untouched.
            Vector2 startPos = doneButton.GetComponent<RectTransform>().anchoredPosition;
            doneButton.GetComponent<RectTransform>().DOAnchorPosX(370f, 0.5f).SetEase(Ease.InBack).OnComplete(()
                => { doneButton.GetComponent<RectTransform>().anchoredPosition = startPos; doneButton.gameObject.SetActive(false); DoneClick(); });
        }
    }

    /// <summary>
    /// Reports the finished stage for the three stages that end with Marie's speech. BearFeeding
    /// also asks for the Menu scene to load.
    /// </summary>
    public void DoneClick()
    {
        if (currentStage == JamStage.MarieCongrats)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, JamStage.MarieCongrats));
        }
        else if (currentStage == JamStage.SpillingJamToTheBank)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, JamStage.SpillingJamToTheBank));
        }
        else if (currentStage == JamStage.BearFeeding)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, JamStage.BearFeeding));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOAD_SCENE, "Menu"));
        }
    }

    /// <summary>
    /// Flips the chosen fruit's symbol on or off.
    /// </summary>
    private void SwitchIngridientInSpeechBubble()
    {
        if (ingredientSymbol[selectedIngredient].activeSelf == false)
        {
            ingredientSymbol[selectedIngredient].SetActive(true);
        }
        else
        {
            ingredientSymbol[selectedIngredient].SetActive(false);
        }
    }
}
