/*
 * These tests play the Cleaning level with scripted player commands and check the printed log
 * (analytics, scene, sound and stop lines) along with the state of named objects. Each stage is a
 * fixed list of commands. Play starts the game and runs the lists in order, and each list only
 * works once the stage before it has finished. LinesAfter cuts the log at the echoed command, so
 * an assertion sees only what followed it. The other tests break into this path with a toggle of
 * the view, an early drag or a wrong drop, then check that the level still ends the same way.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CleaningTests : GameTest
    {
        // Each stage as a player plays it, from the menu on.
        static readonly string[] Greeting = { "tap btnStart", "wait 1.5", "tap btnCleaning", "wait 2", "wait 5" };
        /// <summary>
        /// Paper and Box belong in btnBasket and Peel and Bone in btnBucket, and the wrong-bin test
        /// depends on this pairing.
        /// </summary>
        static readonly string[] GarbageSorting = { "drag Paper btnBasket", "wait 1.2", "drag Box btnBasket", "wait 1.2", "drag Peel btnBucket", "wait 1.2", "drag Bone btnBucket", "wait 1.2" };
        /// <summary>
        /// The mop has to be wetted at btnWaterBucket first. The trailing number is a stroke count:
        /// in ADryMopCleansNothing three strokes bring a spot's alpha from 1 to 0.7, so ten strokes
        /// clear it.
        /// </summary>
        static readonly string[] FloorCleaning = { "drag btnMop btnWaterBucket", "wait 2.2", "drag btnMop dirtFloor[0] 10", "drag btnMop dirtFloor[1] 10", "drag btnMop dirtFloor[2] 10", "wait 0.5" };
        static readonly string[] WallCleaning = { "drag btnTowel dirtWall[0] 10", "drag btnTowel dirtWall[1] 10", "drag btnTowel dirtWall[2] 10", "wait 1" };
        static readonly string[] Sorting = { "tap Book", "wait 2", "tap Doll", "wait 2", "tap Ball", "wait 2", "tap Car", "wait 2", "tap Cube", "wait 6" };
        /// <summary>
        /// A slash names a child under its parent, as Transform.Find reads paths, so each product
        /// goes to the slot of the same name.
        /// </summary>
        static readonly string[] FridgeSorting = { "drag Content/Milk objFridgeProduct/Milk", "wait 0.5", "drag Content/Cheese objFridgeProduct/Cheese", "wait 0.5", "drag Content/Bread objFridgeProduct/Bread", "wait 0.5" };
        static readonly string[] Congratulation = { "wait 8", "tap btnDone", "wait 1" };

        void Play(params string[][] stages)
        {
            StartGame();
            foreach (string[] stage in stages) Do(stage);
        }

        /// <summary>
        /// The result starts with the echoed "&gt; command" line itself, and it is empty if that
        /// command was never run.
        /// </summary>
        string[] LinesAfter(string command) { return Lines.SkipWhile(l => l != "> " + command).ToArray(); }

        [Fact]
        public void TheWholeLevelPlaysFromTheMenuThroughItsSevenStagesAndDoneGoesBackToTheMenu()
        {
            Play(Greeting, GarbageSorting, FloorCleaning, WallCleaning, Sorting, FridgeSorting, Congratulation);

            string[] stages = { "Started", "GreetingCompleted", "GarbageSortingCompleted", "FloorCleaningCompleted", "WallCleaningCompleted", "SortingCompleted", "FridgeSortingCompleted", "Completed" };
            // Assert.Equal compares sequences, so the eight stage lines must each appear once and
            // in exactly this order.
            Assert.Equal(stages.Select(s => "analytics Level:Cleaning:" + s), LinesStarting("analytics Level:Cleaning:"));
            // There are exactly three scene loads: the menu at start, the level, and the menu
            // again after Done.
            Assert.Equal(new[] { "scene Menu", "scene Cleaning", "scene Menu" }, LinesStarting("scene "));
            Assert.Contains("scene Menu", LinesAfter("tap btnDone"));
        }

        [Fact]
        public void TheLevelStillFinishesEachStageAfterTheViewIsDisabledAndEnabledAgain()
        {
            Play(Greeting);
            Toggle();
            Do(GarbageSorting);
            Do(FloorCleaning);
            Do(WallCleaning);
            // Take(4) is "tap Book", "wait 2", "tap Doll", "wait 2", so two things are sorted
            // before the second toggle and three after it.
            Do(Sorting.Take(4).ToArray());
            Toggle();
            Do(Sorting.Skip(4).ToArray());
            Do(FridgeSorting);

            string[] stages = { "Started", "GreetingCompleted", "GarbageSortingCompleted", "FloorCleaningCompleted", "WallCleaningCompleted", "SortingCompleted", "FridgeSortingCompleted", "Completed" };
            Assert.Equal(stages.Select(s => "analytics Level:Cleaning:" + s), LinesStarting("analytics Level:Cleaning:"));
            // All five things are sorted, each with its sparkle, before the sorting stage ends.
            Assert.Equal(5, LinesAfter("tap Book").TakeWhile(l => l != "analytics Level:Cleaning:SortingCompleted").Count(l => l == "sound Sparkle"));
        }

        /// <summary>
        /// This makes the view disable and then enable itself in the middle of a stage, which it
        /// has to survive without losing its count.
        /// </summary>
        static void Toggle()
        {
            GameObject view = UnityEngine.Object.FindObjectOfType<CleaningGameView>().gameObject;
            view.SetActive(false);
            view.SetActive(true);
        }

        [Fact]
        public void ATowelTouchedDuringTheGarbageStageStillCleansTheWallLater()
        {
            Play(Greeting);
            // A dash drops the towel on nothing, during the garbage stage and long before the wall
            // stage.
            Do("drag btnTowel -");
            Do(GarbageSorting);
            Do(FloorCleaning);
            Do(WallCleaning);

            Assert.Contains("analytics Level:Cleaning:WallCleaningCompleted", Lines);
        }

        [Fact]
        public void TheMopAndTowelCleanNothingBeforeTheirStagesSoNoStageIsSkipped()
        {
            Play(Greeting);
            // Both tools are used during the garbage stage, with the mop already wetted, and
            // neither dirt spot may change.
            Do("drag btnMop btnWaterBucket", "wait 2.2", "drag btnMop dirtFloor[0] 10", "drag btnTowel dirtWall[0] 10", "wait 1");

            Assert.True(Active("dirtFloor[0]"));
            Assert.True(Active("dirtWall[0]"));

            Do(GarbageSorting);
            // The wetting step is left out because the mop stays wet from the earlier drag to the
            // water bucket.
            Do("drag btnMop dirtFloor[0] 10", "drag btnMop dirtFloor[1] 10", "drag btnMop dirtFloor[2] 10", "wait 0.5");
            Do(WallCleaning);
            // Skip(2) passes over Started and GreetingCompleted, so the three stage lines that
            // follow must keep their order.
            Assert.Equal(new[] { "GarbageSortingCompleted", "FloorCleaningCompleted", "WallCleaningCompleted" }.Select(s => "analytics Level:Cleaning:" + s), LinesStarting("analytics Level:Cleaning:").Skip(2));
        }

        [Fact]
        public void TheCleaningLoopStopsAfterTheWall()
        {
            Play(Greeting, GarbageSorting, FloorCleaning, WallCleaning);

            // The last line ending in " Cleaning" after the final wall stroke must be a stop, so
            // the loop is not started again later.
            Assert.Equal("stop Cleaning", LinesAfter("drag btnTowel dirtWall[2] 10").Last(l => l.EndsWith(" Cleaning")));
        }

        [Fact]
        public void TrashDroppedInTheWrongBinPlaysTheFaultAndStays()
        {
            Play(Greeting);
            Do("drag Paper btnBucket", "wait 1.2");

            // Only these three sounds may follow the wrong drop, and in this order.
            Assert.Equal(new[] { "sound ButtonClick", "sound Fault", "sound Voice_Ne_Beda" }, LinesAfter("drag Paper btnBucket").Where(l => l.StartsWith("sound")));
            Assert.True(Active("Paper"));
            // The scale is compared to 3 decimals, so the paper is back at its full size.
            Assert.Equal(1f, Object("Paper").transform.localScale.x, 3);
            Assert.False(Active("imgBasketLight"));

            // Back in its place it can still go in the right bin.
            Do("drag Paper btnBasket", "wait 1.2");
            Assert.Contains("sound ItemJump", LinesAfter("drag Paper btnBasket"));
            Assert.False(Active("Paper"));
        }

        [Fact]
        public void ADryMopCleansNothing()
        {
            Play(Greeting, GarbageSorting);
            Do("drag btnMop dirtFloor[0] 12", "wait 0.5");

            // Twelve dry strokes leave the alpha at 1, which means nothing was wiped.
            Assert.Equal(1f, Object("dirtFloor[0]").GetComponent<Image>().color.a, 3);
            Assert.Contains("sound Fault", LinesAfter("drag btnMop dirtFloor[0] 12"));

            Do("drag btnMop btnWaterBucket", "wait 2.2", "drag btnMop dirtFloor[0] 3");
            Assert.Equal(0.7f, Object("dirtFloor[0]").GetComponent<Image>().color.a, 3);
        }

        [Fact]
        public void AFridgeProductDroppedOnTheWrongSlotGoesBack()
        {
            // Sorting is played in full so that the fridge stage is running.
            Play(Greeting, GarbageSorting, FloorCleaning, WallCleaning, Sorting);
            Do("drag Content/Milk objFridgeProduct/Cheese", "wait 0.5");

            Transform content = Object("Content").transform;
            // Content still lists all three in their first order, so the milk went back to its own
            // place and not to the end.
            Assert.Equal(new[] { "Milk", "Cheese", "Bread" }, content.Cast<Transform>().Select(t => t.name));
            Assert.False(Object("objFridgeProduct").transform.Find("Cheese/placed").gameObject.activeSelf);
            Assert.DoesNotContain("sound Sparkle", LinesAfter("drag Content/Milk objFridgeProduct/Cheese"));

            Do("drag Content/Milk objFridgeProduct/Milk", "wait 0.5");
            Assert.True(Object("objFridgeProduct").transform.Find("Milk/placed").gameObject.activeSelf);
            // The placed milk is deactivated and the other two stay in Content.
            Assert.Equal(new[] { "Cheese", "Bread" }, content.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        }
    }
}
