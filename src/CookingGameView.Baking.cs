/*
 * Two coroutines animate the cookie steps of the cooking view. PlacingCookies finds the cut shape
 * whose Unity instance ID was passed in and jumps it into the pan. It reveals a tray cookie on
 * some placements, and after the fifth it publishes the ShapeToPan stage-finished event.
 * CookiesOnGas plays the baking sequence: the timer slides in, the stove flame pulses with sounds,
 * then a plate and its shadow slide in and the ShapeCooking event is published. Both coroutines
 * share the animating and dragging flags, the cookies array and the tipHand hints. PlacingCookies
 * reads cookiesPlaced but never changes it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using Spine.Unity;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public partial class CookingGameView : MonoBehaviour
{
    /// <summary>
    /// A call that arrives while animating is true finds no branch to run and returns at once, so
    /// only one jump can play at a time.
    /// </summary>
    IEnumerator PlacingCookies(int instanceID)
    {
        // selectedShape picks which shape list is searched, and cookiesPlaced picks the landing spot. A selectedShape outside 0 to 4,
        // or an instanceID that is in no list, ends the coroutine without any effect.
        if (selectedShape == 0) //из этой разрезалась сердечка
        {
            // The loop keeps going after a match and yields inside it. Once resumed it checks the
            // remaining items, but none of them share the matched instance ID, so at most one
            // branch runs per call.
            foreach (var item in heartShapes)
            {
				if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced==1)
				{
					// dragging is cleared here so that the hint check after the jump can pass.
					// animating is set before the first yield, so calls that start during the jump
					// are ignored.
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					// cookiesPlaced 1 lands at x 950, 2 and 3 at 1020, and 4 and 5 at 1090, y -110. Three
					// landing spots match the three tray cookies.
					var t1 = item.transform.DOLocalJump(new Vector2(950, -100), 50f, 1, .5f);
					// The shrink lasts 1 s but only the 0.5 s jump is awaited. The second half of
					// the shrink is still running when the shape is hidden.
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					// WaitForKill resumes when the tween is killed, which with DOTween's default
					// auto-kill happens when the jump completes.
					yield return t1.WaitForKill();
					// Only the odd cookiesPlaced values (1, 3, 5) reveal a tray cookie (cookies[0], [1], [2]).
					// The even values land at the same x as the next odd one and only hide the
					// shape.
					cookies[0].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
					// animating was just cleared, so this check really tests whether a new drag
					// began during the jump. If one did, hint tipHand[8] stays hidden.
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 2)
				{
					// The second placement only hides the shape. No tray cookie is revealed here.
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t = item.transform.DOLocalJump(new Vector2(1020, -100), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t.WaitForKill();
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 3)
				{
					// The third placement reveals the middle tray cookie, cookies[1].
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t3 = item.transform.DOLocalJump(new Vector2(1020, -100), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t3.WaitForKill();
					cookies[1].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 4)
				{
					// Fourth placement: the x moves to 1090 and y to -110, and the shape is hidden
					// without revealing a cookie.
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t4 = item.transform.DOLocalJump(new Vector2(1090, -110), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t4.WaitForKill();
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 5)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t5 = item.transform.DOLocalJump(new Vector2(1090, -110), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t5.WaitForKill();
					cookies[2].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
                    // The last placement shows no hint. It waits one second so the final jump can
                    // be seen, then publishes the event that ends the ShapeToPan stage.
                    yield return new WaitForSeconds(1);
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.ShapeToPan));
                }
            }
        }

        else if (selectedShape == 1) //из этой разрезаласб елочка
        {
            // Same five-case handling as the heart branch, but it searches firShapes.
            foreach (var item in firShapes)
            {
				if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 1)
				{
					// Sound first, then the flags, then the jump, the same as every other first
					// placement.
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t1 = item.transform.DOLocalJump(new Vector2(950, -100), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t1.WaitForKill();
					// Revealing cookies[0] happens only after the jump finishes, so the tray
					// cookie appears as the shape disappears.
					cookies[0].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 2)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t = item.transform.DOLocalJump(new Vector2(1020, -100), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t.WaitForKill();
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 3)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t3 = item.transform.DOLocalJump(new Vector2(1020, -100), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t3.WaitForKill();
					cookies[1].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 4)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t4 = item.transform.DOLocalJump(new Vector2(1090, -110), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t4.WaitForKill();
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 5)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t5 = item.transform.DOLocalJump(new Vector2(1090, -110), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t5.WaitForKill();
					cookies[2].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
                    yield return new WaitForSeconds(1);
                    // The fir branch ends its stage the same way the heart branch does.
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.ShapeToPan));
                }
            }
        }

        else if (selectedShape == 2) //из этой разрезался колокольчик
        {
            // Same handling again, but it searches bellShapes.
            foreach (var item in bellShapes)
            {
				if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 1)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t1 = item.transform.DOLocalJump(new Vector2(950, -100), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t1.WaitForKill();
					cookies[0].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 2)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t = item.transform.DOLocalJump(new Vector2(1020, -100), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t.WaitForKill();
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 3)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t3 = item.transform.DOLocalJump(new Vector2(1020, -100), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t3.WaitForKill();
					cookies[1].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 4)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t4 = item.transform.DOLocalJump(new Vector2(1090, -110), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t4.WaitForKill();
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 5)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t5 = item.transform.DOLocalJump(new Vector2(1090, -110), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t5.WaitForKill();
					// The third tray cookie becomes visible only on the fifth bell placement.
					cookies[2].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
                    yield return new WaitForSeconds(1);
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.ShapeToPan));
                }
            }
        }

        else if (selectedShape == 3) //из этой разрезался брка
        {
            // Same handling again, but it searches squirrelShapes.
            foreach (var item in squirrelShapes)
            {
				if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 1)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t1 = item.transform.DOLocalJump(new Vector2(950, -100), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t1.WaitForKill();
					cookies[0].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 2)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t = item.transform.DOLocalJump(new Vector2(1020, -100), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t.WaitForKill();
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 3)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t3 = item.transform.DOLocalJump(new Vector2(1020, -100), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t3.WaitForKill();
					cookies[1].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 4)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t4 = item.transform.DOLocalJump(new Vector2(1090, -110), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t4.WaitForKill();
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 5)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t5 = item.transform.DOLocalJump(new Vector2(1090, -110), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t5.WaitForKill();
					cookies[2].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
                    yield return new WaitForSeconds(1);
                    // Publishing the stage end here does not depend on which list matched. Each of
                    // the five shape lists finishes the same stage.
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.ShapeToPan));
                }
            }
        }

        else if (selectedShape == 4)//из этой разрезалась рыбка
        {
            // Same handling again, but it searches fishShapes, the last shape index the method
            // accepts.
            foreach (var item in fishShapes)
            {
				if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 1)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t1 = item.transform.DOLocalJump(new Vector2(950, -100), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t1.WaitForKill();
					cookies[0].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 2)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t = item.transform.DOLocalJump(new Vector2(1020, -100), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t.WaitForKill();
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 3)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t3 = item.transform.DOLocalJump(new Vector2(1020, -100), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t3.WaitForKill();
					cookies[1].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 4)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t4 = item.transform.DOLocalJump(new Vector2(1090, -110), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t4.WaitForKill();
					item.gameObject.SetActive(false);
					animating = false;
					if (!animating && !dragging)
					{
						tipHand[8].SetActive(true);
					}
				}
				else if (instanceID == item.GetInstanceID() && !animating && cookiesPlaced == 5)
				{
					MusicManager.Instance.PlaySound("ItemJump");
					dragging = false;
					animating = true;
					var t5 = item.transform.DOLocalJump(new Vector2(1090, -110), 50f, 1, .5f);
					item.transform.DOScale(new Vector2(0.2f, 0.2f), 1f);
					yield return t5.WaitForKill();
					cookies[2].gameObject.SetActive(true);
					item.gameObject.SetActive(false);
					animating = false;
                    yield return new WaitForSeconds(1);
                    // If selectedShape does not change between calls, the fish branch gets its
                    // fifth call and finishes the stage here.
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.ShapeToPan));
                }
            }
        }
    }

    /// <summary>
    /// Timing from the start: 1 s wait, the timer slides in over 1 s, 1 s of dim fade, then four
    /// awaited 1 s pulses. The plate slides in at about 7 s, ShapeCooking is published at about 7.5
    /// s, and the hint and the hiding of the cookies follow at about 8.5 s.
    /// </summary>
    IEnumerator CookiesOnGas()
    {
        // animating stays true for the whole bake, so the !animating guards in PlacingCookies block
        // every jump until the plate has arrived.
        animating = true;
        yield return new WaitForSeconds(1);
        // Slides the timer to anchored x 3000 with a back overshoot, and at the same time the
        // stove image fades in to full opacity.
        timerSkeletonAnimation.GetComponent<RectTransform>().DOAnchorPosX(3000, 1f, false).SetEase(Ease.OutBack);
        fireStove.GetComponent<Image>().DOFade(1f, 1);
        yield return new WaitForSeconds(1f);
        // Assigning AnimationName switches the timer skeleton to the clip named "animation" once
        // it has arrived.
        timerSkeletonAnimation.AnimationName = "animation";
        // fs is not awaited directly. The 0.4 s and 0.6 s waits add up to its 1 s length, so fs1
        // starts just as this dim ends.
        var fs = fireStove.GetComponent<Image>().DOFade(0.6f, 1);
        yield return new WaitForSeconds(0.4f);
        // The clock sound starts 0.4 s into the dim.
        MusicManager.Instance.PlaySound("Clock");
        yield return new WaitForSeconds(0.6f);

        // Each pulse is awaited before the next begins, so fades on the same Image never overlap.
        // The alpha goes 1, then 0.6, then 1, then 0.
        var fs1 = fireStove.GetComponent<Image>().DOFade(1f, 1);
        yield return fs1.WaitForKill();
        var fs2 = fireStove.GetComponent<Image>().DOFade(0.6f, 1);
        yield return fs2.WaitForKill();
        // The alarm plays right before the last brightening, two seconds after the clock sound.
        MusicManager.Instance.PlaySound("Alarm");
        var fs3 = fireStove.GetComponent<Image>().DOFade(1f, 1);
        yield return fs3.WaitForKill();
        // The stove fades out over 1 s. At the same time the timer slides off to x -1000 in 0.5 s
        // with a back-in ease, and the wait follows the longer fade.
        var fs4 = fireStove.GetComponent<Image>().DOFade(0f, 1);
        timerSkeletonAnimation.GetComponent<RectTransform>().DOAnchorPosX(-1000, 0.5f, false).SetEase(Ease.InBack);
        yield return fs4.WaitForKill();

        plate.gameObject.SetActive(true);
        // The plate and its shadow use the same duration and ease, so they arrive together. The
        // shadow stops at x -487, 43 px right of the plate at -530. An overshoot of 0.8 gives a
        // smaller bounce than DOTween's default.
        plate.transform.GetComponent<RectTransform>().DOAnchorPosX(-530, 0.5f, false).SetEase(Ease.OutBack, 0.8f, 1);
        shadows[3].SetActive(true);
        shadows[3].transform.GetComponent<RectTransform>().DOAnchorPosX(-487, 0.5f, false).SetEase(Ease.OutBack, 0.8f, 1);
        // The wooden board is hidden in the same frame the plate starts moving in.
        woodenBoard.gameObject.SetActive(false);
        // This 0.5 s wait matches the plate and shadow slides, so the arrow moves only after they
        // land.
        yield return new WaitForSeconds(0.5f);
        tipArrowPosition.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-450, -400), 0.5f);
        // The flag is cleared before publishing. UniRx's MessageBroker delivers synchronously, so
        // handlers that run during Publish already see animating as false.
        animating = false;
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.ShapeCooking));
        yield return new WaitForSeconds(1);
        // The hint appears only if no new animation or drag started during the one-second wait.
        if (!animating && !dragging)
        {
            tipHand[9].SetActive(true);
        }
        // The tray cookies that PlacingCookies revealed are hidden after the stage event, whether
        // or not the hint was shown.
        cookies[0].gameObject.SetActive(false);
        cookies[1].gameObject.SetActive(false);
        cookies[2].gameObject.SetActive(false);
    }
}
