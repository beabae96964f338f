// Stand-in for EasyMobile's advertising, that is for the ad network. Not EasyMobile's code: only
// what AdManager calls. No rewarded ad is ever ready, unless a test's own call (MakeRewardedAdReady,
// visible to the tests alone) makes one ready. Each request prints a line.
using System;
using UnityEngine;

namespace EasyMobile
{
    public static class Advertising
    {
        static bool rewardedReady;

        public static event Action RewardedAdCompleted;
        public static event Action RewardedAdSkipped;

        internal static void MakeRewardedAdReady() { rewardedReady = true; }

        internal static void Reset()
        {
            rewardedReady = false;
            RewardedAdCompleted = null;
            RewardedAdSkipped = null;
        }

        public static bool IsRewardedAdReady() { return rewardedReady; }

        public static void ShowRewardedAd()
        {
            if (!rewardedReady)
            {
                PlayerLoop.Print("ad rewarded not ready");
                RewardedAdSkipped?.Invoke();
                return;
            }
            // A ready ad is watched to its end once.
            rewardedReady = false;
            PlayerLoop.Print("ad rewarded watched");
            RewardedAdCompleted?.Invoke();
        }
    }
}
