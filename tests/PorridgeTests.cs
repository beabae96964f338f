/*
 * Plays the porridge level from the menu with scripted taps, drags and waits, then checks the
 * logged lines, the stage messages sent and which objects are active. The helpers build on each
 * other in order: StartLevel reaches item finding, Find taps items, FindAllAndCook finishes
 * finding and cooking, and Feed fills the scoop and drops it on an animal. Each command assumes
 * the objects of the stage reached so far are on screen, so tests call the helpers in that order
 * and add their own steps between them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class PorridgeTests : GameTest
    {
        /// <summary>
        /// Seven buttons, and all of them must be tapped to finish item finding; the speech test
        /// leaves out the first one, milkButton.
        /// </summary>
        static readonly string[] Items = { "milkButton", "scoopButton", "panButton", "porridgeButton", "jamButton", "sugarButton", "raspberryButton" };
        /// <summary>
        /// Order of the drags into the pan; the view test drags the first entry by hand and skips
        /// it, so c_porridge must stay first.
        /// </summary>
        static readonly string[] Ingredients = { "c_porridge", "c_jam", "c_milk", "c_raspberry", "c_sugar" };
        /// <summary>
        /// Five animals, matching the five BearEating sounds and the five stages the full-run test
        /// expects.
        /// </summary>
        static readonly string[] Animals = { "hareFeed", "wolf1Feed", "wolf2Feed", "squirrelFeed", "hedgehogFeed" };

        /// <summary>From the start to the hidden items, once Marie's first speech is over.</summary>
        void StartLevel()
        {
            StartGame();
            Do("tap btnStart", "wait 1.5", "tap btnPorridge", "wait 2", "wait 5");
        }

        void Find(params string[] items)
        {
            // Each tap is followed by three seconds of waiting before the next item is tapped.
            foreach (string item in items) Do("tap " + item, "wait 3");
        }

        /// <summary>All seven items found, then Marie's speech, the pan's five ingredients and the scoop.</summary>
        void FindAllAndCook()
        {
            Find(Items);
            Do("wait 7");
            foreach (string ingredient in Ingredients) Do("drag " + ingredient + " c_pan", "wait 4");
            Do("drag c_scoop c_pan", "wait 12");
        }

        void Feed(string animal)
        {
            // The scoop is filled at panForAnimals first; dragging it straight to an animal does
            // nothing, as AnEmptyScoopFeedsNobody shows.
            Do("drag scoopForAnimals panForAnimals", "wait 2", "drag scoopForAnimals " + animal, "wait 2");
        }

        [Fact]
        public void ThePorridgeLevelPlaysFromTheMenuThroughItsFiveStagesAndBack()
        {
            StartLevel();
            FindAllAndCook();
            foreach (string animal in Animals) Feed(animal);
            Do("wait 4", "tap doneButton", "wait 2");

            // Analytics must appear in exactly this order, one per stage boundary plus start and
            // end.
            Assert.Equal(new[] { "analytics Level:Porridge:Started", "analytics Level:Porridge:ItemFindingCompleted",
                "analytics Level:Porridge:PorridgeCompleted", "analytics Level:Porridge:AnimalsFeedingCompleted",
                "analytics Level:Porridge:Completed" }, LinesStarting("analytics"));
            // The data of each stage-finished message is the stage enum, so the sequence proves
            // every stage ended once and in order.
            Assert.Equal(new object[] { PorridgeStage.MarieAppearance, PorridgeStage.ItemFinding, PorridgeStage.MarieSpeech,
                PorridgeStage.PorridgeIngredients, PorridgeStage.AnimalsFeeding }, Sent(MessageData.EVENT_STAGE_FINISHED).Select(m => m.data));
            Assert.Equal(new[] { "scene Menu", "scene Porridge", "scene Menu" }, LinesStarting("scene"));
            // The log is cut at the tap on doneButton, so only sounds and scene changes after that
            // tap are counted.
            string[] end = Lines.SkipWhile(l => l != "> tap doneButton").ToArray();
            Assert.Equal(new[] { "sound ButtonClick", "sound Success", "sound ItemOut" }, end.Where(l => l.StartsWith("sound")));
            // Completion analytics must be logged before the return to the menu scene.
            Assert.True(Array.IndexOf(end, "analytics Level:Porridge:Completed") < Array.IndexOf(end, "scene Menu"));
            Assert.Equal(5, Lines.Count(l => l == "sound BearEating"));
            Assert.DoesNotContain(Lines, l => l.StartsWith("no active object"));
        }

        [Fact]
        public void EveryHiddenItemMustBeFoundBeforeTheSpeech()
        {
            StartLevel();
            // Backwards, so the items at the list's far end scroll it first.
            Find(Items.Skip(1).Reverse().ToArray());
            // After this wait the speech would already have begun if finding were complete.
            Do("wait 7");

            Assert.True(Active("milk"));
            Assert.True(Active("itemsContainer"));
            Assert.False(Active("Marie"));
            Assert.DoesNotContain("analytics Level:Porridge:ItemFindingCompleted", Lines);

            // Tapping milkButton last completes the set, and one more second is enough for the
            // speech to start.
            Find("milkButton");
            Do("wait 1");

            Assert.Contains("analytics Level:Porridge:ItemFindingCompleted", Lines);
            Assert.False(Active("itemsContainer"));
            Assert.True(Active("Marie"));
            Assert.True(Active("CookingTime"));
        }

        [Fact]
        public void AnIngredientDroppedBesideThePanReturns()
        {
            StartLevel();
            Find(Items);
            Do("wait 7");
            Vector3 start = Object("c_milk").transform.position;
            // The target "-" drops the milk away from the pan, so it should snap back to where it
            // started.
            Do("drag c_milk -", "wait 1");

            Assert.Equal(start, Object("c_milk").transform.position);
            // Index 2 is c_milk's place in Ingredients.
            Assert.True(Active("ingredientShadows[2]"));
            // The image still takes raycasts so the milk can be dragged again, while its collider
            // stays off until the next drag.
            Assert.True(Object("c_milk").GetComponent<Image>().raycastTarget);
            Assert.False(Object("c_milk").GetComponent<BoxCollider2D>().enabled);
            Assert.DoesNotContain("sound pouringWater", Lines);

            Do("drag c_milk c_pan", "wait 4");

            Assert.Contains("sound pouringWater", Lines);
            Assert.False(Active("c_milk"));
        }

        [Fact]
        public void AnEmptyScoopFeedsNobody()
        {
            StartLevel();
            FindAllAndCook();
            // The scoop was never filled, so this drop must leave the hare waiting and play no
            // eating sound.
            Do("drag scoopForAnimals hareFeed", "wait 2");

            Assert.True(Active("hareFeed"));
            Assert.DoesNotContain("sound BearEating", Lines);

            Feed("hareFeed");
            Do("drag scoopForAnimals wolf1Feed", "wait 2");

            Assert.False(Active("hareFeed"));
            Assert.True(Active("wolf1Feed"));
            Assert.Single(Lines, "sound BearEating");
        }

        [Fact]
        public void AfterTheViewIsDisabledAndEnabledEachDropRunsOnce()
        {
            StartLevel();
            GameObject view = Object("PorridgeGame");
            // Toggling the view before play checks that its handlers are not attached twice; a
            // doubled handler would log each drop sound twice.
            view.SetActive(false);
            view.SetActive(true);
            Find(Items);
            Do("wait 7", "drag c_porridge c_pan", "wait 4");

            Assert.Single(Lines, "sound PorridgeDrop");

            foreach (string ingredient in Ingredients.Skip(1)) Do("drag " + ingredient + " c_pan", "wait 4");
            Do("drag c_scoop c_pan", "wait 12");
            Feed("hareFeed");

            Assert.Single(Lines, "sound BearEating");
        }
    }
}
