/*
 * Checks that a GameEditor component writes its purchase switches to player prefs on its first
 * frame, with EverythingAvailable set to 1 only when ads are off and both access switches are on.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GameEditorTests : GameTest
    {
        [Fact]
        public void ItsDefaultsLockEveryPurchaseAndShowAds()
        {
            new GameObject("Editor").AddComponent<GameEditor>();
            // One frame is enough for the editor to write its prefs, and the log must then hold
            // exactly these six pref lines in this order.
            PlayerLoop.Frame();

            Assert.Equal(new[] { "prefs DisableAds=0", "prefs LevelLollipops=0", "prefs LevelGuestMeeting=0",
                "prefs LevelDishWashing=0", "prefs DecorationPack=0", "prefs EverythingAvailable=0" }, Lines);
        }

        [Fact]
        public void EverythingIsAvailableOnlyWithAllThreeSwitches()
        {
            var editor = new GameObject("Editor").AddComponent<GameEditor>();
            editor.showAd = false;
            editor.accessAllLevels = true;
            editor.accessAllDecorations = true;
            // This editor lacks only the ad switch, so it writes 0; the log expects the full
            // editor's 1 first, so this 0 is the value left in the prefs, while LevelDishWashing
            // keeps 1.
            var partial = new GameObject("Partial").AddComponent<GameEditor>();
            partial.accessAllLevels = true;
            partial.accessAllDecorations = true;
            PlayerLoop.Frame();

            Assert.Equal(new[] { "prefs EverythingAvailable=1", "prefs EverythingAvailable=0" }, LinesStarting("prefs EverythingAvailable"));
            Assert.Equal(0, PlayerPrefs.GetInt("EverythingAvailable"));
            Assert.Equal(1, PlayerPrefs.GetInt("LevelDishWashing"));
        }
    }
}
