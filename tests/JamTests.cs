/*
 * Plays the jam level from the menu through fruit catching, the three pan ingredients in any
 * order, cooking and bear feeding, then Done. Along the way it checks analytics, stage messages,
 * sounds and items that are returned. StartLevel reaches the basket game and CollectIngredients
 * catches six fruit. The Basket, Kettle and Sugar arrays each add one ingredient to the pan, and
 * ToTheEnd plays the rest. The waits in these arrays give each animation time to finish before the
 * next drag.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class JamTests : GameTest
    {
        // The falling items are made by new GameObject(), so they keep its name.
        const string Catch = "drag basket \"New Game Object\"";

        /// <summary>
        /// Six drags of basketTouch into the pan, one second apart, then one more second; the six
        /// matches the six fruit that CollectIngredients catches.
        /// </summary>
        static readonly string[] Basket = Enumerable.Repeat(new[] { "drag basketTouch pan", "wait 1" }, 6).SelectMany(c => c).Append("wait 1").ToArray();
        static readonly string[] Kettle = { "drag kettle pan", "wait 3" };
        static readonly string[] Sugar = { "drag sugar pan", "wait 4" };

        /// <summary>
        /// The remaining stages in order: scoop, pan onto the stove, cap, three scoop-to-jar
        /// rounds, three spoon-to-bear rounds, then Done. The long waits cover the stage
        /// transitions.
        /// </summary>
        static readonly string[] ToTheEnd =
        {
            "drag scoop pan", "wait 5",
            "drag panTrigger stove", "wait 1",
            "drag cap pan", "wait 8",
            "drag secondScoop pan", "wait 1.5", "drag secondScoop jamSlider", "wait 2",
            "drag secondScoop pan", "wait 1.5", "drag secondScoop jamSlider", "wait 2",
            "drag secondScoop pan", "wait 1.5", "drag secondScoop jamSlider", "wait 10",
            "drag woodenSpoon bearJamSlider", "wait 2", "drag woodenSpoon bearMouth", "wait 2",
            "drag woodenSpoon bearJamSlider", "wait 2", "drag woodenSpoon bearMouth", "wait 2",
            "drag woodenSpoon bearJamSlider", "wait 2", "drag woodenSpoon bearMouth", "wait 8",
            "tap doneButton", "wait 1",
        };

        /// <summary>From the menu into the basket game, half a second into the first fruit's fall.</summary>
        void StartLevel()
        {
            StartGame();
            Do("tap btnStart", "wait 1.5", "tap btnJam", "wait 2", "tap tutorialDoneButton", "wait 5");
        }

        /// <summary>Catches the six wanted fruit (one falls every 4 s) and waits for the kitchen.</summary>
        void CollectIngredients()
        {
            // The last catch waits 8 s instead of 4, so the kitchen is on screen before the next
            // drag.
            for (int i = 0; i < 6; i++) Do(Catch, i < 5 ? "wait 4" : "wait 8");
        }

        /// <summary>
        /// Counts the EVENT_STAGE_FINISHED messages whose data is the given stage.
        /// </summary>
        int Reported(JamStage stage) { return Sent(MessageData.EVENT_STAGE_FINISHED).Count(m => (JamStage)m.data == stage); }

        [Fact]
        public void TheWholeLevelPlaysThroughItsTenStagesAndBackToTheMenu()
        {
            StartLevel();
            CollectIngredients();
            Do(Basket);
            Do(Kettle);
            Do(Sugar);
            Do(ToTheEnd);

            Assert.Equal(new[]
            {
                "analytics Level:Jam:Started",
                "analytics Level:Jam:CollectingIngredientsCompleted",
                "analytics Level:Jam:JamMixingCompleted",
                "analytics Level:Jam:ClosingJamWithCapCompleted",
                "analytics Level:Jam:JamReadyCompleted",
                "analytics Level:Jam:SpillingJamToTheBankCompleted",
                "analytics Level:Jam:BearFeedingCompleted",
                "analytics Level:Jam:Completed",
            }, LinesStarting("analytics"));
            // Every stage shown once, in order, and none after the last.
            JamStage[] shown = Sent(MessageData.EVENT_SET_GAME_STAGES).Select(m => (JamStage)m.data).ToArray();
            // Every JamStage value except the first is set exactly once, in declaration order,
            // followed by None to end the level.
            Assert.Equal(System.Enum.GetValues<JamStage>().Skip(1).Append(JamStage.None), shown);
            // The first scene line after the Completed event must be the menu.
            Assert.Equal("scene Menu", Lines.SkipWhile(l => l != "analytics Level:Jam:Completed").First(l => l.StartsWith("scene")));
            // Done slides out first.
            Assert.Contains("sound Success", Lines.SkipWhile(l => l != "> tap doneButton"));
            Assert.True(Active("btnJam"));
        }

        [Fact]
        public void ADecoyCaughtInTheBasketDoesNotCount()
        {
            StartLevel();
            // Wanted fruit and decoys fall in turn, 2 s apart: five of each caught.
            for (int i = 0; i < 5; i++) Do(Catch, "wait 2", Catch, "wait 2");

            // Each decoy caught plays Voice_Ne_Beda once. Five wanted fruit leave the slider at
            // 0.85 and the stage open, and a sixth catch completes it.
            Assert.Equal(5, Lines.Count(l => l == "sound Voice_Ne_Beda"));
            Assert.Equal(0.85f, Object("slider").GetComponent<Slider>().value, 3);
            Assert.DoesNotContain("analytics Level:Jam:CollectingIngredientsCompleted", Lines);

            Do(Catch, "wait 2");
            Assert.Contains("analytics Level:Jam:CollectingIngredientsCompleted", Lines);
        }

        [Theory]
        [InlineData("basket", "sugar", "kettle")]
        [InlineData("basket", "kettle", "sugar")]
        [InlineData("kettle", "sugar", "basket")]
        public void JamCookingFinishesWithWhicheverIngredientComesLast(string first, string second, string last)
        {
            StartLevel();
            CollectIngredients();
            // Maps each name to its step array. The basket comes first in two cases and last in
            // the third.
            string[][] steps = new[] { first, second, last }.Select(n => n == "basket" ? Basket : n == "kettle" ? Kettle : Sugar).ToArray();
            Do(steps[0]);
            Do(steps[1]);
            // After two of the three ingredients JamCooking is not yet reported. The third,
            // whichever it is, reports it once and moves the level to JamMixing.
            Assert.Equal(0, Reported(JamStage.JamCooking));

            Do(steps[2]);
            Assert.Equal(1, Reported(JamStage.JamCooking));
            Assert.Contains(Sent(MessageData.EVENT_SET_GAME_STAGES), m => (JamStage)m.data == JamStage.JamMixing);
            // The mixing stage's help points at the scoop.
            Do("tap helpButton");
            Assert.True(Active("tipHand[3]"));
        }

        [Fact]
        public void ADropBesideThePanReturnsTheItem()
        {
            StartLevel();
            CollectIngredients();
            Vector3 kettle = Object("kettle").transform.position;

            // Each drag to "-" lands away from the pan. The kettle returns to its x and y within
            // three decimals, no fruit reaches the pan, and neither sound plays.
            Do("drag kettle -", "wait 1", "drag basketTouch -", "wait 1");

            Assert.Equal(kettle.x, Object("kettle").transform.position.x, 3);
            Assert.Equal(kettle.y, Object("kettle").transform.position.y, 3);
            Assert.DoesNotContain(new[] { "ingredientCherry", "ingredientApple", "ingredientRaspberry", "ingredientStrawberry" }, Active);
            Assert.DoesNotContain("sound pouringWater", Lines);
            Assert.DoesNotContain("sound ItemJump", Lines);

            // Both are still there to be put in the pan.
            Do("drag kettle pan", "wait 3", "drag basketTouch pan", "wait 1");
            // Dropped on the pan, the kettle plays pouringWater and the basket plays ItemJump.
            Assert.Contains("sound pouringWater", Lines);
            Assert.Contains("sound ItemJump", Lines);
        }

        [Fact]
        public void HelpWhileCollectingPausesTheGameUntilTheTutorialButton()
        {
            StartLevel();
            // Help during catching shows the tutorial button and freezes the falling item, so its
            // y is unchanged after 3 s.
            Do("tap helpButton");
            Assert.True(Active("tutorialDoneButton"));
            float y = Object("New Game Object").transform.position.y;
            int stages = Sent(MessageData.EVENT_SET_GAME_STAGES).Count();

            Do("wait 3");
            Assert.Equal(y, Object("New Game Object").transform.position.y, 3);

            // Closing the tutorial resumes the fall within half a second.
            Do("tap tutorialDoneButton", "wait 0.5");
            Assert.False(Active("tutorialDoneButton"));
            Assert.True(Object("New Game Object").transform.position.y < y);
            // The tutorial button only lets the game go on: the stage stays.
            Assert.Equal(1, Reported(JamStage.MarieAppearance));
            Assert.Equal(stages, Sent(MessageData.EVENT_SET_GAME_STAGES).Count());
        }

        [Fact]
        public void HomeDuringTheHelpPauseLeavesTheMenuRunning()
        {
            StartLevel();
            // Home during the help pause, followed by closing the rate-us pop-up and starting
            // again, must leave the menu panel showing without the rate-us panel.
            Do("tap helpButton", "tap homeButton", "wait 1", "tap btnCloseRateUs", "wait 1", "tap btnStart", "wait 1.5");

            Assert.False(Active("pnlRateUs"));
            Assert.True(Active("pnlMenu"));
        }
    }
}
