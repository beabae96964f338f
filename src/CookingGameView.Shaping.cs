/*
 * Runs the cookie-cutter step of the cooking game as Unity coroutines driven by DOTween. For each
 * cut, the chosen cutter lifts to a fixed point, shrinks and jumps onto a spot on the dough, then
 * springs back enlarged to startPos, after which collider and raycast input come back on. On the
 * final cut it also slides the shaping area away, fades the dough, publishes the stage-finished
 * message and wires drag handlers onto the cut-out cookie pieces. WoodenBoardAndCookies then
 * brings in the board for the next step. The code reads and writes the shared flags animating and
 * dragging, and also currentGameObject, cutCount and selectedShape.
 */
using System;
using System.Collections;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public partial class CookingGameView : MonoBehaviour
{
    /// <summary>
    /// Plays one cut of the cutter picked by selectedShape; cutCount is the cut count (1..5), and each value sends the
    /// shape to a different spot on the dough. Any cutCount outside 1..5 does nothing.
    /// </summary>
    private IEnumerator Shaping()
    {
        // The first cut differs from the others in two ways: it hides the pin, and it waits three
        // seconds before deciding on the hint.
        if (cutCount == 1)
        {
            // The pin is hidden only here. The branches for later cuts leave it as it is.
            pin.gameObject.SetActive(false);
            shapeObjects[selectedShape].GetComponent<BoxCollider2D>().enabled = false;
            // Every cut first moves to anchored (1200,500) over 0.2 s. WaitForKill suspends the
            // coroutine until that tween ends or is killed, so the lift always finishes before the
            // stamp starts.
            yield return shapeObjects[selectedShape].transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(1200,500), 0.2f).WaitForKill();
		
            // This shrink is not awaited. It runs alongside the 0.2 s move below, so both finish
            // together.
            shapeObjects[selectedShape].transform.DOScale(new Vector3(0.9f, 0.9f, 1f), 0.2f);
		
            // (1075,75) is the stamp spot for cut 1. Cuts 2 to 5 use (960,-75), (1330,75),
            // (1205,-85) and (1450,-80).
            Tween move = shapeObjects[selectedShape].transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(1075,75), 0.2f);

            MusicManager.Instance.PlaySound("food_jump");
            yield return move.WaitForKill();

            // DOMove works in world space with startPos, unlike the anchored moves above. OutBack
            // with overshoot 0.8 makes the cutter pass its rest point slightly before settling.
            shapeObjects[selectedShape].transform.DOMove(startPos, 0.5f).SetEase(Ease.OutBack, 0.8f, 1f);
		
            shapeObjects[selectedShape].transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.5f);

            // This fixed 0.5 s wait matches the duration of the return and scale tweens, so input
            // comes back just as they end.
            yield return new WaitForSeconds(0.5f);

            shapeObjects[selectedShape].GetComponent<BoxCollider2D>().enabled = true;
            shapeObjects[selectedShape].GetComponent<Image>().raycastTarget = true;
            // Clearing animating here is what lets the hint check below pass, unless something
            // sets animating or dragging again during the wait.
            animating = false;

            currentGameObject = null;
            // Only cut 1 has this delay. In cuts 2 to 4 the check runs straight after animating is
            // cleared, so there the hint depends on dragging alone.
            yield return new WaitForSeconds(3);
		
            // The hint shows only if nothing else started during the wait; the cutCount < 5 check is
            // always true inside this branch.
            if (!animating & !dragging & cutCount < 5)
            { 
                tipHand[7].SetActive(true);
            }
        }
        else if (cutCount == 2)
        {
            shapeObjects[selectedShape].GetComponent<BoxCollider2D>().enabled = false;
            yield return shapeObjects[selectedShape].transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(1200,500), 0.2f).WaitForKill();
		
            shapeObjects[selectedShape].transform.DOScale(new Vector3(0.9f, 0.9f, 1f), 0.2f);
            shapeObjects[selectedShape].transform.DOLocalRotate(new Vector3(0f, 0f, -35f), 0.2f);
		
            Tween move = shapeObjects[selectedShape].transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(960,-75), 0.2f);

            MusicManager.Instance.PlaySound("food_jump");
            yield return move.WaitForKill();

            shapeObjects[selectedShape].transform.DOMove(startPos, 0.5f).SetEase(Ease.OutBack, 0.8f, 1f);
		
            shapeObjects[selectedShape].transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.2f);
		
            shapeObjects[selectedShape].transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.5f);

            yield return new WaitForSeconds(0.5f);

            shapeObjects[selectedShape].GetComponent<BoxCollider2D>().enabled = true;
            shapeObjects[selectedShape].GetComponent<Image>().raycastTarget = true;
            animating = false;

            currentGameObject = null;
            
            // No wait comes before this check, and animating was just set false, so only dragging
            // can block the hint.
            if (!animating & !dragging & cutCount < 5)
            { 
                tipHand[7].SetActive(true);
            }
        }
        else if (cutCount == 3)
        {
            shapeObjects[selectedShape].GetComponent<BoxCollider2D>().enabled = false;
            yield return shapeObjects[selectedShape].transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(1200,500), 0.2f).WaitForKill();
		
            shapeObjects[selectedShape].transform.DOScale(new Vector3(0.9f, 0.9f, 1f), 0.2f);
		
            Tween move = shapeObjects[selectedShape].transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(1330,75), 0.2f);

            MusicManager.Instance.PlaySound("food_jump");
            yield return move.WaitForKill();

            shapeObjects[selectedShape].transform.DOMove(startPos, 0.5f).SetEase(Ease.OutBack, 0.8f, 1f);
		
            shapeObjects[selectedShape].transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.5f);

            yield return new WaitForSeconds(0.5f);

            shapeObjects[selectedShape].GetComponent<BoxCollider2D>().enabled = true;
            shapeObjects[selectedShape].GetComponent<Image>().raycastTarget = true;
            animating = false;

            currentGameObject = null;
            
            if (!animating & !dragging & cutCount < 5)
            { 
                tipHand[7].SetActive(true);
            }
        }
        else if (cutCount == 4)
        {
            shapeObjects[selectedShape].GetComponent<BoxCollider2D>().enabled = false;
            yield return shapeObjects[selectedShape].transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(1200,500), 0.2f).WaitForKill();
		
            shapeObjects[selectedShape].transform.DOScale(new Vector3(0.9f, 0.9f, 1f), 0.2f);
		
            Tween move = shapeObjects[selectedShape].transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(1205,-85), 0.2f);

            MusicManager.Instance.PlaySound("food_jump");
            yield return move.WaitForKill();

            shapeObjects[selectedShape].transform.DOMove(startPos, 0.5f).SetEase(Ease.OutBack, 0.8f, 1f);
		
            shapeObjects[selectedShape].transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.5f);

            yield return new WaitForSeconds(0.5f);

            shapeObjects[selectedShape].GetComponent<BoxCollider2D>().enabled = true;
            shapeObjects[selectedShape].GetComponent<Image>().raycastTarget = true;
            animating = false;

            currentGameObject = null;
		
            if (!animating & !dragging & cutCount < 5)
            { 
                tipHand[7].SetActive(true);
            }
        }
        else if (cutCount == 5)
        {
			
            // The last cut repeats the stamp motion, then tears down the shaping stage instead of
            // showing a hint.
            shapeObjects[selectedShape].GetComponent<BoxCollider2D>().enabled = false;
            yield return shapeObjects[selectedShape].transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(1200,500), 0.2f).WaitForKill();
		
            shapeObjects[selectedShape].transform.DOScale(new Vector3(0.9f, 0.9f, 1f), 0.2f);
            shapeObjects[selectedShape].transform.DOLocalRotate(new Vector3(0f, 0f, 35f), 0.2f);
		
            Tween move = shapeObjects[selectedShape].transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(1450,-80), 0.2f);

            MusicManager.Instance.PlaySound("food_jump");
            yield return move.WaitForKill();

            shapeObjects[selectedShape].transform.DOMove(startPos, 0.5f).SetEase(Ease.OutBack, 0.8f, 1f);
		
            shapeObjects[selectedShape].transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.2f);
		
            shapeObjects[selectedShape].transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.5f);

            yield return new WaitForSeconds(0.5f);
				
            MusicManager.Instance.PlaySound("ItemOut");
            // The shaping area slides off to anchored x -2500 with an InBack ease. At the same
            // time the last dough frame fades to zero alpha over 1 s.
            shapeGameObject.transform.GetComponent<RectTransform>().DOAnchorPosX(-2500, 0.5f).SetEase(Ease.InBack, 0.8f, 1f);
            doughFrames[4].GetComponent<Image>().DOFade(0, 1);
            stars[0].Play();
            MusicManager.Instance.PlaySound("Sparkle");
            // This 1 s wait covers both the 0.5 s slide and the 1 s fade, so the objects are
            // disabled only after both are done.
            yield return new WaitForSeconds(1);
            shapeGameObject.SetActive(false);

            // Announces that the shaping stage is done; EVENT_STAGE_FINISHED is the message id other listeners
            // match on.
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.Shaping, null));
            doughFrames[4].gameObject.SetActive(false);
            // Here animating is cleared only after the stage message has been published and the
            // dough frame hidden.
            animating = false;

            // Only the cut-out cookies of the chosen cutter selectedShape become draggable. Each piece reports
            // its own instance id so the drag handlers can tell the pieces apart.
            if (selectedShape == 0)
            {
                foreach (Button heart in heartShapes)
                {
                    // Each subscription goes into disposables, so it lives until that collection
                    // is disposed. The lambda captures the foreach variable, which is a fresh
                    // variable on each iteration in C#, so every handler reports its own piece's
                    // id.
                    heart.OnBeginDragAsObservable()
                        .Subscribe(_ => { OnBeginDrag(heart.GetInstanceID()); })
                        .AddTo(disposables);
					
                    heart.OnDragAsObservable().Subscribe(_ => { OnDrag(heart.GetInstanceID()); }).AddTo(disposables);

                    heart.OnEndDragAsObservable().Subscribe(_ => { OnEndDrag(heart.GetInstanceID()); }).AddTo(disposables);
                }
            }
            else if (selectedShape == 1)
            {
                // Same wiring as the heart pieces, for cutter index 1.
                foreach (Button fir in firShapes)
                {
                    fir.OnBeginDragAsObservable()
                        .Subscribe(_ => { OnBeginDrag(fir.GetInstanceID()); })
                        .AddTo(disposables);
					
                    fir.OnDragAsObservable().Subscribe(_ => { OnDrag(fir.GetInstanceID()); }).AddTo(disposables);

                    fir.OnEndDragAsObservable().Subscribe(_ => { OnEndDrag(fir.GetInstanceID()); }).AddTo(disposables);
                }
            }
            else if (selectedShape == 2)
            {
                // Same wiring, for cutter index 2.
                foreach (Button bell in bellShapes)
                {
                    bell.OnBeginDragAsObservable()
                        .Subscribe(_ => { OnBeginDrag(bell.GetInstanceID()); })
                        .AddTo(disposables);
					
                    bell.OnDragAsObservable().Subscribe(_ => { OnDrag(bell.GetInstanceID()); }).AddTo(disposables);

                    bell.OnEndDragAsObservable().Subscribe(_ => { OnEndDrag(bell.GetInstanceID()); }).AddTo(disposables);
                }
            }
            else if (selectedShape == 3)
            {
                // Same wiring, for cutter index 3.
                foreach (Button squirrel in squirrelShapes)
                {
                    squirrel.OnBeginDragAsObservable()
                        .Subscribe(_ => { OnBeginDrag(squirrel.GetInstanceID()); })
                        .AddTo(disposables);
					
                    squirrel.OnDragAsObservable().Subscribe(_ => { OnDrag(squirrel.GetInstanceID()); }).AddTo(disposables);

                    squirrel.OnEndDragAsObservable().Subscribe(_ => { OnEndDrag(squirrel.GetInstanceID()); }).AddTo(disposables);
                }
            }
            else if (selectedShape == 4)
            {
                // Same wiring, for cutter index 4. A selectedShape outside 0 to 4 wires nothing,
                // so no pieces become draggable.
                foreach (Button fish in fishShapes)
                {
                    fish.OnBeginDragAsObservable()
                        .Subscribe(_ => { OnBeginDrag(fish.GetInstanceID()); })
                        .AddTo(disposables);
					
                    fish.OnDragAsObservable().Subscribe(_ => { OnDrag(fish.GetInstanceID()); }).AddTo(disposables);

                    fish.OnEndDragAsObservable().Subscribe(_ => { OnEndDrag(fish.GetInstanceID()); }).AddTo(disposables);
                }
            }
		
            // These two lines run whatever selectedShape is, including a value that matched no
            // piece list.
            HideTips();
            currentGameObject = null;
        }
    }

    /// <summary>
    /// Moves the tip arrow to where the board will be, clears hints, waits, slides the board in,
    /// and after a second shows hint 8 if the player is idle.
    /// </summary>
    private IEnumerator WoodenBoardAndCookies()
    {
        // A duration of 0 places the arrow at once, before any hints can show.
        tipArrowPosition.GetComponent<RectTransform>().DOAnchorPos(new Vector2(750,125), 0);
        HideTips();
        yield return new WaitForSeconds(1);
        // The board slides to anchored x 1600 over 0.5 s. The following 1 s wait lets it settle
        // before the hint check.
        woodenBoard.transform.GetComponent<RectTransform>().DOAnchorPosX(1600, 0.5f).SetEase(Ease.OutBack, 0.8f, 1f);

        yield return new WaitForSeconds(1);
        // The non-short-circuit & evaluates both flags, but for bools the result is the same as
        // &&.
        if (!animating & !dragging)
        {
            tipHand[8].SetActive(true);
        }
    }
}
