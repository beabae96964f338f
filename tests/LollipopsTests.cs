/*
 * Plays the lollipops level and checks analytics, sliders and hints. It covers the lock screen
 * before purchase, buying through it, syrup making, choosing a shape (including locked ones),
 * pouring, sticks, freezing, eating and teeth cleaning. OpenLevel stops at the lock screen.
 * BuyAndMakeSyrup marks the pack paid, buys it, answers the parents' question and makes the syrup,
 * so the tests that use it start at shape choosing. PlayToTheDirtySpots then runs from the chosen
 * shape until the bacteria are tapped.
 */
using System.Linq;
using EasyMobile;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LollipopsTests : GameTest
    {
        /// <summary>From the start into the level, until its lock screen is up.</summary>
        void OpenLevel()
        {
            StartGame();
            Do("tap btnStart", "wait 1.5", "tap btnLollipops", "wait 2", "wait 8");
        }

        void AnswerTheParents()
        {
            // The answer comes from AnswerTo on the shown question text. The same gate guards both
            // the level purchase and the decoration store's Everything purchase.
            Do("type txtAnswer " + AnswerTo(TextOf("txtQuestion")), "tap btnOk", "wait 0.5");
        }

        /// <summary>The level bought through its lock screen, then the syrup made.</summary>
        void BuyAndMakeSyrup()
        {
            OpenLevel();
            InAppPurchasing.MarkPaid(StoreManager.Instance.GetProductID(StoreProduct.CookingLollipopsPack));
            Do("tap btnBuyLevel", "wait 0.5");
            AnswerTheParents();
            // Kettle, jam, sugar and scoop go into the pan in this order, each given time to play
            // out.
            Do("drag kettle pan", "wait 3", "drag jam pan", "wait 3", "drag sugar pan", "wait 3", "drag scoop pan", "wait 8");
        }

        void Pour(int times)
        {
            // Each pour drags the pan onto the form and then allows 3 s for the filling.
            for (int i = 0; i < times; i++) Do("drag pan form", "wait 3");
        }

        /// <summary>From the chosen chicken shape until all seven bacteria are tapped.</summary>
        void PlayToTheDirtySpots()
        {
            // Three pours fill the shape's three cavities. Sticks, fridge, table, eating and the
            // 14 s wait before the toothbrush follow.
            Pour(3);
            Do("drag sticksButton form", "wait 1", "drag sticksButton form", "wait 1", "drag sticksButton form", "wait 2");
            Do("drag form formInTheFridge", "wait 8", "drag formInTheFridge tableTrigger", "wait 6");
            for (int i = 0; i < 3; i++) Do("drag chicken[" + i + "] MarieEatingTrigger", "wait 2.5");
            Do("wait 14", "drag toothBrushButton MarieEatingTrigger", "wait 1");
            for (int i = 0; i < 7; i++) Do("tap bacteries[" + i + "]");
            Do("wait 1");
        }

        [Fact]
        public void AShapeTappedDuringTheGreetingIsOutOfReachAndTheLockStillOpens()
        {
            StartGame();
            // A tap on Lollipop1 during the greeting is ignored: 12 s later the lock screen is up
            // and no shape has been chosen.
            Do("tap btnStart", "wait 1.5", "tap btnLollipops", "wait 2", "tap Lollipop1", "wait 12");
            Assert.True(Active("pnlLock"));
            Assert.DoesNotContain("analytics Level:Lollipops:ShapeChoosingCompleted", Lines);
        }

        [Fact]
        public void TheUnboughtLevelOpensItsLockScreenWhereOnlyCloseLeadsOn()
        {
            OpenLevel();
            Assert.True(Active("pnlLock"));
            // One message switches the lock screen on. The ad button is disabled and its text says
            // no video is available.
            Assert.Single(Sent(MessageData.EVENT_SWITCH_LOCK_SCREEN));
            Assert.False(Object("btnWatchAd").GetComponent<Button>().interactable);
            Assert.Equal("No video right now. Try later!", TextOf("NoAdLeft"));

            // While the level is locked the kettle can't be dragged and the ad tap sends nothing.
            // The buy then ends unpaid, so LevelLollipops stays 0.
            Do("drag kettle pan", "tap btnWatchAd", "tap btnBuyLevel", "wait 0.5");
            Assert.Contains("no active object kettle", Lines);
            Assert.Empty(Sent(MessageData.EVENT_SHOW_REWARDED_AD));
            AnswerTheParents();
            Assert.Contains("purchase com.example.kitchen.lollipops failed: unpaid", Lines);
            Assert.Equal(0, PlayerPrefs.GetInt("LevelLollipops"));
            Assert.True(Active("pnlLock"));
            Assert.DoesNotContain(Lines, l => l.StartsWith("analytics Level:Lollipops:Syrup"));

            // Close leaves for the menu, which must be the last logged line.
            Do("tap btnClose", "wait 1");
            Assert.Equal("scene Menu", Lines.Last());
        }

        [Fact]
        public void TheLevelBoughtThroughItsLockScreenIsPlayedToTheEndAndBackToTheMenu()
        {
            BuyAndMakeSyrup();
            Assert.Equal(1, PlayerPrefs.GetInt("LevelLollipops"));
            Assert.False(Active("pnlLock"));
            // Once the syrup is made, all its items are hidden, and dragging Lollipop1 onto the
            // form shows lollipopShapes[1].
            Assert.All(new[] { "kettle", "jam", "sugar", "sugarCube", "scoop" }, item => Assert.False(Active(item)));
            Do("drag Lollipop1 form", "wait 4");
            Assert.True(Active("lollipopShapes[1]"));
            PlayToTheDirtySpots();
            // Each dirty spot is brushed by a drag with an extra argument. Done, after 8 s, then
            // ends the level.
            for (int i = 0; i < 3; i++) Do("drag toothBrushButton dirties[" + i + "] 10", "wait 1");
            Do("wait 8", "tap doneButton", "wait 1");

            string[] stages = { "Started", "SyrupCompleted", "ShapeChoosingCompleted", "SpillingCompleted", "StickingCompleted",
                "FreezingCompleted", "MarieEatingCompleted", "RemovingSweetsFromTeethCompleted", "TeethBrushingCompleted",
                "RemovingDirtiesFromTeethCompleted", "Completed" };
            // All eleven events must appear in order, with none missing or repeated.
            Assert.Equal(stages.Select(s => "analytics Level:Lollipops:" + s), LinesStarting("analytics Level:Lollipops:"));
            Assert.Equal("scene Menu", Lines.Last());
        }

        [Fact]
        public void ALockedShapeCannotBeChosenByDragOrTap()
        {
            BuyAndMakeSyrup();
            // Lollipop4, by drag or tap, opens the decoration store. Lollipop3, by drag or tap,
            // asks for a rewarded ad, and since none is ready neither shape is shown and Lollipop4
            // stays in the scroll.
            Do("drag Lollipop4 form", "tap Lollipop4", "wait 0.5");
            Assert.True(Active("pnlDecorationStore"));
            Do("tap btnCloseStore", "wait 0.5", "drag Lollipop3 form", "tap Lollipop3", "wait 2");
            Assert.Contains("ad rewarded not ready", Lines);
            Assert.False(Active("lollipopShapes[3]"));
            Assert.False(Active("lollipopShapes[4]"));
            Assert.Same(Object("shapeScrollProduct").transform, Object("Lollipop4").transform.parent);
            Assert.DoesNotContain("analytics Level:Lollipops:ShapeChoosingCompleted", Lines);

            // An unlocked shape is chosen by a tap alone.
            Do("tap Lollipop2", "wait 1");
            Assert.True(Active("lollipopShapes[2]"));
            Assert.Contains("analytics Level:Lollipops:ShapeChoosingCompleted", Lines);
        }

        [Fact]
        public void PaidEverythingFromTheDecorationStoreUnlocksTheShapesAtOnce()
        {
            BuyAndMakeSyrup();
            // Paying for Everything in the store unlocks shape 4 without leaving the level: after
            // the store is closed its lock is gone and a tap chooses it.
            InAppPurchasing.MarkPaid(StoreManager.Instance.GetProductID(StoreProduct.Everything));
            Do("tap Lollipop4", "wait 0.5", "tap btnGetEverything", "wait 0.5");
            AnswerTheParents();
            Do("tap btnCloseStore", "wait 0.5", "tap Lollipop4", "wait 1");

            Assert.False(Active("imgLock"));
            Assert.True(Active("lollipopShapes[4]"));
        }

        [Fact]
        public void ShapesAddedWhileTheDecorationsAreHiddenAnswerEachTapOnceWhenShownAgain()
        {
            GameObject decorations = null;
            // Hides Decorations as soon as a loaded scene shows it, so the shapes are added while
            // it is inactive. The handler is removed in finally so it can't outlive the test.
            UnityAction<Scene, LoadSceneMode> hide = (scene, mode) => { if (Active("Decorations")) (decorations = Object("Decorations")).SetActive(false); };
            SceneManager.sceneLoaded += hide;
            try { BuyAndMakeSyrup(); }
            finally { SceneManager.sceneLoaded -= hide; }
            // Shown again, a single tap on Lollipop4 must open the store and log exactly one
            // redirect.
            decorations.SetActive(true);
            Do("tap Lollipop4", "wait 0.5");

            Assert.True(Active("pnlDecorationStore"));
            Assert.Single(LinesStarting("analytics Decoration:RedirectedToStore:"));
        }

        [Fact]
        public void ThreePoursFromThePanFillTheChosenShapesThreeCavities()
        {
            BuyAndMakeSyrup();
            Do("tap Lollipop2", "wait 4");
            // Shape 2's cavities fill from the last to the first. Two pours leave leavesSlider[0]
            // empty, and only the third pour completes the spilling stage and hides the pan, while
            // circleSlider[0] stays at 0.
            Pour(2);
            float[] filled = Enumerable.Range(0, 3).Select(i => Object("leavesSlider[" + i + "]").GetComponent<Slider>().value).ToArray();
            Assert.Equal(new[] { 0f, 1f, 1f }, filled);
            Assert.DoesNotContain("analytics Level:Lollipops:SpillingCompleted", Lines);

            Pour(1);
            Assert.Equal(1f, Object("leavesSlider[0]").GetComponent<Slider>().value);
            Assert.Equal(0f, Object("circleSlider[0]").GetComponent<Slider>().value);
            Assert.Contains("analytics Level:Lollipops:SpillingCompleted", Lines);
            Assert.False(Active("pan"));
        }

        [Fact]
        public void AfterTheViewIsDisabledAndEnabledAgainEachPourFillsOneCavity()
        {
            BuyAndMakeSyrup();
            GameObject view = Object("LollipopsGameView");
            // Toggling the view off and on must not make a pour count twice: one pour fills only
            // leavesSlider[2].
            view.SetActive(false);
            view.SetActive(true);
            Do("tap Lollipop2", "wait 4");
            Pour(1);
            float[] filled = Enumerable.Range(0, 3).Select(i => Object("leavesSlider[" + i + "]").GetComponent<Slider>().value).ToArray();
            Assert.Equal(new[] { 0f, 0f, 1f }, filled);
        }

        [Fact]
        public void HelpWhileBrushingTheDirtySpotsShowsTheirHint()
        {
            BuyAndMakeSyrup();
            Do("drag Lollipop1 form", "wait 4");
            PlayToTheDirtySpots();
            // One brush on dirties[0] with the short argument shows no hint. Help then shows
            // tipHand[11] alone among tipHand[0] to tipHand[12].
            Do("drag toothBrushButton dirties[0] 3", "wait 1");
            Assert.False(Active("tipHand[11]"));

            Do("tap helpButton");
            Assert.True(Active("tipHand[11]"));
            Assert.Equal(new[] { "tipHand[11]" }, Enumerable.Range(0, 13).Select(i => "tipHand[" + i + "]").Where(Active));
        }
    }
}
