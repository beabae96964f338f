// Stand-in for the engine's player loop: fixed frames of 1/60 s of game time, and the lines the
// stand-ins print on standard output. The start and the tests drive it. Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        // Exceptions the game's code threw in callbacks, logged as Unity would and kept for the tests.
        public static IReadOnlyList<string> Errors { get { return Engine.errors; } }

        public static void Print(string line) { Console.Out.WriteLine(line); }

        public static void Frame()
        {
            SceneManager.LoadPending();
            Time.Advance();
            Engine.Frame();
            try { UniRx.Observable.Tick(); }
            catch (Exception e) { Engine.Report(e); }
            DG.Tweening.DOTween.Tick();
            Engine.LateFrame();
        }

        public static void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.frameStep);
            for (int i = 0; i < frames; i++) Frame();
        }

        // Forgets the whole run: objects, prefs, clock, messages. For the tests.
        public static void Reset()
        {
            Engine.Reset();
            Device.Reset();
            DG.Tweening.DOTween.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reset();
            Time.Reset();
            Random.Reset();
            UniRx.MessageBroker.Reset();
            UniRx.Observable.Reset();
            EasyMobile.InAppPurchasing.Reset();
            EasyMobile.Advertising.Reset();
        }
    }
}
