/*
 * Runs a two-step repair minigame on a UI canvas: the player drags robot parts onto matching
 * outline shapes, then drags coloured wires onto ports, while bubbles drift across the screen and
 * a hand pointer shows hints. Outside code sets the current and previous DishWashingStage and then
 * calls CallShowStage or CallHideStage. OnEnable builds the part, shape, wire and port lists and
 * routes UniRx drag and pointer-enter streams into OnBeginDrag, OnDrag, OnEndDrag and
 * OnPointerEnter. Parts, shapes, wires and ports are paired by GameObject name, and the shared
 * fields currentlyDragged and placedObject carry a drag from its start to its drop. Progress goes
 * out only as MessageBroker events, and every stream created in OnEnable lives in disposables
 * until OnDisable.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class RobotFixingView : MonoBehaviour
{
    /// <summary>
    /// Root canvas of the minigame. CallShowStage turns it on for RobotFixing, and it is turned off
    /// for any stage the switches do not handle.
    /// </summary>
    public GameObject cnvRobotFixing;

    // Main Panels
    [Header("Main Panels")]
    public GameObject pnlRobot;
    public GameObject pnlWires;

    // Particles
    [Header("Particles")]
    public ParticleSystem particleSmall;
    public ParticleSystem particleBig;

    // Robot
    [Header("Robot")]
    public GameObject objRobotShapes;
    public GameObject objRobotParts;
    /// <summary>
    /// Its AnimationState Complete event drives two moves: from placing parts to the heart click,
    /// and from the congratulation animation to the next stage.
    /// </summary>
    public SkeletonGraphic spineRobot;
    public Image imgRobotShadow;

    // Bubbles
    [Header("Bubbles")]
    public GameObject objBubbles;
    /// <summary>
    /// Templates for the drifting bubbles. AnimateBubble clones one at random, so the array must
    /// not be empty.
    /// </summary>
    public Button[] bubbles;

    // Wires
    [Header("Wires")]
    public Button btnRobotHeart;
    public GameObject objPorts;
    public GameObject objWires;
    /// <summary>
    /// Follows the pointer while a wire is dragged and is tinted by the colour word in the wire's
    /// name.
    /// </summary>
    public ParticleSystem particleWire;

    // Tips
    [Header("Tips")]
    public RectTransform rtHand;

    /// <summary>
    /// curStage decides what shows, what the tips point at and which voice plays. prevStage is read
    /// only by CallHideStage.
    /// </summary>
    private DishWashingStage curStage = DishWashingStage.None;
    private DishWashingStage prevStage = DishWashingStage.None;

    /// <summary>
    /// The part or wire under drag, from OnBeginDrag until the drop or OnEndDrag. Port and shape
    /// matches require it to be set.
    /// </summary>
    private Button currentlyDragged;
    /// <summary>
    /// The part that has just been snapped to its shape. OnDrag and OnEndDrag skip it, so it is
    /// neither moved nor sent back.
    /// </summary>
    private Button placedObject;
    /// <summary>
    /// startPos holds the world position where the current part drag began, so an unmatched drop
    /// can return there. targetPos is scratch space for converting the pointer position to world
    /// space.
    /// </summary>
    private Vector3 startPos = Vector3.zero;
    private Vector3 targetPos = Vector3.zero;

    private List<Button> rob_parts = new List<Button>();
    private List<Button> rob_shapes = new List<Button>();

    private List<Button> wires = new List<Button>();
    private List<Button> ports = new List<Button>();
    /// <summary>
    /// Counts the matching wire ends dropped on each port. A port counts as done when its count
    /// reaches two.
    /// </summary>
    private Dictionary<Button, int> port_counter = new Dictionary<Button, int>();

    /// <summary>
    /// Read by IsTipRequired so that no tip pops up during a drag.
    /// </summary>
    private bool isDragging;

    /// <summary>
    /// parts_num counts parts snapped into shapes, and completed_ports_num counts ports that
    /// reached two wires. Both are compared with the list sizes to detect the end of a step.
    /// </summary>
    private int parts_num;
    private int completed_ports_num;

    /// <summary>
    /// animSeqTip is the looping hand animation, isHelpTurnedOn tracks whether it is running, and
    /// lastTipCounterHelper is the parts_num seen at the previous ten-second check.
    /// </summary>
    Sequence animSeqTip;
    bool isHelpTurnedOn;
    int lastTipCounterHelper;

    /// <summary>
    /// Created anew in each OnEnable and disposed in OnDisable.
    /// </summary>
    CompositeDisposable disposables;

    void Start()
    {
        // Start runs once per component, so the Complete handler survives disabling and is never
        // attached twice.
        AddAnimationEvents();
    }

    void AddAnimationEvents()
    {
        spineRobot.AnimationState.Complete += OnRobotAnimComplete;
    }

    void OnEnable()
    {
        // A fresh container is needed because a disposed CompositeDisposable immediately disposes
        // anything added to it later.
        disposables = new CompositeDisposable();
        // The lists are cleared because OnEnable refills them every time the object is enabled.
        rob_parts.Clear();
        rob_shapes.Clear();
        wires.Clear();
        ports.Clear();

        // The random delay is drawn once, when subscribing. Bubbles then spawn at that one fixed
        // interval, for example every 2.3 seconds, until the next enable.
        Observable.Timer(TimeSpan.FromSeconds(UnityEngine.Random.Range(1f, 3f))).RepeatSafe().Subscribe(_ =>
        {
            AnimateBubble();
        })
        .AddTo(disposables);

        // Every ten seconds, checks whether the player seems stuck and may show a hint.
        Observable.Timer(TimeSpan.FromSeconds(10)).Repeat().Subscribe(_ =>
        {
            IsTipRequired();
        })
        .AddTo(disposables);

        // Parts are taken from all descendants, while shapes, wires and ports below use only
        // direct children. Each of these objects needs a Button component.
        Button[] robPartsButtons = objRobotParts.GetComponentsInChildren<Button>();

        for (int i = 0; i < robPartsButtons.Length; i++)
        {
            Button b = robPartsButtons[i];
            rob_parts.Add(b);

            b.OnBeginDragAsObservable().Subscribe(_ =>
            {
                OnBeginDrag(b.GetInstanceID());
            })
            .AddTo(disposables);

            b.OnDragAsObservable().Subscribe(_ =>
            {
                OnDrag(b.GetInstanceID());
            })
            .AddTo(disposables);

            b.OnEndDragAsObservable().Subscribe(_ =>
            {
                OnEndDrag(b.GetInstanceID());
            })
            .AddTo(disposables);
        }

        // Each shape listens for the pointer entering it. The dragged part has its raycasts
        // blocked, so the shape underneath receives the event.
        foreach (Transform child in objRobotShapes.transform)
        {
            Button b = child.GetComponent<Button>();
            rob_shapes.Add(b);

            b.OnPointerEnterAsObservable().Subscribe(data =>
            {
                // A shape accepts the event only when the selected object shares its name, which
                // pairs each part with its namesake shape. Clearing the selection stops the same
                // selection from matching again.
                if (data.selectedObject != null)
                {
                    if (data.selectedObject.name == b.gameObject.name)
                    {
                        OnPointerEnter(b.GetInstanceID());
                        data.selectedObject = null;
                    }
                }
            })
            .AddTo(disposables);
        }

        foreach (Transform childWire in objWires.transform)
        {
            Button b = childWire.GetComponent<Button>();
            wires.Add(b);

            b.OnBeginDragAsObservable().Subscribe(_ =>
            {
                OnBeginDrag(b.GetInstanceID());
            })
            .AddTo(disposables);

            b.OnDragAsObservable().Subscribe(_ =>
            {
                OnDrag(b.GetInstanceID());
            })
            .AddTo(disposables);

            b.OnEndDragAsObservable().Subscribe(_ =>
            {
                OnEndDrag(b.GetInstanceID());
            })
            .AddTo(disposables);
        }

        foreach (Transform childPorts in objPorts.transform)
        {
            Button b = childPorts.GetComponent<Button>();

            ports.Add(b);
            // TryAdd keeps an existing count when OnEnable runs again, because the dictionary is
            // never cleared.
            port_counter.TryAdd(b, 0);

            b.OnPointerEnterAsObservable().Subscribe(data =>
            {
                if (currentlyDragged != null)
                {
                    foreach (Button wire in wires)
                    {
                        if (wire == currentlyDragged)
                        {
                            // Only a wire dragged onto the port with the same name connects.
                            if (wire.gameObject.name == b.gameObject.name)
                            {
                                // The spark is placed 200 units out on the side the wire sits on.
                                // For example, a wire at x = -350 puts the spark at x = -200,
                                // level with the port.
                                if (wire.GetComponent<RectTransform>().anchoredPosition.x > 0)
                                {
                                    particleSmall.GetComponent<RectTransform>().anchoredPosition = new Vector2(200f, b.GetComponent<RectTransform>().anchoredPosition.y);
                                }
                                else
                                {
                                    particleSmall.GetComponent<RectTransform>().anchoredPosition = new Vector2(-200f, b.GetComponent<RectTransform>().anchoredPosition.y);
                                }

                                particleSmall.Play();
                                
                                // Each port takes two matching wire ends. On the second, the
                                // port's first grandchild circle is shown pulsing forever and the
                                // port counts as completed.
                                port_counter[b]++;

                                if (port_counter[b] == 2)
                                {
                                    GameObject circle = b.transform.GetChild(0).GetChild(0).gameObject;

                                    circle.GetComponent<Image>().DOFade(1.0f, 1.0f).SetLoops(-1, LoopType.Yoyo);
                                    circle.SetActive(true);

                                    completed_ports_num++;
                                }

                                // Passes the wire, not the port, so OnPointerEnter finishes the
                                // wire and ends its drag.
                                OnPointerEnter(wire.GetInstanceID());
                                break;
                            }
                        }
                    }
                }
            })
            .AddTo(disposables);
        }
    }

    void OnDisable()
    {
        disposables.Dispose();
    }

    /// <summary>
    /// Outside code sets these values, and CallShowStage and CallHideStage read them.
    /// </summary>
    public void SetPrevStage(DishWashingStage stage)
    {
        prevStage = stage;
    }

    public void SetCurrentStage(DishWashingStage stage)
    {
        curStage = stage;
    }

    /// <summary>
    /// Shows the panels for curStage. Methods started with Invoke are named by string, so renaming
    /// one breaks its call without a compile error.
    /// </summary>
    public void CallShowStage()
    {
        switch (curStage)
        {          
            case DishWashingStage.RobotFixing:
                // The voice starts half a second after the tips.
                Invoke("PlayVoice", 1.5f);
                cnvRobotFixing.SetActive(true);
                pnlRobot.SetActive(true);
                Invoke("ShowTips", 1f);
                break;
            case DishWashingStage.WiresFixing:
                pnlWires.SetActive(true);
                Invoke("ShowTips", 1f);
                break;
            // The congratulation reuses the robot panel, and ShowCongrats then plays idle 4.
            case DishWashingStage.RobotCongartulation:
                pnlRobot.SetActive(true);
                Invoke("ShowCongrats", 1f);
                break;
            // None leaves the canvas as it is, while any other unhandled stage hides it.
            case DishWashingStage.None:
                break;
            default:
                cnvRobotFixing.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Undoes CallShowStage for prevStage. Leaving WiresFixing hides the wire panel, leaving the
    /// congratulation hides the whole canvas, and leaving RobotFixing hides nothing, so pnlRobot
    /// stays active.
    /// </summary>
    public void CallHideStage()
    {           
            switch (prevStage)
            {             
                case DishWashingStage.RobotFixing:
                case DishWashingStage.None:
                    break;
                case DishWashingStage.WiresFixing:
                    pnlWires.SetActive(false);
                    break;
                case DishWashingStage.RobotCongartulation:
                    cnvRobotFixing.SetActive(false);
                    break;
                default:      
                    cnvRobotFixing.SetActive(false);
                    break;
            }      
    }

    /// <summary>
    /// Acts once: the heart stops catching raycasts and its click trigger is disabled before the
    /// stage-finished and sound-stop events are sent.
    /// </summary>
    void OnClick(int instanceID)
    {
        if (instanceID == btnRobotHeart.GetInstanceID())
        {
            HideTips();

            btnRobotHeart.GetComponent<Image>().raycastTarget = false;
            btnRobotHeart.GetComponent<ObservablePointerClickTrigger>().enabled = false;

            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, DishWashingStage.RobotFixing, null));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, "Electrisity", null));
        }
    }

    /// <summary>
    /// At most one of the two loops matches an id. For a part, its holder image is hidden and its
    /// raycasts are blocked so the drop reaches the shape beneath.
    /// </summary>
    void OnBeginDrag(int instanceID)
    {
        isDragging = true;

        HideTips();
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick", null));
        
        foreach (Button b in rob_parts)
        {
            if (instanceID == b.GetInstanceID())
            {
                b.transform.parent.GetComponent<Image>().enabled = false;

                startPos = b.transform.position;
                b.GetComponent<CanvasGroup>().blocksRaycasts = false;

                currentlyDragged = b;

                break;
            }
        }

        foreach (Button w in wires)
        {
            if (instanceID == w.GetInstanceID())
            {
                currentlyDragged = w;

                // A name with none of these colour words keeps the previous tint.
                if (w.gameObject.name.Contains("Blue"))
                {
                    particleWire.startColor = new Color(0.0f, 1.0f, 1.0f, 1.0f);
                }
                else if (w.gameObject.name.Contains("Green"))
                {
                    particleWire.startColor = new Color(0.0f, 1.0f, 0.0f, 1.0f);
                }
                else if (w.gameObject.name.Contains("Red"))
                {
                    particleWire.startColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
                }

                // The screen position gets z = 100, so ScreenToWorldPoint returns a point 100
                // units in front of the main camera.
                targetPos = Input.mousePosition;
                targetPos.z = 100.0f;
                particleWire.transform.position = Camera.main.ScreenToWorldPoint(targetPos);

                // The short simulation restarts the particles in place before they play.
                particleWire.Simulate(0.005f, true);
                particleWire.Play(true);

                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_CONT_SOUND, "Electrisity", null));
                break;
            }
        }
    }

    /// <summary>
    /// Parts follow the pointer, while wires only move their particle trail; the wire button itself
    /// stays put.
    /// </summary>
    void OnDrag(int instanceID)
    {
        foreach (Button b in rob_parts)
        {
            if (instanceID == b.GetInstanceID())
            {
                if (b != placedObject)
                {
                   targetPos = Input.mousePosition;
                   targetPos.z = 100.0f;
                   b.transform.position = Camera.main.ScreenToWorldPoint(targetPos);
                }

                break;
            }
        }

        foreach (Button w in wires)
        {
            if (instanceID == w.GetInstanceID())
            {
                targetPos = Input.mousePosition;
                targetPos.z = 100.0f;
                particleWire.transform.position = Camera.main.ScreenToWorldPoint(targetPos);

                break;
            }
        }
    }

    /// <summary>
    /// Clears the drag state first. A part that was not placed flies back to startPos, and its
    /// holder image returns when that tween ends.
    /// </summary>
    void OnEndDrag(int instanceID)
    {
        isDragging = false;
        currentlyDragged = null;

        foreach (Button b in rob_parts)
        {
            if (instanceID == b.GetInstanceID())
            {
                if (b != placedObject)
                {
                    b.transform.DOMove(startPos, 0.5f).SetEase(Ease.OutBack).OnComplete(() => 
                    {
                        b.transform.parent.GetComponent<Image>().enabled = true;
                    });

                    // Raycasts come back at once, so the part can be grabbed again during its
                    // return.
                    b.GetComponent<CanvasGroup>().blocksRaycasts = true;
                }
            }
        }

        foreach (Button w in wires)
        {
            if (instanceID == w.GetInstanceID())
            {
                particleWire.Stop(true);
                particleWire.Clear(true);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, "Electrisity", null));
                break;
            }
        }
    }

    /// <summary>
    /// Receives either a shape id or a wire id. For a shape, the dragged part is snapped: it is
    /// rotated, moved and resized to the shape over at most half a second.
    /// </summary>
    void OnPointerEnter(int instanceID)
    {
        isDragging = false;
        foreach (Button b in rob_shapes)
        {
            if (instanceID == b.GetInstanceID() && currentlyDragged != null)
            {
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND, null, null));

                placedObject = currentlyDragged;
                currentlyDragged = null;

                placedObject.transform.DORotate(b.transform.rotation.eulerAngles, 0.5f).SetEase(Ease.OutBack);
                placedObject.transform.DOMove(b.transform.position, 0.2f).SetEase(Ease.OutBack);

                // The part is hidden and its outline child shown only after the resize ends.
                // placedObject stays set until then, or until the next part is placed, so OnDrag
                // and OnEndDrag leave it alone.
                Button part = placedObject;
                placedObject.GetComponent<RectTransform>().DOSizeDelta(b.GetComponent<RectTransform>().sizeDelta, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    b.GetComponent<ObservablePointerEnterTrigger>().enabled = false;
                    b.transform.GetChild(0).gameObject.SetActive(true);
                    part.gameObject.SetActive(false);
                    if (placedObject == part)
                    {
                        placedObject = null;
                    }
                    b.GetComponent<Image>().DOFade(0.0f, 0.5f);
                });

                // Every shape except the one named Body stops catching raycasts once it is filled.
                if (b.gameObject.name != "Body")
                {
                    b.GetComponent<Image>().raycastTarget = false;
                    b.transform.GetChild(0).GetComponent<Image>().raycastTarget = false;
                }

                parts_num++;

                // When every shape is filled, for example the fifth of five, the robot is
                // celebrated and ShowCongrats fades the outlines.
                if (parts_num == rob_shapes.Count)
                {
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Voice_ura", null));
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "CleanSparkle", null));

                    particleBig.Play();
                    imgRobotShadow.DOFade(1.0f, 0.5f);

                    ShowCongrats();
                }

                break;
            }
        }

        foreach (Button w in wires)
        {
            if (instanceID == w.GetInstanceID())
            {
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle", null));
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND, null, null));
                // Disabling the three drag triggers fixes a connected wire in place and also marks
                // it as done for ShowTips.
                w.GetComponent<ObservableBeginDragTrigger>().enabled = false;
                w.GetComponent<ObservableDragTrigger>().enabled = false;
                w.GetComponent<ObservableEndDragTrigger>().enabled = false;

                foreach (Transform child in w.transform)
                {
                    // Flips the active state of each child of the wire.
                    child.gameObject.SetActive(!child.gameObject.activeSelf);
                }

                // currentlyDragged is still the wire here, because the port handler calls this
                // method while the drag is live. OnEndDrag then stops the trail and the
                // electricity sound.
                OnEndDrag(currentlyDragged.GetInstanceID());

                // The next stage is requested two seconds after the last port completes.
                if (completed_ports_num == ports.Count && curStage == DishWashingStage.WiresFixing)
                {
                    Invoke("NextStage", 2f);
                }

                break;
            }
        }
    }

    void NextStage()
    {
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SWITCH_BUTTON_DONE, null, null));
    }


    /// <summary>
    /// Spawns one bubble just past one screen edge; it drifts to the opposite edge and is destroyed
    /// when it arrives.
    /// </summary>
    void AnimateBubble()
    {
        GameObject prefabBubble = bubbles[UnityEngine.Random.Range(0, bubbles.GetLength(0))].gameObject;

        Vector2 basePos1 = Vector2.zero;
        Vector2 basePos2 = Vector2.zero;

        // The horizontal extent scales with the aspect ratio. At 1920×1080 the ratio is 1.78, so a
        // template 200 wide starts at x = -1920 - 200 = -2120 when side is 0.
        float ratio = Screen.width / (Screen.height * 1.0f);

        int side = UnityEngine.Random.Range(0,2);

        if (side == 0)
        {
            basePos1.x = -1080.0f * ratio - prefabBubble.GetComponent<RectTransform>().sizeDelta.x;
            basePos2.x = 1080.0f * ratio + prefabBubble.GetComponent<RectTransform>().sizeDelta.x;
        }
        else
        {
            basePos1.x = 1080.0f * ratio + prefabBubble.GetComponent<RectTransform>().sizeDelta.x;
            basePos2.x = -1080.0f * ratio - prefabBubble.GetComponent<RectTransform>().sizeDelta.x;
        }

        // Heights are drawn separately for the start and the end, between -756 plus and 1080 minus
        // the template height, so bubbles drift at a slant.
        basePos1.y = UnityEngine.Random.Range(-756.0f + prefabBubble.GetComponent<RectTransform>().sizeDelta.y, 1080.0f - prefabBubble.GetComponent<RectTransform>().sizeDelta.y);
        basePos2.y = UnityEngine.Random.Range(-756.0f + prefabBubble.GetComponent<RectTransform>().sizeDelta.y, 1080.0f - prefabBubble.GetComponent<RectTransform>().sizeDelta.y);

        GameObject new_bubble = Instantiate(prefabBubble, objBubbles.transform);
        new_bubble.GetComponent<RectTransform>().anchoredPosition = basePos1;

        // The clone is resized to 150–300 only after its start position was set from the template
        // size.
        float widthHeight = UnityEngine.Random.Range(150f, 300f);
        new_bubble.GetComponent<RectTransform>().sizeDelta = new Vector2(widthHeight, widthHeight);
                
        float durationAnimation = UnityEngine.Random.Range(30.0f, 60.0f);

        new_bubble.GetComponent<RectTransform>().DOAnchorPos(basePos2, durationAnimation).OnComplete(() => 
        {
            GameObject.Destroy(new_bubble.gameObject);
        });

        new_bubble.transform.DORotate(new Vector3(0.0f,0.0f,359.0f),durationAnimation,RotateMode.FastBeyond360);

        // This subscription is released when the bubble is destroyed.
        new_bubble.GetComponent<Button>().OnClickAsObservable().Subscribe(_ =>
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "BubbleTap", null));

            new_bubble.GetComponent<Image>().enabled = false;
            new_bubble.GetComponent<Button>().enabled = false;

            new_bubble.transform.GetChild(0).gameObject.SetActive(true);
            new_bubble.transform.GetChild(0).DOScale(new Vector3(2.0f, 2.0f, 0.0f), 0.25f);
            new_bubble.transform.GetChild(0).GetComponent<Image>().DOFade(0f, 0.5f);
        })
        .AddTo(new_bubble);
    }

    /// <summary>
    /// Serves two stages. In the congratulation stage it plays idle 4, whose completion leads to
    /// NextStage. In RobotFixing it fades the shape outlines and fades the Spine robot in.
    /// </summary>
    void ShowCongrats()
    {
        if (curStage == DishWashingStage.RobotCongartulation)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Voice_ura", null));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "CleanSparkle", null));
            Invoke("PlayVoice", 2.0f);
            particleBig.Play();
            spineRobot.AnimationState.SetAnimation(0, "idle 4", false);
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Robot2", null));
        }
        else if (curStage == DishWashingStage.RobotFixing)
        {
            foreach (Button rob_shape in rob_shapes)
            {
                rob_shape.transform.GetChild(0).GetComponent<Image>().DOFade(0.0f, 2.0f).OnComplete(()=> 
                {
                    // Each outline's fade calls this, so the check lets only the first one to
                    // finish hide the shapes and start idle 2.
                    if (objRobotShapes.activeSelf)
                    {
                        objRobotShapes.SetActive(false);
                        spineRobot.AnimationState.SetAnimation(0, "idle 2", false);
                        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Robot", null));
                    }
                });
            }

            CompositeDisposable robAnimDisposable = new CompositeDisposable();

            // Each frame, the robot's alpha is one minus the first outline's alpha, so halfway
            // through the two-second fade both are 0.5. The subscription disposes itself once the
            // robot reaches full alpha.
            Observable.EveryUpdate().Subscribe(_ =>
            {
                Color color = rob_shapes[0].transform.GetChild(0).GetComponent<Image>().color;
                color.a = 1.0f - color.a;
                spineRobot.color = color;

                if (color.a >= 1.0f)
                {
                    robAnimDisposable.Dispose();
                }
            })
            .AddTo(robAnimDisposable);
        }
    }

    /// <summary>
    /// Spine calls this for every finished animation. The state's text is searched for an animation
    /// name to pick a branch.
    /// </summary>
    void OnRobotAnimComplete(TrackEntry entry)
    {
        if (spineRobot.AnimationState.ToString().Contains("idle 2"))
        {
            // After idle 2 the heart becomes clickable. Its click stream joins disposables, so
            // OnDisable ends it.
            btnRobotHeart.GetComponent<Image>().raycastTarget = true;

            btnRobotHeart.OnPointerClickAsObservable().Subscribe(_ =>
            {
                OnClick(btnRobotHeart.GetInstanceID());
            })
            .AddTo(disposables);

            spineRobot.AnimationState.SetAnimation(0, "idle", true);
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_CONT_SOUND, "Electrisity", null));
            ShowTips();
        }
        else if (spineRobot.AnimationState.ToString().Contains("idle 4"))
        {
            if (curStage == DishWashingStage.RobotCongartulation)
            {
                // Only in the congratulation stage does idle 4 lead on to the next stage.
                Invoke("NextStage", 2f);
            }
        }
    }

    void PlayVoice()
    {
        string clipName = string.Empty;
        // Picks the voice clip for the stage.
        switch (curStage)
        {
            case DishWashingStage.RobotFixing:
                clipName = "Voice_Zavel_Robota";
                break;
            case DishWashingStage.RobotCongartulation:
                clipName = "Voice_robot_hi";
                break;
        }
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, clipName, null));
    }

    #region Tips

    /// <summary>
    /// Builds a looping hand hint for the first unfinished step. Only RobotFixing and WiresFixing
    /// have hints.
    /// </summary>
    void ShowTips()
    {
        if (curStage != DishWashingStage.RobotFixing && curStage != DishWashingStage.WiresFixing)
        {
            return;
        }

        // Kills any running hint so that only one sequence loops at a time.
        HideTips();

        isHelpTurnedOn = true;

        animSeqTip = DOTween.Sequence();
        if (curStage == DishWashingStage.RobotFixing)
        {
            if (parts_num != rob_shapes.Count)
            {
                Vector2 rob_part_pos = Vector2.zero;
                Vector2 rob_shape_pos = Vector2.zero;

                Button currentRobShape = null;

                foreach (Button rob_shape in rob_shapes)
                {
                    // A shape is unfilled while its first child is inactive. The part with the
                    // same name becomes the hint's starting point.
                    if (!rob_shape.transform.GetChild(0).gameObject.activeSelf)
                    {
                        rob_shape_pos = rob_shape.GetComponent<RectTransform>().anchoredPosition + new Vector2(100f, 100f);
                        currentRobShape = rob_shape;

                        break;
                    }
                }

                foreach (Button rob_part in rob_parts)
                {
                    if (rob_part.gameObject.name == currentRobShape.gameObject.name)
                    {
                        // The hand starts at the part's holder rather than the part itself, offset
                        // by (100, 100) like the shape target.
                        rob_part_pos = rob_part.transform.parent.GetComponent<RectTransform>().anchoredPosition + new Vector2(100f, 100f);
                        break;
                    }
                }

                rtHand.gameObject.SetActive(true);
                rtHand.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);

                animSeqTip.Append(rtHand.DOAnchorPos(rob_part_pos, 0.0f))
                .Append(rtHand.GetComponent<Image>().DOFade(1.0f, 0.5f))
                .AppendInterval(0.5f)
                .Append(rtHand.DOAnchorPos(rob_shape_pos, 1.0f))
                .AppendInterval(0.5f)
                .Append(rtHand.GetComponent<Image>().DOFade(0.0f, 0.5f))
                .AppendInterval(0.5f)
                .Play().SetLoops(-1, LoopType.Restart);
            }
            else
            {
                // With all parts placed, the hand taps the heart three times, each tap moving 100
                // up and back.
                Vector2 robot_btn_pos = btnRobotHeart.GetComponent<RectTransform>().anchoredPosition + new Vector2(0f, 100f);

                rtHand.gameObject.SetActive(true);
                rtHand.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);

                animSeqTip.Append(rtHand.DOAnchorPos(robot_btn_pos, 0.0f))
                .Append(rtHand.GetComponent<Image>().DOFade(1.0f, 0.5f))
                .AppendInterval(0.5f)
                .Append(rtHand.DOAnchorPos(robot_btn_pos + new Vector2(0f, 100f), 0.5f))
                .Append(rtHand.DOAnchorPos(robot_btn_pos, 0.5f))
                .Append(rtHand.DOAnchorPos(robot_btn_pos + new Vector2(0f, 100f), 0.5f))
                .Append(rtHand.DOAnchorPos(robot_btn_pos, 0.5f))
                .Append(rtHand.DOAnchorPos(robot_btn_pos + new Vector2(0f, 100f), 0.5f))
                .Append(rtHand.DOAnchorPos(robot_btn_pos, 0.5f))
                .AppendInterval(0.5f)
                .Append(rtHand.GetComponent<Image>().DOFade(0.0f, 0.5f))
                .AppendInterval(2.0f)
                .Play().SetLoops(-1, LoopType.Restart);
            }
        }
        else if (curStage == DishWashingStage.WiresFixing)
        {
            Vector2 wire_pos = Vector2.zero;
            Vector2 port_pos = Vector2.zero;

            Button currentWire = null;

            foreach (Button w in wires)
            {
                // A wire whose drag trigger is still enabled is not yet connected.
                if (w.GetComponent<ObservableDragTrigger>().enabled)
                {
                    wire_pos = w.GetComponent<RectTransform>().anchoredPosition;
                    currentWire = w;

                    break;
                }
            }

            // When every wire is connected there is nothing to point at, so the hand stays hidden.
            if (currentWire == null)
            {
                return;
            }

            foreach (Button p in ports)
            {
                if (currentWire.gameObject.name == p.gameObject.name)
                {
                    port_pos = p.GetComponent<RectTransform>().anchoredPosition;
                    break;
                }
            }

            rtHand.gameObject.SetActive(true);
            rtHand.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);

            animSeqTip.Append(rtHand.DOAnchorPos(wire_pos + new Vector2(100f, 100f), 0.0f))
            .Append(rtHand.GetComponent<Image>().DOFade(1.0f, 0.5f))
            .AppendInterval(0.5f)
            .Append(rtHand.DOAnchorPos(port_pos + new Vector2(100f, 100f), 0.5f))
            .AppendInterval(0.5f)
            .Append(rtHand.GetComponent<Image>().DOFade(0.0f, 0.5f))
            .AppendInterval(2.0f)
            .Play().SetLoops(-1, LoopType.Restart);
        }
    }

    /// <summary>
    /// In stages without hints, the hand and the sequence are left alone.
    /// </summary>
    void HideTips()
    {
        if (curStage != DishWashingStage.RobotFixing && curStage != DishWashingStage.WiresFixing)
        {
            return;
        }

        isHelpTurnedOn = false;

        animSeqTip.Kill();
        rtHand.gameObject.SetActive(false);
    }

    /// <summary>
    /// Public toggle that turns the hint on or off.
    /// </summary>
    public void SwitchTip()
    {       
        if (!isHelpTurnedOn)
        {
            ShowTips();
        }
        else
        {
            HideTips();
        }
    }

    /// <summary>
    /// Runs every ten seconds. In RobotFixing, a hint appears when parts_num has not changed since
    /// the previous check, for example 2 at one tick and still 2 ten seconds later; otherwise the
    /// new count is recorded. Other stages never get automatic hints.
    /// </summary>
    void IsTipRequired()
    {
        if (isHelpTurnedOn || isDragging)
        {
            if (isDragging)
            {
                HideTips();
            }

            return;
        }

        switch (curStage)
        {
            case DishWashingStage.RobotFixing:
                if (lastTipCounterHelper == parts_num)
                {
                    ShowTips();
                }
                else
                {
                    lastTipCounterHelper = parts_num;
                }

                break;
        }
    }
    #endregion
}
