/*
 * Drives the drop interactions of a cooking minigame. A 2D trigger contact from a tagged prop
 * starts the coroutine for that step, and pointer entries over shape buttons or while dragging
 * start the shape and serving coroutines. The shared flags animating and dragging, and the Unity
 * null checks on props that have already been destroyed, decide what may start and which tip hand
 * appears. Each ingredient coroutine follows the same order: tween the prop in, step through frame
 * objects, reveal its entry in ingredientsInPan, send the prop off and destroy it, clear
 * animating, call CheckIngredients, then after three idle seconds point a tip hand at a remaining
 * ingredient. Pin contacts advance the dough frames and finish the Dough stage. Cutter contacts
 * reveal shapes picked by one shared cutCount.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using UniRx;

public partial class CookingGameView : MonoBehaviour
{
    /// <summary>
    /// Unity calls this when another 2D collider enters this object's trigger. Tags are distinct
    /// strings, so at most one branch matches a given collider. Most branches turn off the collider
    /// of their matching prop field before starting the coroutine, so a second contact from that
    /// prop cannot start the same coroutine again while it is still running.
    /// </summary>
    void OnTriggerEnter2D(Collider2D item)
    {
        if (item.tag == "Flour")
        {
            // Every recognised drop hides the guiding arrow first. Each ingredient branch also
            // sets animating, which the later tip-hand checks read.
            tipArrow.SetActive(false);
            animating = true;
            flour.GetComponent<BoxCollider2D>().enabled = false;
            StartCoroutine(FlourPouring());
        }

        if (item.tag == "Sugar")
        {
            tipArrow.SetActive(false);
            animating = true;
            sugarCube.GetComponent<BoxCollider2D>().enabled = false;
            StartCoroutine(SugarCubeCoroutine());
        }

        if (item.tag == "Egg")
        {
            tipArrow.SetActive(false);
            animating = true;
            egg.GetComponent<CapsuleCollider2D>().enabled = false;
            StartCoroutine(EggCoroutine());
        }

        if (item.tag == "Kettle")
        {
            tipArrow.SetActive(false);
            animating = true;
            kettle.GetComponent<BoxCollider2D>().enabled = false;
            StartCoroutine(Watering());
        }

        if (item.tag == "Whisk")
        {
            tipArrow.SetActive(false);
            animating = true;
            whisk.GetComponent<PolygonCollider2D>().enabled = false;
            StartCoroutine(WhiskMixing());
        }

        if (item.tag == "Dough")
        {
            tipArrow.SetActive(false);
            animating = true;
            dough.GetComponent<CircleCollider2D>().enabled = false;
            StartCoroutine(ReadyToPin());
        }

        // The pin keeps its collider, so every contact counts. pinPasses changes the picture only
        // on even counts (2, 4, 6, 8, 10), and odd contacts only hide the arrow. For example, the
        // third pass shows nothing new, and the fourth swaps doughFrames[0] for doughFrames[1].
        // Passes after the tenth only raise the counter.
        if (item.tag == "Pin")
        {
            tipArrow.SetActive(false);
            pinPasses++;
            // animating is cleared only at the second pass. The pinning sound plays at passes 2, 6
            // and 8 but not at 4.
            if (pinPasses == 2)
            {
                doughFrames[0].gameObject.SetActive(true);
                animating = false;
                MusicManager.Instance.PlaySound("Cooking_Dough_Pinning");
            }
            else if (pinPasses == 4)
            {
                // Each step shows the next frame and hides the previous one, so from the fourth
                // pass on only one dough frame is visible at a time.
                doughFrames[1].gameObject.SetActive(true);
                doughFrames[0].gameObject.SetActive(false);
            }
            else if (pinPasses == 6)
            {
                doughFrames[2].gameObject.SetActive(true);
                doughFrames[1].gameObject.SetActive(false);
                MusicManager.Instance.PlaySound("Cooking_Dough_Pinning");
            }
            else if (pinPasses == 8)
            {
                doughFrames[3].gameObject.SetActive(true);
                doughFrames[2].gameObject.SetActive(false);
                MusicManager.Instance.PlaySound("Cooking_Dough_Pinning");
            }
            else if (pinPasses == 10)
            {
                // On the tenth contact the last dough frame shows, the pin is sent away, and stage
                // Dough is published as EVENT_STAGE_FINISHED to whatever listens on the default broker.
                doughFrames[4].gameObject.SetActive(true);
                doughFrames[3].gameObject.SetActive(false);
                pinAnimating = true;
                StartCoroutine(PinEscape());
                MessageBroker.Default.Publish<MessageBase>(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CookingStage.Dough, null));
            }
        }

        if (item.tag == "Heart")
        {
            tipArrow.SetActive(false);
            animating = true;
            // Unlike the other cutter tags, the heart branch also clears currentGameObject.
            currentGameObject = null;
            // One shared counter cutCount picks the next shape slot for every cutter tag. It is never
            // reset here, so the slots fill in order across cutters, and after the fifth cut no
            // new shape appears even though Shaping still starts.
            cutCount++;
            if (cutCount == 1)
            {
                heartShapes[0].gameObject.SetActive(true);
                // DOFade tweens the image alpha to 1 over three seconds, so the shape fades in
                // from whatever alpha it had before.
                heartShapes[0].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 2)
            {
                heartShapes[1].gameObject.SetActive(true);
                heartShapes[1].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 3)
            {
                heartShapes[2].gameObject.SetActive(true);
                heartShapes[2].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 4)
            {
                heartShapes[3].gameObject.SetActive(true);
                heartShapes[3].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 5)
            {
                heartShapes[4].gameObject.SetActive(true);
                heartShapes[4].GetComponent<Image>().DOFade(1, 3f);
            }
            // Shaping starts on every heart drop, whatever value cutCount has reached.
            StartCoroutine(Shaping());
        }

        if (item.tag == "Fir")
        {
            tipArrow.SetActive(false);
            animating = true;
            // cutCount is shared with the other cutters. If a heart cut came first (cutCount 1,
            // heartShapes[0]), this fir cut makes it 2 and reveals firShapes[1], not firShapes[0].
            cutCount++;
            if (cutCount == 1)
            {
                firShapes[0].gameObject.SetActive(true);
                firShapes[0].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 2)
            {
                firShapes[1].gameObject.SetActive(true);
                firShapes[1].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 3)
            {
                firShapes[2].gameObject.SetActive(true);
                firShapes[2].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 4)
            {
                firShapes[3].gameObject.SetActive(true);
                firShapes[3].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 5)
            {
                firShapes[4].gameObject.SetActive(true);
                firShapes[4].GetComponent<Image>().DOFade(1, 3f);
            }
            StartCoroutine(Shaping());
        }

        if (item.tag == "Bell")
        {
            tipArrow.SetActive(false);
            animating = true;
            cutCount++;
            if (cutCount == 1)
            {
                bellShapes[0].gameObject.SetActive(true);
                bellShapes[0].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 2)
            {
                bellShapes[1].gameObject.SetActive(true);
                bellShapes[1].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 3)
            {
                bellShapes[2].gameObject.SetActive(true);
                bellShapes[2].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 4)
            {
                bellShapes[3].gameObject.SetActive(true);
                bellShapes[3].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 5)
            {
                bellShapes[4].gameObject.SetActive(true);
                bellShapes[4].GetComponent<Image>().DOFade(1, 3f);
            }
            StartCoroutine(Shaping());
        }

        if (item.tag == "Squirrel")
        {
            tipArrow.SetActive(false);
            animating = true;
            cutCount++;
            if (cutCount == 1)
            {
                squirrelShapes[0].gameObject.SetActive(true);
                squirrelShapes[0].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 2)
            {
                squirrelShapes[1].gameObject.SetActive(true);
                squirrelShapes[1].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 3)
            {
                squirrelShapes[2].gameObject.SetActive(true);
                squirrelShapes[2].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 4)
            {
                squirrelShapes[3].gameObject.SetActive(true);
                squirrelShapes[3].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 5)
            {
                squirrelShapes[4].gameObject.SetActive(true);
                squirrelShapes[4].GetComponent<Image>().DOFade(1, 3f);
            }
            StartCoroutine(Shaping());
        }

        if (item.tag == "Fish")
        {
            tipArrow.SetActive(false);
            animating = true;
            cutCount++;
            if (cutCount == 1)
            {
                fishShapes[0].gameObject.SetActive(true);
                fishShapes[0].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 2)
            {
                fishShapes[1].gameObject.SetActive(true);
                fishShapes[1].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 3)
            {
                fishShapes[2].gameObject.SetActive(true);
                fishShapes[2].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 4)
            {
                fishShapes[3].gameObject.SetActive(true);
                fishShapes[3].GetComponent<Image>().DOFade(1, 3f);
            }
            else if (cutCount == 5)
            {
                fishShapes[4].gameObject.SetActive(true);
                fishShapes[4].GetComponent<Image>().DOFade(1, 3f);
            }
            StartCoroutine(Shaping());
        }

        if (item.tag == "CookedHeart")
        {
            tipArrow.SetActive(false);
            // cookiesPlaced counts baked cookies served, both from these drops and from pointer drops in
            // OnPointerEnter. Only the first entry of each cooked array has its collider turned
            // off.
            cookiesPlaced++;
            animating = true;
            cookedHeartShapes[0].GetComponent<BoxCollider2D>().enabled = false;
            MusicManager.Instance.PlaySound("ItemJump");
            // FinalPlacing starts for each cooked shape tag after the jump sound. These five
            // branches differ only in which array's first collider they switch off.
            StartCoroutine(FinalPlacing());
        }

        if (item.tag == "CookedFir")
        {
            tipArrow.SetActive(false);
            cookiesPlaced++;
            animating = true;
            cookedFirShapes[0].GetComponent<BoxCollider2D>().enabled = false;
            MusicManager.Instance.PlaySound("ItemJump");
            StartCoroutine(FinalPlacing());
        }

        if (item.tag == "CookedBell")
        {
            tipArrow.SetActive(false);
            cookiesPlaced++;
            animating = true;
            cookedBellShapes[0].GetComponent<BoxCollider2D>().enabled = false;
            MusicManager.Instance.PlaySound("ItemJump");
            StartCoroutine(FinalPlacing());
        }

        if (item.tag == "CookedSquirrel")
        {
            tipArrow.SetActive(false);
            cookiesPlaced++;
            animating = true;
            cookedSquirrelShapes[0].GetComponent<BoxCollider2D>().enabled = false;
            MusicManager.Instance.PlaySound("ItemJump");
            StartCoroutine(FinalPlacing());
        }

        if (item.tag == "CookedFish")
        {
            tipArrow.SetActive(false);
            cookiesPlaced++;
            animating = true;
            cookedFishShapes[0].GetComponent<BoxCollider2D>().enabled = false;
            MusicManager.Instance.PlaySound("ItemJump");
            StartCoroutine(FinalPlacing());
        }
    }


    /// <summary>
    /// Called with an instance id, which is compared against each Button component's GetInstanceID,
    /// not against its game object's id. A match counts only while CookingScrollDrag.itemHeld is
    /// set.
    /// </summary>
    void OnPointerEnter(int instanceID)
    {
        foreach (Button shapeButton in shapeButtons)
        {
            if (instanceID == shapeButton.GetInstanceID() && CookingScrollDrag.itemHeld)
            {
                // A visible imgAd or imgLock child on the matched button returns from the whole
                // method. That also skips the dragging block below, so no cookie is placed on that
                // entry.
                if (shapeButton.transform.Find("imgAd") != null && shapeButton.transform.Find("imgAd").gameObject.activeSelf)
                {
                    return;
                }
                if (shapeButton.transform.Find("imgLock") != null && shapeButton.transform.Find("imgLock").gameObject.activeSelf)
                {
                    return;
                }
                // The loop keeps going after a match, so every button whose id matches would start
                // its own ShapeNavigated.
                StartCoroutine(ShapeNavigated(shapeButton));
            }
        }

        // Placing and eating run as two separate coroutines that share the same instance id. Both
        // start on every pointer entry while dragging is set, and each entry also raises cookiesPlaced.
        if (dragging)
        {
            tipArrow.SetActive(false);
            cookiesPlaced++;

            StartCoroutine(PlacingCookies(instanceID));
            StartCoroutine(MarieEatingCoroutine(instanceID));
        }
    }
    /// <summary>
    /// Tilts the flour bag over the pan, shows five stacked pouring frames that are hidden together
    /// at the end, then sends the bag off. With animationDelay d, frame 5 appears at 0.5 + 4d
    /// seconds, and CheckIngredients runs at 2 + 4d. For example, d = 0.1 gives 2.4 seconds.
    /// </summary>
    IEnumerator FlourPouring()
    {
        flour.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-380f, 60), 0.5f);
        flour.transform.DOLocalRotate(new Vector3(0, 0, 60), 0.5f);
        // The wait matches the 0.5 s move and tilt tweens, so pouring begins once the bag is in
        // place.
        yield return new WaitForSeconds(0.5f);
        tipHand[0].SetActive(false);
        HideTips();
        MusicManager.Instance.PlaySound("flourPouring");
        flourPouringFrame1.SetActive(true);
        yield return new WaitForSeconds(animationDelay);
        flourPouringFrame2.SetActive(true);
        yield return new WaitForSeconds(animationDelay);
        flourPouringFrame3.SetActive(true);
        // The flour layer in the pan grows to full scale and rises to anchored y 80 while the
        // later frames play.
        ingredientsInPan[0].gameObject.SetActive(true);
        ingredientsInPan[0].transform.DOScale(new Vector2(1f, 1f), 0.5f);
        ingredientsInPan[0].GetComponent<RectTransform>().DOAnchorPosY(80, 0.5f);
        yield return new WaitForSeconds(animationDelay);
        flourPouringFrame4.SetActive(true);
        yield return new WaitForSeconds(animationDelay);
        flourPouringFrame5.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        flourPouringFrame1.SetActive(false);
        flourPouringFrame2.SetActive(false);
        flourPouringFrame3.SetActive(false);
        flourPouringFrame4.SetActive(false);
        flourPouringFrame5.SetActive(false);
        flour.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
        // DOMove uses the shared world position startPos, with an OutBack ease and overshoot 0.8,
        // so the bag springs back before the exit slide.
        flour.transform.DOMove(startPos, 0.5f).SetEase(Ease.OutBack, 0.8f, 0.5f);

        yield return new WaitForSeconds(0.5f);

        MusicManager.Instance.PlaySound("ItemOut");
        // Slides the bag far off to anchored x 3000. It is destroyed only after the 0.5 s wait,
        // once this 0.4 s tween has finished.
        flour.GetComponent<RectTransform>().DOAnchorPos(new Vector2(3000f, -200), 0.4f).SetEase(Ease.InBack, 0.8f, 0.5f);
        HideTips();
        yield return new WaitForSeconds(0.5f);
        Destroy(flour.gameObject);
        // animating is cleared before CheckIngredients is called and before the three-second hint
        // wait.
        animating = false;
        CheckIngredients();

        yield return new WaitForSeconds(3f);
        // A destroyed Unity object tests false, so the kettle hint (tipHand[1]) appears only if
        // the kettle still exists and the player is neither dragging nor mid-animation after three
        // seconds.
        if (kettle && !dragging && !animating)
        {
            tipHand[1].SetActive(true);
        }
    }

    /// <summary>
    /// Hops the sugar cube into the pan, shrinks it while the pan's sugar layer grows, then slides
    /// the separate sugar container away.
    /// </summary>
    IEnumerator SugarCubeCoroutine()
    {
        MusicManager.Instance.PlaySound("ItemJump");
        // WaitForKill yields until the jump tween is killed, which under DOTween's default
        // auto-kill happens when it completes. The jump has power 100, one bounce and lasts 0.5 s.
        yield return sugarCube.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-670f, -205), 100, 1, 0.5f).WaitForKill();

        // The cube shrinks to 0.001 scale while ingredientsInPan[2] grows to 0.6 over the same
        // half second.
        sugarCube.transform.DOScale(new Vector2(0.001f, 0.001f), 0.5f);
        ingredientsInPan[2].gameObject.SetActive(true);
        ingredientsInPan[2].transform.DOScale(new Vector2(0.6f, 0.6f), 0.5f);

        yield return new WaitForSeconds(0.5f);

        MusicManager.Instance.PlaySound("ItemOut");
        sugar.GetComponent<RectTransform>().DOAnchorPosX(2500f, 0.5f).SetEase(Ease.InBack, 0.8f, 0.5f);
        HideTips();
        yield return new WaitForSeconds(0.5f);
        Destroy(sugar.gameObject);
        // The container is destroyed at once, while the cube is destroyed with a one-second delay.
        Destroy(sugarCube.gameObject, 1f);
        animating = false;
        CheckIngredients();

        yield return new WaitForSeconds(3f);
        // The else-if chain shows at most one hint, checked in the order flour, kettle, egg
        // (tipHand[3]). For example, with the flour gone and the kettle still present, tipHand[1]
        // shows.
        if (flour && !dragging && !animating)
        {
            tipHand[0].SetActive(true);
        }
        else if (!flour && kettle && !dragging && !animating)
        {
            tipHand[1].SetActive(true);
        }
        else if (!flour && !kettle && egg && !dragging && !animating)
        {
            tipHand[3].SetActive(true);
        }
    }

    /// <summary>
    /// Tilts the kettle 30 degrees and plays water frames 0 to 3, each replacing the one before.
    /// Frame 4 joins frame 3, and both are hidden after half a second.
    /// </summary>
    IEnumerator Watering()
    {
        kettle.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-250f, 225f), 0.5f);
        kettle.transform.DOLocalRotate(new Vector3(0, 0, 30), 0.5f);

        yield return new WaitForSeconds(0.5f);

        MusicManager.Instance.PlaySound("pouringWater");
        waterFrames[0].SetActive(true);
        yield return new WaitForSeconds(animationDelay);
        waterFrames[1].SetActive(true);
        waterFrames[0].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        waterFrames[2].SetActive(true);
        waterFrames[1].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        waterFrames[3].SetActive(true);
        waterFrames[2].SetActive(false);
        waterFrames[4].SetActive(true);        
        // The water layer in the pan appears as the last frames show and slides to anchored y 50.
        ingredientsInPan[1].gameObject.SetActive(true);
        ingredientsInPan[1].GetComponent<RectTransform>().DOAnchorPosY(50, 0.5f);

        yield return new WaitForSeconds(0.5f);

        waterFrames[3].SetActive(false);
        waterFrames[4].SetActive(false);
        kettle.transform.DOLocalRotate(new Vector3(0, 0, 00), 0.5f);
        kettle.transform.DOMove(startPos, 0.5f).SetEase(Ease.OutBack, 0.8f, 0.5f);

        yield return new WaitForSeconds(0.5f);

        MusicManager.Instance.PlaySound("ItemOut");
        kettle.GetComponent<RectTransform>().DOAnchorPos(new Vector2(2500f, -250), 0.5f).SetEase(Ease.InBack, 0.8f, 0.5f);
        HideTips();
        // kettleAnim is set during the exit slide, before the kettle object is destroyed.
        kettleAnim = true;
        yield return new WaitForSeconds(0.5f);
        Destroy(kettle.gameObject);
        animating = false;
        CheckIngredients();

        yield return new WaitForSeconds(3f);
        // These are two separate ifs, but both require the same idle state and test flour in
        // opposite ways, so at most one hint appears. No egg hint is offered from here.
        if (flour && !dragging && !animating)
        {
            tipHand[0].SetActive(true);
        }
        if (!flour && sugar && !dragging && !animating)
        {
            tipHand[2].SetActive(true);
        }
    }

    /// <summary>
    /// Moves the egg to the pan, swaps it for the broken egg, splits the halves apart, tilts the
    /// right half, then plays five egg frames before the pan's egg layer appears.
    /// </summary>
    IEnumerator EggCoroutine()
    {
        egg.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-600f, -25f), 0.5f);

        yield return new WaitForSeconds(0.5f);

        MusicManager.Instance.PlaySound("egg");
        // The whole egg is destroyed as soon as it arrives, and brokenEgg takes over its place in
        // the animation.
        Destroy(egg.gameObject);
        brokenEgg.SetActive(true);
        // The jump target's y is this view's world position y plus 230, used as an anchored
        // coordinate.
        brokenEgg.GetComponent<RectTransform>().DOJumpAnchorPos(new Vector2(-750f, transform.position.y + 230), 50f, 1, 0.3f);
        var rightHalfMove = rightBrokenEgg.GetComponent<RectTransform>().DOAnchorPos(new Vector2(100f, -6f), 0.3f);
        rightBrokenEggInner.GetComponent<RectTransform>().DOAnchorPos(new Vector2(100f, -6f), 0.3f);
        leftBrokenEgg.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-55f, -20f), 0.3f);
        // Only the right half's tween is awaited. The other two half tweens have the same 0.3 s
        // duration, so they finish at the same time.
        yield return rightHalfMove.WaitForKill();

        rightBrokenEgg.transform.DOLocalRotate(new Vector3(0, 0, -20), 1f);
        rightBrokenEggInner.transform.DOLocalRotate(new Vector3(0, 0, -20), 1f);

        // Each frame replaces the one before it, and the last is hidden before ingredientsInPan[3]
        // scales to 0.5 over one second. The frames take 5 × animationDelay in total.
        eggFrames[0].SetActive(true);
        yield return new WaitForSeconds(animationDelay);
        eggFrames[1].SetActive(true);
        eggFrames[0].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        eggFrames[2].SetActive(true);
        eggFrames[1].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        eggFrames[3].SetActive(true);
        eggFrames[2].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        eggFrames[4].SetActive(true);
        eggFrames[3].SetActive(false);
        yield return new WaitForSeconds(animationDelay);
        eggFrames[4].SetActive(false);
        ingredientsInPan[3].gameObject.SetActive(true);
        ingredientsInPan[3].transform.DOScale(new Vector2(0.5f, 0.5f), 1f);

        // The broken egg returns to the shared startPos with an OutBack ease before it slides off
        // to anchored x 2500 and is destroyed.
        brokenEgg.transform.DOMove(startPos, 0.5f).SetEase(Ease.OutBack, 0.8f, 1f);

        yield return new WaitForSeconds(0.5f);

        MusicManager.Instance.PlaySound("ItemOut");
        brokenEgg.GetComponent<RectTransform>().DOAnchorPosX(2500f, 0.5f).SetEase(Ease.InBack, 0.8f, 0.5f);
        HideTips();
        yield return new WaitForSeconds(0.5f);
        Destroy(brokenEgg.gameObject);
        animating = false;
        CheckIngredients();


        yield return new WaitForSeconds(3f);
        // The hint priority here is flour, then kettle, then sugar (tipHand[2]), and at most one
        // of them is shown.
        if (flour && !dragging && !animating)
        {
            tipHand[0].SetActive(true);
        }
        else if (!flour && kettle && !dragging && !animating)
        {
            tipHand[1].SetActive(true);
        }
        else if (!flour && !kettle && sugar && !dragging && !animating)
        {
            tipHand[2].SetActive(true);
        }
    }
}
