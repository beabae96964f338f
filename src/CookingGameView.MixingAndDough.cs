/*
 * Three coroutines play the mixing and dough stages of the cooking scene as DOTween animations on
 * UI elements. WhiskMixing rocks the whisk while cross-fading the pan mixture frames and hiding
 * the ingredients, then sends the whisk off screen, clears the animating flag and publishes a
 * stage-finished message for the Mixing stage. ReadyToPin jumps the dough aside, slides both pans
 * off screen and brings in the pin. PinEscape returns the pin and then moves it off screen. Each
 * coroutine ends by waiting and then showing a tip hand only if the player is not dragging and no
 * animation is running.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class CookingGameView : MonoBehaviour
{
    /// <summary>
    /// The whisk rotates between +5 and -5 degrees every 0.3 seconds to rock it, while mixture
    /// frames 1, 0 and 2 fade in and out in turn; the last rotation back to 0 levels it before it
    /// leaves.
    /// </summary>
    IEnumerator WhiskMixing()
    {
        var whiskTween = whisk.transform.GetComponent<RectTransform>()
            .DOJumpAnchorPos(new Vector2(-530f, 100), 70f, 1, 0.5f);
        whisk.transform.DOScale(new Vector2(1.4f, 1.4f), 0.5f);
        // whiskHalf is hidden only after the whisk has landed on the pan.
        yield return whiskTween.WaitForKill();
        whiskHalf.gameObject.SetActive(false);
        whisk.transform.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0f, 0f, 5f), 0.3f);
        panMixtureFrames[1].SetActive(true);
        panMixtureFrames[1].GetComponent<Image>().DOFade(1f, 0.6f);
        yield return new WaitForSeconds(0.3f);
        ingredientsInPan[0].GetComponent<Image>().DOFade(0f, 0.3f);
        ingredientsInPan[1].GetComponent<Image>().DOFade(0f, 0.3f);
        ingredientsInPan[2].GetComponent<Image>().DOFade(0f, 0.3f);
        ingredientsInPan[3].GetComponent<Image>().DOFade(0f, 0.3f);

        panMixtureFrames[0].SetActive(true);
        whisk.transform.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0f, 0f, -5f), 0.3f);
        yield return new WaitForSeconds(0.3f);
        // The ingredients are deactivated after a 0.3 second wait, which gives their 0.3 second
        // fades time to finish.
        ingredientsInPan[0].gameObject.SetActive(false);
        ingredientsInPan[1].gameObject.SetActive(false);
        ingredientsInPan[2].gameObject.SetActive(false);
        ingredientsInPan[3].gameObject.SetActive(false);
        whisk.transform.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0f, 0f, 5f), 0.3f);

        yield return new WaitForSeconds(0.3f);
        panMixtureFrames[0].SetActive(false);
        panMixtureFrames[0].GetComponent<Image>().DOFade(0f, 0.5f);
        whisk.transform.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0f, 0f, -5f), 0.3f);
        yield return new WaitForSeconds(0.3f);
        panMixtureFrames[2].SetActive(true);
        panMixtureFrames[2].GetComponent<Image>().DOFade(1f, 0.5f);
        whisk.transform.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0f, 0f, 5f), 0.3f);
        yield return new WaitForSeconds(0.3f);
        panMixtureFrames[1].SetActive(false);
        panMixtureFrames[1].GetComponent<Image>().DOFade(0f, 0.5f);
        whisk.transform.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0f, 0f, -5f), 0.3f);
        yield return new WaitForSeconds(0.3f);
        whisk.transform.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0f, 0f, 5f), 0.3f);
        dough.GetComponent<Image>().DOFade(1f, 0.5f);
        yield return new WaitForSeconds(0.3f);
        whisk.transform.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0f, 0f, 0f), 0.3f);
        dough.gameObject.SetActive(true);
        panMixtureFrames[2].GetComponent<Image>().DOFade(0f, 0.5f);
        yield return new WaitForSeconds(0.3f);
        whiskHalf.gameObject.SetActive(true);
        // Blocks until the return move ends; OutBack with an overshoot of 0.8 makes the whisk pass
        // its start position slightly before settling.
        yield return whisk.transform.DOMove(startPos, 0.5f).SetEase(Ease.OutBack, 0.8f, 1).WaitForKill();
        panMixtureFrames[2].SetActive(false);
        MusicManager.Instance.PlaySound("ItemOut");
        whisk.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(2500, 0), 0.5f).SetEase(Ease.InBack, 0.8f, 0.5f);
        tipArrowPosition.GetComponent<RectTransform>().DOAnchorPos(new Vector2(600f, -200f), 0f);
        // The animating flag is cleared before the stage-finished message is published.
        animating = false;
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.Mixing, null));
        // The 2 second delay outlasts the 0.5 second exit tween, so the whisk is off screen before
        // it is destroyed.
        Destroy(whisk.gameObject, 2f);
        yield return new WaitForSeconds(3f);

        // After 3 seconds, tip hand 5 is shown only if no drag or animation has started in the
        // meantime.
        if (!dragging && !animating)
        {
            tipHand[5].SetActive(true);
        }
    }

    IEnumerator ReadyToPin()
    {
        yield return dough.transform.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(530, -470), 150, 1,
            0.5f).WaitForKill();
        // Only the pan tween is awaited, and pan1 and shadow 4 use the same 0.5 second duration,
        // so all three finish together.
        var panTween = pan.transform.GetComponent<RectTransform>().DOAnchorPosX(-2500, 0.5f)
            .SetEase(Ease.InBack, 0.8f, 0.5f);
        pan1.transform.GetComponent<RectTransform>().DOAnchorPosX(-2500, 0.5f)
            .SetEase(Ease.InBack, 0.8f, 1f);
        shadows[4].GetComponent<RectTransform>().DOAnchorPosX(-2500, 0.5f)
            .SetEase(Ease.InBack, 0.8f, 1f);
        yield return panTween.WaitForKill();
        shadows[4].SetActive(false);
        MessageBroker.Default.Publish(
            MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Voice_Zaleplu", null));
        pin.gameObject.SetActive(true);
        // The pinAnimating flag and the disabled raycast stop the pin from being grabbed until its
        // entry tween ends. The flag is also checked before the tip is shown.
        pinAnimating = true;
        pin.GetComponent<Image>().raycastTarget = false;
        MusicManager.Instance.PlaySound("ItemIn");

        var pinTween = pin.transform.GetComponent<RectTransform>()
            .DOAnchorPos(new Vector2(-800, -550), 0.5f).SetEase(Ease.OutBack, .8f, 0.5f);
        // From this point the dough can receive pointer events.
        dough.GetComponent<Image>().raycastTarget = true;
        // Both pans are deactivated here, after the pan tween has finished.
        pan.gameObject.SetActive(false);
        pan1.gameObject.SetActive(false);
        yield return pinTween.WaitForKill();
        shadows[5].SetActive(true);
        pinAnimating = false;
        pin.GetComponent<Image>().raycastTarget = true;
        yield return new WaitForSeconds(2f);
        if (!dragging && !pinAnimating)
        {
            tipHand[6].SetActive(true);
        }
    }

    IEnumerator PinEscape()
    {
        // This move is not awaited through the tween. A fixed wait of the same 0.5 seconds comes
        // before the exit slide.
        pin.transform.DOMove(startPos, 0.5f);
        yield return new WaitForSeconds(0.5f);
        pin.transform.GetComponent<RectTransform>().DOAnchorPosX(-3000, 0.5f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(3f);

        // Tip hand 10 is shown only if the view is idle and no shape has been chosen.
        if (!animating && !dragging && !shapeChosen)
        {
            tipHand[10].SetActive(true);
        }
    }
}
