/*
 * When a dragged item is released, this coroutine flies it back to startPos with DOTween and
 * restores it so it can be dragged again. The instanceID is matched against each draggable in
 * turn: single ingredients and tools, then the shape button arrays, the cooked cookie and the
 * decorated cookies. Most branches also require that nothing is animating and that the object is
 * currentGameObject, the item being dragged. A matching branch disables the item's collider,
 * tweens it home, waits for the tween, turns its Image back into a raycast target and may show a
 * tipHand hint. The hint chosen depends on which ingredient objects still exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class CookingGameView : MonoBehaviour 
{

	/// <summary>
	/// Shares animating, pinAnimating, dragging, currentGameObject, startPos, bounce, shadows and
	/// tipHand with the rest of the partial class.
	/// </summary>
	IEnumerator DragEndCoroutine (int instanceID) 
	{
		// All three conditions must hold, so a release is ignored while another animation runs or
		// when a different object is the one being dragged.
		if(instanceID == flour.GetInstanceID() && !animating && currentGameObject == flour)
		{
			flour.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.5f);
			// Disabling the collider stops it registering 2D physics contacts while it flies back.
			flour.GetComponent<BoxCollider2D> ().enabled = false;
			// WaitForKill yields until the tween ends, so the shadow and the raycast target come
			// back only once the item has landed.
			yield return flour.transform.DOMove (startPos, 0.5f).SetEase (bounce).WaitForKill();
			shadows [0].SetActive(true);

			flour.GetComponent<Image> ().raycastTarget = true;
			// Checked again because animating may have changed during the half-second return.
			if (!animating)
			{				
				tipHand [0].SetActive (true);
			}
		}

		else if (instanceID == sugar.GetInstanceID() && !animating && currentGameObject == sugar)
		{	
			// The sugarCube child flies back and is then hidden, while the sugar button is the one
			// made clickable again.
			sugarCube.GetComponent<BoxCollider2D> ().enabled = false;
			yield return sugarCube.transform.DOMove (startPos, 0.5f).WaitForKill ();
			MusicManager.Instance.PlaySound ("sugar");
			sugarCube.gameObject.SetActive (false);
			sugar.GetComponent<Image> ().raycastTarget = true;
			// The bool tests on flour, kettle and sugar use Unity's existence check, so the hint
			// points at the first ingredient still present: flour, then kettle, then sugar.
			if (!animating) 
			{
				if (flour) {
					tipHand [0].SetActive (true);
				}
				// For example, with flour gone and kettle present, tipHand[1] is shown. With both
				// gone, tipHand[2] is shown.
				if (!flour && kettle) {
					tipHand [1].SetActive (true);
				}
				if (!flour && !kettle) {
					tipHand [2].SetActive (true);
				}
			}				
		}

		else if (instanceID == egg.GetInstanceID() && !animating && currentGameObject == egg)
		{
			egg.transform.DOScale(new Vector3(1, 1, 1), 0.5f);
			egg.GetComponent<CapsuleCollider2D> ().enabled = false;
			yield return egg.transform.DOMove (startPos, 0.5f).SetEase (bounce).WaitForKill ();
			shadows [1].SetActive(true);

			egg.GetComponent<Image> ().raycastTarget = true;
			// Extends the sugar chain by one step: with flour, kettle and sugar all gone, the last
			// hint, tipHand[3], is shown.
			if (!animating)
			{
				if (flour) {
					tipHand [0].SetActive (true);
				}
				if (!flour && kettle) {
					tipHand [1].SetActive (true);
				}
				if (!flour && !kettle && sugar) {
					tipHand [2].SetActive (true);
				}
				if (!flour && !kettle && !sugar) {
					tipHand [3].SetActive (true);
				}
			}				
		}

		else if (instanceID == kettle.GetInstanceID() && !animating && currentGameObject == kettle)
		{
			kettle.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.5f);
			kettle.GetComponent<BoxCollider2D> ().enabled = false;
			yield return kettle.transform.DOMove (startPos, 0.5f).SetEase (bounce).WaitForKill ();
			shadows [2].SetActive(true);

			kettle.GetComponent<Image> ().raycastTarget = true;
			// Only two outcomes here: tipHand[0] while flour exists, otherwise tipHand[1].
			if (!animating)
			{
				if (flour) {
					tipHand [0].SetActive (true);
				}
				if (!flour) {
					tipHand [1].SetActive (true);
				}
			}
		}

		else if (instanceID == whisk.GetInstanceID() && !animating)
		{
			whisk.transform.DOScale(new Vector3(1.4f, 1.4f, 1), 0.5f);
			whisk.GetComponent<PolygonCollider2D> ().enabled = false;
			// This tween is not awaited. The fixed 0.5 second wait below matches its duration
			// instead.
			whisk.transform.DOMove (startPos, 0.5f).SetEase (bounce);

			whisk.GetComponent<Image> ().raycastTarget = true;

			// The hint appears after the wait, and only if no animation started during it.
			yield return new WaitForSeconds (0.5f);
			if (!animating) {
				tipHand [4].SetActive (true);
			}

		}

		else if (instanceID == dough.GetInstanceID() && !animating)
		{
			dough.GetComponent<CircleCollider2D> ().enabled = false;
			var d = dough.transform.DOMove (startPos, 0.5f).SetEase (bounce);

			// The raycast target is restored at the start of the return flight, so the dough can
			// be grabbed again before it lands.
			dough.GetComponent<Image> ().raycastTarget = true;

			yield return d.WaitForKill ();

			// Moving the dough to first sibling draws it behind the other children of its parent
			// in the UI.
			dough.transform.SetAsFirstSibling();
			if (!animating) {
				tipHand [5].SetActive (true);
			}
		}

		else if (instanceID == pin.GetInstanceID() && !pinAnimating)
		{
			pin.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.5f);
			pin.GetComponent<BoxCollider2D> ().enabled = false;
			yield return pin.transform.DOMove (startPos, 0.5f).SetEase (bounce).WaitForKill ();
			shadows [5].SetActive (true);

			pin.GetComponent<Image> ().raycastTarget = true;

			// The hint also waits until nothing is being dragged.
			if (!pinAnimating && !dragging) {
				tipHand [6].SetActive (true);
			}
		}

		// These loops run after the if/else chain above, not as part of it, so each array is
		// searched regardless of whether a branch above matched.
		foreach (Button b in shapeObjects)
		{
			if (instanceID == b.GetInstanceID() && !animating && currentGameObject == b)
			{			
				b.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.5f);
				b.GetComponent<BoxCollider2D> ().enabled = false;
				// Ease.OutBack with the extra arguments gives an overshoot on landing instead of
				// the bounce ease used above.
				yield return b.transform.DOMove (startPos, 0.5f).SetEase (Ease.OutBack, 0.8f, 2f).WaitForKill ();

				// tipHand[7] is shown with no animating or dragging check after the wait.
				tipHand [7].SetActive (true);

				b.GetComponent<Image> ().raycastTarget = true;
			}
		}

		// The shape loops for heart, fir, bell, squirrel and fish are identical: shrink to half
		// size over 0.3 seconds while flying home, then show tipHand[8] if idle.
		foreach (Button heart in heartShapes)
		{
			if (instanceID == heart.GetInstanceID() && !animating)
			{	
				heart.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.3f);
				yield return heart.transform.DOMove (startPos, 0.5f).SetEase (Ease.OutBack, 0.8f, 2f).WaitForKill ();
				if (!animating && !dragging) {
					tipHand [8].SetActive (true);
				}
				// Here the raycast target is restored after the hint check, once the flight has
				// finished.
				heart.GetComponent<Image> ().raycastTarget = true;
			}
		}

		foreach (Button fir in firShapes)
		{
			if (instanceID == fir.GetInstanceID() && !animating)
			{
				fir.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.3f);
				yield return fir.transform.DOMove (startPos, 0.5f).SetEase (Ease.OutBack, 0.8f, 2f).WaitForKill ();
				if (!animating && !dragging) {
					tipHand [8].SetActive (true);
				}

				fir.GetComponent<Image> ().raycastTarget = true;
			}
		}

		foreach (Button bell in bellShapes)
		{
			if (instanceID == bell.GetInstanceID() && !animating)
			{
				bell.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.3f);
				yield return bell.transform.DOMove (startPos, 0.5f).SetEase (Ease.OutBack, 0.8f, 2f).WaitForKill ();

				if (!animating && !dragging) {
					tipHand [8].SetActive (true);
				}

				bell.GetComponent<Image> ().raycastTarget = true;
			}
		}

		foreach (Button squirrel in squirrelShapes)
		{
			if (instanceID == squirrel.GetInstanceID() && !animating)
			{
				squirrel.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.3f);
				yield return squirrel.transform.DOMove (startPos, 0.5f).SetEase (Ease.OutBack, 0.8f, 2f).WaitForKill ();
				if (!animating && !dragging) {
					tipHand [8].SetActive (true);
				}

				squirrel.GetComponent<Image> ().raycastTarget = true;
			}
		}

		foreach (Button fish in fishShapes)
		{
			if (instanceID == fish.GetInstanceID() && !animating)
			{
				fish.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.3f);
				yield return fish.transform.DOMove (startPos, 0.5f).SetEase (Ease.OutBack, 0.8f, 2f).WaitForKill ();
				if (!animating && !dragging) {
					tipHand [8].SetActive (true);
				}

				fish.GetComponent<Image> ().raycastTarget = true;
			}
		}

		// The cooked cookie is handled only when it is the current object and nothing is
		// animating.
		if (instanceID == cookieTouch.GetInstanceID() && !animating && currentGameObject == cookieTouch)
		{
			// selectedShape picks the shape family: 0 heart, 1 fir, 2 bell, 3 squirrel, 4 fish. Only element 0
			// of each cooked array moves here.
			if (CookingGameView.selectedShape == 0)
			{
				// A cookiesPlaced of 6, 8 or 9 places the cookie in readyCookies slot 0, 1 or 2. For any other
				// cookiesPlaced the cooked shape is only hidden, and no tray slot shows.
				if (cookiesPlaced == 6)
				{					
					// Worked case: selectedShape 2 and cookiesPlaced 8 move cookedBellShapes[0]
					// home, hide it once the move ends, and show readyCookies[1].
					yield return cookedHeartShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();

					cookedHeartShapes[0].SetActive (false);
					readyCookies [0].SetActive (true);
				}

				else if (cookiesPlaced == 8)
				{
					yield return cookedHeartShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();					
					cookedHeartShapes[0].SetActive (false);
					readyCookies [1].SetActive (true);
				}

				else if (cookiesPlaced == 9)
				{
					yield return cookedHeartShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();					
					cookedHeartShapes[0].SetActive (false);
					readyCookies [2].SetActive (true);

				}

				else
				{
					// The other branches use the same pattern, with no ease set, so DOTween's
					// default ease applies.
					yield return cookedHeartShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();
					cookedHeartShapes[0].SetActive (false);
				}
					
			}

			else if (CookingGameView.selectedShape == 1)
			{
				if (cookiesPlaced == 6)
				{
					yield return cookedFirShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();

					cookedFirShapes[0].SetActive (false);
					readyCookies [0].SetActive (true);
				}

				else if (cookiesPlaced == 8)
				{
					yield return cookedFirShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();					
					cookedFirShapes[0].SetActive (false);
					readyCookies [1].SetActive (true);
				}

				else if (cookiesPlaced == 9)
				{
					yield return cookedFirShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();					
					cookedFirShapes[0].SetActive (false);
					readyCookies [2].SetActive (true);

				}

				else
				{
					yield return cookedFirShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();
					cookedFirShapes[0].SetActive (false);
				}
			}

			else if (CookingGameView.selectedShape == 2)
			{
				if (cookiesPlaced == 6)
				{
					yield return cookedBellShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();

					cookedBellShapes[0].SetActive (false);
					readyCookies [0].SetActive (true);
				}

				else if (cookiesPlaced == 8)
				{
					yield return cookedBellShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();					
					cookedBellShapes[0].SetActive (false);
					readyCookies [1].SetActive (true);
				}

				else if (cookiesPlaced == 9)
				{
					yield return cookedBellShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();					
					cookedBellShapes[0].SetActive (false);
					readyCookies [2].SetActive (true);

				}

				else
				{
					yield return cookedBellShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();
					cookedBellShapes[0].SetActive (false);
				}
			}

			else if (CookingGameView.selectedShape == 3)
			{
				if (cookiesPlaced == 6)
				{
					yield return cookedSquirrelShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();

					cookedSquirrelShapes[0].SetActive (false);
					readyCookies [0].SetActive (true);
				}

				else if (cookiesPlaced == 8)
				{
					yield return cookedSquirrelShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();					
					cookedSquirrelShapes[0].SetActive (false);
					readyCookies [1].SetActive (true);
				}

				else if (cookiesPlaced == 9)
				{
					yield return cookedSquirrelShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();					
					cookedSquirrelShapes[0].SetActive (false);
					readyCookies [2].SetActive (true);

				}

				else
				{
					yield return cookedSquirrelShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();
					cookedSquirrelShapes[0].SetActive (false);
				}
			}

			else if (CookingGameView.selectedShape == 4)
			{
				if (cookiesPlaced == 6)
				{
					yield return cookedFishShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();

					cookedFishShapes[0].SetActive (false);
					readyCookies [0].SetActive (true);
				}

				else if (cookiesPlaced == 8)
				{
					yield return cookedFishShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();					
					cookedFishShapes[0].SetActive (false);
					readyCookies [1].SetActive (true);
				}

				else if (cookiesPlaced == 9)
				{
					yield return cookedFishShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();					
					cookedFishShapes[0].SetActive (false);
					readyCookies [2].SetActive (true);

				}

				else
				{
					yield return cookedFishShapes[0].transform.DOMove (startPos, 0.5f).WaitForKill ();
					cookedFishShapes[0].SetActive (false);
				}
			}

		}

		// A decorated cookie returns home and plays a reaction animation on the MarieEating
		// skeleton.
		foreach (Button d in decoratedCookies)
		{
			if (instanceID == d.GetInstanceID() && !animating && currentGameObject == d)
			{
				// The move is not awaited, and the raycast target is restored at once, so the
				// cookie can be dragged again while the reaction plays.
				d.transform.DOMove (startPos, 0.5f).SetEase (bounce);
				d.GetComponent<Image> ().raycastTarget = true;


				// Track 4 plays the one-shot animation. After three seconds the same track is
				// switched to a looping idle animation.
				MarieEating.GetComponent<Spine.Unity.SkeletonAnimation> ().state.SetAnimation (4, "u u u", false);
				yield return new WaitForSeconds (3);
				MarieEating.GetComponent<Spine.Unity.SkeletonAnimation> ().state.SetAnimation (4, "idle", true);


			}
		}
	}
}
