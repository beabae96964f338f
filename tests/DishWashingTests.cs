/*
 * These tests play the DishWashing level through washing, dish placing, robot fixing and wiring,
 * and check the EVENT_SET_GAME_STAGES and EVENT_STAGE_FINISHED messages, analytics, scene lines,
 * PlayerPrefs and object states. The helpers build one path in order. Open reaches the level,
 * FillTheBasin and two calls to WashAPlate finish the washing, and WashAndBuy marks the pack as
 * paid and buys it at the lock screen. PlaceTheDishes and FixTheRobot then carry on from there, so
 * each helper only works after the ones before it. The purchase asks a question whose typed answer
 * comes from AnswerTo, and whether it succeeds depends on MarkPaid.
 */
using System.Linq;
using EasyMobile;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DishWashingTests : GameTest
    {
        void Open()
        {
            StartGame();
            Do("tap btnStart", "wait 1.5", "tap btnDishWashing", "wait 2");
        }

        // Each drag of the dispenser pours one more water layer; the full basin brings the fairy.
        void FillTheBasin()
        {
            // childCount is read at each turn of the loop, so there is one drag per child of
            // objWater.
            for (int i = 0; i < Object("objWater").transform.childCount; i++) Do("drag btnDispenserTip -");
            Do("wait 2", "drag btnFairy btnBasin", "wait 8");
        }

        void WashAPlate()
        {
            // Twenty sponge strokes are needed, since TwentySpongeStrokesCleanAPlate shows that
            // nineteen leave dirt.
            Do("drag btnPlate btnBasin", "wait 8", "drag btnSponge btnPlate 20", "wait 2");
            // The second drag into the basin is the rinse, and the plate then goes to the clean
            // stack.
            Do("drag btnPlate btnBasin", "wait 6", "drag btnPlate btnCleanPlate", "wait 3");
        }

        void WashAndBuy()
        {
            Open();
            FillTheBasin();
            WashAPlate();
            WashAPlate();
            // The pack is marked as paid before the buy tap, because without that the purchase
            // fails as unpaid, as the first test shows.
            InAppPurchasing.MarkPaid(StoreManager.Instance.GetProductID(StoreProduct.DishWashingPack));
            Do("tap btnBuyLevel", "wait 0.5");
            Do("type txtAnswer " + AnswerTo(TextOf("txtQuestion")), "tap btnOk", "wait 1");
        }

        void PlaceTheDishes()
        {
            // Each dish goes to the cupboard slot with the same name.
            foreach (string dish in new[] { "Plate", "Cup", "Pot" }) Do("drag objDishes/" + dish + " objCupboard/" + dish, "wait 1");
        }

        // The congratulation on the placed dishes lasts three seconds, then the robot comes.
        void FixTheRobot()
        {
            Do("wait 4");
            // Each part moves from its tray to the outline of the same name under objRobotShapes.
            foreach (string part in new[] { "Body", "Head", "Arm" }) Do("drag tray" + part + "/" + part + " objRobotShapes/" + part, "wait 1");
            Do("wait 4", "tap btnRobotHeart", "wait 1");
        }

        static Transform Under(string parent, string path) { return Object(parent).transform.Find(path); }

        [Fact]
        public void UnboughtTheLockOpensAfterTheWashingAndOnlyCloseLeadsOn()
        {
            Open();
            FillTheBasin();
            WashAPlate();
            WashAPlate();

            Assert.True(Active("pnlLock"));
            // Two washed plates must open the lock screen exactly once.
            Assert.Single(Sent(MessageData.EVENT_SWITCH_LOCK_SCREEN));
            Do("tap btnWatchAd", "wait 0.5");
            // With the level unbought, the ad button sends no rewarded-ad request.
            Assert.Empty(Sent(MessageData.EVENT_SHOW_REWARDED_AD));
            Do("tap btnBuyLevel", "wait 0.5");
            Do("type txtAnswer " + AnswerTo(TextOf("txtQuestion")), "tap btnOk", "wait 1");
            // The answer is right but the pack was never marked as paid, so the purchase fails and
            // the level pref stays at 0.
            Assert.Contains("purchase com.example.kitchen.dishwashing failed: unpaid", Lines);
            Assert.Equal(0, PlayerPrefs.GetInt("LevelDishWashing"));
            Assert.True(Active("pnlLock"));

            // The first dish waits under the lock, out of reach.
            Do("drag objDishes/Plate objCupboard/Plate", "wait 1");
            Assert.Contains("no active object objDishes/Plate", Lines);
            Assert.False(Under("objCupboard", "Plate/placed").gameObject.activeSelf);

            Do("tap btnClose", "wait 1");
            Assert.Equal("scene Menu", LinesStarting("scene ").Last());
        }

        [Fact]
        public void BoughtAtTheLockTheLevelIsPlayedThroughAllSixStages()
        {
            WashAndBuy();
            Assert.Equal(1, PlayerPrefs.GetInt("LevelDishWashing"));
            Assert.False(Active("pnlLock"));

            PlaceTheDishes();
            FixTheRobot();
            foreach (string wire in new[] { "BlueLeft", "BlueRight", "RedLeft", "RedRight" })
                Do("drag " + wire + " objPorts/" + wire.Replace("Left", "").Replace("Right", ""), "wait 0.5");
            Do("wait 8");

            // Six stages are set in turn and then None. RobotCongartulation is spelled as the enum
            // spells it.
            Assert.Equal(new[] { DishWashingStage.DishWashing, DishWashingStage.DishPlacing, DishWashingStage.Congratulation, DishWashingStage.RobotFixing,
                DishWashingStage.WiresFixing, DishWashingStage.RobotCongartulation, DishWashingStage.None },
                Sent(MessageData.EVENT_SET_GAME_STAGES).Select(m => (DishWashingStage)m.data));
            Assert.Equal("analytics Level:DishWashing:Completed", LinesStarting("analytics").Last());
            // The count keeps stage lines such as ":DishWashingCompleted" and leaves out the final
            // ":Completed", which gives six.
            Assert.Equal(6, LinesStarting("analytics Level:DishWashing:").Count(l => l.EndsWith("Completed") && !l.EndsWith(":Completed")));
            Assert.Equal("scene Menu", LinesStarting("scene ").Last());
        }

        [Fact]
        public void TwentySpongeStrokesCleanAPlate()
        {
            Open();
            FillTheBasin();
            // Nineteen strokes are one short, so the sponge stays and some dirt is left.
            Do("drag btnPlate btnBasin", "wait 8", "drag btnSponge btnPlate 19", "wait 2");
            Assert.True(Active("btnSponge"));
            Assert.True(Object("imgDirt").GetComponent<Image>().color.a > 0.01f);

            // The twentieth stroke hides the sponge, fills the foam and clears the dirt.
            Do("drag btnSponge btnPlate", "wait 2");
            Assert.False(Active("btnSponge"));
            Assert.True(Object("imgFoam").GetComponent<Image>().color.a >= 1f);
            Assert.True(Object("imgDirt").GetComponent<Image>().color.a < 0.01f);
        }

        [Fact]
        public void OneTapOnABubblePopsThatBubbleAlone()
        {
            Open();
            FillTheBasin();
            // The bubble's name is quoted as it stands in the command.
            Do("tap \"bubble0(Clone)\"", "wait 0.1");
            Assert.Single(LinesStarting("sound BubbleTap"));
            // Exactly one bubble button may be disabled after the tap.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<Button>(), b => b.name.StartsWith("bubble") && !b.enabled);
        }

        [Fact]
        public void ARinsedPlateCannotBeRinsedAgain()
        {
            Open();
            FillTheBasin();
            Do("drag btnPlate btnBasin", "wait 8", "drag btnSponge btnPlate 20", "wait 2", "drag btnPlate btnBasin", "wait 6");
            // The loop lines counted after the first rinse must not grow when the plate is dragged
            // into the basin again.
            int rinses = LinesStarting("loop Water").Length;
            Do("drag btnPlate btnBasin", "wait 6");
            Assert.Equal(rinses, LinesStarting("loop Water").Length);
        }

        [Fact]
        public void ADishDroppedInTheWrongCupboardSlotReturns()
        {
            WashAndBuy();
            Transform plate = Under("objDishes", "Plate");
            Vector3 start = plate.position;

            Do("drag objDishes/Plate objCupboard/Cup", "wait 1");
            Assert.True(plate.gameObject.activeSelf);
            // Only x and y are compared, to 3 decimals, so z plays no part.
            Assert.Equal(start.x, plate.position.x, 3);
            Assert.Equal(start.y, plate.position.y, 3);
            Assert.False(Under("objCupboard", "Cup/placed").gameObject.activeSelf);

            Do("drag objDishes/Plate objCupboard/Plate", "wait 1");
            Assert.False(plate.gameObject.activeSelf);
            Assert.True(Under("objCupboard", "Plate/placed").gameObject.activeSelf);
        }

        [Fact]
        public void ViewsEnabledAgainStillCountTheirDishesAndPorts()
        {
            WashAndBuy();
            // The placing view is disabled and enabled again before any dish is placed.
            GameObject placing = Object("DishPlacing");
            placing.SetActive(false);
            placing.SetActive(true);
            PlaceTheDishes();
            Assert.False(Under("objDishes", "Plate").gameObject.activeSelf);
            Assert.Contains(DishWashingStage.DishPlacing, Sent(MessageData.EVENT_STAGE_FINISHED).Select(m => m.data));

            FixTheRobot();
            // One wire is connected before the robot view is toggled and the rest after, so the
            // port must still count the wire made before the toggle.
            Do("drag BlueLeft objPorts/Blue", "wait 0.5");
            GameObject robot = Object("RobotFixing");
            robot.SetActive(false);
            robot.SetActive(true);
            foreach (string wire in new[] { "BlueRight", "RedLeft", "RedRight" })
                Do("drag " + wire + " objPorts/" + wire.Replace("Left", "").Replace("Right", ""), "wait 0.5");
            Do("wait 8");
            Assert.Equal("scene Menu", LinesStarting("scene ").Last());
        }

        [Fact]
        public void TwoRobotPartsPlacedWithinHalfASecondBothGoIntoTheirOutlines()
        {
            WashAndBuy();
            PlaceTheDishes();
            // The head is placed 0.1 seconds after the body, while the body's placement is still
            // going on.
            Do("wait 4", "drag trayBody/Body objRobotShapes/Body", "wait 0.1", "drag trayHead/Head objRobotShapes/Head", "wait 1");
            // No error may be logged while the two placements overlap.
            Assert.Empty(PlayerLoop.Errors);
            Assert.False(Under("trayBody", "Body").gameObject.activeSelf);
            Assert.False(Under("trayHead", "Head").gameObject.activeSelf);
            Assert.True(Under("objRobotShapes", "Head/filled").gameObject.activeSelf);
        }

        [Fact]
        public void APortCompletesOnlyOnItsSecondWire()
        {
            WashAndBuy();
            PlaceTheDishes();
            FixTheRobot();
            GameObject ring = Under("objPorts", "Blue/plug/ring").gameObject;

            Do("drag BlueLeft objPorts/Blue", "wait 0.5");
            // One wire leaves the port's ring hidden.
            Assert.False(ring.activeSelf);
            Do("drag BlueRight objPorts/Blue", "wait 3");
            Assert.True(ring.activeSelf);
            Assert.False(Under("objPorts", "Red/plug/ring").gameObject.activeSelf);
            // With the red port still empty, the done button has not been switched on.
            Assert.Empty(Sent(MessageData.EVENT_SWITCH_BUTTON_DONE));
        }
    }
}
