/*
 * Runs the dish-placing stage: dishes slide in one at a time, the player drags each onto the
 * cupboard slot with the same GameObject name, and when every dish is placed a sparkle effect
 * plays and the stage is reported finished on the UniRx MessageBroker. Stage changes arrive
 * through SetCurrentStage or SetPrevStage followed by CallShowStage or CallHideStage. OnEnable
 * wires drag and pointer-enter streams into a CompositeDisposable that OnDisable disposes.
 * placed_dishes_num is the shared progress counter: it picks the next dish, decides when the stage
 * ends, and feeds a 10-second timer that shows a hand hint when no progress is made.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class DishPlacingView : MonoBehaviour
{
    public GameObject cnvDishPlacing;
    public GameObject objDishes;
    public GameObject objCupboard;
    public GameObject objSparkling;

    public ParticleSystem particleSmall;

    [Header("Tips")]
    public RectTransform rtHand;

    /// <summary>
    /// Set in OnBeginDrag and cleared by OnEndDrag or OnPointerEnter; a drop onto a slot is only
    /// accepted while it is non-null.
    /// </summary>
    private UnityEngine.UI.Button currentlyDragged;
    /// <summary>
    /// The last dish dropped onto a slot, which OnEndDrag skips so it is not sent back to startPos.
    /// </summary>
    private UnityEngine.UI.Button placedObject;

    private DishWashingStage curStage = DishWashingStage.None;
    private DishWashingStage prevStage = DishWashingStage.None;
    
    /// <summary>
    /// World position at the start of the current drag; one shared value, so only one dish is
    /// expected to be dragged at a time.
    /// </summary>
    private Vector3 startPos = Vector3.zero;
    private Vector3 targetPos = Vector3.zero;
    List<UnityEngine.UI.Button> dishes = new List<UnityEngine.UI.Button>();
    List<UnityEngine.UI.Button> shapes = new List<UnityEngine.UI.Button>();
    /// <summary>
    /// Resting anchored position of the first dish; every dish that ShowDish brings in lands here.
    /// </summary>
    private Vector2 posDish = Vector2.zero;

    private bool isDragging;
    private int placed_dishes_num;

    private Sequence animSeqTip;
    private bool isHelpTurnedOn;
    /// <summary>
    /// Value of placed_dishes_num at the previous timer tick, used by IsTipRequired to detect a
    /// tick with no progress.
    /// </summary>
    private int lastTipCounterHelper;

    private CompositeDisposable disposables;

    /// <summary>
    /// Relies on OnEnable, which Unity runs before Start, having filled dishes with at least one
    /// child of objDishes.
    /// </summary>
    private void Start()
    {
        posDish = dishes[0].GetComponent<RectTransform>().anchoredPosition; 
    }
    public void SetPrevStage(DishWashingStage stage)
    {
        this.prevStage = stage;
    }
    public void SetCurrentStage(DishWashingStage stage)
    {
        this.curStage = stage;
    }
    /// <summary>
    /// Invoke calls by method name, so renaming ShowDish or ShowTips stops them from running
    /// without a compile error.
    /// </summary>
    public void CallShowStage()
    {
        if (this.curStage == DishWashingStage.DishPlacing)
        {
            cnvDishPlacing.SetActive(true);
            Invoke("ShowDish", 1f); // небольшая пауза перед "выбрасыванием" тарелки
            Invoke("ShowTips", 1.5f);
        }
        else if (this.curStage == DishWashingStage.Congratulation)
        {

        }
        else
        {
            cnvDishPlacing.SetActive(false);
        }
    }
    /// <summary>
    /// Hides the canvas only when the previous stage was neither DishPlacing nor Congratulation.
    /// </summary>
    public void CallHideStage()
    {
        if (prevStage == DishWashingStage.DishPlacing)
        {
        }
        else if (prevStage == DishWashingStage.Congratulation)
        {

        }
        else
        {
            cnvDishPlacing.SetActive(false);
        }
    }

    private void OnEnable()
    {
        disposables = new CompositeDisposable();
        // повторять таймер с задержкой 10 секунд
        Observable.Repeat(Observable.Timer(TimeSpan.FromSeconds(10))).Subscribe(_ => IsTipRequired()).AddTo(disposables);
        // Cleared because OnEnable can run again after OnDisable, and entries would otherwise be
        // added twice.
        dishes.Clear();
        shapes.Clear();
        foreach (Transform child in objDishes.transform)
        {
            var dish = child.GetComponent<UnityEngine.UI.Button>();
            dishes.Add(dish);
            // The instance ID lets the shared handlers find which dish raised the event.
            dish.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(dish.GetInstanceID())).AddTo(disposables);
            dish.OnDragAsObservable().Subscribe(_ => OnDrag(dish.GetInstanceID())).AddTo(disposables);
            dish.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(dish.GetInstanceID())).AddTo(disposables);
        }

        foreach (Transform child in objCupboard.transform)
        {
            var shape = child.GetComponent<UnityEngine.UI.Button>();
            shapes.Add(shape);
            // A slot reacts only when the event's selectedObject has the slot's name, which is how
            // a dish is paired with its slot; ShowTips uses the same name rule.
            shape.OnPointerEnterAsObservable().Subscribe(
                (data => {
                    if (data.selectedObject != null && data.selectedObject.name == shape.gameObject.name)
                    {
                        OnPointerEnter(shape.GetInstanceID());
                        data.selectedObject = null;
                    }
                })
            ).AddTo(disposables);
        }
    }
    private void OnDisable()
    {
        disposables.Dispose();
    }
    /// <summary>
    /// Turning off blocksRaycasts lets pointer events reach the slots under the dragged dish, which
    /// OnPointerEnter depends on.
    /// </summary>
    private void OnBeginDrag(int instanceID)
    {
        HideTips();
        isDragging = true;
        foreach (var dish in dishes)
        {
            if (instanceID == dish.GetInstanceID())
            {
                currentlyDragged = dish;
                startPos = currentlyDragged.transform.position;
                currentlyDragged.GetComponent<CanvasGroup>().blocksRaycasts = false;
                return;
            }
        }
    }
    /// <summary>
    /// Follows the mouse through the main camera, placing the dish 100 units from it.
    /// </summary>
    private void OnDrag(int instanceID)
    {
        if (currentlyDragged == null)
        {
            return;
        }
        foreach (var dish in dishes)
        {
            if (instanceID == dish.GetInstanceID())
            {
                targetPos = Input.mousePosition;
                targetPos.z = 100f;
                currentlyDragged.transform.position = Camera.main.ScreenToWorldPoint(targetPos);
                return;
            }
        }
    }
    /// <summary>
    /// A dish not already placed tweens back to startPos over 0.5 s and takes raycasts again so it
    /// can be dragged once more.
    /// </summary>
    private void OnEndDrag(int instanceID)
    {
        currentlyDragged = null;

        isDragging = false;
        foreach (var dish in dishes)
        {
            if (instanceID == (dish.GetInstanceID()) && dish != placedObject)
            {
                dish.transform.DOMove(startPos, 0.5f).SetEase(Ease.InBack);
                dish.GetComponent<CanvasGroup>().blocksRaycasts = true;
                return;
            }
        }
    }

    /// <summary>
    /// Does nothing unless a dish is being dragged, so hovering a slot with an empty pointer places
    /// nothing.
    /// </summary>
    private void OnPointerEnter(int instanceID)
    {
        isDragging = false;
        foreach (var shape in shapes)
        {
            if (instanceID == (shape.GetInstanceID()) && (currentlyDragged != null))
            {
                placed_dishes_num++;
                placedObject = currentlyDragged;
                currentlyDragged = null;
                // The dish takes the slot's size and position over 0.5 s; the rest runs when the
                // move finishes.
                placedObject.GetComponent<RectTransform>().DOSizeDelta(shape.GetComponent<RectTransform>().sizeDelta, 0.5f);
                placedObject.transform.DOMove(shape.transform.position, 0.5f).OnComplete(delegate
                {
                    particleSmall.transform.position = shape.transform.position;
                    particleSmall.Play();
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
                    // Turning off the slot's raycast and enter trigger stops it taking a second
                    // dish; its first child becoming active marks it filled, which ShowTips
                    // checks.
                    shape.GetComponent<Image>().raycastTarget = false;
                    shape.GetComponent<ObservablePointerEnterTrigger>().enabled = false;
                    shape.transform.GetChild(0).gameObject.SetActive(true);
                    placedObject.gameObject.SetActive(false);
                    shape.GetComponent<Image>().DOFade(0, 1f);
                    // With three dishes, the third placement makes the count 3, equal to
                    // dishes.Count, and ends the stage; earlier placements bring in dishes[count]
                    // instead.
                    if (placed_dishes_num == dishes.Count)
                    {
                        ShowSparkling();
                        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "CleanSparkle"));
                        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, DishWashingStage.DishPlacing));
                    }
                    else
                    {
                        ShowDish();
                    }
                });
                return;
            }
        }
    }
    /// <summary>
    /// Dishes appear in child order, indexed by the number already placed; each starts at anchored
    /// x 2500 at posDish.y and slides to posDish.x over 0.5 s.
    /// </summary>
    private void ShowDish()
    {
        Button dish = dishes[placed_dishes_num];
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
        dish.GetComponent<RectTransform>().anchoredPosition = new Vector2(2500, posDish.y);
        dish.gameObject.SetActive(true);
        dish.GetComponent<RectTransform>().DOAnchorPosX(posDish.x, 0.5f).SetEase(Ease.InBack);
    }
    /// <summary>
    /// Each RectTransform under objSparkling other than its own is faded and shrunk to zero, then
    /// loops forever: wait 1 to 2 s, grow to a random scale of 0.5 to 3 while turning to a random
    /// angle and fading in, then shrink, turn back and fade out, 0.5 s each.
    /// </summary>
    private void ShowSparkling()
    {
        foreach (RectTransform rt in objSparkling.GetComponentInChildren<RectTransform>())
        {
            if (rt != objSparkling.GetComponent<RectTransform>())
            {
                rt.GetComponent<Image>().DOColor(new Color(1f,1f,1f,0f), 0.2f);
                rt.DOScale(new Vector2(0f, 0f), 0.2f).OnComplete(delegate
                {
                    Sequence mySeq = DOTween.Sequence();
                    float randomScale = UnityEngine.Random.Range(0.5f, 3f);
                    float randomRotate = UnityEngine.Random.Range(0f, 360f);
                    float randomDelay = UnityEngine.Random.Range(1f, 2f);
                    mySeq.Append(rt.DOScale(new Vector2(randomScale, randomScale), 0.5f));
                    mySeq.Join(rt.DORotate(new Vector3(0, 0, randomRotate), 0.5f));
                    mySeq.Join(rt.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 1f), 0.5f));
                    mySeq.Append(rt.DOScale(new Vector2(0f, 0f), 0.5f));
                    mySeq.Join(rt.DORotate(new Vector3(0, 0, 0), 0.5f));
                    mySeq.Join(rt.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 0f), 0.5f));
                    mySeq.PrependInterval(randomDelay);
                    mySeq.Play().SetLoops(-1);
                    mySeq.OnPlay(delegate
                    {
                        objSparkling.SetActive(true);
                    });
                });
            }
        }
    }

    /// <summary>
    /// Builds a looping hand hint from the first active dish to its unfilled slot: jump there, fade
    /// in 0.5 s, wait 0.5 s, move 1 s, wait 0.5 s, fade out 0.5 s, wait 0.5 s, a 3.5 s cycle.
    /// </summary>
    private void ShowTips()
    {
        if (curStage != DishWashingStage.DishPlacing)
        {
            return;
        }
        HideTips();
        isHelpTurnedOn = true;
        animSeqTip = DOTween.Sequence();
        var posFrom = Vector2.zero;
        var posTo = Vector2.zero;
        foreach (var dish in dishes)
        {
            if (dish.gameObject.activeSelf)
            {
                posFrom = dish.GetComponent<RectTransform>().anchoredPosition + new Vector2(100f, 100f);
                foreach (var shape in shapes)
                {
                    if (shape.gameObject.name == dish.gameObject.name)
                    {
                        if (shape.transform.GetChild(0).gameObject.activeSelf)
                        {
                            continue;
                        }
                        posTo = shape.GetComponent<RectTransform>().anchoredPosition + new Vector2(100f, 100f);
                        // On a 1920 by 1080 screen this is 1080 * 1920 / 1080 = 1920, to which the
                        // parent's and the slot's anchored x are added.
                        var width = 1080f * Screen.width / Screen.height;
                        posTo.x = width + shape.transform.parent.GetComponent<RectTransform>().anchoredPosition.x + shape.GetComponent<RectTransform>().anchoredPosition.x;
                        break;
                    }
                }
                animSeqTip.Append(rtHand.DOAnchorPos(posFrom, 0f));
                animSeqTip.Append(rtHand.GetComponent<Image>().DOFade(1f, 0.5f)).AppendInterval(0.5f);
                animSeqTip.Append(rtHand.DOAnchorPos(posTo, 1f)).AppendInterval(0.5f);
                animSeqTip.Append(rtHand.GetComponent<Image>().DOFade(0f, 0.5f)).AppendInterval(0.5f);
                animSeqTip.SetLoops(-1).Play();
                rtHand.gameObject.SetActive(true);
                // The hand starts fully transparent so the fade-in step is what makes it appear.
                rtHand.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
                break;
            }
        }
    }

    /// <summary>
    /// Does nothing outside the DishPlacing stage, so the hint survives stage changes only if
    /// hidden first.
    /// </summary>
    private void HideTips()
    {
        if (curStage != DishWashingStage.DishPlacing)
        {
            return;
        }
        isHelpTurnedOn = false;
        animSeqTip.Kill(false);
        rtHand.gameObject.SetActive(false);
    }

    /// <summary>
    /// Toggles the hint from a public call, using isHelpTurnedOn to choose between showing and
    /// hiding.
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
    /// A hint is shown only after a tick at which the count equals the previous tick's: placed
    /// going 1 then 2 just stores 2, and a next tick still at 2 shows the hint; any drag in
    /// progress hides it instead.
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
        if (curStage == DishWashingStage.DishPlacing)
        {
            if (lastTipCounterHelper == placed_dishes_num)
            {
                ShowTips();
            }
            else
            {
                lastTipCounterHelper = placed_dishes_num;
            }
        }

    }

}
