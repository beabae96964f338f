/*
 * These tests play the Cookie level with scripted commands and read which stages finished from the
 * EVENT_STAGE_FINISHED messages, along with analytics, sound and scene lines and the state of
 * objects. Each stage is a fixed list of commands. Times repeats a group of commands and puts the
 * round number where # appears, so one drag can move heartShapes[0] through heartShapes[4] in
 * turn. PlayToDecorating runs everything up to decorating. The tests branch off at points along
 * that path to try wrong drops, too few rolls, locked shapes, the scroll arrows, the brush and
 * locked decorations.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CookieTests : GameTest
    {
        /// <summary>
        /// For example, Times(2, "drag a#", "wait 1") gives "drag a0", "wait 1", "drag a1", "wait
        /// 1", and commands with no # are repeated unchanged.
        /// </summary>
        static string[] Times(int count, params string[] commands)
        {
            return Enumerable.Range(0, count).SelectMany(i => commands.Select(c => c.Replace("#", i.ToString()))).ToArray();
        }

        static readonly string[] Start = { "tap btnStart", "wait 1.5", "tap btnCookie", "wait 2", "wait 4" };
        static readonly string[] Ingredients = { "drag flour pan", "wait 3", "drag kettle pan", "wait 3", "drag sugar pan", "wait 2", "drag egg pan", "wait 3" };
        static readonly string[] Mixing = { "drag whisk pan", "wait 4", "drag dough woodenBoard", "wait 2" };
        /// <summary>
        /// Ten rolls of two commands each make 20 entries, and TheDoughNeedsAllItsRolls takes 18 of
        /// them, which is nine rolls.
        /// </summary>
        static readonly string[] Rolls = Times(10, "drag pin woodenBoard", "wait 0.6");
        /// <summary>
        /// The cutter goes five times onto doughFrames[4], the frame the dough reaches after the
        /// last roll.
        /// </summary>
        static readonly string[] Shaping = new[] { "wait 1", "drag HeartButton woodenBoard", "wait 4" }
            .Concat(Times(5, "drag HeartCutter doughFrames[4]", "wait 1.2")).Append("wait 2").ToArray();
        /// <summary>
        /// Five shapes go onto panOnGas, a nine-second wait covers the baking, and then five
        /// cookies are moved to the plate.
        /// </summary>
        static readonly string[] Baking = Times(5, "drag heartShapes[#] panOnGas", "wait 0.7").Append("wait 9")
            .Concat(Times(5, "drag cookieTouch plate", "wait 0.8")).Append("wait 2").ToArray();
        static readonly string[] Decorating = { "tap btnGlaze", "tap glazeButtons[1]", "tap btnSprinkle", "tap sprinkleButtons[2]",
            "tap btnDecoration", "tap decorationButtons[0]" };
        static readonly string[] Eating = new[] { "tap decorationDoneButton", "wait 5" }.Concat(Times(5, "drag decoratedCookies[#] MarieEatingTrigger", "wait 1.6"))
            .Concat(new[] { "wait 14", "tap doneButton", "wait 1" }).ToArray();

        /// <summary>
        /// The stages come back in the order their messages were sent, with each message's data
        /// cast to CookingStage.
        /// </summary>
        CookingStage[] Finished()
        {
            return Sent(MessageData.EVENT_STAGE_FINISHED).Select(m => (CookingStage)m.data).ToArray();
        }

        void PlayToDecorating()
        {
            StartGame();
            Do(Start);
            Do(Ingredients);
            Do(Mixing);
            Do(Rolls);
            Do(Shaping);
            Do(Baking);
        }

        [Fact]
        public void TheWholeLevelIsPlayedFromTheMenuThroughEveryStageAndDoneGoesBackToTheMenu()
        {
            PlayToDecorating();
            Do(Decorating);
            // Glaze button 1, sprinkle button 2 and decoration button 0 must show glaze[0],
            // sprinkle2[0] and decoration[0].
            Assert.True(Active("glaze[0]"));
            Assert.Equal(1f, Object("glaze[0]").GetComponent<Image>().color.a);
            Assert.True(Active("sprinkle2[0]"));
            Assert.True(Active("decoration[0]"));
            Do(Eating);

            // Every CookingStage value except the first one declared must finish exactly once, in
            // the order they are declared.
            Assert.Equal(Enum.GetValues<CookingStage>().Skip(1), Finished());
            string[] analytics = LinesStarting("analytics Level:Cookie:");
            Assert.Equal(new[] { "Started", "MixingCompleted", "DoughCompleted", "ShapeChoosingCompleted", "ShapingCompleted",
                "ShapeToPanCompleted", "ShapeToPlateCompleted", "DecoratingCompleted", "MarieEatingCompleted", "Completed" }
                .Select(a => "analytics Level:Cookie:" + a), analytics);
            Assert.Contains("sound NyamNyam", Lines);
            // This is the first scene line after the Done tap, and it must be the menu.
            Assert.Equal("scene Menu", Lines.SkipWhile(l => l != "> tap doneButton").Skip(1).First(l => l.StartsWith("scene")));
        }

        [Fact]
        public void AnIngredientDroppedBesideThePanGoesBackAndTheStageLastsUntilAllFourAreIn()
        {
            StartGame();
            Do(Start);
            // The position is taken before the drag, so it is the place the flour must return to.
            Vector3 home = Object("flour").transform.position;
            Do("drag flour -", "wait 1");

            Assert.Equal(home, Object("flour").transform.position);
            Assert.True(Active("tipHand[0]"));
            Assert.DoesNotContain("sound flourPouring", Lines);

            // Take(6) covers flour, kettle and sugar, so only MarieAppearance has finished and the
            // Ingredients stage is still waiting for the egg.
            Do(Ingredients.Take(6).ToArray());
            Assert.Equal(new[] { CookingStage.MarieAppearance }, Finished());
            Do(Ingredients.Skip(6).ToArray());
            Assert.Equal(new[] { CookingStage.MarieAppearance, CookingStage.Ingredients }, Finished());
        }

        [Fact]
        public void TheDoughNeedsAllItsRolls()
        {
            StartGame();
            Do(Start);
            Do(Ingredients);
            Do(Mixing);
            // The first eighteen entries are nine rolls, one short of the full ten.
            Do(Rolls.Take(18).ToArray());

            Assert.DoesNotContain(CookingStage.Dough, Finished());
            Assert.False(Active("doughFrames[4]"));
            Assert.True(Active("doughFrames[3]"));

            Do(Rolls.Skip(18).ToArray());
            Assert.Equal(CookingStage.Dough, Finished().Last());
            Assert.True(Active("doughFrames[4]"));
        }

        [Fact]
        public void ALockedShapeCannotBeChosen()
        {
            StartGame();
            Do(Start);
            Do(Ingredients);
            Do(Mixing);
            Do(Rolls);
            // The fish shape is locked, so dropping it must leave the shape panel open and finish
            // nothing.
            Do("wait 1", "drag FishButton woodenBoard", "wait 4");

            Assert.DoesNotContain(CookingStage.ShapeChoosing, Finished());
            Assert.False(Active("FishCutter"));
            Assert.True(Active("shapePanel"));

            Do("drag HeartButton woodenBoard", "wait 4");
            Assert.Equal(CookingStage.ShapeChoosing, Finished().Last());
            Assert.True(Active("HeartCutter"));
        }

        [Fact]
        public void AShapeDroppedBesideTheBoardGoesBackToItsPlaceInTheScrolledList()
        {
            StartGame();
            Do(Start);
            Do(Ingredients);
            Do(Mixing);
            Do(Rolls);
            // The list is scrolled before the start position is taken, so the heart has to return
            // to its scrolled place under shapeScroll.
            Do("wait 1", "tap shapeUp", "wait 0.5");
            Transform heart = Object("HeartButton").transform;
            Vector3 home = heart.position;
            Do("drag HeartButton -", "wait 1");

            Assert.Equal("shapeScroll", heart.parent.name);
            Assert.Equal(home, heart.position);
        }

        [Fact]
        public void TheShapeArrowsStopAtTheListsTwoPages()
        {
            StartGame();
            Do(Start);
            Do(Ingredients);
            Do(Mixing);
            Do(Rolls);
            RectTransform list = Object("shapeScroll").GetComponent<RectTransform>();
            Do("wait 1", "tap shapeDown", "wait 0.5");
            // One press of the down arrow moves the list to y 150.
            Assert.Equal(150f, list.anchoredPosition.y);

            Do("tap shapeUp", "wait 0.5", "tap shapeUp", "wait 0.5");
            // Two presses of the up arrow from 150 end at -150.
            Assert.Equal(-150f, list.anchoredPosition.y);
        }

        [Fact]
        public void AShapeDraggedRightAfterTheChosenOneIsNotChosenToo()
        {
            StartGame();
            Do(Start);
            Do(Ingredients);
            Do(Mixing);
            Do(Rolls);
            // The second shape is dropped 0.2 seconds after the first, while the choice of the
            // first is still playing out.
            Do("wait 1", "drag HeartButton woodenBoard", "wait 0.2", "drag BellButton woodenBoard", "wait 4");

            // Only one ShapeChoosing may be reported, even though two shapes reached the board.
            Assert.Single(Finished(), CookingStage.ShapeChoosing);
            Assert.True(Active("HeartCutter"));
            Assert.False(Active("BellCutter"));
        }

        [Fact]
        public void TheBrushPaintsTheChosenColourOnTheCookieAndTrashClearsIt()
        {
            PlayToDecorating();
            // Colour button 2 is blue, as the assertion below checks, and dragging the glaze onto
            // itself makes one brush stroke on the cookie.
            Do("tap brushButton", "tap brushColorButtons[2]", "drag heartGlaze heartGlaze");

            GameObject dab = Object("brush(Clone)");
            Assert.Equal("heartMaskBrush", dab.transform.parent.name);
            Assert.Equal(new Color(0f, 0f, 1f), dab.GetComponent<Image>().color);

            Do("tap btnTrash", "wait 0.5");
            Assert.False(Active("brush(Clone)"));
        }

        [Fact]
        public void AnAdLockedDecorationWithNoAdReadyStaysLocked()
        {
            PlayToDecorating();
            // Decoration button 1 needs a rewarded ad, and no ad is ready here.
            Do("tap btnDecoration", "tap decorationButtons[1]", "wait 0.5");

            Assert.Contains("ad rewarded not ready", Lines);
            Assert.True(Active("imgAd"));
            Assert.False(Active("decoration[1]"));
            Assert.False(Active("pnlDecorationStore"));
        }

        [Fact]
        public void AStoreLockedDecorationOpensTheDecorationStore()
        {
            PlayToDecorating();
            Do("tap btnDecoration", "tap decorationButtons[2]", "wait 0.5");

            Assert.True(Active("pnlDecorationStore"));
            // The store redirect is logged under the name of the button that was tapped.
            Assert.Contains("analytics Decoration:RedirectedToStore:decorationButtons[2]", Lines);
            Assert.False(Active("decoration[2]"));
        }
    }
}
