/*
 * Runs a drag-and-drop dish-washing minigame on a Unity UI canvas, one step at a time. First the
 * player fills the basin by dragging the dispenser tip, then pours the fairy bottle, then washes
 * each plate: rinse it in the basin, scrub it with the sponge, rinse it again, and drop it on the
 * clean-plate slot. UniRx drag and pointer-enter triggers pass each button's instance ID to the
 * shared handlers OnBeginDrag, OnDrag, OnEndDrag and OnPointerEnter. Those handlers drive DOTween
 * sequences, coroutines and sound messages sent through MessageBroker. The integer subStage
 * records the current step, which a 10-second timer and ShowTips use to animate a hint hand. The
 * stage must be set with SetCurrentStage before CallShowStage or the tip methods do anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class DishWashingView : MonoBehaviour
{
    /// <summary>
    /// Root canvas of this stage; CallShowStage and CallHideStage only toggle its active state.
    /// </summary>
    public GameObject cnvDishWashing;

    [Header("Water")]
    public Button btnDispenserTip;
    /// <summary>
    /// Its child images are water layers, and WaterPouring activates them in sibling order while
    /// the dispenser is dragged.
    /// </summary>
    public GameObject objWater;

    [Header("Basin Foam")]
    public Button btnFairy;
    /// <summary>
    /// Foam shown over the basin; its alpha below 1 is what lets the fairy step start after the
    /// basin fills, and FairyPouring fades it in.
    /// </summary>
    public Image imgBasinFoam;
    /// <summary>
    /// Its children act as flipbook frames that FairyPouring reveals in sibling order.
    /// </summary>
    public GameObject objFairyStates;
    /// <summary>
    /// Bubble prototypes; AnimateBubble clones a random one, so the array needs at least one entry.
    /// </summary>
    public Button[] bubbles;
    
    [Header("Plate Washing")]
    public Button btnPlate;
    public Button btnBasin;
    public Button btnSponge;
    public Button btnCleanPlate;

    [Header("Particles")]
    public ParticleSystem particleWater;
    public ParticleSystem particleSmall;
    public GameObject objSparkling;
    
    [Header("Tips")]
    public RectTransform rtHand;
    
    /// <summary>
    /// Home positions are read in Start, before any tween moves the buttons, and later tweens slide
    /// the buttons back to them.
    /// </summary>
    private Vector2 posFairy = Vector2.zero;
    private Vector2 posDirtPlate = Vector2.zero;
    private Vector2 posCleanPlate = Vector2.zero;
    
    /// <summary>
    /// Created fresh in each OnEnable and disposed in OnDisable; the bubble spawner started in
    /// FairyPouring is added here too, so it runs until the view is disabled.
    /// </summary>
    CompositeDisposable disposables;
    /// <summary>
    /// Step counter read by ShowTips: 0 dispenser, 1 fairy, 2 dirty plate to basin, 3 sponge, 4
    /// foamy plate to basin, 5 plate to clean slot, and -1 while an animation runs and no hint
    /// should show. It starts at 0, so the first hint points at the dispenser.
    /// </summary>
    private int subStage;
    private DishWashingStage curStage = DishWashingStage.None;
    private DishWashingStage prevStage = DishWashingStage.None;
    /// <summary>
    /// Set by OnBeginDrag and cleared by OnEndDrag or a drop; OnDrag and OnPointerEnter do nothing
    /// while it is null.
    /// </summary>
    private Button currentlyDragged;
    /// <summary>
    /// World position at drag start; every return-to-home tween in this class uses it.
    /// </summary>
    private Vector3 startPos = Vector3.zero;
    private Vector3 targetPos = Vector3.zero;
    /// <summary>
    /// Holds a button that was dropped on a target, so OnEndDrag skips snapping that button back.
    /// </summary>
    private Button placedObject;
    private bool isDragging;
    /// <summary>
    /// Shared bobbing tween for the dispenser tip; each path that starts water replaces it, and
    /// each path that stops water kills it.
    /// </summary>
    private Tweener tweenDispenser;
    /// <summary>
    /// Set once when the basin first fills, so ShowFairy is scheduled only one time.
    /// </summary>
    private bool isFairyPlaced;
    /// <summary>
    /// Number of plates shown so far, counting from 1; it also selects the child of "Plates" to
    /// display and decides when the stage is finished.
    /// </summary>
    private int shown_plates_num;

    private void Start()
    {
        // These reads must happen before ShowPlate, ShowFairy or a drag moves the buttons, or the
        // stored home positions would be wrong.
        posFairy = btnFairy.GetComponent<RectTransform>().anchoredPosition;
        posCleanPlate = btnCleanPlate.GetComponent<RectTransform>().anchoredPosition;
        posDirtPlate = btnPlate.GetComponent<RectTransform>().anchoredPosition;
        ShowSparkling();
    }

    public void SetPrevStage(DishWashingStage stage)
    {
        prevStage = stage;
    }

    public void SetCurrentStage(DishWashingStage stage)
    {
        curStage = stage;
    }

    public void CallShowStage()
    {
        // The hint is delayed one second; with subStage still 0 it will point at the dispenser.
        if (curStage == DishWashingStage.DishWashing)
        {
            cnvDishWashing.SetActive(true);
            Invoke("ShowTips", 1f);
        }
        else
        {
            cnvDishWashing.SetActive(false);
        }
    }
    
    public void CallHideStage()
    {
        // Both branches deactivate the canvas, so prevStage does not change the outcome here.
        if (prevStage == DishWashingStage.DishWashing)
        {            
            cnvDishWashing.SetActive(false);
        }
        else
        {
            cnvDishWashing.SetActive(false);
        }
    }

    void OnEnable()
    {
        // A new container is needed on every enable because OnDisable disposed the previous one.
        disposables = new CompositeDisposable();

        // Timer emits once after 10 seconds and completes, and Repeat resubscribes, so
        // IsTipRequired runs every 10 seconds while enabled.
        Observable.Repeat(Observable.Timer(TimeSpan.FromSeconds(10)))
            .Subscribe(_ =>
            {
                IsTipRequired();
            })
            .AddTo(disposables);
        
        // Each draggable button forwards its begin, drag and end events with its own instance ID,
        // so the shared handlers can tell the sources apart.
        btnDispenserTip.OnBeginDragAsObservable()
            .Subscribe(_ =>
            {
                OnBeginDrag(btnDispenserTip.GetInstanceID());
            })
            .AddTo(disposables);

        btnDispenserTip.OnDragAsObservable()
            .Subscribe(_ =>
            {
                OnDrag(btnDispenserTip.GetInstanceID());
            })
            .AddTo(disposables);

        btnDispenserTip.OnEndDragAsObservable()
            .Subscribe(_ =>
            {
                OnEndDrag(btnDispenserTip.GetInstanceID());
            })
            .AddTo(disposables);
        
        btnFairy.OnBeginDragAsObservable()
            .Subscribe(_ =>
            {
                OnBeginDrag(btnFairy.GetInstanceID());
            })
            .AddTo(disposables);

        btnFairy.OnDragAsObservable()
            .Subscribe(_ =>
            {
                OnDrag(btnFairy.GetInstanceID());
            })
            .AddTo(disposables);

        btnFairy.OnEndDragAsObservable()
            .Subscribe(_ =>
            {
                OnEndDrag(btnFairy.GetInstanceID());
            })
            .AddTo(disposables);

        // The dragged button has blocksRaycasts off, so the pointer reaches the basin under it.
        // The selected object, which is the button pressed to start the drag, tells which item
        // entered.
        btnBasin.OnPointerEnterAsObservable()
            .Subscribe(data =>
            {
                if (data.selectedObject != null && data.selectedObject == btnFairy.gameObject)
                {
                    OnPointerEnter(btnFairy.GetInstanceID());
                    // Clearing the selection makes later entries during the same press fail the
                    // check, so a drop is handled once.
                    data.selectedObject = null;
                }
            })
            .AddTo(disposables);
        
        btnPlate.OnBeginDragAsObservable()
            .Subscribe(_ =>
            {
                OnBeginDrag(btnPlate.GetInstanceID());
            })
            .AddTo(disposables);

        btnPlate.OnDragAsObservable()
            .Subscribe(_ =>
            {
                OnDrag(btnPlate.GetInstanceID());
            })
            .AddTo(disposables);

        btnPlate.OnEndDragAsObservable()
            .Subscribe(_ =>
            {
                OnEndDrag(btnPlate.GetInstanceID());
            })
            .AddTo(disposables);
        
        btnSponge.OnBeginDragAsObservable()
            .Subscribe(_ =>
            {
                OnBeginDrag(btnSponge.GetInstanceID());
            })
            .AddTo(disposables);

        btnSponge.OnDragAsObservable()
            .Subscribe(_ =>
            {
                OnDrag(btnSponge.GetInstanceID());
            })
            .AddTo(disposables);

        btnSponge.OnEndDragAsObservable()
            .Subscribe(_ =>
            {
                OnEndDrag(btnSponge.GetInstanceID());
            })
            .AddTo(disposables);

        // A second subscription on the basin handles the plate, and it passes the basin's ID
        // rather than the plate's.
        btnBasin.OnPointerEnterAsObservable()
            .Subscribe(data =>
            {
                if (data.selectedObject != null && data.selectedObject == btnPlate.gameObject)
                {
                    OnPointerEnter(btnBasin.GetInstanceID());
                    data.selectedObject = null;
                }
            })
            .AddTo(disposables);

        // The selection is not cleared here, so every time the sponge re-enters the plate counts
        // as one scrubbing stroke in OnPointerEnter.
        btnPlate.OnPointerEnterAsObservable()
            .Subscribe(data =>
            {
                if (data.selectedObject != null && data.selectedObject == btnSponge.gameObject)
                {
                    OnPointerEnter(btnSponge.GetInstanceID());
                }
            })
            .AddTo(disposables);

        btnCleanPlate.OnPointerEnterAsObservable()
            .Subscribe(data =>
            {
                if (data.selectedObject != null && data.selectedObject == btnPlate.gameObject)
                {
                    OnPointerEnter(btnCleanPlate.GetInstanceID());
                    data.selectedObject = null;
                }
            })
            .AddTo(disposables);
    }

    void OnDisable()
    {
        // Ends the tip timer, every trigger subscription and the bubble spawner at once.
        disposables.Dispose();
    }
    
    // Action when the object begins to be dragged
    void OnBeginDrag(int instanceID)
    {
        // Any visible hint is removed as soon as the player starts dragging.
        HideTips();
        
        // IsTipRequired reads this flag to hold back hints during a drag.
        isDragging = true;

   
        if (instanceID == btnPlate.GetInstanceID())
        {
            currentlyDragged = btnPlate;
            startPos = currentlyDragged.transform.position;
            // Turning raycasts off on the carried item lets pointer-enter events reach the target
            // beneath it.
            currentlyDragged.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
        else if (instanceID == btnSponge.GetInstanceID())
        {
            currentlyDragged = btnSponge;
            startPos = currentlyDragged.transform.position;
            currentlyDragged.GetComponent<CanvasGroup>().blocksRaycasts = false;
            // Starts a looping sound that OnEndDrag or a finished scrub stops.
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_CONT_SOUND, "Cleaning"));
        }
        else if (instanceID == btnFairy.GetInstanceID())
        {
            currentlyDragged = btnFairy;
            startPos = currentlyDragged.transform.position;
            currentlyDragged.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
        else if (instanceID == btnDispenserTip.GetInstanceID())
        {
            try
            {
                currentlyDragged = btnDispenserTip;
                startPos = currentlyDragged.transform.position;
                // The dispenser tip is not moved by OnDrag. It bobs between its position and y
                // -400 in an endless yoyo until the tween is killed.
                tweenDispenser =  btnDispenserTip.GetComponent<RectTransform>()
                    .DOAnchorPosY(-400f, .25f)
                    .OnComplete(() =>
                {
                    btnDispenserTip.GetComponent<RectTransform>().DOAnchorPosY(-470f, .25f);
                }).SetLoops(-1, LoopType.Yoyo);
                particleWater.Play();
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_CONT_SOUND, "Water"));
                // Started by name so StopCoroutine("WaterPouring") can stop it both here and
                // inside the coroutine.
                StartCoroutine("WaterPouring");
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }
    
    // Action while the object is being moved
    void OnDrag(int instanceID)
    {
        // After a drop on a target, currentlyDragged is null, so leftover drag events stop moving
        // the item.
        if (currentlyDragged == null)
        {
            return;
        }
        
        if (instanceID == btnPlate.GetInstanceID())
        {
            // The mouse position is given a depth of 100 and converted to world space, so the item
            // follows the cursor on the canvas plane.
            targetPos = Input.mousePosition;
            targetPos.z = 100;
            currentlyDragged.transform.position = Camera.main.ScreenToWorldPoint(targetPos);
        }
        else if (instanceID == btnSponge.GetInstanceID())
        {
            targetPos = Input.mousePosition;
            targetPos.z = 100;
            currentlyDragged.transform.position = Camera.main.ScreenToWorldPoint(targetPos);
        }
        else if (instanceID == btnFairy.GetInstanceID())
        {
            targetPos = Input.mousePosition;
            targetPos.z = 100;
            currentlyDragged.transform.position = Camera.main.ScreenToWorldPoint(targetPos);
        }
    }

    // Action when the object is dropped (and isn't placed in a slot)
    void OnEndDrag(int instanceID)
    {
        isDragging = false;
        currentlyDragged = null;
        // The plate and the fairy bottle snap back only if they were not dropped on a target. The
        // sponge always returns, and the dispenser returns after its water is stopped.
        if (instanceID == btnPlate.GetInstanceID() && btnPlate != placedObject)
        {
            btnPlate.transform.DOMove(startPos, .5f).SetEase(Ease.OutBack);
            btnPlate.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
        else if (instanceID == btnSponge.GetInstanceID())
        {
            btnSponge.transform.DOMove(startPos, .5f).SetEase(Ease.OutBack);
            btnSponge.GetComponent<CanvasGroup>().blocksRaycasts = true;
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, "Cleaning"));
        }
        else if (instanceID == btnFairy.GetInstanceID() && btnFairy != placedObject)
        {
            btnFairy.transform.DOMove(startPos, .5f).SetEase(Ease.OutBack);
            btnFairy.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
        else if (instanceID == btnDispenserTip.GetInstanceID())
        {
            try
            {
                // Undoes everything OnBeginDrag started for the dispenser. The water layers
                // already shown stay active, so the next drag continues from the next layer.
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, "Water"));
                tweenDispenser.Kill();
                particleWater.Stop();
                StopCoroutine("WaterPouring");
                btnDispenserTip.transform.DOMove(startPos, .5f).SetEase(Ease.OutBack);
                
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }

    /// <summary>
    /// Handles a drop or pass over a target. The ID says what happened: basin ID for the plate over
    /// the basin, sponge ID for a scrub stroke, clean-plate ID for the final drop, fairy ID for the
    /// bottle over the basin.
    /// </summary>
    void OnPointerEnter(int instanceID)
    {
        if (currentlyDragged == null)
        {
            return;
        }
        
        // A drop ends the drag as far as the tip timer is concerned, even though currentlyDragged
        // is left set for the plate paths.
        isDragging = false;
        if (instanceID == btnBasin.GetInstanceID())
        {
            // During scrubbing, a plate entering the basin is ignored.
            if (subStage == 3)
            {
                return;
            }
            
            subStage = -1;
            HideTips();
            // ShowPlate sets the dirt alpha to exactly 1. Any scrubbing lowers it, so this test
            // chooses between the first rinse and the final rinse.
            Image imgDirt =  btnPlate.transform.Find("imgDirt").GetComponent<Image>();
                if (imgDirt.color.a == 1)
                {
                    // With its triggers disabled the plate gets no drag events, so OnEndDrag
                    // cannot snap it back while the sequence moves it.
                    btnPlate.GetComponent<ObservableBeginDragTrigger>().enabled = false;
                    btnPlate.GetComponent<ObservableDragTrigger>().enabled = false;
                    btnPlate.GetComponent<ObservableEndDragTrigger>().enabled = false;
                    // First rinse: shrink the plate into the basin, rock it while its water image
                    // fades up to full, stop the water, then lift it out, restore its size and
                    // bring in the sponge.
                    Sequence seq = DOTween.Sequence();
                    seq.Append(btnPlate.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0f, 55f), .5f)
                        .SetEase(Ease.OutBack).OnComplete(() =>
                        {
                            // As the first sibling under the foam image, the plate is drawn behind
                            // the foam while it sits in the basin.
                            btnPlate.transform.SetParent(imgBasinFoam.transform);
                            btnPlate.transform.SetAsFirstSibling();
                        }));
                    // Water and the dispenser bob start only when the resize into the basin has
                    // finished.
                    seq.Join(btnPlate.GetComponent<RectTransform>()
                            .DOSizeDelta(new Vector2(565f, 390f), .5f).OnComplete(() =>
                        {
                            particleWater.Play();
                            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_CONT_SOUND, "Water"));
                            tweenDispenser = btnDispenserTip.GetComponent<RectTransform>().DOAnchorPosY(-400f, .25f).OnComplete(() =>
                            {
                                btnDispenserTip.GetComponent<RectTransform>().DOAnchorPosY(-470f, .25f);
                            }).SetLoops(-1, LoopType.Yoyo);
                        }));
                    
                    // The tilts go +10, then -10 over 2 s, then 0, while the water image fades
                    // .25, .75 and 1, for a 4-second rinse.
                    seq.Append(btnPlate.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-50f, 70f), .5f));
                    seq.Append(btnPlate.GetComponent<RectTransform>()
                        .DORotate(new Vector3(0f, 0f, 10f), 1f));
                    seq.Join(btnPlate.transform.Find("imgWater").GetComponent<Image>()
                            .DOFade(.25f, 1f));
                    seq.Append(btnPlate.GetComponent<RectTransform>()
                        .DORotate(new Vector3(0f, 0f, -10f), 2f));
                    seq.Join(btnPlate.transform.Find("imgWater").GetComponent<Image>()
                        .DOFade(.75f, 2f));
                    seq.Append(btnPlate.GetComponent<RectTransform>()
                        .DORotate(new Vector3(0f, 0f, 0f), 1f));
                    seq.Join(btnPlate.transform.Find("imgWater").GetComponent<Image>()
                        .DOFade(1f, 1f).OnComplete(() =>
                        {
                            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, "Water"));
                            particleWater.Stop();
                            tweenDispenser.Kill();
                        }));
                    seq.Append(btnPlate.GetComponent<RectTransform>().DOAnchorPosY(280f, .5f).OnComplete(() =>
                    {
                        // The plate returns to the basin's parent, one sibling after the basin, so
                        // it is drawn above the basin again.
                        btnPlate.transform.SetParent(btnBasin.transform.parent);
                        btnPlate.transform.SetSiblingIndex(btnBasin.transform.GetSiblingIndex() + 1);
                    })).AppendInterval(.5f);
                    seq.Append(btnPlate.GetComponent<RectTransform>().DOAnchorPos(posDirtPlate, .3f).OnPlay(() =>
                    {
                        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
                    }));
                    seq.Join(btnPlate.GetComponent<RectTransform>().DOSizeDelta(new Vector2(1010f, 580f), .5f).OnComplete(() =>
                    {
                        btnSponge.gameObject.SetActive(true);
                        btnSponge.transform.SetAsLastSibling();
                    })).AppendInterval(.5f);
                    // The sponge slides onto the plate's home spot, where scrubbing happens.
                    seq.Append(btnSponge.GetComponent<RectTransform>().DOAnchorPos(posDirtPlate, .5f).SetEase(Ease.OutBack).OnPlay(() =>
                    {
                        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
                    }).OnComplete(() =>
                    {
                        // The plate must take raycasts again so the sponge's pointer-enter events
                        // can reach it.
                        btnPlate.GetComponent<CanvasGroup>().blocksRaycasts = true;
                        subStage = 3;
                        if (shown_plates_num == 1)
                        {
                            ShowTips();
                        }
                    }));
                }
                else
                {
                    // Final rinse of a foamy plate: the foam fades over 4 s while the plate rocks,
                    // then the plate moves to the mirrored side and the clean-plate slot appears.
                    btnPlate.GetComponent<ObservableBeginDragTrigger>().enabled = false;
                    btnPlate.GetComponent<ObservableDragTrigger>().enabled = false;
                    btnPlate.GetComponent<ObservableEndDragTrigger>().enabled = false;
                    Sequence seq = DOTween.Sequence();
                    seq.Append(btnPlate.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, .5f).OnComplete(() =>
                    {
                        particleWater.Play();
                        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_CONT_SOUND, "Water"));
                        tweenDispenser = btnDispenserTip.GetComponent<RectTransform>().DOAnchorPosY(-400f, .25f)
                            .OnComplete(() =>
                            {
                                btnDispenserTip.GetComponent<RectTransform>().DOAnchorPosY(-470f, .25f);
                            }).SetLoops(-1, LoopType.Yoyo);
                    }));
                    // The rocking chain runs +10 (1 s), then -10 (1.5 s), then 0, and the water
                    // stops at the -10 mark, about 2.5 s into the 4 s foam fade.
                    seq.Append(btnPlate.transform.Find("imgFoam").GetComponent<Image>().DOFade(0f, 4f).OnComplete(() =>
                        {
                            objSparkling.SetActive(true);
                        }))
                        .Join(btnPlate.GetComponent<RectTransform>().DORotate(new Vector3(0f, 0f, 10f), 1f).OnComplete(
                            () =>
                            {
                                btnPlate.GetComponent<RectTransform>().DORotate(new Vector3(0f, 0f, -10f), 1.5f)
                                    .OnComplete(() =>
                                    {
                                        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, "Water"));
                                        particleWater.Stop();
                                        tweenDispenser.Kill();
                                        btnPlate.GetComponent<RectTransform>().DORotate(new Vector3(0f, 0f, 0f), 1f);
                                    });
                            }));
                    // The x coordinate is negated, so a home x of -300 sends the plate to 300.
                    seq.Append(btnPlate.GetComponent<RectTransform>().DOAnchorPos(
                        new Vector2(posDirtPlate.x * -1, posDirtPlate.y), .5f).OnPlay(() =>
                    {
                        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
                        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
                    }).OnComplete(() =>
                    {
                        btnPlate.GetComponent<CanvasGroup>().blocksRaycasts = true;
                        // With the basin no longer taking raycasts, carrying the clean plate over
                        // it cannot start another rinse; ShowPlate turns it back on.
                        btnBasin.GetComponent<CanvasGroup>().blocksRaycasts = false;
                        btnPlate.GetComponent<ObservableBeginDragTrigger>().enabled = true;
                        btnPlate.GetComponent<ObservableDragTrigger>().enabled = true;
                        btnPlate.GetComponent<ObservableEndDragTrigger>().enabled = true;
                        btnCleanPlate.gameObject.SetActive(true);
                        subStage = 5;
                        if (shown_plates_num == 1)
                        {
                            ShowTips();
                        }
                    }));
                }
        }
        else if (instanceID == btnSponge.GetInstanceID())
        {
            // Each stroke adds 0.05 to the foam alpha and removes 0.05 from the dirt alpha, so a
            // plate starting at foam 0 needs about twenty strokes.
            Image imgFoam = btnPlate.transform.Find("imgFoam").GetComponent<Image>();
            Image imgWater = btnPlate.transform.Find("imgWater").GetComponent<Image>();
            Image imgDirt = btnPlate.transform.Find("imgDirt").GetComponent<Image>();

            Color foamColor = imgFoam.color;
            foamColor.a += 0.05f;
            imgFoam.color = foamColor;

            Color dirtColor = imgDirt.color;
            dirtColor.a -= 0.05f;
            imgDirt.color = dirtColor;

            // The water image takes the dirt image's color, alpha included, so it fades as the
            // dirt does.
            imgWater.color = dirtColor;
            
            if (foamColor.a >= 1)
            {
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, "Cleaning"));
                // Clearing the selection stops further sponge entries from counting as strokes.
                EventSystem.current.SetSelectedGameObject(null);
                // Disabling the sponge's triggers prevents OnEndDrag, so the sequence below moves
                // the sponge back itself.
                btnSponge.GetComponent<ObservableBeginDragTrigger>().enabled = false;
                btnSponge.GetComponent<ObservableDragTrigger>().enabled = false;
                btnSponge.GetComponent<ObservableEndDragTrigger>().enabled = false;
                Sequence seq = DOTween.Sequence();
                seq.Append(btnSponge.transform.DOMove(startPos, .5f)).AppendInterval(.5f);
                // The OnComplete belongs to the whole sequence. The plate becomes draggable again
                // and subStage 4 asks for the final rinse only after the sponge has left.
                seq.Append(btnSponge.GetComponent<RectTransform>().DOAnchorPosX(-2500f, .5f).SetEase(Ease.InBack).OnPlay(() =>
                {
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemOut"));
                })).OnComplete(() =>
                {
                    btnSponge.gameObject.SetActive(false);
                    btnPlate.GetComponent<ObservableBeginDragTrigger>().enabled = true;
                    btnPlate.GetComponent<ObservableDragTrigger>().enabled = true;
                    btnPlate.GetComponent<ObservableEndDragTrigger>().enabled = true;
                    subStage = 4;
                    if (shown_plates_num == 1)
                    {
                        ShowTips();
                    }
                });
            }
        }
        else if (instanceID == btnCleanPlate.GetInstanceID())
        {
            // Final drop: placedObject stops OnEndDrag from snapping the plate back, and clearing
            // currentlyDragged stops OnDrag from moving it.
            subStage = -1;
            HideTips();
            placedObject = currentlyDragged;
            currentlyDragged = null;
            objSparkling.SetActive(false);
            btnPlate.GetComponent<RectTransform>().DOAnchorPos(posCleanPlate, .5f).OnComplete(() =>
            {
                btnPlate.gameObject.SetActive(false);
                string foundPlateName = string.Empty;
                // The active child of "Plates" names the design currently shown; the clean slot
                // displays its child with the same name.
                foreach (Transform child in btnPlate.transform.Find("Plates"))
                {
                    if (child.gameObject.activeSelf)
                    {
                        foundPlateName = child.gameObject.name;
                        break;
                    }
                }
                
                foreach (Transform child in btnCleanPlate.transform)
                {
                    child.gameObject.SetActive(false);
                }

                btnCleanPlate.transform.Find(foundPlateName).gameObject.SetActive(true);
                placedObject = null;

                // The clean plate slides off to the right, then its image alpha, position and
                // children are reset for the next plate.
                btnCleanPlate.GetComponent<RectTransform>().DOAnchorPosX(2500, .5f).SetEase(Ease.InBack).OnPlay(() =>
                {
                   
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemOut"));
                }).OnComplete(() =>
                {
                    btnCleanPlate.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
                    btnCleanPlate.GetComponent<RectTransform>().anchoredPosition = posCleanPlate;
                    btnCleanPlate.gameObject.SetActive(false);
                    foreach (Transform child in btnCleanPlate.transform)
                    {
                        child.gameObject.SetActive(false);
                    }

                    // When shown_plates_num reaches the number of children under "Plates", the
                    // stage-finished message goes out instead of another plate.
                    if (shown_plates_num < btnPlate.transform.Find("Plates").childCount)
                    {
                        Invoke("ShowPlate", 1f);
                    }
                    else
                    {
                        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, DishWashingStage.DishWashing));
                    }
                });
            });
        }
        else if (instanceID == btnFairy.GetInstanceID())
        {
            // The bottle is parked above the basin, tilted to -110 degrees, and FairyPouring
            // starts only after the tilt ends.
            subStage = -1;
            HideTips();
            placedObject = currentlyDragged;
            currentlyDragged = null;
            Sequence seq = DOTween.Sequence();
            seq.Append(btnFairy.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-385f, 110f), .5f)).AppendInterval(.5f);
            seq.Append(btnFairy.GetComponent<RectTransform>().DORotate(new Vector3(0f, 0f, -110f), .5f).OnComplete(() =>
            {
                StartCoroutine("FairyPouring");
            }));
        }
    }

    /// <summary>
    /// Brings in the next plate. It resets everything the previous plate changed: plate, basin and
    /// sponge raycasts, the sponge triggers and the three overlay alphas.
    /// </summary>
    void ShowPlate()
    {
        shown_plates_num++;
        foreach (Transform child in btnPlate.transform.Find("Plates"))
        {
            child.gameObject.SetActive(false);
        }

        // shown_plates_num counts from 1, so the second call shows child index 1.
        btnPlate.transform.Find("Plates").GetChild(shown_plates_num-1).gameObject.SetActive(true);
        
        btnPlate.GetComponent<CanvasGroup>().blocksRaycasts = true;
        btnBasin.GetComponent<CanvasGroup>().blocksRaycasts = true;
        btnSponge.GetComponent<CanvasGroup>().blocksRaycasts = true;
        
        btnSponge.GetComponent<ObservableBeginDragTrigger>().enabled = true;
        btnSponge.GetComponent<ObservableDragTrigger>().enabled = true;
        btnSponge.GetComponent<ObservableEndDragTrigger>().enabled = true;

        btnPlate.transform.Find("imgFoam").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        btnPlate.transform.Find("imgWater").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        // Dirt at exactly alpha 1 marks the plate as unwashed for the basin test in
        // OnPointerEnter.
        btnPlate.transform.Find("imgDirt").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
            
        // The plate starts off-screen at x -2500 on its home row, slides in, and is activated when
        // the tween begins.
        btnPlate.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500f, posDirtPlate.y);
        btnPlate.GetComponent<RectTransform>().DOAnchorPosX(posDirtPlate.x, .5f).SetEase(Ease.OutBack).OnPlay(() =>
        {
            btnPlate.gameObject.SetActive(true);
        }).OnComplete(() =>
        {
            subStage = 2;
            // Hints start automatically only for the first plate; later plates get them from the
            // 10-second timer.
            if (shown_plates_num == 1)
            {
                ShowTips();
            }
        });
    }

    void ShowFairy()
    {
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
        // Slides in from off-screen left, then sets subStage 1 so the hint shows a drag from the
        // bottle to the basin.
        btnFairy.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500f, posFairy.y);
        btnFairy.gameObject.SetActive(true);
        btnFairy.GetComponent<RectTransform>().DOAnchorPos(posFairy, .5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            subStage = 1;
            ShowTips();
        });
    }

    /// <summary>
    /// Spawns one rising bubble that can be tapped to pop it.
    /// </summary>
    void AnimateBubble()
    {
        // Bubbles spawn within 60% of the basin's half-width: a 1000-wide basin gives x from -300
        // to 300.
        float maxPosition = btnBasin.GetComponent<RectTransform>().sizeDelta.x;
        maxPosition /= 2;
        maxPosition *= .6f;
        
        // The clone goes under the basin's parent and starts at the basin's y with zero size.
        GameObject new_bubble = Instantiate(bubbles[Random.Range(0,bubbles.Length)].gameObject, btnBasin.transform.parent);
        new_bubble.GetComponent<RectTransform>().anchoredPosition = new Vector2( Random.Range(-maxPosition, maxPosition), btnBasin.GetComponent<RectTransform>().anchoredPosition.y);
        new_bubble.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        float dur = Random.Range(5f, 10f);

        // Over 5 to 10 s the bubble drifts up to y 1500, with x spread 600 wider on each side. The
        // bubble is destroyed when the drift completes.
        var tweenBubbleMove = new_bubble.GetComponent<RectTransform>()
            .DOAnchorPos(new Vector2(Random.Range(-maxPosition - 600f, maxPosition + 600f), 1500f), dur)
            .OnComplete(() =>
            {
                Destroy(new_bubble.gameObject);
            });
        
        new_bubble.transform
            .DORotate(new Vector3(0f, 0f, 45f), dur, RotateMode.FastBeyond360);

        // It grows to a random square size between 150 and 300 in 1.5 s.
        float size = Random.Range(150f, 300f);
        new_bubble.GetComponent<RectTransform>().DOSizeDelta(new Vector2(size,size), 1.5f);

        // The subscription ends when the bubble is destroyed.
        new_bubble.GetComponent<Button>().OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Killing the move tween also skips its OnComplete, so a popped bubble is
                // destroyed here once its pop effect has faded.
                tweenBubbleMove.Kill();
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "BubbleTap"));
                new_bubble.GetComponent<Image>().enabled = false;
                new_bubble.GetComponent<Button>().enabled = false;
                new_bubble.transform.GetChild(0).gameObject.SetActive(true);
                new_bubble.transform.GetChild(0).DOScale(new Vector3(2f,2f,0f), .25f);
                new_bubble.transform.GetChild(0).GetComponent<Image>().DOFade(0f, .5f);
                Destroy(new_bubble.gameObject, .5f);
            })
            .AddTo(new_bubble);
    }

    /// <summary>
    /// Reveals one water layer per pass while the dispenser is held. Each pass fades out the active
    /// layers and then activates the next inactive one.
    /// </summary>
    IEnumerator WaterPouring()
    {
        while (true)
        {
            
            // time is 4 seconds divided among the water layers. With 8 layers, time is
            // 0.5 and layer i fades in over 0.5*(i+1)/2 seconds.
            var time = (float)4 / objWater.transform.childCount;
            
            // Children are visited in sibling order. Active ones fade out, and the first inactive
            // one is activated and ends the pass.
            foreach (Transform t in objWater.transform)
            {
                if (!t.gameObject.activeSelf)
                {
                    t.gameObject.SetActive(true);
                    t.GetComponent<Image>().DOFade(1f, time*(t.GetSiblingIndex()+1)/2);

                    // The last layer means the basin is full, so the water, the sound, the bobbing
                    // and this coroutine are all stopped, and the tip goes home.
                    if (t.GetSiblingIndex() == objWater.transform.childCount - 1)
                    {
                        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, "Water"));
                        tweenDispenser.Kill();
                        particleWater.Stop();
                        // Stopping itself by name takes effect at the yield below, so the rest of
                        // this block still runs first.
                        StopCoroutine("WaterPouring");
                        btnDispenserTip.transform.DOMove(startPos, .5f).SetEase(Ease.OutBack);

                        if (objWater.transform.GetChild(objWater.transform.childCount - 1).gameObject.activeSelf == true)
                        {
                            if (imgBasinFoam.color.a < 1)
                            {
                                // The dispenser is locked so it cannot be dragged again, and the
                                // fairy is shown once, one second later.
                                if (!isFairyPlaced)
                                {
                                    btnDispenserTip.GetComponent<Image>().raycastTarget = false;
                                    btnDispenserTip.GetComponent<ObservableBeginDragTrigger>().enabled = false;
                                    btnDispenserTip.GetComponent<ObservableEndDragTrigger>().enabled = false;
                                    btnDispenserTip.GetComponent<ObservableDragTrigger>().enabled = false;
                                    isFairyPlaced = true;
                                    Invoke("ShowFairy", 1f);
                                }
                            }
                        }
                        subStage = -1;
                        HideTips();
                    }
                    
                    // Across all layers the waits add up to the layer count plus one second: 8
                    // layers take 9 s of dragging.
                    yield return new WaitForSeconds(time*(t.GetSiblingIndex()+1)/2);
                    break;
                }
                // Reached only for an active layer; when every layer is already active the
                // coroutine stops without changing anything.
                if (t.GetSiblingIndex() == objWater.transform.childCount - 1)
                {
                    StopCoroutine("WaterPouring");
                    break;
                }
                t.GetComponent<Image>().DOFade(0f, time*(t.GetSiblingIndex()+1));
            }
        }
    }

    /// <summary>
    /// Plays the bottle as a flipbook: every 0.075 s the next frame fades in and the frames before
    /// it fade out. After the last frame it sends the bottle away, fills the basin with foam and
    /// bubbles, and calls ShowPlate.
    /// </summary>
    IEnumerator FairyPouring()
    {
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "pouringWater"));
        while (true)
        {
            
            yield return new WaitForSeconds(0.075f);
            
            foreach (Transform t in objFairyStates.transform)
            {
                if (!t.gameObject.activeSelf)
                {
                    t.gameObject.SetActive(true);
                    t.GetComponent<Image>().DOFade(1f, 0.05f);
                    break;
                }
                // The last frame is already active, so the pour is over.
                if (t.GetSiblingIndex() == objFairyStates.transform.childCount - 1)
                {
                    subStage = -1;
                    HideTips();
                    // The bottle turns upright and slides off left. Then water and bubbles start,
                    // and the foam fades in while the last frame and last water layer fade out.
                    Sequence seq = DOTween.Sequence();
                    seq.Append(btnFairy.GetComponent<RectTransform>().DORotate(new Vector3(0f, 0f, 0f), .5f));
                    seq.Append(btnFairy.GetComponent<RectTransform>().DOAnchorPosX(-2500f, .5f).SetEase(Ease.InBack).OnPlay(() =>
                    {
                        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemOut"));
                    }).OnComplete(() =>
                    {
                        btnFairy.gameObject.SetActive(false);
                        particleWater.Play();
                        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_CONT_SOUND, "Water"));
                        // A new bubble every 500 ms; it is tied to disposables, so it keeps going
                        // until the view is disabled.
                        Observable.RepeatSafe(Observable.Timer(TimeSpan.FromMilliseconds(500)))
                                .Subscribe(_ =>
                                {
                                    AnimateBubble();
                                })
                                .AddTo(disposables);
                        tweenDispenser = btnDispenserTip.GetComponent<RectTransform>().DOAnchorPosY(-400f, .25f)
                            .OnComplete(() =>
                            {
                                btnDispenserTip.GetComponent<RectTransform>().DOAnchorPosY(-470f, .25f);
                            }).SetLoops(-1, LoopType.Yoyo);
                    })).Append(imgBasinFoam.DOFade(1f, 2f))
                        .Join(imgBasinFoam.transform.GetChild(0).GetComponent<Image>().DOFade(1f, 2f))
                        .Join(t.GetComponent<Image>().DOFade(0f, 2f))
                        .Join(objWater.transform.GetChild(objWater.transform.childCount - 1).GetComponent<Image>().DOFade(0f, 2f).OnComplete(() =>
                    {
                        
                        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, "Water"));
                        particleWater.Stop();
                        tweenDispenser.Kill();
                        // The first plate arrives one second after the foam has fully faded in.
                        Invoke("ShowPlate", 1f);
                    })).AppendInterval(.5f);
                    
                    // As in WaterPouring, the stop takes effect at the next yield, so the break
                    // ends this last pass cleanly.
                    StopCoroutine("FairyPouring");
                    break;
                }
                t.GetComponent<Image>().DOFade(0f, 0.075f);
            }
        }
    }

    /// <summary>
    /// Each sparkle child loops forever: a random 1 to 2 s pause, then grow, rotate and fade in
    /// over 0.5 s, then shrink, rotate back and fade out.
    /// </summary>
    void ShowSparkling()
    {
        foreach (RectTransform rt in objSparkling.GetComponentInChildren<RectTransform>())
        {
            // The root's own RectTransform is skipped, so only the sparkle children are animated.
            if (rt != objSparkling.GetComponent<RectTransform>())
            {
                // The sparkle is first hidden and shrunk over 0.2 s, and its loop is built when
                // that ends.
                rt.GetComponent<Image>().DOColor(new Color(1f,1f,1f,0f), .2f);
                rt.DOScale(new Vector2(0f,0f), .2f).OnComplete(() =>
                {
                    Sequence seq = DOTween.Sequence();
                    // Scale, angle and pause are drawn once per sparkle, so each one repeats the
                    // same pattern.
                    float scale = Random.Range(.5f, 3f);
                    float rot = Random.Range(0f, 360f);
                    float wait = Random.Range(1f, 2f);
                    
                    seq.Append(rt.DOScale(new Vector2(scale,scale), .5f));
                    seq.Join(rt.DORotate(new Vector3(0f,0f,rot), .5f));
                    seq.Join(rt.GetComponent<Image>().DOColor(new Color(1f,1f,1f,1f), .5f));
                    seq.Append(rt.DOScale(new Vector2(0f,0f), .5f));
                    seq.Join(rt.DORotate(new Vector3(0f,0f,0f), .5f));
                    seq.Join(rt.GetComponent<Image>().DOColor(new Color(1f,1f,1f,0f), .5f));
                    seq.PrependInterval(wait);
                    seq.Play().SetLoops(-1);
                });
            }
        }
    }
    
    void ShowTips()
    {
        // No hint during an animation (subStage -1) or when this stage is not current.
        if (subStage == -1 || curStage != DishWashingStage.DishWashing)
        {
            return;
        }
        
        // Any running hint is killed first, so only one hand sequence exists.
        HideTips();
        isHelpTurnedOn = true;
        animSeqTip = DOTween.Sequence();
        Vector2 posFrom = Vector2.zero;
        Vector2 posTo = Vector2.zero;

        if (subStage == 0)
        {
            // The hand starts 100 units right of the dispenser. Its y is the dispenser's y with
            // the sign flipped, so a tip at y -470 gives a hand at y 470.
            posFrom = btnDispenserTip.GetComponent<RectTransform>().anchoredPosition + new Vector2(100, 0);
            posFrom.y =  -btnDispenserTip.GetComponent<RectTransform>().anchoredPosition.y;
            
            rtHand.gameObject.SetActive(true);
            rtHand.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            // The hand fades in, bobs up 100 units three times, fades out and waits 2 s, then the
            // loop repeats.
            animSeqTip.Append(rtHand.DOAnchorPos(posFrom, 0));
            animSeqTip.Append(rtHand.GetComponent<Image>().DOFade(1, .5f)).AppendInterval(.5f);
            animSeqTip.Append(rtHand.DOAnchorPos(posFrom + new Vector2(0, 100), .5f));
            animSeqTip.Append(rtHand.DOAnchorPos(posFrom, .5f));
            animSeqTip.Append(rtHand.DOAnchorPos(posFrom + new Vector2(0, 100), .5f));
            animSeqTip.Append(rtHand.DOAnchorPos(posFrom, .5f));
            animSeqTip.Append(rtHand.DOAnchorPos(posFrom + new Vector2(0, 100), .5f));
            animSeqTip.Append(rtHand.DOAnchorPos(posFrom, .5f)).AppendInterval(.5f);
            animSeqTip.Append(rtHand.GetComponent<Image>().DOFade(0, .5f)).AppendInterval(2);
            animSeqTip.Play().SetLoops(-1);
        }
        else if (subStage == 3)
        {
            // Same bobbing hint, placed beside the sponge for the scrubbing step.
            posFrom = btnSponge.GetComponent<RectTransform>().anchoredPosition + new Vector2(100, 0);

            rtHand.gameObject.SetActive(true);
            rtHand.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            animSeqTip.Append(rtHand.DOAnchorPos(posFrom, 0));
            animSeqTip.Append(rtHand.GetComponent<Image>().DOFade(1, .5f)).AppendInterval(.5f);
            animSeqTip.Append(rtHand.DOAnchorPos(posFrom + new Vector2(0, 100), .5f));
            animSeqTip.Append(rtHand.DOAnchorPos(posFrom, .5f));
            animSeqTip.Append(rtHand.DOAnchorPos(posFrom + new Vector2(0, 100), .5f));
            animSeqTip.Append(rtHand.DOAnchorPos(posFrom, .5f));
            animSeqTip.Append(rtHand.DOAnchorPos(posFrom + new Vector2(0, 100), .5f));
            animSeqTip.Append(rtHand.DOAnchorPos(posFrom, .5f)).AppendInterval(.5f);
            animSeqTip.Append(rtHand.GetComponent<Image>().DOFade(0, .5f)).AppendInterval(2);
            animSeqTip.Play().SetLoops(-1);
        }
        else
        {
            // For the drag steps the hand moves from the item to its target. Both points are
            // offset by (100, 100).
            if (subStage == 1)
            {
                posFrom = btnFairy.GetComponent<RectTransform>().anchoredPosition + new Vector2(100, 100);
                posTo = btnBasin.GetComponent<RectTransform>().anchoredPosition + new Vector2(100, 100);
            }
            else if (subStage == 2 || subStage == 4)
            {
                posFrom = btnPlate.GetComponent<RectTransform>().anchoredPosition + new Vector2(100, 100);
                posTo = btnBasin.GetComponent<RectTransform>().anchoredPosition + new Vector2(100, 100);
            }
            else if (subStage == 5)
            {
                posFrom = btnPlate.GetComponent<RectTransform>().anchoredPosition + new Vector2(100, 100);
                posTo = btnCleanPlate.GetComponent<RectTransform>().anchoredPosition + new Vector2(100, 100);
            }

            if (subStage != 0 && subStage != 3)
            {
                rtHand.gameObject.SetActive(true);
                rtHand.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                // The hand fades in at the start point, moves to the target in 1 s, fades out and
                // repeats.
                animSeqTip.Append(rtHand.DOAnchorPos(posFrom, 0));
                animSeqTip.Append(rtHand.GetComponent<Image>().DOFade(1, .5f)).AppendInterval(.5f);
                animSeqTip.Append(rtHand.DOAnchorPos(posTo, 1)).AppendInterval(.5f);
                animSeqTip.Append(rtHand.GetComponent<Image>().DOFade(0, .5f)).AppendInterval(.5f);
                animSeqTip.Play().SetLoops(-1);
            }
        }
    }
    
    void HideTips()
    {
        // Outside this stage nothing is hidden or killed, and the help flag is left as it is.
        if (curStage != DishWashingStage.DishWashing)
        {
            return;
        }
        isHelpTurnedOn = false;
        animSeqTip.Kill();
        rtHand.gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns the hint on if it is off and off if it is on, using the flag that ShowTips and
    /// HideTips keep up to date.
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
    /// Dirt alpha seen at the previous timer tick during scrubbing.
    /// </summary>
    private float lastTipCounterHelper;
    private bool isHelpTurnedOn;
    private Sequence animSeqTip;

    /// <summary>
    /// Called every 10 s. It does nothing while a hint is visible and hides it if a drag is in
    /// progress.
    /// </summary>
    private void IsTipRequired()
    {
        if (isHelpTurnedOn || isDragging)
        {
            if (isDragging)
            {
                HideTips();
            }
            return;
        }

        if (curStage == DishWashingStage.DishWashing)
        {
            // While scrubbing, a hint appears only if the dirt alpha has not changed since the
            // last tick. For example, 0.6 then 0.6 shows it, while 0.7 then 0.6 only records 0.6.
            if (subStage == 3)
            {
                if (lastTipCounterHelper == btnPlate.transform.Find("imgDirt").GetComponent<Image>().color.a)
                {
                    ShowTips();
                }
                else
                {
                    lastTipCounterHelper = btnPlate.transform.Find("imgDirt").GetComponent<Image>().color.a;
                }
            }
            else
            {
                ShowTips();
            }
        }
        
    }
}
