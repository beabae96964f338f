/*
 * Holds the scene references and flow state for a cookie-making view, and keeps the most recently
 * awakened instance in a static field for other code to reach. InStart plays an intro that slides
 * the pan, egg, flour, sugar and kettle into place one at a time with a sound each, blocking taps
 * on the ingredients until the last one lands. A few seconds later it may show a hint hand. Start
 * gathers the brush-colour and shape buttons and publishes them as one message for subscribers.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class CookingGameView : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no check for an existing value, so if two views exist the one that
    /// awoke last is kept.
    /// </summary>
    public static CookingGameView Instance;

    public ParticleSystem[] stars;
    public AnimationCurve bounce;
    public GameObject backGroundCanvas;
    public GameObject mainCanvas;
    public RectTransform mainBGPanel;
    public GameObject MarieEatingSpeech;
    public Text MarieEatingSpeechText;
    public GameObject objSparkling;
    private Sequence animSeq;
    public Button helpButton;

    [Header("Marie")] public GameObject MarieEating;
    public Button MarieEatingTrigger;
    public GameObject Marie;
    public GameObject MarieSpeech;
    public Text MarieSpeechText;
    public Image MarieEatingPanel;
    public GameObject mashaEatingCanvas;
    public GameObject mashaEatingBackgroundCanvas;
    public Button doneButton;

    [Header("Ingredients")] public Button flour;
    public Button sugar;
    public Button sugarCube;
    public Button egg;
    public Button kettle;
    public Button pan;
    public Button pan1;

    [Header("ShadowsOfIngredients")] public GameObject[] shadows;

    [Header("Ingredients In Pan")] public Button[] ingredientsInPan;

    [Header("Tips")] public GameObject[] tipHand;
    public GameObject tipArrow;
    public Transform tipArrowPosition;

    [Header("Menu")] public Button homeButton;

    private bool shapeChosen;
    private int cookieAmount = 5;
    /// <summary>
    /// Both stages start at None. Nothing in the code shown here changes them.
    /// </summary>
    private CookingStage currentStage = CookingStage.None;
    private CookingStage prevStage = CookingStage.None;

    private CompositeDisposable disposables;

    private Button currentGameObject = null;
    private float animationDelay = 0.1f;

    private Vector3 startPos;
    private Vector2 desiredPosition;
    private Vector2 desPos;
    public bool animating = false;
    private bool dragging = false;
    private bool pinAnimating = false;
    private bool kettleAnim = false;

    public GameObject flourPouringFrame1;
    public GameObject flourPouringFrame2;
    public GameObject flourPouringFrame3;
    public GameObject flourPouringFrame4;
    public GameObject flourPouringFrame5;

    public GameObject[] waterFrames;


    public GameObject brokenEgg;
    public GameObject rightBrokenEggInner;
    public GameObject rightBrokenEgg;
    public GameObject leftBrokenEgg;
    public GameObject[] eggFrames;

    [Header("Mixing")] public Button whisk;
    public Button whiskHalf;
    public Button dough;
    public GameObject[] panMixtureFrames;

    [Header("Pinning")] public Button woodenBoard;
    public Button pin;
    public Button[] doughFrames;

    [Header("ShapeChoosing")] public GameObject shapePanel;
    public GameObject shapeGameObject;
    public Button[] shapeObjects;
    public Button[] shapeButtons;

    [Header("ShapesInDough")] public Button[] heartShapes;
    public Button[] firShapes;
    public Button[] bellShapes;
    public Button[] squirrelShapes;
    public Button[] fishShapes;

    private int pinPasses = 0;
    private int cutCount = 0;
    /// <summary>
    /// Static, so the chosen shape index is shared by every instance and stays after this view is
    /// destroyed.
    /// </summary>
    public static int selectedShape;
    private int cookiesPlaced = 0;

    public GameObject backGround;
    public Button panOnGas;

    [Header("Cookies")] public Image[] cookies;

    [Header("ReadyCookies")] public GameObject[] readyCookies;
    public GameObject fireStove;
    public Button plate;
    public GameObject plateCanvas;
    public Button cookieTouch;

    [Header("Cooked")] public GameObject[] cookedHeartShapes;
    public GameObject[] cookedFirShapes;
    public GameObject[] cookedBellShapes;
    public GameObject[] cookedSquirrelShapes;
    public GameObject[] cookedFishShapes;

    [Header("Decoration")] public GameObject decPanel;
    public GameObject[] itemShape;
    public GameObject typeChoosingPanel;
    public GameObject choosingPanel;
    public GameObject itemPanel;
    public Button decorationDoneButton;
    public GameObject[] decoratingItems;

    [Header("Scrolling")] public Button btnUp;
    public Button btnDown;
    public GameObject glazeScrollProduct;
    public GameObject brushScrollProduct;
    public GameObject decorationScrollProduct;

    [Header("ShapeScrolling")] public Button shapeUp;
    public Button shapeDown;
    public RectTransform shapeScroll;

    [Header("DecoratedCookies")] public Button[] decoratedCookies;
    public ParticleSystem bigParticle;

    [Header("Painting")] public GameObject brush;
    public Button brushButton;
    public Button[] brushColorButtons;
    public bool brushSelected;
    public Button heartGlaze;
    public Button butterflyGlaze;
    public Button bellGlaze;
    public Button duckGlaze;
    public Button fishGlaze;

    [SerializeField] Color[] brushColor;
    public Color previewColor;

    public Spine.Unity.SkeletonAnimation timerSkeletonAnimation;

    /// <summary>
    /// Unity runs Awake before any Start in the same scene load, so Instance is already set when
    /// other objects' Start methods read it.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    private IEnumerator InStart()
    {
        // The four ingredients ignore raycasts while they are moving, so they can't be tapped or
        // dragged mid-flight. Pan and pan1 are never blocked.
        egg.GetComponent<Image>().raycastTarget = false;
        flour.GetComponent<Image>().raycastTarget = false;
        sugar.GetComponent<Image>().raycastTarget = false;
        kettle.GetComponent<Image>().raycastTarget = false;
        
        yield return new WaitForSeconds(1f);
        MusicManager.Instance.PlaySound("ItemIn");
        // Only this tween is awaited. Pan1 and shadows[4] use the same 0.5 s duration and start in
        // the same frame, so they land together with it.
        Tween panAnimation = pan.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-670, -335), 0.5f)
            .SetEase(Ease.OutBack, 0.8f, 0.5f);
        pan1.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-645, -380), 0.5f)
            .SetEase(Ease.OutBack, 0.8f, 0.5f);
        shadows[4].transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-710, -475), 0.5f)
            .SetEase(Ease.OutBack, 0.8f, 0.5f);
        // WaitForKill resumes once the tween is killed, which with DOTween's default auto-kill
        // means when it completes. Each item therefore starts only after the previous one has
        // finished: pan, egg, flour, sugar, kettle, about 2.5 s in total after the first 1 s wait.
        yield return panAnimation.WaitForKill();
        MusicManager.Instance.PlaySound("ItemIn");
        Tween eggAnimation = egg.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-110, -640), 0.5f)
            .SetEase(Ease.OutBack, 0.8f, 0.5f);
        shadows[1].transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-110, -735), 0.5f)
            .SetEase(Ease.OutBack, 0.8f, 0.5f);
        yield return eggAnimation.WaitForKill();
        MusicManager.Instance.PlaySound("ItemIn");
        Tween flourAnimation = flour.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(80, -165), 0.5f)
            .SetEase(Ease.OutBack, 0.8f, 0.5f);
        shadows[0].transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(75, -425), 0.5f)
            .SetEase(Ease.OutBack, 0.8f, 0.5f);
        yield return flourAnimation.WaitForKill();
        MusicManager.Instance.PlaySound("ItemIn");
        Tween sugarAnimation = sugar.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(540, -610), 0.5f)
            .SetEase(Ease.OutBack, 0.8f, 0.5f);
        // Sugar moves without a shadow. shadows[3] is not touched anywhere in this coroutine.
        yield return sugarAnimation.WaitForKill();
        MusicManager.Instance.PlaySound("ItemIn");
        Tween kettleAnimation = kettle.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(935, -250), 0.5f)
            .SetEase(Ease.OutBack, 0.8f, 0.5f);
        shadows[2].transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(950, -405), 0.5f)
            .SetEase(Ease.OutBack, 0.8f, 0.5f);
        yield return kettleAnimation.WaitForKill();
        
        // Taps are enabled again only after the kettle, the last item, has finished moving.
        egg.GetComponent<Image>().raycastTarget = true;
        flour.GetComponent<Image>().raycastTarget = true;
        sugar.GetComponent<Image>().raycastTarget = true;
        kettle.GetComponent<Image>().raycastTarget = true;

        // If after 3 s the player is neither dragging nor in an animation, the first hint hand is
        // shown. The flour check uses Unity's object truth test, so the hint is skipped if that
        // button has been destroyed.
        yield return new WaitForSeconds(3f);
        if (!dragging && !animating)
            if (flour)
                tipHand[0].SetActive(true);
    }

    // Start is called before the first frame update
    private void Start()
    {
        // Brush-colour buttons go into the list first, followed by the shape buttons. Subscribers
        // receive that order through the EVENT_ADD_DECORATIONS message on UniRx's default
        // MessageBroker, with this view as the sender.
        var buttons = new List<Button>();
        buttons.AddRange(brushColorButtons);
        buttons.AddRange(shapeButtons);
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_ADD_DECORATIONS, buttons, null));
    }
}
