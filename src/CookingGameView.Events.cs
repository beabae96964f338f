/*
 * Wires the cooking view's buttons, draggable items and drop zones to a few shared handlers, each
 * keyed by a Unity instance ID, and starts the work of each cooking step. OnEnable puts every
 * subscription into one CompositeDisposable, and OnDisable disposes it, so the handlers live only
 * while the component is enabled. Clicks, drags and pointer entries pass the source's instance ID
 * to OnClick, OnBeginDrag, OnDrag, OnEndDrag or OnPointerEnter. Trigger events on the plate, pan,
 * board and fifth dough frame turn the entering object's tag into one specific collider for
 * OnTriggerEnter2D. currentStage decides what ShowStage starts and which hint the help button
 * shows, and finished stages are announced on MessageBroker.Default as EVENT_STAGE_FINISHED.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;

public partial class CookingGameView : MonoBehaviour
{
    private void OnEnable()
    {
        // Each enable resets the step to Ingredients but starts nothing; stage work begins only
        // when ShowStage runs.
        NavigateTo(CookingStage.Ingredients);


        // A new CompositeDisposable is made on every enable because OnDisable disposed the
        // previous one, and every subscription below is added to it.
        disposables = new CompositeDisposable();
        // Every button routes to the single OnClick handler with its own instance ID, and OnClick
        // compares that ID against each known button to pick the action.
        homeButton.OnClickAsObservable().Subscribe(_ => OnClick(homeButton.GetInstanceID())).AddTo(disposables);
        doneButton.OnClickAsObservable().Subscribe(_ => OnClick(doneButton.GetInstanceID())).AddTo(disposables);
        helpButton.OnClickAsObservable().Subscribe(_ => OnClick(helpButton.GetInstanceID())).AddTo(disposables);
        decorationDoneButton.OnClickAsObservable().Subscribe(_ => OnClick(decorationDoneButton.GetInstanceID())).AddTo(disposables);
        brushButton.OnClickAsObservable().Subscribe(_ => OnClick(brushButton.GetInstanceID())).AddTo(disposables);

        // Since C# 5 each foreach iteration has its own sb, so each lambda reports the ID of its
        // own button rather than the last one in the array.
        foreach (Button sb in shapeButtons)
        {
            sb.OnClickAsObservable().Subscribe(_ => OnClick(sb.GetInstanceID())).AddTo(disposables);
        }
        foreach (Button cb in brushColorButtons)
        {
            cb.OnClickAsObservable().Subscribe(_ => OnClick(cb.GetInstanceID())).AddTo(disposables);
        }

        // Each draggable item sends begin, drag and end events to shared handlers and is
        // identified there only by its instance ID.
        flour.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(flour.GetInstanceID())).AddTo(disposables);
        flour.OnDragAsObservable().Subscribe(_ => OnDrag(flour.GetInstanceID())).AddTo(disposables);
        flour.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(flour.GetInstanceID())).AddTo(disposables);
        sugar.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(sugar.GetInstanceID())).AddTo(disposables);
        sugar.OnDragAsObservable().Subscribe(_ => OnDrag(sugar.GetInstanceID())).AddTo(disposables);
        sugar.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(sugar.GetInstanceID())).AddTo(disposables);
        egg.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(egg.GetInstanceID())).AddTo(disposables);
        egg.OnDragAsObservable().Subscribe(_ => OnDrag(egg.GetInstanceID())).AddTo(disposables);
        egg.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(egg.GetInstanceID())).AddTo(disposables);
        kettle.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(kettle.GetInstanceID())).AddTo(disposables);
        kettle.OnDragAsObservable().Subscribe(_ => OnDrag(kettle.GetInstanceID())).AddTo(disposables);
        kettle.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(kettle.GetInstanceID())).AddTo(disposables);
        whisk.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(whisk.GetInstanceID())).AddTo(disposables);
        whisk.OnDragAsObservable().Subscribe(_ => OnDrag(whisk.GetInstanceID())).AddTo(disposables);
        whisk.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(whisk.GetInstanceID())).AddTo(disposables);
        dough.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(dough.GetInstanceID())).AddTo(disposables);
        dough.OnDragAsObservable().Subscribe(_ => OnDrag(dough.GetInstanceID())).AddTo(disposables);
        dough.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(dough.GetInstanceID())).AddTo(disposables);
        pin.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(pin.GetInstanceID())).AddTo(disposables);
        pin.OnDragAsObservable().Subscribe(_ => OnDrag(pin.GetInstanceID())).AddTo(disposables);
        pin.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(pin.GetInstanceID())).AddTo(disposables);
        cookieTouch.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(cookieTouch.GetInstanceID())).AddTo(disposables);
        cookieTouch.OnDragAsObservable().Subscribe(_ => OnDrag(cookieTouch.GetInstanceID())).AddTo(disposables);
        cookieTouch.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(cookieTouch.GetInstanceID())).AddTo(disposables);

        // shapeObjects are Buttons used here as draggables, and their IDs go to the same three
        // drag handlers.
        foreach (Button b in shapeObjects)
        {
            b.OnBeginDragAsObservable().Subscribe(_ => OnBeginDrag(b.GetInstanceID())).AddTo(disposables);
            b.OnDragAsObservable().Subscribe(_ => OnDrag(b.GetInstanceID())).AddTo(disposables);
            b.OnEndDragAsObservable().Subscribe(_ => OnEndDrag(b.GetInstanceID())).AddTo(disposables);
        }

        // Trigger event
        plate.OnTriggerEnter2DAsObservable().Subscribe(data =>
        {
            // The plate forwards the collider of the first cooked shape of the matching kind, not
            // the entering object's own collider. Tags other than these five are ignored, and each
            // cooked array needs at least one element that has a BoxCollider2D.
            if (data.gameObject.tag == "CookedHeart")
            {
                OnTriggerEnter2D(cookedHeartShapes[0].GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "CookedFir")
            {
                OnTriggerEnter2D(cookedFirShapes[0].GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "CookedBell")
            {
                OnTriggerEnter2D(cookedBellShapes[0].GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "CookedSquirrel")
            {
                OnTriggerEnter2D(cookedSquirrelShapes[0].GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "CookedFish")
            {
                OnTriggerEnter2D(cookedFishShapes[0].GetComponent<BoxCollider2D>());
            }
        }).AddTo(disposables);

        // Entry over the pan is matched against the object the event data reports as selected.
        // When that object is one of the raw shape buttons, its ID goes to OnPointerEnter;
        // otherwise nothing happens.
        panOnGas.OnPointerEnterAsObservable().Subscribe(data =>
        {
            foreach (Button sb in heartShapes)
            {
                if (data.selectedObject == sb.gameObject)
                {
                    OnPointerEnter(sb.GetInstanceID());
                }
            }
            foreach (Button sb in firShapes)
            {
                if (data.selectedObject == sb.gameObject)
                {
                    OnPointerEnter(sb.GetInstanceID());
                }
            }
            foreach (Button sb in bellShapes)
            {
                if (data.selectedObject == sb.gameObject)
                {
                    OnPointerEnter(sb.GetInstanceID());
                }
            }
            foreach (Button sb in squirrelShapes)
            {
                if (data.selectedObject == sb.gameObject)
                {
                    OnPointerEnter(sb.GetInstanceID());
                }
            }
            foreach (Button sb in fishShapes)
            {
                if (data.selectedObject == sb.gameObject)
                {
                    OnPointerEnter(sb.GetInstanceID());
                }
            }
        }).AddTo(disposables);

        // Only the fifth dough frame (index 4) detects cutters. The tag order maps to shapeObjects
        // indices, so a "Bell" cutter forwards shapeObjects[2]'s collider, and shapeObjects needs
        // at least five entries in this order.
        doughFrames[4].OnTriggerEnter2DAsObservable().Subscribe(data =>
        {
            if (data.gameObject.tag == "Heart")
            {
                OnTriggerEnter2D(shapeObjects[0].GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Fir")
            {
                OnTriggerEnter2D(shapeObjects[1].GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Bell")
            {
                OnTriggerEnter2D(shapeObjects[2].GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Squirrel")
            {
                OnTriggerEnter2D(shapeObjects[3].GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Fish")
            {
                OnTriggerEnter2D(shapeObjects[4].GetComponent<BoxCollider2D>());
            }
        }).AddTo(disposables);

        // The dough is forwarded as its CircleCollider2D and the pin as its BoxCollider2D, so
        // those exact collider types must be on them.
        woodenBoard.OnTriggerEnter2DAsObservable().Subscribe(data =>
        {
            if (data.gameObject.tag == "Dough")
            {
                OnTriggerEnter2D(dough.GetComponent<CircleCollider2D>());
            }
            else if (data.gameObject.tag == "Pin")
            {
                OnTriggerEnter2D(pin.GetComponent<BoxCollider2D>());
            }
        }).AddTo(disposables);

        pan.OnTriggerEnter2DAsObservable().Subscribe(data =>
        {
            if (data.gameObject.tag == "Flour")
            {
                OnTriggerEnter2D(flour.GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Sugar")
            {
                // A "Sugar" tag forwards sugarCube's collider, not the collider of the dragged
                // sugar button.
                OnTriggerEnter2D(sugarCube.GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Egg")
            {
                OnTriggerEnter2D(egg.GetComponent<CapsuleCollider2D>());
            }
            else if (data.gameObject.tag == "Kettle")
            {
                OnTriggerEnter2D(kettle.GetComponent<BoxCollider2D>());
            }
            else if (data.gameObject.tag == "Whisk")
            {
                OnTriggerEnter2D(whisk.GetComponent<PolygonCollider2D>());
            }
        }).AddTo(disposables);

        // A decorated cookie reported as selected when the pointer enters this trigger passes its
        // ID to OnPointerEnter, in the same way as the pan check.
        MarieEatingTrigger.OnPointerEnterAsObservable().Subscribe(data =>
        {
            foreach (Button sb in decoratedCookies)
            {
                if (data.selectedObject == sb.gameObject)
                {
                    OnPointerEnter(sb.GetInstanceID());
                }
            }
        }).AddTo(disposables);

        // The board matches shape buttons the same way and passes the matched button's ID to
        // OnPointerEnter.
        woodenBoard.OnPointerEnterAsObservable().Subscribe(data =>
        {
            foreach (Button sb in shapeButtons)
            {
                if (data.selectedObject == sb.gameObject)
                {
                    OnPointerEnter(sb.GetInstanceID());
                }
            }
        }).AddTo(disposables);

        // Glazes subscribe to drag only, so OnDrag receives their IDs without any begin or end
        // call before or after.
        heartGlaze.OnDragAsObservable().Subscribe(_ => OnDrag(heartGlaze.GetInstanceID())).AddTo(disposables);
        butterflyGlaze.OnDragAsObservable().Subscribe(_ => OnDrag(butterflyGlaze.GetInstanceID())).AddTo(disposables);
        bellGlaze.OnDragAsObservable().Subscribe(_ => OnDrag(bellGlaze.GetInstanceID())).AddTo(disposables);
        duckGlaze.OnDragAsObservable().Subscribe(_ => OnDrag(duckGlaze.GetInstanceID())).AddTo(disposables);
        fishGlaze.OnDragAsObservable().Subscribe(_ => OnDrag(fishGlaze.GetInstanceID())).AddTo(disposables);
    }

    private void OnDisable()
    {
        // Disposing ends every subscription made in OnEnable, so enabling the component again does
        // not leave duplicate handlers.
        disposables.Dispose();
    }

    /// <summary>
    /// Only stores the stage; CallShowStage must follow for anything to start.
    /// </summary>
    public void SetCurrentStage(CookingStage stage) { currentStage = stage; }

    public void SetPrevStage(CookingStage stage) { prevStage = stage; }

    /// <summary>
    /// ShowStage reads currentStage, so SetCurrentStage or NavigateTo must come before this call.
    /// </summary>
    public void CallShowStage()
    {
        if (currentStage == CookingStage.Ingredients)
        {
            ShowStage();
        }
        else
        {
            ShowStage();
        }
    }

    /// <summary>
    /// HideStage reads neither stage and has an empty body, so this call has no effect.
    /// </summary>
    public void CallHideStage()
    {
        if (prevStage == CookingStage.Ingredients)
        {
            HideStage();
        }
        else
        {
            HideStage();
        }
    }

    /// <summary>
    /// Sets the step the view stands at; the stage messages move it on from there.
    /// </summary>
    public void NavigateTo(CookingStage stage)
    {
        // Nothing is shown or published here; ShowStage must run to start the new step.
        currentStage = stage;
    }

    /// <summary>
    /// Starts what each stage brings in. Stages with no entry here begin with the end of the one
    /// before them.
    /// </summary>
    private void ShowStage()
    {
        // Mixing, Dough, Shaping and ShapeToPlate have no case, so ShowStage does nothing for
        // them.
        switch (currentStage)
        {
            case CookingStage.MarieAppearance:
                // Marie has no entrance in this level, so her stage ends as it begins.
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.MarieAppearance));
                break;
            case CookingStage.Ingredients:
                // Coroutines started here stop if this object is deactivated, which OnDisable does
                // not restart.
                StartCoroutine(InStart());
                break;
            case CookingStage.ShapeChoosing:
                UpAndDownButtonTurned();
                break;
            case CookingStage.ShapeToPan:
                StartCoroutine(WoodenBoardAndCookies());
                break;
            case CookingStage.ShapeCooking:
                StartCoroutine(CookiesOnGas());
                break;
            case CookingStage.Decorating:
                // ItemShapeInFinalDecoration runs synchronously, before the panel coroutine
                // starts.
                ItemShapeInFinalDecoration();
                StartCoroutine(DecorationPanelAppearance());
                break;
            case CookingStage.MarieEating:
                StartCoroutine(EndScene());
                break;
        }
    }

    /// <summary>
    /// Each stage's own coroutines put away what it showed, so no stage needs anything hidden here.
    /// </summary>
    private void HideStage()
    {
    }

    /// <summary>
    /// Ends the Ingredients stage once the fourth ingredient is in the pan.
    /// </summary>
    private void CheckIngredients()
    {
        // Returns at the first ingredient that is still inactive. When all are active, or the
        // array is empty, the message is published, and each further call with all of them active
        // publishes it again.
        foreach (Button ingredient in ingredientsInPan)
        {
            if (!ingredient.gameObject.activeSelf)
            {
                return;
            }
        }
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.Ingredients));
    }

    private void HideTips()
    {
        // Deactivates every hint hand, whether or not the help button showed it.
        foreach (GameObject hand in tipHand)
        {
            hand.SetActive(false);
        }
    }

    /// <summary>
    /// Home and Done go to the menu, the decorations' Done ends decorating, help shows the current
    /// step's hint, the brush button picks the brush and a colour button its colour, and a free
    /// shape button chooses its shape as a drop on the board does.
    /// </summary>
    private void OnClick(int instanceID)
    {
        // Home and the general Done share one path: a click sound, then a load of the Menu scene,
        // both sent as broker messages.
        if (instanceID == homeButton.GetInstanceID() || instanceID == doneButton.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOAD_SCENE, "Menu"));
        }
        else if (instanceID == decorationDoneButton.GetInstanceID())
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
            // Hiding the button before publishing keeps a second click from finishing Decorating
            // twice.
            decorationDoneButton.gameObject.SetActive(false);
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.Decorating));
        }
        else if (instanceID == brushButton.GetInstanceID())
        {
            // Only sets the flag; the colour is picked separately through previewColor below.
            brushSelected = true;
        }
        else if (instanceID == helpButton.GetInstanceID() && !animating && !dragging)
        {
            // Help is ignored while animating or dragging. Stages without a case, such as
            // Decorating or ShapeCooking, show no hint, and tipHand needs at least 12 entries
            // because index 11 is used.
            switch (currentStage)
            {
                // Each check uses UnityEngine.Object's bool conversion, which is true while the
                // reference is assigned and not destroyed, so only the first ingredient that still
                // exists gets its hint.
                case CookingStage.Ingredients:
                    // The same order as the hints after a drop: flour, kettle, sugar, egg.
                    if (flour) { tipHand[0].SetActive(true); }
                    else if (kettle) { tipHand[1].SetActive(true); }
                    else if (sugar) { tipHand[2].SetActive(true); }
                    else if (egg) { tipHand[3].SetActive(true); }
                    break;
                case CookingStage.Mixing:
                    tipHand[4].SetActive(true);
                    break;
                case CookingStage.Dough:
                    // Hint 6 shows when the pin is active and hint 5 when it is not.
                    tipHand[pin.gameObject.activeSelf ? 6 : 5].SetActive(true);
                    break;
                case CookingStage.ShapeChoosing:
                    // Before a shape is chosen hint 10 shows; after that hint 7 shows, the same
                    // one as in the Shaping stage.
                    tipHand[shapeChosen ? 7 : 10].SetActive(true);
                    break;
                case CookingStage.Shaping:
                    tipHand[7].SetActive(true);
                    break;
                case CookingStage.ShapeToPan:
                    tipHand[8].SetActive(true);
                    break;
                case CookingStage.ShapeToPlate:
                    tipHand[9].SetActive(true);
                    break;
                case CookingStage.MarieEating:
                    tipHand[11].SetActive(true);
                    break;
            }
        }

        // This loop and the next run after the if/else chain for every click, but each matches
        // only its own buttons. Colour buttons and brushColor are paired by index, so the third
        // button sets previewColor to brushColor[2], and brushColor needs at least as many
        // entries.
        for (int i = 0; i < brushColorButtons.Length; i++)
        {
            if (instanceID == brushColorButtons[i].GetInstanceID())
            {
                previewColor = brushColor[i];
            }
        }

        // Choosing a shape requires the ShapeChoosing stage, no shape chosen yet and no animation
        // running.
        foreach (Button sb in shapeButtons)
        {
            if (instanceID == sb.GetInstanceID() && currentStage == CookingStage.ShapeChoosing && !shapeChosen && !animating)
            {
                // A shape still locked by an ad or the store is left to the decorations' store.
                if (sb.transform.Find("imgAd") != null && sb.transform.Find("imgAd").gameObject.activeSelf)
                {
                    // return leaves OnClick entirely, so the remaining shape buttons are not
                    // checked.
                    return;
                }
                if (sb.transform.Find("imgLock") != null && sb.transform.Find("imgLock").gameObject.activeSelf)
                {
                    return;
                }
                // ShapeNavigated receives the clicked button itself and runs as a coroutine on
                // this component.
                StartCoroutine(ShapeNavigated(sb));
            }
        }
    }
}
