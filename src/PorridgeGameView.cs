/*
 * Turns button clicks, drags and 2D trigger contacts into the scene's animated play. UniRx
 * subscriptions made in OnEnable send every input to OnClick, OnBeginDrag, OnDrag, OnEndDrag or
 * OnTriggerEnter2D, keyed by the source's instance ID or by tag. Those handlers start
 * DOTween-driven coroutines that share the animating, dragging, scooped and currentGameObject
 * fields, which gate further input and decide when tip hands may appear. Found items and used
 * ingredients are destroyed, and later checks rely on Unity treating a destroyed object as false.
 * Progress goes out through MessageBroker, and currentStage must be set from outside before
 * CallShowStage, CheckStage or DoneClick can act on it.
 */
using System;
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the whole porridge scene: hidden-item finding, dragging ingredients into the pan, then
/// scooping porridge to feed five animals. Stage changes arrive through
/// SetCurrentStage/SetPrevStage, and this view reports the end of each stage by publishing
/// MessageData.EVENT_STAGE_FINISHED with that stage.
/// </summary>
public class PorridgeGameView : MonoBehaviour
{
    /// <summary>
    /// Static handle to the instance that last ran Awake, so other scripts can reach this view
    /// without a serialized reference.
    /// </summary>
    public static PorridgeGameView Instance;
    
    /// <summary>
    /// Created in each OnEnable and disposed in OnDisable, so every subscription lives only while
    /// the component is enabled, and re-enabling subscribes once again rather than twice.
    /// </summary>
    private CompositeDisposable disposables;

    /// <summary>
    /// True while a scripted coroutine owns the scene. Drag handling, drag-end returns and every
    /// tip hand check it, so a coroutine that sets it blocks those until it clears it again.
    /// </summary>
    public bool animating;

    /// <summary>
    /// doneButton is not left on screen; SwitchButtonDone slides it in and out and hides it between
    /// uses.
    /// </summary>
    [HeaderAttribute("Menu")] 
    public Button homeButton;
    public Button helpButton;
    public GameObject itemCanvas;
    public GameObject porridgeFrontCanvas;
    public GameObject porridgeBehindCanvas;
    public Button doneButton;

    /// <summary>
    /// Set by any click through OnClick. FirstTutorial reads it after its seven-second wait, so the
    /// arrows stay hidden once the player has already tapped something.
    /// </summary>
    [HeaderAttribute("Tips")] 
    private bool tipsOff;
    public GameObject hiddenObjectTipHand;
    /// <summary>
    /// Index map used by OnClick: 0 milk, 1 raspberry, 2 scoop, 3 porridge, 4 jam, 5 sugar. The pan
    /// has no arrow and uses hiddenObjectTipHand instead.
    /// </summary>
    public GameObject[] hiddenArrows;
    /// <summary>
    /// Indices used in this class: 0 porridge, 1 raspberry, 2 milk, 4 jam and 5 sugar during
    /// pouring; 9 once the last ingredient brings in the scoop; 7 while the feeding scoop is empty;
    /// 10, 8, 11, 12 and 13 for squirrel, hedgehog, top wolf, bottom wolf and hare.
    /// </summary>
    public GameObject[] tipHand;
    
    [HeaderAttribute("Marie")]
    public SpeakerView viewSpeaker;
    public GameObject Marie;
    public GameObject MarieSpeech;
    public Text MarieSpeechText;
    private Sequence animSeq;
    public GameObject objSparkling;

    [HeaderAttribute("Items")]
    public GameObject itemsContainer;
    public Button milkButton;
    public Button scoopButton;
    public Button panButton;
    public Button porridgeButton;
    public Button jamButton;
    public Button sugarButton;
    public Button raspberryButton;
    /// <summary>
    /// Indexed by the shadowIndex argument from OnClick: 1 pan, 2 porridge, 3 milk, 4 scoop, 5 jam,
    /// 6 raspberry, 7 sugar.
    /// </summary>
    public GameObject[] shadows;

    /// <summary>
    /// Each GameObject below is a slot image in the list under scrollTransform. Its sibling index
    /// decides how a find is animated: 0 to 3 are treated as on screen, 4 and up need the strip
    /// scrolled first.
    /// </summary>
    [HeaderAttribute("ItemsInList")]
    public Transform scrollTransform;
    public GameObject milk;
    public GameObject scoop;
    public GameObject pan;
    public GameObject porridge;
    public GameObject jam;
    public GameObject sugar;
    public GameObject raspberry;
    public GameObject maskGameObject;
    
    public SpriteRenderer bluePanFront;
    public GameObject panFront;
    public Button c_pan;
    /// <summary>
    /// Index 0 is filled by porridge, 2 by milk and 3 by jam. ScoopCoroutine hides exactly those
    /// three when the mixing animation starts.
    /// </summary>
    public GameObject[] ingredientsInPan;

    public Button c_sugar;
    public Button c_milk;
    /// <summary>
    /// The button that owns the current drag. OnDrag and DragEndCoroutine act only while it
    /// matches, and every drop coroutine sets it to null, so an item that entered the pan stops
    /// following the pointer and is not sent back when released.
    /// </summary>
    private Button currentGameObject;
    public GameObject milkInner;
    public GameObject[] milkFrames;
    public Button c_raspberry;
    public Button c_scoop;

    public Button c_porridge;

    public GameObject[] porridgeFrames;

    public Button c_jam;
    public GameObject jamInner;
    public GameObject[] jamFrames;
    
    /// <summary>
    /// World position captured at drag start. Both the failed-drop return and the drop coroutines
    /// move items back here, and it is shared, so it holds only the most recent drag's origin.
    /// </summary>
    private Vector3 startPos;
    /// <summary>
    /// Used as a custom ease on the tweens that send dropped items back to startPos.
    /// </summary>
    public AnimationCurve bounce;

    public GameObject[] ingredientShadows;

    [HeaderAttribute("AnimalsFeeding")]
    public GameObject animalsFeedingCanvas;
    public GameObject[] statesInPan;
    
    public Button scoopForAnimals;
    public GameObject panForAnimals;
    public GameObject hareFeed;
    public GameObject wolf1Feed;
    public GameObject wolf2Feed;
    public GameObject squirrelFeed;
    public GameObject hedgehogFeed;
    /// <summary>
    /// Incremented on each feeding contact before the feeding coroutine starts. ScoopingCoroutine
    /// reads it to pick the pan's porridge level, and the feeding coroutines treat 5 as the end of
    /// the stage.
    /// </summary>
    private int animalsFedCount;
    public GameObject porridgeInScoop;
    
    /// <summary>
    /// True between the start and end of any drag. Tip hands stay hidden while it holds, and the
    /// final feeding sets it true to hold them back.
    /// </summary>
    private bool dragging;
    /// <summary>
    /// True from the pan contact until a feeding coroutine finishes. Animals accept a feeding only
    /// while it is true, and the pan loads the scoop only while it is false.
    /// </summary>
    private bool scooped;
    private bool hedgehogFed;
    /// <summary>
    /// True for the whole of a feeding coroutine, including its trailing wait. While it holds,
    /// ScoopingCoroutine and the help button do not show the next animal's hint.
    /// </summary>
    private bool animalsFeeding;
    /// <summary>
    /// These flags only steer NextAnimalTipHand toward the first animal still unfed. hedgehogFed is
    /// set inside HedgehogFeedingCoroutine; the rest are set at the moment of contact.
    /// </summary>
    private bool squirrelFed;
    private bool topWolfFed;
    private bool bottomWolfFed;
    private bool hareFed;

    /// <summary>
    /// Written only through SetCurrentStage. ShowStage, ShowSpeechBubble, the help branch of
    /// OnClick, CheckStage and DoneClick all branch on it.
    /// </summary>
    private PorridgeStage currentStage = PorridgeStage.None;
    private PorridgeStage prevStage = PorridgeStage.None;

    /// <summary>
    /// animationDelay is the gap in seconds between flipbook frames in the milk and jam pours.
    /// ingredientsAmount counts the five drop-in ingredients (porridge, jam, milk, raspberry,
    /// sugar). The coroutine that brings it to 0 slides the scoop in, and the scoop itself does not
    /// decrement it.
    /// </summary>
    [HeaderAttribute("PorridgeIngredients")]
    private float animationDelay = 0.1f;
    private int ingredientsAmount = 5;

    [HeaderAttribute("ParticleSystem")]
    public ParticleSystem starParticle;
    public ParticleSystem porridgeParticle;
    public ParticleSystem sugarParticle;
    public ParticleSystem bigParticle;
    public ParticleSystem bigParticleForAnimals;
    
    [HeaderAttribute("SpineAnimations")]
    public SkeletonAnimation panSkeletonAnimation;
    public SkeletonAnimation capSkeletonAnimation;
    public SkeletonAnimation hareSkeletonAnimation;
    public SkeletonAnimation wolf1SkeletonAnimation;
    public SkeletonAnimation wolf2SkeletonAnimation;
    public SkeletonAnimation squirrelSkeletonAnimation;
    public SkeletonAnimation hedgehogSkeletonAnimation;

    private void Awake()
    {
        Instance = this;
    }
    
