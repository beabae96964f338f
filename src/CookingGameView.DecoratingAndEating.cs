/*
 * Runs the end of the cookie decorating scene and the feeding scene that follows it. EndScene
 * slides the decorating panels off, starts looping sparkles and then calls AfterCookiesReady,
 * which swaps to the eating canvases, hooks drag events on each decorated cookie and starts
 * BeforeMarieEating to slide the plate in. Each cookie that is fed runs MarieEatingCoroutine,
 * which decrements cookieAmount, and the last one publishes the stage-finished message and starts
 * MarieCongratulations. The animating and dragging flags are shared with the drag handlers and
 * gate both feeding and the hint hand.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public partial class CookingGameView : MonoBehaviour
{
    /// <summary>
    /// Panels leave in the reverse order of DecorationPanelAppearance: item panel first, then the
    /// two choosing panels 0.1 s later, so each slide overlaps the previous one.
    /// </summary>
    private IEnumerator EndScene() 
    {
        yield return new WaitForSeconds(.1f);
        
        itemPanel.transform.GetComponent<RectTransform>().DOAnchorPosX(1700, .2f).SetEase(Ease.InBack, .8f, 1f);
        yield return new WaitForSeconds(.1f);
        typeChoosingPanel.transform.GetComponent<RectTransform>().DOAnchorPosX(-1500, .2f).SetEase(Ease.InBack, .8f, 1f);
        choosingPanel.transform.GetComponent<RectTransform>().DOAnchorPosX(-1200, .2f).SetEase(Ease.InBack, .8f, 1f);
        yield return new WaitForSeconds(.1f); decPanel.SetActive(false);
        // Enumerating a RectTransform yields its direct children, so each child of the returned
        // transform becomes one sparkle that first fades and shrinks to zero over 0.2 s.
        foreach (RectTransform rt in objSparkling.GetComponentInChildren<RectTransform>())
        {
            if (rt != objSparkling.GetComponent<RectTransform>())
            {
                rt.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 0f), .2f);
                rt.DOScale(new Vector2(0,0),.2f).OnComplete(() =>
                {
                    // animSeq is reassigned for every child, so the field keeps only the sequence
                    // created last while the earlier ones keep looping.
                    animSeq = DOTween.Sequence();
                    float randomScale = UnityEngine.Random.Range(.5f, 3f);
                    float randomRotation = UnityEngine.Random.Range(0f, 360f);
                    float randomInterval = UnityEngine.Random.Range(1f, 2f);
                    animSeq.Append(rt.DOScale(new Vector2(randomScale,randomScale), .5f));
                    animSeq.Join(rt.DORotate(new Vector3(0f, 0f, randomRotation), .5f));
                    animSeq.Join(rt.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 1f), .5f));
                    animSeq.Append(rt.DOScale(new Vector2(0f, 0f), .5f));
                    animSeq.Join(rt.DORotate(new Vector3(0f, 0f, 0f), .5f));
                    animSeq.Join(rt.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 0f), .5f));
                    // The random delay is prepended, so it repeats on every restart; with an
                    // interval of 1.4 s one cycle lasts 1.4 + 0.5 + 0.5 = 2.4 s.
                    animSeq.PrependInterval(randomInterval);
                    animSeq.Play().SetLoops(-1, LoopType.Restart);
                    // The sparkle root is switched on only when a sequence starts playing, after
                    // its child has already been hidden by the tween above.
                    animSeq.OnPlay(() => { objSparkling.SetActive(true); });
                });
            }
        }
        MusicManager.Instance.PlaySound("Voice_ura");
        MusicManager.Instance.PlaySound("CleanSparkle");
        bigParticle.Play();
        // Runs in parallel with the sparkles; the scene change itself waits a further 3 s inside
        // AfterCookiesReady.
        StartCoroutine(AfterCookiesReady());
    }
    private IEnumerator DecorationPanelAppearance()
    {
        // Hides the main canvas, then slides the two choosing panels in together and the item
        // panel 0.1 s later, the mirror of EndScene.
        mainCanvas.SetActive(false);

        yield return new WaitForSeconds(.1f);
        typeChoosingPanel.transform.GetComponent<RectTransform>().DOAnchorPosX(350, .2f).SetEase(Ease.OutBack, .8f, 1f);
        choosingPanel.transform.GetComponent<RectTransform>().DOAnchorPosX(780, .2f).SetEase(Ease.OutBack, .8f, 1f);

        decorationDoneButton.gameObject.SetActive(true);

        yield return new WaitForSeconds(.1f);
        itemPanel.transform.GetComponent<RectTransform>().DOAnchorPosX(500, .2f).SetEase(Ease.OutBack, .8f, 1f);
    }
    public void ScrollButton(int value)
    {
        MusicManager.Instance.PlaySound("button_tap");

        // Any value other than 1 falls into the first case and shifts all three product lists down
        // by 300; 1 shifts them up by 300. No bounds are checked here.
        switch (value)
        {
            case 0:
            default:
                // The target is computed from the position at tap time, so a tap during a running
                // tween starts from a point between steps.
                glazeScrollProduct.GetComponent<RectTransform>().DOAnchorPosY(glazeScrollProduct.transform.GetComponent<RectTransform>().anchoredPosition.y - 300, .3f);
                brushScrollProduct.GetComponent<RectTransform>().DOAnchorPosY(brushScrollProduct.transform.GetComponent<RectTransform>().anchoredPosition.y - 300, .3f);
                decorationScrollProduct.GetComponent<RectTransform>().DOAnchorPosY(decorationScrollProduct.transform.GetComponent<RectTransform>().anchoredPosition.y - 300, .3f);
                break;

            case 1:
                glazeScrollProduct.GetComponent<RectTransform>().DOAnchorPosY(glazeScrollProduct.transform.GetComponent<RectTransform>().anchoredPosition.y + 300, .3f);
                brushScrollProduct.GetComponent<RectTransform>().DOAnchorPosY(brushScrollProduct.transform.GetComponent<RectTransform>().anchoredPosition.y + 300, .3f);
                decorationScrollProduct.GetComponent<RectTransform>().DOAnchorPosY(decorationScrollProduct.transform.GetComponent<RectTransform>().anchoredPosition.y + 300, .3f);
                break;
        }
    }
    public void ShapeUpAndDownButton(int number)
    {
        switch (number)
        {
            case 0:
            default:
                // Moves down only while y is above -150, so from 150 the scroll stops at -150
                // after one more step. Taps that are refused play no sound.
                if (shapeScroll.GetComponent<RectTransform>().anchoredPosition.y > -150)
                {
                    MusicManager.Instance.PlaySound("button_tap");
                    shapeScroll.DOAnchorPosY(shapeScroll.anchoredPosition.y - 300, .3f);
                }
                break;

            // Mirror of the case above: moves up only while y is below 150, so from -150 it stops
            // at 150 after one step.
            case 1:
                if (shapeScroll.GetComponent<RectTransform>().anchoredPosition.y < 150)
                {
                    MusicManager.Instance.PlaySound("button_tap");
                    shapeScroll.DOAnchorPosY(shapeScroll.anchoredPosition.y + 300, .3f);
                }
                break;
        }
    }
    /// <summary>
    /// Hides the sparkles, fades the overlay, then slides the plate from its parked x of -2500 to
    /// (0, -700).
    /// </summary>
    private IEnumerator BeforeMarieEating()
    {
        objSparkling.SetActive(false);
        yield return new WaitForSeconds(1f);
        MarieEatingPanel.GetComponent<Image>().DOFade(0f, 1f);
        // Cleared here so the cookies can be fed, since MarieEatingCoroutine refuses to run while
        // animating is true.
        animating = false;
        MusicManager.Instance.PlaySound("ItemIn");
        plate.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -700), .5f).SetEase(Ease.OutBack, .8f, 1f);
        yield return new WaitForSeconds(3f);
        // The hint appears only if, 3 s later, the player has neither started dragging nor is a
        // cookie being eaten.
        if (animating == false && dragging == false)
        {
            tipHand[11].SetActive(true);
        }
    }

    /// <summary>
    /// Acts only on the cookie whose instance ID matches and that is currentGameObject, and only
    /// while no other cookie is being eaten.
    /// </summary>
    private IEnumerator MarieEatingCoroutine(int instanceID)
    {
        foreach (Button cookie in decoratedCookies)
        {
            if (instanceID == cookie.GetInstanceID() && animating == false && currentGameObject == cookie)
            {
                dragging = false;
                animating = true;
                // One jump 30 units high towards (-250, 335) lasting 1 s; the coroutine waits
                // until that tween is killed before moving on.
                yield return cookie.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-250, 335), 30f, 1, 1).WaitForKill();
                cookie.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 250), .5f);
                cookie.transform.DOScale(new Vector2(0, 0), 1);

                // The integer overload excludes the upper bound, so AnimIndex is 0 or 1 and one of
                // the two eating animations plays on track 4.
                int AnimIndex = UnityEngine.Random.Range(0, 2);
                if (AnimIndex == 0) { MarieEating.GetComponent<SkeletonAnimation>().state.SetAnimation(4, "eat2", false); }
                else if (AnimIndex == 1) { MarieEating.GetComponent<SkeletonAnimation>().state.SetAnimation(4, "eat3", false); }

                yield return new WaitForSeconds(.5f);
                MusicManager.Instance.PlaySound("NyamNyam");
                cookie.gameObject.SetActive(false);
                stars[5].Play();
                // Cleared after 0.5 s, so the next cookie may be fed while this one's 6 s wait is
                // still running.
                animating = false;
                // The idle reset and the end check wait 6 s so the eating animation can finish;
                // cookieAmount drops only then, so only the last cookie's check finds none left.
                yield return new WaitForSeconds(6f);
                cookieAmount--;

                MarieEating.GetComponent<SkeletonAnimation>().state.SetAnimation(4, "idle", true);

                if (cookieAmount <= 0)
                {
                    HideTips();
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.MarieEating));
                    StartCoroutine(MarieCongratulations());
                }

                else if (animating == false && dragging == false && cookieAmount > 0)
                {
                    tipHand[11].SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Waits 2 s, shows the speech bubble from alpha 0, then shows the done button 4 s after the
    /// text fades in.
    /// </summary>
    private IEnumerator MarieCongratulations()
    {
        yield return new WaitForSeconds(2f);
        objSparkling.SetActive(true);
        MusicManager.Instance.PlaySound("Voice_ura");
        Color col = MarieEatingSpeech.GetComponent<Image>().color;
        col.a = 0f;
        MarieEatingSpeech.GetComponent<Image>().color = col;
        yield return MarieEatingSpeech.GetComponent<Image>().DOFade(1f, .5f).WaitForKill();
        // The rename happens before the localize message is published, so whatever handles that
        // message sees the object named "Perfect".
        MarieEatingSpeechText.gameObject.name = "Perfect";
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_TEXT, MarieEatingSpeechText));
        MarieEatingSpeechText.DOFade(1f, .3f);
        yield return new WaitForSeconds(4f);
        doneButton.gameObject.SetActive(true);
    }
    private void UpAndDownButtonTurned()
    {
        // The arrows are faded rather than disabled; the 145 thresholds sit 5 inside the 150 stops
        // so a position that lands near a stop still counts as reached.
        if (shapeScroll.transform.GetComponent<RectTransform>().anchoredPosition.y <= -145) { shapeUp.GetComponent<Image>().DOFade(0, .3f); }
        if (shapeScroll.transform.GetComponent<RectTransform>().anchoredPosition.y > -145) { shapeUp.GetComponent<Image>().DOFade(1, .3f); }
        if (shapeScroll.transform.GetComponent<RectTransform>().anchoredPosition.y >= 145) { shapeDown.GetComponent<Image>().DOFade(0, .3f); }
        if (shapeScroll.transform.GetComponent<RectTransform>().anchoredPosition.y < 145) { shapeDown.GetComponent<Image>().DOFade(1, .3f); }
    }
    private IEnumerator AfterCookiesReady()
    {
        yield return new WaitForSeconds(3f);
        mainCanvas.SetActive(false);
        backGroundCanvas.SetActive(false);
        shadows[3].SetActive(false);
        mashaEatingBackgroundCanvas.SetActive(true);
        mashaEatingCanvas.SetActive(true);
        (plate.GetComponent<RectTransform>()).DOAnchorPosX(-2500, 0);
        foreach (Button but in decoratedCookies)
        {
            // Each drag event forwards the cookie's instance ID; the subscriptions are added to
            // disposables so they end when that collection is disposed.
            but.OnBeginDragAsObservable()
                .Subscribe(_ => { OnBeginDrag(but.GetInstanceID()); })
                .AddTo(disposables);
            but.OnDragAsObservable()
                .Subscribe(_ => { OnDrag(but.GetInstanceID()); })
                .AddTo(disposables);
            but.OnEndDragAsObservable()
                .Subscribe(_ => { OnEndDrag(but.GetInstanceID()); })
                .AddTo(disposables);
        }
        StartCoroutine(BeforeMarieEating());
    }
}
