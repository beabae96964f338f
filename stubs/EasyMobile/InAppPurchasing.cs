// Stand-in for EasyMobile's in-app purchasing, that is for the app store's billing. Not EasyMobile's
// code: only what InAppManager calls. It answers unpaid: it is initialised and lists every product
// with a placeholder price, every purchase fails as unpaid and nothing is owned, unless a test's
// own call (MarkPaid, visible to the tests alone) marks a product paid. Each request prints a line.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EasyMobile
{
    public static class InAppPurchasing
    {
        public const string PlaceholderPrice = "0.99 $";

        static readonly HashSet<string> paid = new HashSet<string>();
        static readonly HashSet<string> owned = new HashSet<string>();

        public static event Action<string> PurchaseCompleted;

        internal static void MarkPaid(string productId) { paid.Add(productId); }

        internal static void Reset()
        {
            paid.Clear();
            owned.Clear();
            PurchaseCompleted = null;
        }

        public static bool IsInitialized() { return true; }

        public static string GetLocalizedPrice(string productId) { return PlaceholderPrice; }

        public static List<string> GetOwnedProducts() { return new List<string>(owned); }

        public static void Purchase(string productId)
        {
            if (!paid.Contains(productId))
            {
                PlayerLoop.Print("purchase " + productId + " failed: unpaid");
                return;
            }
            owned.Add(productId);
            PlayerLoop.Print("purchase " + productId + " completed");
            PurchaseCompleted?.Invoke(productId);
        }
    }
}