    private void OnEnable()
    {
        // Every button click goes to OnClick with that button's instance ID. The lambdas read the
        // field when the event fires, and OnClick compares the ID against each field in turn.
        disposables = new CompositeDisposable();
        homeButton.OnClickAsObservable().Subscribe(_ => OnClick(homeButton.GetInstanceID())).AddTo(disposables);
        helpButton.OnClickAsObservable().Subscribe(_ => OnClick(helpButton.GetInstanceID())).AddTo(disposables);
        doneButton.OnClickAsObservable().Subscribe(_ => OnClick(doneButton.GetInstanceID())).AddTo(disposables);
        milkButton.OnClickAsObservable().Subscribe(_ => OnClick(milkButton.GetInstanceID())).AddTo(disposables);
        scoopButton.OnClickAsObservable().Subscribe(_ => OnClick(scoopButton.GetInstanceID())).AddTo(disposables);
        panButton.OnClickAsObservable().Subscribe(_ => OnClick(panButton.GetInstanceID())).AddTo(disposables);
        porridgeButton.OnClickAsObservable().Subscribe(_ => OnClick(porridgeButton.GetInstanceID())).AddTo(disposables);
        jamButton.OnClickAsObservable().Subscribe(_ => OnClick(jamButton.GetInstanceID())).AddTo(disposables);
        sugarButton.OnClickAsObservable().Subscribe(_ => OnClick(sugarButton.GetInstanceID())).AddTo(disposables);
        raspberryButton.OnClickAsObservable().Subscribe(_ => OnClick(raspberryButton.GetInstanceID())).AddTo(disposables);

        // Each draggable ingredient gets begin, drag and end streams. The handlers match the
        // passed ID against every field, so an object is handled only if it is one of these
        // fields.
        c_sugar.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(c_sugar.GetInstanceID())).AddTo(disposables);
        c_sugar.OnDragAsObservable().Subscribe(_ => OnDrag(c_sugar.GetInstanceID())).AddTo(disposables);
        c_sugar.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(c_sugar.GetInstanceID())).AddTo(disposables);
        
        c_milk.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(c_milk.GetInstanceID())).AddTo(disposables);
        c_milk.OnDragAsObservable().Subscribe(_ => OnDrag(c_milk.GetInstanceID())).AddTo(disposables);
        c_milk.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(c_milk.GetInstanceID())).AddTo(disposables);
        
        c_raspberry.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(c_raspberry.GetInstanceID())).AddTo(disposables);
        c_raspberry.OnDragAsObservable().Subscribe(_ => OnDrag(c_raspberry.GetInstanceID())).AddTo(disposables);
        c_raspberry.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(c_raspberry.GetInstanceID())).AddTo(disposables);
        
        c_scoop.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(c_scoop.GetInstanceID())).AddTo(disposables);
        c_scoop.OnDragAsObservable().Subscribe(_ => OnDrag(c_scoop.GetInstanceID())).AddTo(disposables);
        c_scoop.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(c_scoop.GetInstanceID())).AddTo(disposables);
       
        c_porridge.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(c_porridge.GetInstanceID())).AddTo(disposables);
        c_porridge.OnDragAsObservable().Subscribe(_ => OnDrag(c_porridge.GetInstanceID())).AddTo(disposables);
        c_porridge.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(c_porridge.GetInstanceID())).AddTo(disposables);
        
        c_jam.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(c_jam.GetInstanceID())).AddTo(disposables);
        c_jam.OnDragAsObservable().Subscribe(_ => OnDrag(c_jam.GetInstanceID())).AddTo(disposables);
        c_jam.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(c_jam.GetInstanceID())).AddTo(disposables);
        
        // Maps whatever entered the pan's trigger to the matching ingredient's collider, so the
        // shared OnTriggerEnter2D can dispatch by tag.
        c_pan.OnTriggerEnter2DAsObservable().Subscribe(data =>
        {
            // The forwarded collider is the ingredient's own BoxCollider2D, so OnTriggerEnter2D
            // dispatches on that object's tag. Each c_ object must therefore carry the same tag
            // string that is tested here.
            if (data.gameObject.tag == "Sugar")
            {
                OnTriggerEnter2D(c_sugar.GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Milk")
            {
                OnTriggerEnter2D(c_milk.GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Raspberry")
            {
                OnTriggerEnter2D(c_raspberry.GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Scoop")
            {
                OnTriggerEnter2D(c_scoop.GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Porridge")
            {
                OnTriggerEnter2D(c_porridge.GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Jam")
            {
                OnTriggerEnter2D(c_jam.GetComponent<BoxCollider2D>());
            }
        }).AddTo(disposables);

        // The feeding scoop uses the same drag handlers. Its branches there skip scaling and the
        // pointer offset.
        scoopForAnimals.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(scoopForAnimals.GetInstanceID())).AddTo(disposables);
        scoopForAnimals.OnDragAsObservable().Subscribe(_ => OnDrag(scoopForAnimals.GetInstanceID())).AddTo(disposables);
        scoopForAnimals.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(scoopForAnimals.GetInstanceID())).AddTo(disposables);
        
        // Same tag mapping for the feeding scoop. Touching the pan loads porridge, and touching an
        // animal feeds it.
        scoopForAnimals.OnTriggerEnter2DAsObservable().Subscribe(data =>
        {
            if (data.gameObject.tag == "Hare")
            {
                OnTriggerEnter2D(hareFeed.GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Wolf1")
            {
                OnTriggerEnter2D(wolf1Feed.GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Wolf2")
            {
                OnTriggerEnter2D(wolf2Feed.GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Squirrel")
            {
                OnTriggerEnter2D(squirrelFeed.GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Hedgehog")
            {
                OnTriggerEnter2D(hedgehogFeed.GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Pan")
            {
                OnTriggerEnter2D(panForAnimals.GetComponent<BoxCollider2D>());
            }
        }).AddTo(disposables);
    }
    
    private void OnDisable()
    {
        // Ends every subscription made in OnEnable. A disposed CompositeDisposable cannot take new
        // entries, which is why OnEnable builds a new one each time.
        disposables.Dispose();
    }

    public void SetCurrentStage(PorridgeStage stage)
    {
        currentStage = stage;
    }

    public void SetPrevStage(PorridgeStage stage)
    {
        prevStage = stage;
    }
    
    /// <summary>
    /// PorridgeIngredients is shown after a two-second delay, and every other stage at once. Invoke
    /// finds the method by its name string, so renaming ShowStage would silently break the delayed
    /// path.
    /// </summary>
    public void CallShowStage()
    {
        if (currentStage == PorridgeStage.None)
        {
            ShowStage();
        }
        else if (currentStage == PorridgeStage.PorridgeIngredients)
        {
            Invoke("ShowStage", 2f);
        }
        else
        {
            ShowStage();
        }
    }
    public void CallHideStage()
    {
        HideStage();
    }
    
    void ShowStage()
    {
        // MarieAppearance blocks the item buttons until FirstTutorial re-enables them one second
        // into ItemFinding. MarieSpeech clears the hunt hints and the list, and
        // PorridgeIngredients swaps to the cooking canvases. Its tipHand[0] is the porridge hint,
        // which matches NextTipHand's first choice.
        switch (currentStage)
        {
            case PorridgeStage.MarieAppearance:
                ButtonsNonInteractable();
                ShowSpeechBubble();
                break;
            
            case PorridgeStage.ItemFinding:
                StartCoroutine(FirstTutorial());
                break;
            
            case PorridgeStage.MarieSpeech:
                hiddenObjectTipHand.SetActive(false);
                foreach (var arrow in hiddenArrows)
                {
                    arrow.SetActive(false);
                }
                itemsContainer.SetActive(false);
                ShowSpeechBubble();
                break;

            case PorridgeStage.PorridgeIngredients:
                objSparkling.SetActive(false);
                itemCanvas.SetActive(false);
                porridgeFrontCanvas.SetActive(true);
                porridgeBehindCanvas.SetActive(true);
                tipHand[0].SetActive(true);
                break;
            
            case PorridgeStage.AnimalsFeeding:
                // The feeding canvas appears one second later. Invoke looks up AnimalFeedingStage
                // by name.
                Invoke("AnimalFeedingStage", 1f);
                break;
            
            default:
                break;
        }
    }

    /// <summary>
    /// Called only through Invoke by name. It swaps the cooking canvases for the feeding canvas and
    /// starts the pan and scoop entrance.
    /// </summary>
    void AnimalFeedingStage()
    {
        porridgeBehindCanvas.SetActive(false);
        porridgeFrontCanvas.SetActive(false);
        animalsFeedingCanvas.SetActive(true);
        objSparkling.SetActive(false);
        StartCoroutine(PanAndScoopAppearance());
    }
    
    void HideStage()
    {
        switch (currentStage)
        {
            default:
                break;
        }
    }

    void HideMarie()
    {
        if (prevStage == PorridgeStage.None)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, PorridgeStage.MarieAppearance));
        }
        else if (prevStage == PorridgeStage.ItemFinding)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, PorridgeStage.MarieSpeech));
        }
        else if (currentStage == PorridgeStage.PorridgeIngredients)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, PorridgeStage.PorridgeIngredients));
        }
        else if (currentStage == PorridgeStage.AnimalsFeeding)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, PorridgeStage.AnimalsFeeding));
        }
        
        Marie.GetComponent<SkeletonGraphic>().freeze = true;
        MarieSpeechText.DOFade(0, 0.3f);
        MarieSpeech.GetComponent<Image>().DOFade(0, 0.5f).OnComplete(() =>
        {
            Marie.GetComponent<RectTransform>().DOAnchorPosX(1500, 0.5f)
                .SetEase(Ease.InBack, 0.8f, 2).OnComplete(() =>
                {
                    MarieSpeech.SetActive(false);
                    Marie.SetActive(false);
                });
        });
    }
    /// <summary>
    /// Chooses the text key by stage. Any stage not listed, including AnimalsFeeding at the final
    /// feeding, falls through to "Tasty" with an empty voice name. ShowSpeaker then displays what
    /// SetSpeaker prepared.
    /// </summary>
    public void ShowSpeechBubble()
    {
        switch (currentStage)
        {
            case PorridgeStage.MarieAppearance:
                viewSpeaker.SetSpeaker("LetsFind", Marie, "Voice_Aha");
                break;
            
            case PorridgeStage.MarieSpeech:
                viewSpeaker.SetSpeaker("CookingTime", Marie, "Voice_Aha");
                break;

            case PorridgeStage.PorridgeIngredients:
                viewSpeaker.SetSpeaker("MostFunPart", Marie, "Voice_Aha");
                break;
            
            default:
                viewSpeaker.SetSpeaker("Tasty", Marie, "");
                break;
            
        }
        viewSpeaker.ShowSpeaker();
    }

    void OnClick(int instanceID)
    {
        // Every click, including home and done, first cancels the pending arrow timer and fades
        // the arrows out; only then does the ID pick a branch. StopCoroutine with a string stops
        // only coroutines started with the same string, so TipArrowsActivation must keep being
        // started by name.
        tipsOff = true;
        StopCoroutine("TipArrowsActivation");
        foreach (var arrow in hiddenArrows)
        {
            arrow.GetComponent<Image>().DOFade(0, 0.5f);
        }
        
        // Home publishes the click sound and a load of the Menu scene, and returns before any
        // other branch is checked.
        if (instanceID == homeButton.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOAD_SCENE, "Menu"));
            return;
        }
        
        if (instanceID == helpButton.GetInstanceID())
        {
            switch (currentStage)
            {
                case PorridgeStage.MarieAppearance:
                    break;
            
                case PorridgeStage.ItemFinding:
                    foreach (var arrow in hiddenArrows)
                    {
                        arrow.GetComponent<Image>().DOFade(1, 0.5f);
                    }
                    break;
            
                case PorridgeStage.MarieSpeech:
                    break;
            
                case PorridgeStage.PorridgeIngredients:
                    NextTipHand();
                    break;
                
                case PorridgeStage.AnimalsFeeding:
                    // With the scoop empty it shows the pan hint and returns. With porridge loaded
                    // and no feeding running it shows the next animal's hint. Nothing appears
                    // while animating or dragging.
                    if (!animating && !dragging && !scooped)
                    {
                        tipHand[7].SetActive(true);
                        return;
                    }
                    if (!animating && !dragging && !animalsFeeding)
                    {
                        NextAnimalTipHand();
                    }
                    break;
                
                default:
                    break;
            }
        }
        
        // Each found-item branch hides that item's hint and starts the fly-to-list animation with
        // a target scale and a shadow index. For example, milk scales to 1.9 and hides shadows[3].
        if (instanceID == milkButton.GetInstanceID())
        {
            hiddenArrows[0].SetActive(false);
            StartCoroutine(ItemCoroutine(milkButton, milk, 1.9f, 1.9f, 3));
        }
        
        if (instanceID == scoopButton.GetInstanceID())
        {
            hiddenArrows[2].SetActive(false);
            StartCoroutine(ItemCoroutine(scoopButton, scoop, 0.78f, 0.78f, 4));
        }
        
        if (instanceID == panButton.GetInstanceID())
        {
            hiddenObjectTipHand.SetActive(false);
            StartCoroutine(ItemCoroutine(panButton, pan, 0.9f, 0.9f, 1));
        }
        
        // Porridge, jam, raspberry and sugar test their slot's sibling index at click time. 0 to 3
        // uses ItemCoroutine directly, and above 3 uses InvisibleItemCoroutine, which scrolls
        // first. Destroying earlier slots lowers later indices, so the same item can take either
        // path depending on what was found before it.
        if (instanceID == porridgeButton.GetInstanceID())
        {
            hiddenArrows[3].SetActive(false);
            if (porridge.transform.GetSiblingIndex() <= 3)
            {
                StartCoroutine(ItemCoroutine(porridgeButton, porridge, 0.8f, 0.8f, 2));
            }
            else if (porridge.transform.GetSiblingIndex() > 3)
            {
                StartCoroutine(InvisibleItemCoroutine(porridgeButton, porridge, 0.8f, 0.8f, 2));
            }
        }
        
        if (instanceID == jamButton.GetInstanceID())
        {
            hiddenArrows[4].SetActive(false);
            if (jam.transform.GetSiblingIndex() <= 3)
            {
                StartCoroutine(ItemCoroutine(jamButton, jam, 2.85f, 2.85f, 5));
            }
            else if (jam.transform.GetSiblingIndex() > 3)
            {
                StartCoroutine(InvisibleItemCoroutine(jamButton, jam, 2.85f, 2.85f, 5));
            }
        }
        
        if (instanceID == raspberryButton.GetInstanceID())
        {
            hiddenArrows[1].SetActive(false);
            if (raspberry.transform.GetSiblingIndex() <= 3)
            {
                StartCoroutine(ItemCoroutine(raspberryButton, raspberry, 1.4f, 1.4f, 6));
            }
            else if (raspberry.transform.GetSiblingIndex() > 3)
            {
                StartCoroutine(InvisibleItemCoroutine(raspberryButton, raspberry, 1.4f, 1.4f, 6));
            }
        }
        
        if (instanceID == sugarButton.GetInstanceID())
        {
            hiddenArrows[5].SetActive(false);
            if (sugar.transform.GetSiblingIndex() <= 3)
            {
                StartCoroutine(ItemCoroutine(sugarButton, sugar, 2.9f, 2.9f, 7));
            }
            else if (sugar.transform.GetSiblingIndex() > 3)
            {
                StartCoroutine(InvisibleItemCoroutine(sugarButton, sugar, 2.9f, 2.9f, 7));
            }
        }
        
        // Plays the click sound and slides the done button in or out; the return skips nothing,
        // since this is the last branch.
        if (instanceID == doneButton.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            SwitchButtonDone();
            return;
        }
    }

    /// <summary>
    /// Hides every tip hand. OnBeginDrag calls it unless an animation is running.
    /// </summary>
    void TipHandsOff()
    {
        foreach (var button in tipHand)
        {
            button.SetActive(false);
        }
    }
    
    void OnBeginDrag(int instanceID)
    {
        // Set even while animating, so OnEndDrag always has a matching clear. Each item branch
        // then enables the collider, so the pan trigger can fire only while the item is carried.
        // It also stops the image from catching raycasts, moves it to the last sibling so it draws
        // above the others, and hides its shadow.
        dragging = true;
        if (!animating)
        {
            TipHandsOff();
        }

        if (instanceID == c_sugar.GetInstanceID() && !animating)
        {
            c_sugar.GetComponent<BoxCollider2D>().enabled = true;
            startPos = c_sugar.transform.position;
            c_sugar.GetComponent<Image>().raycastTarget = false;
            currentGameObject = c_sugar;
            ingredientShadows[5].SetActive(false);
            c_sugar.transform.SetAsLastSibling();
        }
        else if (instanceID == c_milk.GetInstanceID() && !animating)
        {
            // Milk grows to 1.45 while carried, and DragEndCoroutine shrinks it to 1.35 on a
            // failed drop. The other items use the same pattern with their own pair of scales.
            c_milk.transform.DOScale(new Vector3(1.45f, 1.45f, 1), 0.5f);
            c_milk.GetComponent<BoxCollider2D>().enabled = true;
            startPos = c_milk.transform.position;
            c_milk.GetComponent<Image>().raycastTarget = false;
            c_milk.transform.SetAsLastSibling();
            currentGameObject = c_milk;
            ingredientShadows[2].SetActive(false);
        }
        else if (instanceID == c_raspberry.GetInstanceID() && !animating)
        {
            c_raspberry.transform.DOScale(new Vector3(2.5f, 2.5f, 1), 0.5f);
            c_raspberry.GetComponent<BoxCollider2D>().enabled = true;
            startPos = c_raspberry.transform.position;
            c_raspberry.GetComponent<Image>().raycastTarget = false;
            c_raspberry.transform.SetAsLastSibling();
            currentGameObject = c_raspberry;
            ingredientShadows[3].SetActive(false);
        }
        else if (instanceID == c_scoop.GetInstanceID() && !animating)
        {
            // The cooking scoop has no shadow to hide.
            c_scoop.transform.DOScale(new Vector3(2.26f, 2.26f, 1), 0.5f);
            c_scoop.GetComponent<BoxCollider2D>().enabled = true;
            startPos = c_scoop.transform.position;
            c_scoop.GetComponent<Image>().raycastTarget = false;
            c_scoop.transform.SetAsLastSibling();
            currentGameObject = c_scoop;
        }
        else if (instanceID == c_porridge.GetInstanceID() && !animating)
        {
            c_porridge.transform.DOScale((new Vector3(1.45f, 1.45f, 1)), 0.5f);
            c_porridge.GetComponent<BoxCollider2D>().enabled = true;
            startPos = c_porridge.transform.position;
            c_porridge.GetComponent<Image>().raycastTarget = false;
            c_porridge.transform.SetAsLastSibling();
            currentGameObject = c_porridge;
            ingredientShadows[0].SetActive(false);
        }
        else if (instanceID == c_jam.GetInstanceID() && !animating)
        {
            c_jam.transform.DOScale((new Vector3(1.45f, 1.45f, 1)), 0.5f);
            c_jam.GetComponent<BoxCollider2D>().enabled = true;
            startPos = c_jam.transform.position;
            c_jam.GetComponent<Image>().raycastTarget = false;
            c_jam.transform.SetAsLastSibling();
            currentGameObject = c_jam;
            ingredientShadows[4].SetActive(false);
        }
        else if (instanceID == scoopForAnimals.GetInstanceID() && !animating)
        {
            // The feeding scoop keeps its scale and its raycast target; only its collider and draw
            // order change.
            startPos = scoopForAnimals.transform.position;
            scoopForAnimals.GetComponent<BoxCollider2D>().enabled = true;
            scoopForAnimals.transform.SetAsLastSibling();
            currentGameObject = scoopForAnimals;
            
        }
    }

    void OnDrag(int instanceID)
    {
        // Items follow the pointer offset 50 pixels left and 75 up, so they sit above-left of the
        // touch. z = 100 is the depth handed to ScreenToWorldPoint. Example: a pointer at (400,
        // 300) is converted as the screen point (350, 375, 100).
        if (instanceID == c_sugar.GetInstanceID() && !animating && currentGameObject == c_sugar)
        {
            Vector3 v3 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
            v3.z = 100f;
            c_sugar.transform.position = Camera.main.ScreenToWorldPoint(v3);
        }
        else if (instanceID == c_milk.GetInstanceID() && !animating && currentGameObject == c_milk)
        {
            Vector3 v3 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
            v3.z = 100f;
            c_milk.transform.position = Camera.main.ScreenToWorldPoint(v3);
        }
        else if (instanceID == c_raspberry.GetInstanceID() && !animating && currentGameObject == c_raspberry)
        {
            Vector3 v3 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
            v3.z = 100f;
            c_raspberry.transform.position = Camera.main.ScreenToWorldPoint(v3);
        }
        else if (instanceID == c_scoop.GetInstanceID() && !animating && currentGameObject == c_scoop)
        {
            Vector3 v3 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
            v3.z = 100f;
            c_scoop.transform.position = Camera.main.ScreenToWorldPoint(v3);
        }
        else if (instanceID == c_porridge.GetInstanceID() && !animating && currentGameObject == c_porridge)
        {
            Vector3 v3 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
            v3.z = 100f;
            c_porridge.transform.position = Camera.main.ScreenToWorldPoint(v3);
        }
        else if (instanceID == c_jam.GetInstanceID() && !animating && currentGameObject == c_jam)
        {
            Vector3 v3 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
            v3.z = 100f;
            c_jam.transform.position = Camera.main.ScreenToWorldPoint(v3);
        }
        else if (instanceID == scoopForAnimals.GetInstanceID() && !animating && currentGameObject == scoopForAnimals)
        {
            // The feeding scoop follows the pointer with no offset.
            Vector3 v3 = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
            v3.z = 100f;
            scoopForAnimals.transform.position = Camera.main.ScreenToWorldPoint(v3);
        }
    }

    void OnEndDrag(int instanceID)
    {
        // dragging is cleared before the return coroutine starts, so the NextTipHand call at its
        // end is allowed to show a hint.
        dragging = false;
        StartCoroutine(DragEndCoroutine(instanceID));
    }
    
    IEnumerator DragEndCoroutine(int instanceID)
    {
        // Each branch runs only for a release that never reached the pan, because a pan hit sets
        // animating and nulls currentGameObject. The collider is disabled before the return tween
        // so the item cannot trigger the pan on its way back. WaitForKill holds the shadow,
        // raycast and hint until the tween has finished.
        if (instanceID == c_sugar.GetInstanceID() && !animating && currentGameObject == c_sugar)
        {
            c_sugar.GetComponent<BoxCollider2D>().enabled = false;
            yield return c_sugar.transform.DOMove(startPos, 0.5f).SetEase(bounce).WaitForKill();
            ingredientShadows[5].SetActive(true);
            c_sugar.GetComponent<Image>().raycastTarget = true;
            NextTipHand();
        }
        else if (instanceID == c_milk.GetInstanceID() && !animating && currentGameObject == c_milk)
        {
            c_milk.transform.DOScale(new Vector3(1.35f, 1.35f, 1), 0.5f);
            c_milk.GetComponent<BoxCollider2D>().enabled = false;
            yield return c_milk.transform.DOMove(startPos, 0.5f).SetEase(bounce).WaitForKill();
            ingredientShadows[2].SetActive(true);
            c_milk.GetComponent<Image>().raycastTarget = true;
            NextTipHand();
        }
        else if (instanceID == c_raspberry.GetInstanceID() && !animating && currentGameObject == c_raspberry)
        {
            c_raspberry.transform.DOScale(new Vector3(2.43f, 2.43f, 1), 0.5f);
            c_raspberry.GetComponent<BoxCollider2D>().enabled = false;
            yield return c_raspberry.transform.DOMove(startPos, 0.5f).SetEase(bounce).WaitForKill();
            ingredientShadows[3].SetActive(true);
            c_raspberry.GetComponent<Image>().raycastTarget = true;
            NextTipHand();
        }
        else if (instanceID == c_scoop.GetInstanceID() && !animating && currentGameObject == c_scoop)
        {
            c_scoop.transform.DOScale(new Vector3(2.16f, 2.16f, 1), 0.5f);
            c_scoop.GetComponent<BoxCollider2D>().enabled = false;
            yield return c_scoop.transform.DOMove(startPos, 0.5f).SetEase(bounce).WaitForKill();
            c_scoop.GetComponent<Image>().raycastTarget = true;
        }
        else if (instanceID == c_porridge.GetInstanceID() && !animating && currentGameObject == c_porridge)
        {
            c_porridge.transform.DOScale(new Vector3(1.35f, 1.35f, 1), 0.5f);
            c_porridge.GetComponent<BoxCollider2D>().enabled = false;
            yield return c_porridge.transform.DOMove(startPos, 0.5f).SetEase(bounce).WaitForKill();
            ingredientShadows[0].SetActive(true);
            c_porridge.GetComponent<Image>().raycastTarget = true;
            NextTipHand();
        }
        else if (instanceID == c_jam.GetInstanceID() && !animating && currentGameObject == c_jam)
        {
            c_jam.transform.DOScale(new Vector3(1.35f, 1.35f, 1), 0.5f);
            c_jam.GetComponent<BoxCollider2D>().enabled = false;
            yield return c_jam.transform.DOMove(startPos, 0.5f).SetEase(bounce).WaitForKill();
            ingredientShadows[4].SetActive(true);
            c_jam.GetComponent<Image>().raycastTarget = true;
            NextTipHand();
        }
        else if (instanceID == scoopForAnimals.GetInstanceID() && !animating && currentGameObject == scoopForAnimals)
        {
            // The feeding scoop's return is not awaited. Its collider goes off at once and is
            // re-enabled by the next OnBeginDrag.
            scoopForAnimals.transform.DOMove(startPos, 0.5f);
            scoopForAnimals.GetComponent<BoxCollider2D>().enabled = false;
        }
    }
    
    IEnumerator ItemCoroutine(Button itemButton, GameObject item, float scaleX, float scaleY, int shadowIndex)
    {
        // The layout group is turned off and every remaining slot is pinned to its layout X first,
        // so the list does not reflow when the button is reparented into it.
        scrollTransform.GetComponent<HorizontalLayoutGroup>().enabled = false;
        ItemsCoordinates();
        ButtonsNonInteractable();
        starParticle.transform.position = itemButton.transform.position;
        starParticle.Play();
        MusicManager.Instance.PlaySound("Sparkle");
        yield return new WaitForSeconds(0.3f);
        shadows[shadowIndex].SetActive(false);
        itemButton.transform.SetParent(scrollTransform);
        // The button jumps to the slot's local position with a height of 100 and one jump over one
        // second. At the same time it turns upright and scales to the given size.
        var sequence = itemButton.transform.DOLocalJump(new Vector2(item.transform.localPosition.x, item.transform.localPosition.y), 100, 1, 1f);
        itemButton.transform.DOLocalRotate(new Vector3(0, 0, 0), 1f);
        itemButton.transform.DOScale(new Vector2(scaleX, scaleY), 1f);
        yield return sequence.WaitForKill();
        var fadeOut = itemButton.GetComponent<Image>().DOFade(0, 0.5f);
        item.GetComponent<Image>().DOFade(0, 0.5f);
        // The coroutine waits for the button's fade. The slot's fade runs alongside it with the
        // same half-second length.
        yield return fadeOut.WaitForKill();
        ButtonsInteractable();
        // With the layout group back on, the remaining slots close up once the two destroyed
        // objects are gone.
        scrollTransform.GetComponent<HorizontalLayoutGroup>().enabled = true;
        Destroy(itemButton.gameObject);
        Destroy(item);
        // Destroy takes effect at the end of the frame. This wait lets the destroyed fields
        // compare as false in the check below; when all seven are gone, ItemFinding is reported
        // finished.
        yield return new WaitForSeconds(0.1f);
        NextItemToFind();
        if (!milk && !scoop && !pan && !porridge && !jam && !sugar && !raspberry)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, PorridgeStage.ItemFinding));
        }
        // Restarts the seven-second arrow timer. It is started by name so OnClick can stop it.
        StartCoroutine("TipArrowsActivation");
    }

    IEnumerator InvisibleItemCoroutine(Button itemButton, GameObject item, float scaleX, float scaleY, int shadowIndex)
    {
        // For a slot at index 4 or above, the strip moves left 270 units per slot past 3, and the
        // images leaving and entering view swap fades. Example index 6: the strip goes to -810,
        // slots 0 to 2 fade out, 4 and 5 fade in, and slot 6 fades in below. After the jump
        // everything is reversed and the strip returns to 0.
        scrollTransform.GetComponent<HorizontalLayoutGroup>().enabled = false;
        ItemsCoordinates();
        ButtonsNonInteractable();
        starParticle.transform.position = itemButton.transform.position;
        starParticle.Play();
        MusicManager.Instance.PlaySound("Sparkle");
        // The mask is on while the strip scrolls, off during the jump, on again for the scroll
        // back, and off at the end.
        maskGameObject.GetComponent<RectMask2D>().enabled = true;
        if (item.transform.GetSiblingIndex() == 4)
        {
            scrollTransform.GetChild(0).GetComponent<Image>().DOFade(0, 0.5f);
            scrollTransform.transform.GetComponent<RectTransform>().DOAnchorPosX(-270, 0.5f);
        }
        else if (item.transform.GetSiblingIndex() == 5)
        {
            scrollTransform.GetChild(0).GetComponent<Image>().DOFade(0, 0.5f);
            scrollTransform.GetChild(1).GetComponent<Image>().DOFade(0, 0.5f);
            scrollTransform.GetChild(4).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.transform.GetComponent<RectTransform>().DOAnchorPosX(-540, 0.5f);
        }
        else if (item.transform.GetSiblingIndex() == 6)
        {
            scrollTransform.GetChild(0).GetComponent<Image>().DOFade(0, 0.5f);
            scrollTransform.GetChild(1).GetComponent<Image>().DOFade(0, 0.5f);
            scrollTransform.GetChild(2).GetComponent<Image>().DOFade(0, 0.5f);
            scrollTransform.GetChild(4).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.GetChild(5).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.transform.GetComponent<RectTransform>().DOAnchorPosX(-810, 0.5f);
        }
        else if (item.transform.GetSiblingIndex() == 7)
        {
            scrollTransform.GetChild(0).GetComponent<Image>().DOFade(0, 0.5f);
            scrollTransform.GetChild(1).GetComponent<Image>().DOFade(0, 0.5f);
            scrollTransform.GetChild(2).GetComponent<Image>().DOFade(0, 0.5f);
            scrollTransform.GetChild(3).GetComponent<Image>().DOFade(0, 0.5f);
            scrollTransform.GetChild(4).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.GetChild(5).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.GetChild(6).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.transform.GetComponent<RectTransform>().DOAnchorPosX(-1080, 0.5f);
        }
        // The target slot fades in whatever its index, because NextItemToFind only reveals slots 0
        // to 3.
        item.GetComponent<Image>().DOFade(1, 0.5f);
        yield return new WaitForSeconds(0.5f);
        maskGameObject.GetComponent<RectMask2D>().enabled = false;
        shadows[shadowIndex].SetActive(false);
        itemButton.transform.SetParent(scrollTransform);
        var sequence = itemButton.transform.DOLocalJump(new Vector2(item.transform.localPosition.x, item.transform.localPosition.y), 100, 1, 1f);
        itemButton.transform.DOScale(new Vector2(scaleX, scaleY), 1f);
        yield return sequence.WaitForKill();
        var fadeOut = itemButton.GetComponent<Image>().DOFade(0, 0.5f);
        item.GetComponent<Image>().DOFade(0, 0.5f);
        yield return fadeOut.WaitForKill();
        maskGameObject.GetComponent<RectMask2D>().enabled = true;
        scrollTransform.GetComponent<HorizontalLayoutGroup>().enabled = true;
        scrollTransform.GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f);
        // The item is not yet destroyed, so its sibling index still matches the branch taken on
        // the way in, and this reverses exactly those fades.
        if (item.transform.GetSiblingIndex() == 4)
        {
            scrollTransform.GetChild(0).GetComponent<Image>().DOFade(1, 0.5f);
        }
        else if (item.transform.GetSiblingIndex() == 5)
        {
            scrollTransform.GetChild(0).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.GetChild(1).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.GetChild(4).GetComponent<Image>().DOFade(0, 0.5f);
        }
        else if (item.transform.GetSiblingIndex() == 6)
        {
            scrollTransform.GetChild(0).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.GetChild(1).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.GetChild(2).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.GetChild(4).GetComponent<Image>().DOFade(0, 0.5f);
            scrollTransform.GetChild(5).GetComponent<Image>().DOFade(0, 0.5f);
        }
        else if (item.transform.GetSiblingIndex() == 7)
        {
            scrollTransform.GetChild(0).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.GetChild(1).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.GetChild(2).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.GetChild(3).GetComponent<Image>().DOFade(1, 0.5f);
            scrollTransform.GetChild(4).GetComponent<Image>().DOFade(0, 0.5f);
            scrollTransform.GetChild(5).GetComponent<Image>().DOFade(0, 0.5f);
            scrollTransform.GetChild(6).GetComponent<Image>().DOFade(0, 0.5f);
        }
        yield return new WaitForSeconds(0.5f);
        ButtonsInteractable();
        Destroy(itemButton.gameObject);
        Destroy(item);
        maskGameObject.GetComponent<RectMask2D>().enabled = false;
        StartCoroutine("TipArrowsActivation");
    }

    /// <summary>
    /// Pins each remaining slot to the X its layout position had, just before the layout group is
    /// disabled. Found slots are already destroyed and are skipped by Unity's false check.
    /// </summary>
    void ItemsCoordinates()
    {
        if (milk)
        {
            FindCoordinates(milk);
        }
        if (scoop)
        {
            FindCoordinates(scoop);
        }
        if (pan)
        {
            FindCoordinates(pan);
        }
        if (porridge)
        {
            FindCoordinates(porridge);
        }
        if (jam)
        {
            FindCoordinates(jam);
        }
        if (sugar)
        {
            FindCoordinates(sugar);
        }
        if (raspberry)
        {
            FindCoordinates(raspberry);
        }
    }

    /// <summary>
    /// X = 150 + 270 × index, so index 3 gives 960. The 270 step is the same per-slot distance
    /// InvisibleItemCoroutine scrolls. An index above 6 matches no branch and is left where it is.
    /// </summary>
    void FindCoordinates(GameObject item)
    {
        if (item.transform.GetSiblingIndex() == 0)
        {
            item.GetComponent<RectTransform>().DOAnchorPosX(150, 0f);
        }
        else if (item.transform.GetSiblingIndex() == 1)
        {
            item.GetComponent<RectTransform>().DOAnchorPosX(420, 0f);
        }
        else if (item.transform.GetSiblingIndex() == 2)
        {
            item.GetComponent<RectTransform>().DOAnchorPosX(690, 0f);
        }
        else if (item.transform.GetSiblingIndex() == 3)
        {
            item.GetComponent<RectTransform>().DOAnchorPosX(960, 0f);
        }
        else if (item.transform.GetSiblingIndex() == 4)
        {
            item.GetComponent<RectTransform>().DOAnchorPosX(1230, 0f);
        }
        else if (item.transform.GetSiblingIndex() == 5)
        {
            item.GetComponent<RectTransform>().DOAnchorPosX(1500, 0f);
        }
        else if (item.transform.GetSiblingIndex() == 6)
        {
            item.GetComponent<RectTransform>().DOAnchorPosX(1770, 0f);
        }
    }

    /// <summary>
    /// After seven seconds without a click, every arrow fades back in. OnClick stops this timer
    /// through its name.
    /// </summary>
    IEnumerator TipArrowsActivation()
    {
        yield return new WaitForSeconds(7f);
        foreach (var arrow in hiddenArrows)
        {
            arrow.GetComponent<Image>().DOFade(1, 0.5f);
        }
    }
    
    /// <summary>
    /// After a find, any of these four slots that has moved into positions 0 to 3 fades in. Milk,
    /// scoop and pan are not checked here.
    /// </summary>
    void NextItemToFind()
    {
        if (porridge && porridge.transform.GetSiblingIndex() <= 3)
        {
            porridge.GetComponent<Image>().DOFade(1, 0.5f);
        }
        if (jam && jam.transform.GetSiblingIndex() <= 3)
        {
            jam.GetComponent<Image>().DOFade(1, 0.5f);
        }
        if (sugar && sugar.transform.GetSiblingIndex() <= 3)
        {
            sugar.GetComponent<Image>().DOFade(1, 0.5f);
        }
        if (raspberry && raspberry.transform.GetSiblingIndex() <= 3)
        {
            raspberry.GetComponent<Image>().DOFade(1, 0.5f);
        }
    }
    
    /// <summary>
    /// Blocks the hunt buttons by turning off their raycast target rather than their interactable
    /// flag. Buttons already destroyed are skipped through Unity's false check.
    /// </summary>
    void ButtonsNonInteractable()
    {
        if (milkButton)
        {
            milkButton.GetComponent<Image>().raycastTarget = false;
        }
        if (scoopButton)
        {
            scoopButton.GetComponent<Image>().raycastTarget = false;
        }
        if (panButton)
        {
            panButton.GetComponent<Image>().raycastTarget = false;
        }
        if (porridgeButton)
        {
            porridgeButton.GetComponent<Image>().raycastTarget = false;
        }
        if (jamButton)
        {
            jamButton.GetComponent<Image>().raycastTarget = false;
        }
        if (sugarButton)
        {
            sugarButton.GetComponent<Image>().raycastTarget = false;
        }
        if (raspberryButton)
        {
            raspberryButton.GetComponent<Image>().raycastTarget = false;
        }
    }

    void ButtonsInteractable()
    {
        if (milkButton)
        {
            milkButton.GetComponent<Image>().raycastTarget = true;
        }
        if (scoopButton)
        {
            scoopButton.GetComponent<Image>().raycastTarget = true;
        }
        if (panButton)
        {
            panButton.GetComponent<Image>().raycastTarget = true;
        }
        if (porridgeButton)
        {
            porridgeButton.GetComponent<Image>().raycastTarget = true;
        }
        if (jamButton)
        {
            jamButton.GetComponent<Image>().raycastTarget = true;
        }
        if (sugarButton)
        {
            sugarButton.GetComponent<Image>().raycastTarget = true;
        }
        if (raspberryButton)
        {
            raspberryButton.GetComponent<Image>().raycastTarget = true;
        }
    }

    IEnumerator FirstTutorial()
    {
        // The hint hand starts fading in, and the item buttons are unblocked one second later,
        // undoing the block set in MarieAppearance.
        hiddenObjectTipHand.SetActive(true);
        hiddenObjectTipHand.GetComponent<Image>().DOFade(1, 1f);
        yield return new WaitForSeconds(1f);
        ButtonsInteractable();
        yield return new WaitForSeconds(7f);
        
        // tipsOff stays false only if no click happened during the whole wait.
        if (!tipsOff)
        {
            foreach (var arrow in hiddenArrows)
            {
                arrow.GetComponent<Image>().DOFade(1, 0.5f);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D item)
    {
        // Ingredient tags start their pour coroutine without a flag check. Each coroutine disables
        // the item's collider before its first wait, which stops repeated entries. Animal tags act
        // only while scooped. The animal's feed target is deactivated at once so it cannot be fed
        // twice, and the count rises before its coroutine starts. The pan loads only while not
        // scooped.
        if (item.tag == "Sugar")
        {
            StartCoroutine(SugarCoroutine());
        }
        else if (item.tag == "Milk")
        {
            StartCoroutine(MilkCoroutine());
        }
        else if (item.tag == "Raspberry")
        {
            StartCoroutine(RaspberryCoroutine());
        }
        else if (item.tag == "Scoop")
        {
            StartCoroutine(ScoopCoroutine());
        }
        else if (item.tag == "Porridge")
        {
            StartCoroutine(PorridgeCoroutine());
        }
        else if (item.tag == "Jam")
        {
            StartCoroutine(JamCoroutine());
        }
        else if (item.tag == "Hare")
        {
            if (scooped)
            {
                hareFed = true;
                hareFeed.SetActive(false);
                animalsFedCount++;
                // Hare example: the scoop moves to (-1100, -600), the particle plays at (-1050,
                // -775), and 0.6 seconds after the return starts the hare switches to its idle
                // animation.
                StartCoroutine(AnimalsFeedingCoroutine(-1050, -775, hareSkeletonAnimation, "hare", 0.6f, "hare2_idle2", -1100, -600));
                MusicManager.Instance.PlaySound("BearEating");
            }
        }
        else if (item.tag == "Wolf1")
        {
            if (scooped)
            {
                topWolfFed = true;
                wolf1Feed.SetActive(false);
                animalsFedCount++;
                StartCoroutine(AnimalsFeedingCoroutine(-475, -320, wolf1SkeletonAnimation, "wolv_1", 0.4f, "wolv_1_idle2", -390, -135));
                MusicManager.Instance.PlaySound("BearEating");
            }
        }
        else if (item.tag == "Wolf2")
        {
            if (scooped)
            {
                bottomWolfFed = true;
                wolf2Feed.SetActive(false);
                animalsFedCount++;
                // A feed time of 0 switches the wolf to idle in the same frame the scoop starts
                // back.
                StartCoroutine(AnimalsFeedingCoroutine(-850, -600, wolf2SkeletonAnimation, "wolv_2", 0f, "wolv_2_idle2", -730, -333));
                MusicManager.Instance.PlaySound("BearEating");
            }
        }
        else if (item.tag == "Squirrel")
        {
            if (scooped)
            {
                squirrelFed = true;
                squirrelFeed.SetActive(false);
                animalsFedCount++;
                StartCoroutine(AnimalsFeedingCoroutine(600, 430, squirrelSkeletonAnimation, "sgurrel", 0.15f, "sgurrel2_idle2", 610, 660));
                MusicManager.Instance.PlaySound("BearEating");
            }
        }
        else if (item.tag == "Hedgehog")
        {
            if (scooped)
            {
                hedgehogFeed.SetActive(false);
                animalsFedCount++;
                // hedgehogFed is set inside HedgehogFeedingCoroutine instead of here.
                StartCoroutine(HedgehogFeedingCoroutine());
                MusicManager.Instance.PlaySound("BearEating");
            }
        }
        else if (item.tag == "Pan" && !scooped)
        {
            StartCoroutine(ScoopingCoroutine());
        }
    }

    IEnumerator SugarCoroutine()
    {
        // The sugar jumps to (-220, 740) tilted -20°, then pours for two seconds while tipping to
        // -40°. The pan front's sorting order is raised only for the pour and set back to 1 before
        // the return. After the return the sugar slides off to x 2000 and is destroyed.
        c_sugar.GetComponent<BoxCollider2D>().enabled = false;
        animating = true;
        currentGameObject = null;
        var cs = c_sugar.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-220, 740), 100, 1, 0.5f);
        c_sugar.transform.DOLocalRotate(new Vector3(0, 0, -20), 0.5f);
        yield return cs.WaitForKill();
        bluePanFront.sortingOrder = 4;
        sugarParticle.Play();
        c_sugar.transform.DOLocalRotate(new Vector3(0, 0, -40), 2f);
        MusicManager.Instance.PlaySound("SugarMany");
        yield return new WaitForSeconds(2f);
        var cs1 = c_sugar.transform.DOMove(startPos, 0.5f).SetEase(bounce);
        c_sugar.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
        bluePanFront.sortingOrder = 1;
        yield return cs1.WaitForKill();
        c_sugar.transform.GetComponent<RectTransform>().DOAnchorPosX(2000, 0.5f).SetEase(Ease.InBack);
        MusicManager.Instance.PlaySound("ItemOut");
        yield return new WaitForSeconds(0.5f);
        Destroy(c_sugar.gameObject);
        animating = false;
        ingredientsAmount--;
        // ingredientsAmount starts at 5, so the fifth finished ingredient brings it to 0. The
        // scoop then slides in to x -755, and three seconds later its hint shows if nothing is
        // running. This block is repeated in every pour coroutine.
        if (ingredientsAmount <= 0)
        {
            c_scoop.transform.GetComponent<RectTransform>().DOAnchorPosX(-755, 0.5f).SetEase(Ease.OutBack);
            MusicManager.Instance.PlaySound("ItemIn");
            yield return new WaitForSeconds(3f);
            if (!animating && !dragging)
            {
                tipHand[9].SetActive(true);
            }
        }

        // After another three seconds NextTipHand points at the next remaining ingredient. It
        // shows nothing once every ingredient button is destroyed.
        yield return new WaitForSeconds(3f);

        NextTipHand();
    }

    IEnumerator MilkCoroutine()
    {
        // The carton moves to (200, 700) tilted 45°, and its inner fill shrinks to zero as it tips
        // to 90°. Flipbook frames 0, 1 and 2 then step at animationDelay each. Frames 3 to 6 show
        // together for half a second, while the pan's milk layer rises to y 115.
        animating = true;
        currentGameObject = null;
        c_milk.GetComponent<BoxCollider2D>().enabled = false;
        var cm = c_milk.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(200, 700), 0.5f);
        c_milk.transform.DOLocalRotate(new Vector3(0, 0, 45), 0.5f);
        yield return cm.WaitForKill();
        MusicManager.Instance.PlaySound("pouringWater");
        milkInner.transform.DOScaleY(0, 0.8f);
        c_milk.transform.DOLocalRotate(new Vector3(0, 0, 90), 0.8f);
        milkFrames[0].SetActive(true);
        yield return new WaitForSeconds(animationDelay);
        milkFrames[1].SetActive(true);
        milkFrames[0].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        milkFrames[2].SetActive(true);
        milkFrames[1].SetActive(false);
        ingredientsInPan[2].gameObject.SetActive(true);
        ingredientsInPan[2].transform.GetComponent<RectTransform>().DOAnchorPosY(115, 0.5f);
        yield return new WaitForSeconds(animationDelay);
        milkFrames[3].SetActive(true);
        milkFrames[2].SetActive(false);
        milkFrames[4].SetActive(true);
        milkFrames[5].SetActive(true);
        milkFrames[6].SetActive(true);
        yield return new WaitForSeconds(0.5f);
        milkFrames[3].SetActive(false);
        milkFrames[4].SetActive(false);
        milkFrames[5].SetActive(false);
        milkFrames[6].SetActive(false);
        c_milk.transform.DOMove(startPos, 0.5f).SetEase(bounce);
        c_milk.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
        yield return new WaitForSeconds(0.5f);
        c_milk.transform.GetComponent<RectTransform>().DOAnchorPosX(2000, 0.5f).SetEase(Ease.InBack);
        MusicManager.Instance.PlaySound("ItemOut");
        yield return new WaitForSeconds(0.5f);
        Destroy(c_milk.gameObject);
        animating = false;
        ingredientsAmount--;
        if (ingredientsAmount <= 0)
        {
            c_scoop.transform.GetComponent<RectTransform>().DOAnchorPosX(-755, 0.5f).SetEase(Ease.OutBack);
            MusicManager.Instance.PlaySound("ItemIn");
            yield return new WaitForSeconds(3f);
            if (!animating && !dragging)
            {
                tipHand[9].SetActive(true);
            }
        }
        
        yield return new WaitForSeconds(3f);
        
        NextTipHand();
    }

    IEnumerator RaspberryCoroutine()
    {
        // The raspberry jumps to (0, 225) with height 200 and starts a two-second shrink to scale
        // 1. It is destroyed after half a second, before that scale tween has finished.
        animating = true;
        currentGameObject = null;
        bluePanFront.sortingOrder = 4;
        c_raspberry.GetComponent<BoxCollider2D>().enabled = false;
        c_raspberry.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(0, 225), 200, 1, 0.5f);
        c_raspberry.transform.DOScale(new Vector2(1, 1), 2f);
        MusicManager.Instance.PlaySound("ItemJump");
        yield return new WaitForSeconds(0.5f);
        bluePanFront.sortingOrder = 1;
        Destroy(c_raspberry.gameObject);
        animating = false;
        ingredientsAmount--;
        if (ingredientsAmount <= 0)
        {
            c_scoop.transform.GetComponent<RectTransform>().DOAnchorPosX(-755, 0.5f).SetEase(Ease.OutBack);
            MusicManager.Instance.PlaySound("ItemIn");
            yield return new WaitForSeconds(3f);
            if (!animating && !dragging)
            {
                tipHand[9].SetActive(true);
            }
        }
        
        yield return new WaitForSeconds(3f);
        
        NextTipHand();
    }

    IEnumerator ScoopCoroutine()
    {
        // The scoop is the stage's last step and does not count as an ingredient. After the jump
        // the pan plays its Spine animation. The static pan front, blue front and all three
        // ingredient layers are hidden, and the scoop image is hidden and moved to (269, 521) for
        // 2.6 seconds. The scoop then returns, leaves to x -2060 and is destroyed.
        // ShowSpeechBubble still sees PorridgeIngredients here.
        c_scoop.GetComponent<BoxCollider2D>().enabled = false;
        animating = true;
        currentGameObject = null;
        var cs = c_scoop.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(177, 638.2f), 50, 1, 0.5f);
        MusicManager.Instance.PlaySound("ItemJump");
        yield return cs.WaitForKill();
        MusicManager.Instance.PlaySound("PanMixing");
        panSkeletonAnimation.AnimationName = "kipit2";
        yield return new WaitForSeconds(0.03f);
        c_scoop.GetComponent<Image>().enabled = false;
        panFront.SetActive(false);
        bluePanFront.gameObject.SetActive(false);
        ingredientsInPan[0].SetActive(false);
        ingredientsInPan[2].SetActive(false);
        ingredientsInPan[3].SetActive(false);
        c_scoop.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(269, 521), 0);
        yield return new WaitForSeconds(2.6f);
        c_scoop.GetComponent<Image>().enabled = true;
        c_scoop.transform.DOMove(startPos, 0.5f);
        yield return new WaitForSeconds(0.5f);
        c_scoop.transform.GetComponent<RectTransform>().DOAnchorPosX(-2060, 0.5f).SetEase(Ease.InBack);
        MusicManager.Instance.PlaySound("ItemOut");
        yield return new WaitForSeconds(0.5f);
        Destroy(c_scoop.gameObject);
        animating = false;
        bigParticle.Play();
        ShowSpeechBubble();
    }

    IEnumerator PorridgeCoroutine()
    {
        // The bag pours in five linear 0.3-second steps of 100 units each, from x 50 to -450,
        // rocking between -75° and -85°. The porridge layer in the pan starts rising to y 131 at
        // the third step, and the particle's object is switched off once the pour ends.
        animating = true;
        currentGameObject = null;
        c_porridge.GetComponent<BoxCollider2D>().enabled = false;
        var cp = c_porridge.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(50, 700), 0.5f);
        c_porridge.transform.DOLocalRotate(new Vector3(0, 0, -75), 0.5f);
        MusicManager.Instance.PlaySound("PorridgeDrop");
        yield return cp.WaitForKill();
        bluePanFront.sortingOrder = 4;
        porridgeParticle.Play();
        var cp1 = c_porridge.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-50, 700), 0.3f).SetEase(Ease.Linear);
        c_porridge.transform.DOLocalRotate(new Vector3(0, 0, -85), 0.3f);
        yield return cp1.WaitForKill();
        var cp2 = c_porridge.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-150, 700), 0.3f).SetEase(Ease.Linear);
        c_porridge.transform.DOLocalRotate(new Vector3(0, 0, -75), 0.5f);
        yield return cp2.WaitForKill();
        ingredientsInPan[0].gameObject.SetActive(true);
        ingredientsInPan[0].transform.GetComponent<RectTransform>().DOAnchorPosY(131, 1f);
        var cp3 = c_porridge.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-250, 700), 0.3f).SetEase(Ease.Linear);
        c_porridge.transform.DOLocalRotate(new Vector3(0, 0, -85), 0.5f);
        yield return cp3.WaitForKill();
        var cp4 = c_porridge.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-350, 700), 0.3f).SetEase(Ease.Linear);
        c_porridge.transform.DOLocalRotate(new Vector3(0, 0, -75), 0.5f);
        yield return cp4.WaitForKill();
        var cp5 = c_porridge.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-450, 700), 0.3f).SetEase(Ease.Linear);
        c_porridge.transform.DOLocalRotate(new Vector3(0, 0, -85), 0.5f);
        yield return cp5.WaitForKill();
        porridgeParticle.gameObject.SetActive(false);
        bluePanFront.sortingOrder = 1;
        c_porridge.transform.DOMove(startPos, 0.5f).SetEase(bounce);
        c_porridge.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
        yield return new WaitForSeconds(0.5f);
        c_porridge.transform.GetComponent<RectTransform>().DOAnchorPosX(2000, 0.5f).SetEase(Ease.InBack);
        MusicManager.Instance.PlaySound("ItemOut");
        yield return new WaitForSeconds(0.5f);
        Destroy(c_porridge.gameObject);
        animating = false;
        ingredientsAmount--;
        if (ingredientsAmount <= 0)
        {
            c_scoop.transform.GetComponent<RectTransform>().DOAnchorPosX(-755, 0.5f).SetEase(Ease.OutBack);
            MusicManager.Instance.PlaySound("ItemIn");
            yield return new WaitForSeconds(3f);
            if (!animating && !dragging)
            {
                tipHand[9].SetActive(true);
            }
        }
        
        yield return new WaitForSeconds(3f);
        
        NextTipHand();
    }

    IEnumerator JamCoroutine()
    {
        // The jar moves to (250, 790) tilted 45°, and its fill empties while it tips to 90°.
        // Flipbook frames 0 to 6 each show for one animationDelay, and the pan's jam layer rises
        // to y 115 when frame 5 appears.
        animating = true;
        currentGameObject = null;
        c_jam.GetComponent<BoxCollider2D>().enabled = false;
        var cj = c_jam.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(250, 790), 0.5f);
        c_jam.transform.DOLocalRotate(new Vector3(0, 0, 45), 0.5f);
        yield return cj.WaitForKill();
        MusicManager.Instance.PlaySound("jam");
        jamInner.transform.DOScaleY(0, 0.8f);
        c_jam.transform.DOLocalRotate(new Vector3(0, 0, 90), 0.8f);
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
        ingredientsInPan[3].gameObject.SetActive(true);
        ingredientsInPan[3].transform.GetComponent<RectTransform>().DOAnchorPosY(115, 0.5f);
        yield return new WaitForSeconds(animationDelay);
        jamFrames[6].SetActive(true);
        jamFrames[5].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        jamFrames[6].SetActive(false);
        c_jam.transform.DOMove(startPos, 0.5f).SetEase(bounce);
        c_jam.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
        yield return new WaitForSeconds(0.5f);
        c_jam.transform.GetComponent<RectTransform>().DOAnchorPosX(2000, 0.5f).SetEase(Ease.InBack);
        MusicManager.Instance.PlaySound("ItemOut");
        yield return new WaitForSeconds(0.5f);
        Destroy(c_jam.gameObject);
        animating = false;
        ingredientsAmount--;
        if (ingredientsAmount <= 0)
        {
            c_scoop.transform.GetComponent<RectTransform>().DOAnchorPosX(-755, 0.5f).SetEase(Ease.OutBack);
            MusicManager.Instance.PlaySound("ItemIn");
            yield return new WaitForSeconds(3f);
            if (!animating && !dragging)
            {
                tipHand[9].SetActive(true);
            }
        }

        yield return new WaitForSeconds(3f);
        
        NextTipHand();
    }

    IEnumerator PanAndScoopAppearance()
    {
        // One second in, the pan slides to x 30, and half a second later the scoop slides to x 60.
        // animating is cleared so the empty-scoop hint can show half a second after that.
        yield return new WaitForSeconds(1f);
        MusicManager.Instance.PlaySound("ItemIn");
        panForAnimals.GetComponent<RectTransform>().DOAnchorPosX(30, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.5f);
        MusicManager.Instance.PlaySound("ItemIn");
        scoopForAnimals.GetComponent<RectTransform>().DOAnchorPosX(60, 0.5f).SetEase(Ease.OutBack);
        animating = false;
        yield return new WaitForSeconds(0.5f);
        if (!animating && !dragging && !scooped)
        {
            tipHand[7].SetActive(true);
        }
    }

    /// <summary>
    /// Loads the scoop and shrinks the porridge in the pan according to how many animals have been
    /// fed. animalsFedCount is read before the next feeding, so animalsFedCount = 4 means the last
    /// scoop, and the pan layer is then hidden.
    /// </summary>
    IEnumerator ScoopingCoroutine()
    {
        // scooped is set first, so a second pan contact during the animation is ignored by
        // OnTriggerEnter2D.
        scooped = true;
        animating = true;
        currentGameObject = null;
        scoopForAnimals.GetComponent<RectTransform>().DOAnchorPos(new Vector2(80, -300), 0.5f);
        scoopForAnimals.transform.DOLocalRotate(new Vector3(0, 0, 90), 0.5f);
        yield return new WaitForSeconds(0.5f);
        scoopForAnimals.transform.DOLocalRotate(new Vector3( 0, 0, -30), 1f);
        yield return new WaitForSeconds(0.5f);
        porridgeInScoop.GetComponent<Image>().DOFade(1, 0.5f);
        // At the first scoop animalsFedCount is 0, and the pan is left unchanged. After one animal
        // is fed it drops to 0.4, then 0.35 and 0.3.
        if (animalsFedCount == 1)
        {
            statesInPan[0].transform.DOScaleY(0.4f, 0.5f);
        }
        else if (animalsFedCount == 2)
        {
            statesInPan[0].transform.DOScaleY(0.35f, 0.5f);
        }
        else if (animalsFedCount == 3)
        {
            statesInPan[0].transform.DOScaleY(0.3f, 0.5f);
        }
        else if (animalsFedCount == 4)
        {
            statesInPan[0].SetActive(false);
        }
        yield return new WaitForSeconds(0.5f);
        scoopForAnimals.transform.DOLocalRotate(new Vector3( 0, 0, 0), 1f);
        animating = false;
        if (!animating && !dragging && !animalsFeeding)
        {
            NextAnimalTipHand();
        }
    }

    IEnumerator AnimalsFeedingCoroutine(float particleX, float particleY, SkeletonAnimation animalSkeleton, string nameOfAnimation,
        float feedTime, string idleName, float posX, float posY)
    {
        // posX and posY set where the scoop is taken, particleX and particleY where the particle
        // plays, and feedTime how long after the return starts the animal goes idle. The collider
        // is disabled so no further contacts occur until the next drag begins.
        animalsFeeding = true;
        animating = true;
        currentGameObject = null;
        scoopForAnimals.GetComponent<BoxCollider2D>().enabled = false;
        scoopForAnimals.GetComponent<RectTransform>().DOAnchorPos(new Vector2(posX, posY), 0.5f);
        yield return new WaitForSeconds(0.5f);
        scoopForAnimals.transform.DOLocalRotate(new Vector3( 0, 0, 30), 0.5f);
        porridgeInScoop.GetComponent<Image>().DOFade(0, 0.5f);
        animalSkeleton.AnimationName = nameOfAnimation;
        yield return new WaitForSeconds(0.5f);
        bigParticleForAnimals.GetComponent<RectTransform>().DOAnchorPos(new Vector2(particleX, particleY), 0);
        bigParticleForAnimals.Play();
        scoopForAnimals.transform.DOMove(startPos, 0.5f);
        scoopForAnimals.transform.DOLocalRotate(new Vector3( 0, 0, 0), 0.5f);
        yield return new WaitForSeconds(feedTime);
        animating = false;
        scooped = false;
        animalSkeleton.AnimationName = idleName;
        // At the fifth feeding, animating and dragging are set true so no hint can show, the
        // sparkle appears and the closing speech bubble plays. Otherwise, the empty-scoop hint
        // shows one second later.
        if (animalsFedCount == 5)
        {
            animating = true;
            dragging = true;
            objSparkling.SetActive(true);
            ShowSpeechBubble();
            yield return new WaitForSeconds(4f);
        }
        else
        {
            yield return new WaitForSeconds(1f);
            if (!animating && !dragging && !scooped)
            {
                tipHand[7].SetActive(true);
            }
        }

        animalsFeeding = false;
    }

    IEnumerator HedgehogFeedingCoroutine()
    {
        // The hedgehog uses fixed positions. Its particle waits for the full one-second tilt, and
        // its eating animation is not switched back to idle here. The end of the coroutine follows
        // the same five-count rule as AnimalsFeedingCoroutine.
        hedgehogFed = true;
        animating = true;
        currentGameObject = null;
        scoopForAnimals.GetComponent<BoxCollider2D>().enabled = false;
        scoopForAnimals.GetComponent<RectTransform>().DOAnchorPos(new Vector2(765, -635), 0.5f);
        yield return new WaitForSeconds(0.5f);
        var sc = scoopForAnimals.transform.DOLocalRotate(new Vector3( 0, 0, 30), 1f);
        porridgeInScoop.GetComponent<Image>().DOFade(0, 1f);
        yield return sc.WaitForKill();
        bigParticleForAnimals.GetComponent<RectTransform>().DOAnchorPos(new Vector2(815, -820), 0);
        bigParticleForAnimals.Play();
        hedgehogSkeletonAnimation.AnimationName = "ejyk";
        scoopForAnimals.transform.DOMove(startPos, 0.5f);
        scoopForAnimals.transform.DOLocalRotate(new Vector3( 0, 0, 0), 0.5f);
        yield return new WaitForSeconds(0.5f);
        animating = false;
        scooped = false;
        if (animalsFedCount == 5)
        {
            animating = true;
            dragging = true;
            objSparkling.SetActive(true);
            ShowSpeechBubble();
            yield return new WaitForSeconds(4f);
        }
        else
        {
            yield return new WaitForSeconds(1f);
            if (!animating && !dragging && !scooped)
            {
                tipHand[7].SetActive(true);
            }
        }
        
        animalsFeeding = false;
    }
    
    /// <summary>
    /// Points at the first ingredient still present, in the order porridge, jam, milk, raspberry,
    /// sugar. Destroyed buttons test false, so once all five are gone nothing is shown.
    /// </summary>
    void NextTipHand()
    {
        if (!animating && !dragging)
        {
            if (c_porridge)
            {
                tipHand[0].SetActive(true);
            }
            else if (c_jam)
            {
                tipHand[4].SetActive(true);
            }
            else if (c_milk)
            {
                tipHand[2].SetActive(true);
            }
            else if (c_raspberry)
            {
                tipHand[1].SetActive(true);
            }
            else if (c_sugar)
            {
                tipHand[5].SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// Points at the first unfed animal, in the order squirrel, hedgehog, top wolf, bottom wolf,
    /// hare. Nothing is shown while animating or dragging.
    /// </summary>
    void NextAnimalTipHand()
    {
        if (!animating && !dragging)
        {
            if (!squirrelFed)
            {
                tipHand[10].SetActive(true);
            }
            else if (!hedgehogFed)
            {
                tipHand[8].SetActive(true);
            }
            else if (!topWolfFed)
            {
                tipHand[11].SetActive(true);
            }
            else if (!bottomWolfFed)
            {
                tipHand[12].SetActive(true);
            }
            else if (!hareFed)
            {
                tipHand[13].SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// In AnimalsFeeding the done button must be shown and then tapped before DoneClick runs. Every
    /// other stage finishes at once.
    /// </summary>
    public void CheckStage()
    {
        if (currentStage == PorridgeStage.AnimalsFeeding)
        {
            SwitchButtonDone();
        }
        else
        {
            DoneClick();
        }
    }

    public void SwitchButtonDone()
    {
        // Shows the button by placing it at x 370 and sliding it back to its stored x. Hiding
        // slides it to 370, then restores the stored position before deactivating it, so the next
        // slide-in ends at the same place.
        if (!doneButton.gameObject.activeSelf)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
            doneButton.GetComponent<Image>().raycastTarget = true;
            var pos = doneButton.GetComponent<RectTransform>().anchoredPosition;
            doneButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(370f, pos.y);
            doneButton.gameObject.SetActive(true);
            doneButton.transform.GetComponent<RectTransform>().DOAnchorPosX(pos.x, 0.5f).SetEase(Ease.OutBack);
        }
        else
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Success"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemOut"));
            
            doneButton.GetComponent<Image>().raycastTarget = false;
            // This local startPos is separate from the drag field of the same name.
            var startPos = doneButton.GetComponent<RectTransform>().anchoredPosition;
            doneButton.transform.GetComponent<RectTransform>().DOAnchorPosX(370f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                doneButton.GetComponent<RectTransform>().anchoredPosition = startPos;
                doneButton.gameObject.SetActive(false);
                DoneClick();
            });
        }
    }
    
    /// <summary>
    /// Every stage reports its own EVENT_STAGE_FINISHED so the next stage can be set;
    /// AnimalsFeeding then leaves the scene.
    /// </summary>
    public void DoneClick()
    {
        // ItemFinding and None fall to the default case and publish nothing here; ItemFinding's
        // finish is published by ItemCoroutine once all seven items are gone.
        switch (currentStage)
        {
            case PorridgeStage.MarieAppearance:
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, PorridgeStage.MarieAppearance));
                break;
            
            case PorridgeStage.MarieSpeech:
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, PorridgeStage.MarieSpeech));
                break;

            case PorridgeStage.PorridgeIngredients:
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, PorridgeStage.PorridgeIngredients));
                break;
            
            case PorridgeStage.AnimalsFeeding:
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, PorridgeStage.AnimalsFeeding));
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOAD_SCENE, "Menu"));
                break;
            
            default:
                break;
        }
    }
}
