/*
 * Checks the menu scene by scripted taps: the start button, the music toggle, language choice,
 * more-games links, level buttons and the rate-us pop-up. Each is judged by the logged prefs,
 * sounds, scenes and URLs.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : GameTest
    {
        [Fact]
        public void TheStartButtonShowsTheMainMenuAndItsLevels()
        {
            StartGame();
            Do("tap btnStart", "wait 2");

            Assert.False(Active("pnlStart"));
            Assert.True(Active("pnlMenu"));
            // After 2 s the level buttons have grown to full scale and the sparkle sound has
            // played.
            Assert.Equal(1f, Object("btnCookie").transform.localScale.x, 3);
            Assert.Contains("sound Sparkle", Lines);
        }

        [Fact]
        public void TheMusicButtonSwitchesTheMusicOffAndOn()
        {
            StartGame();
            Assert.Contains("loop Music", Lines);
            Do("tap btnStart", "wait 1.5", "tap btnMusic", "tap btnMusic");

            // Takes only the Music lines from the first tap on. Each tap writes IsMusicOn before
            // stopping or looping the music.
            string[] music = Lines.SkipWhile(l => l != "> tap btnMusic").Where(l => l.Contains("Music")).ToArray();
            Assert.Equal(new[] { "> tap btnMusic", "prefs IsMusicOn=0", "stop Music", "> tap btnMusic", "prefs IsMusicOn=1", "loop Music" }, music);
        }

        [Fact]
        public void ChoosingALanguageSavesItAndLocalisesTheTexts()
        {
            StartGame();
            // Choosing German saves "de" and switches the texts and flag images at once.
            Do("tap btnStart", "wait 1.5", "tap btnLang", "wait 0.5", "tap btnDE");

            Assert.Equal("de", PlayerPrefs.GetString("CurrentLanguage"));
            Assert.Equal("Kekse", TextOf("Cookie"));
            Assert.True(Active("imgDE"));
            Assert.False(Active("imgEN"));
        }

        [Fact]
        public void TheMenuShowsItsTitlesInTheCurrentLanguageWhenItOpensAndAfterALevel()
        {
            StartGame();
            Do("tap btnStart", "wait 1.5");
            Assert.Equal("Cookies", TextOf("Cookie"));

            // A language chosen in the menu still holds after a level and Home.
            Do("tap btnLang", "wait 0.5", "tap btnDE", "tap btnJam", "wait 1", "tap homeButton", "wait 0.1");
            Assert.Equal("Kekse", TextOf("Cookie"));
        }

        [Fact]
        public void AMoreGamesButtonOpensItsLink()
        {
            StartGame();
            Do("tap btnStart", "wait 1.5", "tap btnMoreGames", "wait 0.5", "tap btnGame2");

            Assert.Contains("url market://details?id=com.example.games.game2", Lines);
        }

        [Fact]
        public void ALevelButtonLoadsItsSceneAndMarksItVisitedBackInTheMenu()
        {
            StartGame();
            Do("tap btnStart", "wait 1.5", "tap btnJam", "wait 1");

            Assert.Contains("scene Jam", Lines);
            Assert.True(Active("JamGame"));

            Do("tap homeButton", "wait 0.1");

            // The visited marker btnJam** is active, while btnCookie** for the unvisited level is
            // not.
            Assert.True(Active("btnJam**"));
            Assert.False(Active("btnCookie**"));
        }

        [Fact]
        public void BackFromALevelTheRateUsPopUpWritesIsRatedOnRateAndNotOnLater()
        {
            StartGame();
            Do("tap btnStart", "wait 1.5", "tap btnJam", "wait 1", "tap homeButton", "wait 0.5");
            // The first return from a level shows rate-us, and Later closes it without writing
            // IsRated.
            Assert.True(Active("pnlRateUs"));

            Do("tap btnRateUsLater", "wait 0.5");
            Assert.False(Active("pnlRateUs"));
            Assert.DoesNotContain("prefs IsRated=1", Lines);

            // Asked once only: back again, no pop-up.
            Do("tap btnStart", "wait 1.5", "tap btnJam", "wait 1", "tap homeButton", "wait 0.5");
            // A second return from a level brings no pop-up.
            Assert.False(Active("pnlRateUs"));

            // Publishing EVENT_SHOW_RATEUS by hand opens the pop-up again. Rate then writes
            // IsRated=1, opens the store page and closes the pop-up.
            MessageBroker.Default.Publish(MessageBase.Create(null, MessageData.EVENT_SHOW_RATEUS));
            Do("wait 0.5", "tap btnRateUs", "wait 0.5");
            Assert.Contains("prefs IsRated=1", Lines);
            Assert.Contains("url market://details?id=com.example.games.kitchen", Lines);
            Assert.False(Active("pnlRateUs"));
        }
    }
}
