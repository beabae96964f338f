/*
 * Walks each level manager through its stages without a scene, answering every
 * EVENT_SET_GAME_STAGES message it sends with NextStage. It then checks the stage pairs and
 * analytics the managers produced. Walk records each message as new<previous and stops answering
 * at None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ManagerTests : GameTest
    {
        // Walks a level manager as its controller does: each 401's new stage is handed back as finished.
        List<string> Walk<TManager>(Action<TManager, object> next) where TManager : MonoBehaviour
        {
            var stages = new List<string>();
            TManager manager = new GameObject("Manager").AddComponent<TManager>();
            // Filtering on the sender keeps messages from managers created earlier in the same
            // test out of this list.
            MessageBroker.Default.Receive<MessageBase>().Where(m => m.id == MessageData.EVENT_SET_GAME_STAGES && m.sender == manager).Subscribe(m =>
            {
                stages.Add(m.data + "<" + m.data2);
                // Handing each new stage back as finished moves the manager on. None ends the
                // walk, so the list always ends with None<last stage.
                if (m.data.ToString() != "None") next(manager, m.data);
            });
            // One frame starts the manager, and the whole walk completes within it because each
            // reply is published synchronously by the broker.
            PlayerLoop.Frame();
            return stages;
        }

        [Fact]
        public void PorridgeManagerWalksEveryStageWithItsAnalytics()
        {
            List<string> stages = Walk<PorridgeGameManager>((m, s) => m.NextStage((PorridgeStage)s));

            // In each entry the previous stage equals the new stage of the entry before.
            Assert.Equal(new[] { "MarieAppearance<None", "ItemFinding<MarieAppearance", "MarieSpeech<ItemFinding",
                "PorridgeIngredients<MarieSpeech", "AnimalsFeeding<PorridgeIngredients", "None<AnimalsFeeding" }, stages);
            Assert.Equal(new[] { "analytics Level:Porridge:Started", "analytics Level:Porridge:ItemFindingCompleted",
                "analytics Level:Porridge:PorridgeCompleted", "analytics Level:Porridge:AnimalsFeedingCompleted",
                "analytics Level:Porridge:Completed" }, LinesStarting("analytics"));
        }

        [Fact]
        public void CookieJamAndLollipopsManagersEndWithTheirLastStage()
        {
            List<string> cookie = Walk<CookingGameManager>((m, s) => m.NextStage((CookingStage)s));
            List<string> jam = Walk<JamGameManager>((m, s) => m.NextStage((JamStage)s));
            List<string> lollipops = Walk<LollipopsGameManager>((m, s) => m.NextStage((LollipopsStage)s));

            // The counts include the final None entry: 12 for cookie, 11 for jam and 12 for
            // lollipops.
            Assert.Equal(12, cookie.Count);
            Assert.Equal("None<MarieEating", cookie.Last());
            Assert.Equal(11, jam.Count);
            Assert.Equal("None<BearFeeding", jam.Last());
            Assert.Equal(12, lollipops.Count);
            Assert.Equal("None<DirtiesRemoveFromTeeth", lollipops.Last());
            string[] analytics = LinesStarting("analytics");
            // There is one Started per manager, and the Completed lines follow the order in which
            // the managers were walked.
            Assert.Equal(3, analytics.Count(l => l.EndsWith(":Started")));
            Assert.Equal(new[] { "analytics Level:Cookie:Completed", "analytics Level:Jam:Completed", "analytics Level:Lollipops:Completed" },
                analytics.Where(l => l.EndsWith(":Completed")));
        }

        [Fact]
        public void AStageOutsideTheWalkIsSentAgainWithTheOldPreviousStage()
        {
            var manager = new GameObject("Manager").AddComponent<CookingGameManager>();
            PlayerLoop.Frame();
            // Finishing MarieAppearance moves the manager on. Finishing None afterwards sends None
            // with MarieAppearance still given as the previous stage.
            manager.NextStage(CookingStage.MarieAppearance);
            manager.NextStage(CookingStage.None);

            MessageBase last = Sent(MessageData.EVENT_SET_GAME_STAGES).Last();
            Assert.Equal(CookingStage.None, last.data);
            Assert.Equal(CookingStage.MarieAppearance, last.data2);
        }
    }
}
