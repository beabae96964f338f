/*
 * Drives the guest meeting level through scripted taps, drags and waits, checking the lock screen,
 * the stage order reported to analytics, and how plates, cups, dishes and the colouring book
 * behave. OpenLevel reaches the lock screen, and OpenPaidLevel buys the level through it after
 * marking the product paid. PlayStages then replays the first entries of Stages, so a test can
 * begin at a chosen stage. Stages must always be played from the start and in order, since each
 * entry ends only once the next stage is on screen.
 */
using System.Linq;
using EasyMobile;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class GuestMeetingTests : GameTest
    {
        // Dressing to the colouring book, each stage as a user plays it, ending once the next one is
        // on the screen (Sparkling passes by itself).
        static readonly string[][] Stages =
        {
            new[] { "tap btnDone", "wait 2.2" },
            new[] { "drag btnChair1 -", "drag btnChair2 -", "drag btnChair3 -", "drag btnChair4 -", "wait 1" },
            new[] { "drag btnSpreadTablecloth btnTableBounds", "wait 1.5", "tap objTableclothScroll/Tablecloth2", "wait 0.6", "tap btnDone", "wait 1.2" },
            new[] { "drag btnSamovar btnServingBounds", "wait 1.1", "drag btnPie btnServingBounds", "wait 1.1", "drag btnBagels btnServingBounds", "wait 1.1", "drag btnSugar btnServingBounds", "wait 1.2" },
            Enumerable.Range(1, 4).SelectMany(i => new[] { "drag btnPlate" + i + " btnPlateBound" + i, "wait 1.1", "tap btnDone", "wait 1.1" }).Concat(new[] { "wait 1" }).ToArray(),
            Enumerable.Range(1, 4).SelectMany(i => new[] { "drag btnSpoon" + i + " btnPlateBound" + i, "wait 0.6" }).Concat(new[] { "wait 1" }).ToArray(),
            Enumerable.Range(1, 4).SelectMany(i => new[] { "drag Cup" + i + " btnPlateBound" + i, "wait 0.6" }).ToArray(),
            new[] { "wait 1" },
        };

        // Colouring a piece brings the Done button, whose tap turns the picture into a framed one.
        static readonly string[] ToFrames = { "tap BookColor1", "tap imgPiece1", "wait 0.6", "tap btnDone", "wait 2.2", "tap content/Frame2", "wait 0.6" };

        void OpenLevel()
        {
            StartGame();
            // The two waits, 2 then 8 seconds, let the level load and its greeting play, so the
            // lock screen is up when the caller checks it.
            Do("tap btnStart", "wait 1.5", "tap btnGuestMeeting", "wait 2", "wait 8");
        }

        /// <summary>Buys the level through its lock screen after the billing is told it is paid.</summary>
        void OpenPaidLevel()
        {
            OpenLevel();
            // The product is marked paid before the buy tap, because the purchase starts there,
            // and an unpaid purchase logs a failure instead.
            InAppPurchasing.MarkPaid(StoreManager.Instance.GetProductID(StoreProduct.GuestMeetingPack));
            Do("tap btnBuyLevel", "wait 0.5");
            // The parents' question is answered with AnswerTo applied to its own text, which
            // clears the gate so the purchase goes ahead and LevelGuestMeeting becomes 1.
            Do("type txtAnswer " + AnswerTo(TextOf("txtQuestion")), "tap btnOk", "wait 0.5");
        }

        void PlayStages(int count)
        {
            // Take keeps the stages in order: with count 4, the dressing, chairs, tablecloth and
            // main dishes stages are played, leaving the plates stage on screen.
            foreach (string[] stage in Stages.Take(count)) Do(stage);
        }

        [Fact]
        public void TheUnboughtLevelLocksAfterTheGreetingAndOnlyCloseLeadsOn()
        {
            OpenLevel();

            Assert.True(Active("pnlLock"));
            // While the level is locked, btnDone is inactive, the ad tap asks for no rewarded ad,
            // and the buy ends unpaid because nothing marked the product paid.
            Do("tap btnDone", "tap btnWatchAd", "wait 0.5", "tap btnBuyLevel", "wait 0.5");
            Do("type txtAnswer " + AnswerTo(TextOf("txtQuestion")), "tap btnOk", "wait 0.5");
            Assert.Contains("no active object btnDone", Lines);
            Assert.Empty(Sent(MessageData.EVENT_SHOW_REWARDED_AD));
            Assert.Contains("purchase " + StoreManager.Instance.GetProductID(StoreProduct.GuestMeetingPack) + " failed: unpaid", Lines);
            Assert.Equal(0, PlayerPrefs.GetInt("LevelGuestMeeting"));
            Assert.True(Active("pnlLock"));

            // Close is the only way out, and it returns to the menu scene without any stage having
            // been completed.
            Do("tap btnClose", "wait 1");
            Assert.Equal("scene Menu", LinesStarting("scene ").Last());
            Assert.DoesNotContain("analytics Level:GuestMeeting:DressingCompleted", Lines);
        }

        [Fact]
        public void TheBoughtLevelIsPlayedThroughAllItsStagesBackToTheMenu()
        {
            OpenPaidLevel();
            Assert.Equal(1, PlayerPrefs.GetInt("LevelGuestMeeting"));
            Assert.False(Active("pnlLock"));

            // The full walk is all eight stages, the colouring into a frame, then Done. Analytics
            // must list twelve events in exactly this order.
            PlayStages(Stages.Length);
            Do(ToFrames);
            Do("tap btnDone", "wait 0.6");
            string[] analytics = LinesStarting("analytics Level:GuestMeeting:").ToArray();
            Assert.Equal(new[] { "Started", "GreetingCompleted", "DressingCompleted", "ChairsPlacingCompleted", "TableclothSpreadingCompleted",
                "ServingMainDishesCompleted", "ServingPlatesCompleted", "ServingSpoonsCompleted", "ServingCupsCompleted", "SparklingCompleted",
                "ColoringCompleted", "Completed" }, analytics.Select(l => l.Substring("analytics Level:GuestMeeting:".Length)));

            // After the final screen's seven-second wait, Done leads back to the menu.
            Do("wait 7", "tap btnDone", "wait 1");
            Assert.Equal("scene Menu", LinesStarting("scene ").Last());
        }
    
        [Fact]
        public void DoneEndsTheTableclothStageOnlyOnceAClothIsOnTheTable()
        {
            OpenPaidLevel();
            PlayStages(2);

            // Picking a cloth from the scroll without first dragging the cloth onto the table
            // leaves Done unable to end the stage.
            Do("tap content/Frame1", "wait 0.6", "tap btnDone", "wait 0.6");
            Assert.DoesNotContain("analytics Level:GuestMeeting:TableclothSpreadingCompleted", Lines);
        }

        [Fact]
        public void ACupCantBePlacedWhileThePlatesAreServed()
        {
            OpenPaidLevel();
            PlayStages(4);

            // A cup dropped on a place during the plate stage is refused, while the plate that
            // follows is accepted and brings the Done button.
            Do("drag Cup1 btnPlateBound1", "wait 0.6", "drag btnPlate1 btnPlateBound1", "wait 1.1");
            Assert.True(Active("btnDone"));
        }

        [Fact]
        public void TheCupsStageEndsWithACupOnEachPlaceThoughTheRowOffersMoreCups()
        {
            OpenPaidLevel();
            PlayStages(6);

            // Cups beyond the four places stay in objCupsRow when dropped, and the stage still
            // ends once Stages[6] has put cups 1 to 4 on the four places.
            Do("drag Cup5 btnPlateBound1", "drag Cup6 btnPlateBound1", "wait 0.6");
            Assert.Equal("objCupsRow", Object("Cup5").transform.parent.name);
            Do(Stages[6]);
            Assert.Contains("analytics Level:GuestMeeting:ServingCupsCompleted", Lines);
        }

        [Fact]
        public void ADishDroppedOffTheTableGoesBackToItsPlace()
        {
            OpenPaidLevel();
            PlayStages(3);
            Vector3 start = Object("btnSamovar").transform.position;

            // The drag to "-" drops the samovar away from any target. It moves at once and is back
            // at its start 0.6 s later, with its slot image still shown and PieSlot not yet
            // active.
            Do("drag btnSamovar -");
            Assert.NotEqual(start, Object("btnSamovar").transform.position);
            Do("wait 0.6");
            Assert.Equal(start, Object("btnSamovar").transform.position);
            Assert.True(Object("SamovarSlot").GetComponent<Image>().enabled);
            Assert.False(Active("PieSlot"));
        }

        [Fact]
        public void ThePlateEditorsColourPatternAndStickerGoOntoThePlacedPlate()
        {
            OpenPaidLevel();
            PlayStages(4);
            Do("drag btnPlate1 btnPlateBound1", "wait 1.1");
            // Placing the plate opens its editor, whose Done button then accepts raycasts.
            Assert.True(Object("btnDone").GetComponent<Image>().raycastTarget);

            Do("tap PlateColor2", "tap btnPattern", "tap content/PlatePattern1", "tap btnSticker", "tap PlateSticker1", "wait 0.6", "tap btnDone", "wait 0.6");
            Transform plate = Object("btnPlate1").transform;
            // The placed plate takes the chosen colour and gets one PlatePattern1 under its
            // pattern mask and one sticker. Its Overlay child stays last, so it draws on top.
            Assert.Equal(new Color(0x1E / 255f, 0x88 / 255f, 0xE5 / 255f), plate.GetComponent<Image>().color);
            Assert.Equal(new[] { "PlatePattern1" }, plate.Find("MaskPattern(Clone)").Cast<Transform>().Select(t => t.name));
            Assert.Single(plate.Find("MaskSticker(Clone)").Cast<Transform>());
            Assert.Equal("Overlay", plate.GetChild(plate.childCount - 1).name);
            // The editor's own plate is reset to white at once, but its sticker mask is emptied
            // only after a further 0.1 s. The next plate is then shown.
            Button editing = UnityEngine.Object.FindObjectOfType<GuestMeetingGameView>().btnPlate;
            Assert.Equal(Color.white, editing.GetComponent<Image>().color);
            Do("wait 0.1");
            Assert.Empty(editing.transform.Find("MaskSticker").Cast<Transform>());
            Assert.True(Active("btnPlate2"));
        }

        [Fact]
        public void AColourTapPaintsThePieceUnderThePointer()
        {
            OpenPaidLevel();
            PlayStages(Stages.Length);
            // BookColor2 picks the colour and the tap on imgPiece2 paints only that piece. The
            // other pieces stay white and Done appears.
            Do("tap BookColor2", "tap imgPiece2");

            Assert.Equal(new Color(0x8E / 255f, 0x24 / 255f, 0xAA / 255f), Object("imgPiece2").GetComponent<Image>().color);
            Assert.Equal(Color.white, Object("imgPiece1").GetComponent<Image>().color);
            Assert.Equal(Color.white, Object("imgPiece3").GetComponent<Image>().color);
            Assert.True(Active("btnDone"));
        }

        [Fact]
        public void TheSaveButtonTakesAScreenshotOfTheFramedPicture()
        {
            OpenPaidLevel();
            PlayStages(Stages.Length);
            Do(ToFrames);
            // After ToFrames, Frame2 is shown and a Pieces clone sits on the Sheet, so the saved
            // screenshot is of the framed picture.
            Assert.True(Object("objFrame").transform.Find("Frame2").gameObject.activeSelf);
            Assert.NotNull(Object("Sheet").transform.Find("Pieces(Clone)"));

            Do("tap btnSave");
            // The screenshot must be the last logged line, with the file name exactly as written.
            Assert.Equal("screenshot Screenhot.png", Lines.Last());
        }
    }
}
