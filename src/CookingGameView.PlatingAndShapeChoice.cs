/*
 * Runs the shape part of the cookie game. ShapeNavigated turns a shape button press into
 * selectedShape, swaps the choice panel for the chosen shape and announces that ShapeChoosing is
 * finished. FinalPlacing later jumps each cooked cookie of that shape into its tray slot and
 * announces ShapeToPlate after the tenth. ItemShapeInFinalDecoration reuses selectedShape to show
 * the matching decoration shape. The methods share selectedShape, which picks an array or index in
 * each of them, and cookiesPlaced, which picks the slot. The animating and dragging flags decide
 * whether a hint hand appears. Stage ends go out through UniRx MessageBroker.Default, and
 * NavigateTo only stores target vectors for two menu states.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public partial class CookingGameView : MonoBehaviour {
    
    /// <summary>
    /// Places the cooked cookie of shape selectedShape into tray slot cookiesPlaced. Slots 6 to 9 reuse element 0 of the
    /// shape's array as the draggable cookie; slot 10 is the last and publishes ShapeToPlate
    /// instead of re-arming the cookie.
    /// </summary>
    IEnumerator FinalPlacing()
    {
        // Heart branch: cookedHeartShapes[0] is the cookie the player drags, and elements 1 to 5
        // are fixed copies already sitting in the tray slots. If selectedShape is outside 0 to 4,
        // none of the five shape branches runs and the coroutine ends without doing anything.
        if (selectedShape == 0)
        {
            // Cleared before the first yield, so currentGameObject is already null for the whole
            // jump animation, whichever slot is being filled.
            currentGameObject = null;
            // cookiesPlaced is only read here. Slot n reveals copy n−5; for example, 8 reveals
            // element 3 at (-880,-625). Any value below 6 or above 10 matches no case and leaves
            // only the null assignment above.
            if (cookiesPlaced == 6)
            {
                // The jump goes to the target with height 50, one bounce and 0.5 s duration.
                // WaitForKill suspends the coroutine until the tween finishes or is killed, so the
                // swap below waits for the landing. Slots 6 and 7 sit on the row y -400, and slots
                // 8 to 10 sit 225 lower at y -625.
                yield return cookedHeartShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-717, -400), 50, 1, 0.5f).WaitForKill();
                // The static copy is shown before the dragged cookie is hidden, in the same frame,
                // so the slot is never seen empty.
                cookedHeartShapes[1].gameObject.SetActive(true);
                cookedHeartShapes[0].gameObject.SetActive(false);
                // The 0.1 s pause keeps element 0 hidden while it moves back to (680,30), so the
                // player never sees the jump back.
                yield return new WaitForSeconds(0.1f);
                cookedHeartShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                animating = false;
                // Re-enabling the BoxCollider2D is what lets element 0 be dragged again for the
                // next slot; the slot 10 branch skips this, so no further drag is possible.
                cookedHeartShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                // animating was cleared just above, so only dragging decides whether the
                // tipHand[9] hint is shown.
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 7)
            {
                // Slot 7 lands 375 to the right of slot 6 on the same row.
                yield return cookedHeartShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-342, -400), 50, 1, 0.5f).WaitForKill();
                cookedHeartShapes[2].gameObject.SetActive(true);
                cookedHeartShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedHeartShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                animating = false;
                cookedHeartShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 8)
            {
                // Slot 8 starts the lower row at x -880, further left than slot 6.
                yield return cookedHeartShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-880, -625), 50, 1, 0.5f).WaitForKill();
                cookedHeartShapes[3].gameObject.SetActive(true);
                cookedHeartShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedHeartShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                animating = false;
                cookedHeartShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 9)
            {
                // Slot 9 lands at x -530 on the lower row, 350 right of slot 8.
                yield return cookedHeartShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-530, -625), 50, 1, 0.5f).WaitForKill();
                cookedHeartShapes[4].gameObject.SetActive(true);
                cookedHeartShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedHeartShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                animating = false;
                cookedHeartShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            else if (cookiesPlaced == 10)
            {
                // Slot 10 completes the lower row, whose x values -880, -530 and -180 are each 350
                // apart.
                yield return cookedHeartShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-180, -625), 50, 1, 0.5f).WaitForKill();
                // Element 5 is the last copy; after this, all five copies (1 to 5) are visible in
                // the tray.
                cookedHeartShapes[5].gameObject.SetActive(true);
                cookedHeartShapes[0].gameObject.SetActive(false);
                // Element 0 is left hidden, keeps its landing position and its collider, and no
                // hint hand is shown, because the stage is ending.
                animating = false;
                // The cookie stays on screen for one second before listeners react to the stage
                // end.
                yield return new WaitForSeconds(1f);
                // Signals through the shared broker that the ShapeToPlate stage has finished;
                // nothing in this method moves the game on directly.
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.ShapeToPlate));
                
            }
        }
        
        // Uses if rather than else-if, but selectedShape holds one value, so only one shape branch runs per
        // call.
        if (selectedShape == 1)
        {
            // The same currentGameObject reset as in the heart branch, done before the yields.
            currentGameObject = null;
            if (cookiesPlaced == 6)
            {
                // The Fir branch uses the heart layout, except that the rows sit at y -412 and
                // -637 and slot 7 is at x -343. Row spacing stays 225.
                yield return cookedFirShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-717, -412), 50, 1, 0.5f).WaitForKill();
                cookedFirShapes[1].gameObject.SetActive(true);
                cookedFirShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedFirShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                // Here the collider is enabled before animating is cleared; with no yield between
                // the two steps, the order makes no difference.
                cookedFirShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 7)
            {
                yield return cookedFirShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-343, -412), 50, 1, 0.5f).WaitForKill();
                cookedFirShapes[2].gameObject.SetActive(true);
                cookedFirShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedFirShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedFirShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 8)
            {
                yield return cookedFirShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-880, -637), 50, 1, 0.5f).WaitForKill();
                cookedFirShapes[3].gameObject.SetActive(true);
                cookedFirShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedFirShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedFirShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 9)
            {
                yield return cookedFirShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-530, -637), 50, 1, 0.5f).WaitForKill();
                cookedFirShapes[4].gameObject.SetActive(true);
                cookedFirShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedFirShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedFirShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            else if (cookiesPlaced == 10)
            {
                // Final Fir slot: element 5 is revealed and the ShapeToPlate event follows after
                // one second, as in the heart branch.
                yield return cookedFirShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-180, -637), 50, 1, 0.5f).WaitForKill();
                cookedFirShapes[5].gameObject.SetActive(true);
                cookedFirShapes[0].gameObject.SetActive(false);
                animating = false;
                yield return new WaitForSeconds(1f);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.ShapeToPlate));
                
            }
        }
        
        // Bell (selectedShape 2) uses exactly the Fir coordinates for all five slots.
        if (selectedShape == 2)
        {
            currentGameObject = null;
            if (cookiesPlaced == 6)
            {
                // The Bell rows are at y -412 and -637, with x values -717 and -343 on the upper
                // row.
                yield return cookedBellShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-717, -412), 50, 1, 0.5f).WaitForKill();
                cookedBellShapes[1].gameObject.SetActive(true);
                cookedBellShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedBellShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedBellShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 7)
            {
                yield return cookedBellShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-343, -412), 50, 1, 0.5f).WaitForKill();
                cookedBellShapes[2].gameObject.SetActive(true);
                cookedBellShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedBellShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedBellShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 8)
            {
                yield return cookedBellShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-880, -637), 50, 1, 0.5f).WaitForKill();
                cookedBellShapes[3].gameObject.SetActive(true);
                cookedBellShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedBellShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedBellShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 9)
            {
                yield return cookedBellShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-530, -637), 50, 1, 0.5f).WaitForKill();
                cookedBellShapes[4].gameObject.SetActive(true);
                cookedBellShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedBellShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedBellShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            else if (cookiesPlaced == 10)
            {
                // Last Bell slot: element 0 is not reset, so it stays hidden at (-180,-637).
                yield return cookedBellShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-180, -637), 50, 1, 0.5f).WaitForKill();
                cookedBellShapes[5].gameObject.SetActive(true);
                cookedBellShapes[0].gameObject.SetActive(false);
                animating = false;
                yield return new WaitForSeconds(1f);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.ShapeToPlate));
                
            }
        }
        
        // selectedShape 3 is set by the DuckButton, yet this branch drives cookedSquirrelShapes.
        // Its rows are at y -387 and -612, 13 units above the Fir rows.
        if (selectedShape == 3)
        {
            currentGameObject = null;
            if (cookiesPlaced == 6)
            {
                // The Squirrel upper row keeps the same x values as the Fir and Bell branches:
                // -717 for slot 6 and -343 for slot 7.
                yield return cookedSquirrelShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-717, -387), 50, 1, 0.5f).WaitForKill();
                cookedSquirrelShapes[1].gameObject.SetActive(true);
                cookedSquirrelShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedSquirrelShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedSquirrelShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 7)
            {
                yield return cookedSquirrelShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-343, -387), 50, 1, 0.5f).WaitForKill();
                cookedSquirrelShapes[2].gameObject.SetActive(true);
                cookedSquirrelShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedSquirrelShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedSquirrelShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 8)
            {
                yield return cookedSquirrelShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-880, -612), 50, 1, 0.5f).WaitForKill();
                cookedSquirrelShapes[3].gameObject.SetActive(true);
                cookedSquirrelShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedSquirrelShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedSquirrelShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 9)
            {
                yield return cookedSquirrelShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-530, -612), 50, 1, 0.5f).WaitForKill();
                cookedSquirrelShapes[4].gameObject.SetActive(true);
                cookedSquirrelShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedSquirrelShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedSquirrelShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            else if (cookiesPlaced == 10)
            {
                // Last Squirrel slot lands at (-180,-612) and leads to the same stage-end publish.
                yield return cookedSquirrelShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-180, -612), 50, 1, 0.5f).WaitForKill();
                cookedSquirrelShapes[5].gameObject.SetActive(true);
                cookedSquirrelShapes[0].gameObject.SetActive(false);
                animating = false;
                yield return new WaitForSeconds(1f);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.ShapeToPlate));
                
            }
        }
        
        // Fish (selectedShape 4) reuses the Fir and Bell coordinates: y -412 and -637.
        if (selectedShape == 4)
        {
            currentGameObject = null;
            if (cookiesPlaced == 6)
            {
                // The same jump, swap, reset and re-arm sequence as the other shapes, using
                // cookedFishShapes.
                yield return cookedFishShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-717, -412), 50, 1, 0.5f).WaitForKill();
                cookedFishShapes[1].gameObject.SetActive(true);
                cookedFishShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedFishShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedFishShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 7)
            {
                yield return cookedFishShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-343, -412), 50, 1, 0.5f).WaitForKill();
                cookedFishShapes[2].gameObject.SetActive(true);
                cookedFishShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedFishShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedFishShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 8)
            {
                yield return cookedFishShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-880, -637), 50, 1, 0.5f).WaitForKill();
                cookedFishShapes[3].gameObject.SetActive(true);
                cookedFishShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedFishShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedFishShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            
            else if (cookiesPlaced == 9)
            {
                yield return cookedFishShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-530, -637), 50, 1, 0.5f).WaitForKill();
                cookedFishShapes[4].gameObject.SetActive(true);
                cookedFishShapes[0].gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                cookedFishShapes[0].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(680, 30);
                cookedFishShapes[0].GetComponent<BoxCollider2D>().enabled = true;
                animating = false;
                if (!animating && !dragging)
                {
                    tipHand[9].SetActive(true);
                }
            }
            else if (cookiesPlaced == 10)
            {
                // The last Fish slot fills (-180,-637), and then the ShapeToPlate event follows.
                yield return cookedFishShapes[0].transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-180, -637), 50, 1, 0.5f).WaitForKill();
                cookedFishShapes[5].gameObject.SetActive(true);
                cookedFishShapes[0].gameObject.SetActive(false);
                animating = false;
                yield return new WaitForSeconds(1f);
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.ShapeToPlate));
                
            }
        }
    }

    /// <summary>
    /// Shows the decoration-stage shape matching selectedShape; any selectedShape outside 0 to 4 shows nothing.
    /// </summary>
    void ItemShapeInFinalDecoration()
    {
        // For values 0 to 4 this chain is the same as itemShape[selectedShape].SetActive(true). It
        // hides nothing, so any itemShape entry already active stays active.
        if (selectedShape == 0)
        {
            // itemShape indices follow the same selectedShape numbering that ShapeNavigated sets.
            itemShape[0].SetActive(true);
        }
        else if (selectedShape == 1)
        {
            itemShape[1].SetActive(true);
        }
        else if (selectedShape == 2)
        {
            itemShape[2].SetActive(true);
        }
        else if (selectedShape == 3)
        {
            itemShape[3].SetActive(true);
        }
        else if (selectedShape == 4)
        {
            itemShape[4].SetActive(true);
        }
    }

    /// <summary>
    /// Handles the shape button press: fixes selectedShape from the button's GameObject name, slides the panel
    /// away, then brings in the chosen shape.
    /// </summary>
    IEnumerator ShapeNavigated(Button sb)
    {
        // Set before any yield, so code that checks shapeChosen sees the choice as made in the
        // same frame as the press.
        shapeChosen = true;
        // Held true for the 0.5 s panel slide, so hint checks that require !animating stay false
        // during it.
        animating = true;
        // The arrow and other tips are hidden at the moment of the press, before any animation
        // starts.
        tipArrow.SetActive(false);
        HideTips();
        MusicManager.Instance.PlaySound("Voice_klass");
        // The slide is not awaited here; the WaitForSeconds(0.5f) further down matches its 0.5 s
        // duration.
        shapePanel.transform.GetComponent<RectTransform>().DOAnchorPosX(-1700f, 0.5f).SetEase(Ease.OutBack, 0.8f, 1f);
        // Only the pressed button is hidden; the panel itself is deactivated after the slide
        // finishes. A hidden item gets no end of drag, so its hold ends here.
        sb.gameObject.SetActive(false);
        CookingScrollDrag.itemHeld = false;
        // The mapping depends on exact GameObject names in the scene; renaming a button leaves selectedShape
        // unchanged and no shape object is shown. Butterfly maps to selectedShape 1 and Duck to selectedShape 3, the same
        // indices FinalPlacing uses for its Fir and Squirrel arrays.
        if (sb.gameObject.name == "HeartButton")
        {
            selectedShape = 0;
            // The chosen shape object is shown at once, while the panel is still sliding away.
            shapeObjects[selectedShape].gameObject.SetActive(true);
        }
        else if (sb.gameObject.name == "ButterflyButton")
        {
            selectedShape = 1;
            shapeObjects[selectedShape].gameObject.SetActive(true);
        }
        else if (sb.gameObject.name == "BellButton")
        {
            selectedShape = 2;
            shapeObjects[selectedShape].gameObject.SetActive(true);
        }
        else if (sb.gameObject.name == "DuckButton")
        {
            selectedShape = 3;
            shapeObjects[selectedShape].gameObject.SetActive(true);
        }
        else if (sb.gameObject.name == "FishButton")
        {
            selectedShape = 4;
            shapeObjects[selectedShape].gameObject.SetActive(true);
        }

        // Waits out the 0.5 s panel slide started above.
        yield return new WaitForSeconds(0.5f);
        // Cleared before the shape slides in, so the 0.5 s slide-in of shapeGameObject runs with
        // animating false.
        animating = false;
        
        // The panel is deactivated only after it has left the screen, so the slide stays visible
        // until it ends.
        shapePanel.SetActive(false);
        shapeGameObject.SetActive(true);
        // The slide-in is not awaited, and the 3 s wait below starts at the same moment as it.
        shapeGameObject.transform.GetComponent<RectTransform>().DOAnchorPosX(-700f, 0.5f).SetEase(Ease.OutBack, 0.8f, 1f);
        // The hint and the stage event both come 3.5 s after the press in total.
        yield return new WaitForSeconds(3f);
        // Other code can change animating or dragging during the 3 s wait, so they are checked
        // fresh here.
        if (!animating && !dragging)
        {
            tipHand[7].SetActive(true);
        }
        // Published even when no button name matched and selectedShape kept its old value.
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.ShapeChoosing));
    }

    
/// <summary>
/// Only stores targets; code that reads desiredPosition and desPos does the movement. desPos is
/// always 1200 to the right of desiredPosition: case 1 gives (-2400,0) and (-1200,0), and any other
/// index gives (0,0) and (1200,0).
/// </summary>
public void NavigateTo(int menuIndex)
    {
        switch (menuIndex)
        {
            // Listing default first does not change matching; 0, negative numbers and any index
            // other than 1 all land here.
            default:
                desiredPosition = Vector2.zero;
                desPos = Vector2.right *1200f;
                break;
            case 1:
                desiredPosition = Vector2.left * 2400f;
                desPos = Vector2.right * -1200f;
                break;
        }
    }
}
