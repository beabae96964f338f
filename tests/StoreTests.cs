/*
 * Opens the store from the menu and checks the prices it shows, the question that guards each
 * purchase, what a purchase does to the PlayerPrefs flags and product buttons, and how a rewarded
 * ad request is refused when none is ready. Buy taps a product, answers the shown question with
 * AnswerTo and confirms. A purchase succeeds only after InAppPurchasing.MarkPaid has been called
 * with its product ID; without it the billing reports it as unpaid.
 */
using System.Linq;
using EasyMobile;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StoreTests : GameTest
    {
        void OpenStore()
        {
            StartGame();
            Do("tap btnStart", "wait 1.5", "tap btnStore", "wait 0.5");
        }

        void Buy(string button)
        {
            Do("tap " + button, "wait 0.5");
            // The answer is worked out from the question text on screen, so it fits whatever
            // question was drawn.
            Do("type txtAnswer " + AnswerTo(TextOf("txtQuestion")), "tap btnOk", "wait 0.5");
        }

        [Fact]
        public void OpeningTheStoreFillsEachPriceAndOffersWhatIsNotOwned()
        {
            OpenStore();

            // Every button whose name starts with "btn", except the close button, counts as a
            // product; there should be six.
            Button[] products = Object("pnlStore").GetComponentsInChildren<Button>().Where(b => b.name.StartsWith("btn") && b.name != "btnCloseStore").ToArray();
            Assert.Equal(6, products.Length);
            Assert.All(products, b => Assert.Equal(InAppPurchasing.PlaceholderPrice, b.transform.Find("txtPrice").GetComponent<Text>().text));
            Assert.All(products, b => Assert.True(b.interactable));
            Assert.False(Active("pnlWarning"));
        }

        [Fact]
        public void AWrongAnswerAsksAgainAndTheRightOneSendsAPurchaseThatTheUnpaidBillingRefuses()
        {
            OpenStore();
            Do("tap btnNoAds", "wait 0.5");
            Assert.True(Active("pnlConfirm"));

            string question = TextOf("txtQuestion");
            // A wrong answer keeps the confirm panel open, clears the field and sends no purchase
            // message.
            Do("type txtAnswer 99", "tap btnOk", "wait 0.5");
            Assert.True(Active("pnlConfirm"));
            Assert.Equal("", TextOf("txtAnswer"));
            Assert.Empty(Sent(MessageData.EVENT_STORE_PURCHASE_PRODUCT));

            // The question is read again in case a new one was drawn after the wrong answer.
            Do("type txtAnswer " + AnswerTo(TextOf("txtQuestion")), "tap btnOk", "wait 0.5");
            Assert.False(Active("pnlConfirm"));
            Assert.Equal(StoreProduct.NoAds, Sent(MessageData.EVENT_STORE_PURCHASE_PRODUCT).Single().data);
            Assert.Contains("purchase com.example.kitchen.noads failed: unpaid", Lines);
            // The unpaid purchase leaves the no-ads flag unset and the button still on offer.
            Assert.Equal(0, PlayerPrefs.GetInt("DisableAds"));
            Assert.True(Object("btnNoAds").GetComponent<Button>().interactable);
        }

        [Fact]
        public void APaidLevelPackSetsItsFlagLocksItsButtonAndUnlocksItsLevelInTheMenu()
        {
            OpenStore();
            InAppPurchasing.MarkPaid(StoreManager.Instance.GetProductID(StoreProduct.GuestMeetingPack));
            Buy("btnGuestMeetingPack");

            Assert.Equal(1, PlayerPrefs.GetInt("LevelGuestMeeting"));
            Assert.Equal(StoreProduct.GuestMeetingPack, Sent(MessageData.EVENT_UPDATE_LEVEL_ACCESSIBILITY).Single().data);
            Assert.False(Object("btnGuestMeetingPack").GetComponent<Button>().interactable);
            // Only the bought pack's button is locked; other products stay on offer.
            Assert.True(Object("btnNoAds").GetComponent<Button>().interactable);
            Assert.True(Active("btnGuestMeeting*"));
        }

        [Fact]
        public void PaidEverythingSetsEveryFlagAndLocksEveryProduct()
        {
            OpenStore();
            InAppPurchasing.MarkPaid(StoreManager.Instance.GetProductID(StoreProduct.Everything));
            Buy("btnGetEverything");

            // Buying everything must set every one of these six flags to 1.
            foreach (string flag in new[] { "DisableAds", "DecorationPack", "LevelLollipops", "LevelGuestMeeting", "LevelDishWashing", "EverythingAvailable" })
                Assert.Equal(1, PlayerPrefs.GetInt(flag));
            // Product buttons are picked by name: those ending in "Pack", plus the no-ads and
            // everything buttons.
            Assert.All(Object("pnlStore").GetComponentsInChildren<Button>().Where(b => b.name.EndsWith("Pack") || b.name == "btnNoAds" || b.name == "btnGetEverything"),
                b => Assert.False(b.interactable));
        }

        [Fact]
        public void ARewardedAdAskedForWithNoneReadyIsRefused()
        {
            StartGame();
            Button asking = Object("btnStart").GetComponent<Button>();
            // The request is published straight to the broker, with the asking button as its data
            // and no ad loaded.
            MessageBroker.Default.Publish(MessageBase.Create(null, MessageData.EVENT_SHOW_REWARDED_AD, asking));

            // The refusal carries back the very same button instance that asked, and no reward
            // message follows.
            Assert.Same(asking, Sent(MessageData.EVENT_AD_ABORTED_OR_FAILED).Single().data);
            Assert.Empty(Sent(MessageData.EVENT_REWARDED_AD_FINISHED));
            Assert.Contains("ad rewarded not ready", Lines);
        }
    }
}
