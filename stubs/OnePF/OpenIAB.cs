// Stands in for OpenIAB's OpenIAB (OnePF): the billing service. Its answers come back later, through
// OpenIABEventManager's events, as the store's do. Billing is there, but it answers unpaid: the store lists
// no products, a purchase fails with a billing error, and nothing is owned. Only a test's own call
// (PayNextPurchase, which the game cannot reach) makes the next purchase go through.
using System;
using System.Collections.Generic;

namespace OnePF
{
    public class OpenIAB
    {
        public const int BILLING_RESPONSE_RESULT_ERROR = 6;
        public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;

        internal static readonly Queue<Action> answers = new Queue<Action>();
        private static readonly List<Purchase> owned = new List<Purchase>();
        private static int paidPurchases;
        private static int orders;

        // Test only: the next purchase is paid
        internal static void PayNextPurchase()
        {
            paidPurchases++;
        }

        public static void mapSku(string sku, string storeName, string storeSku)
        {
        }

        public static void init(Options options)
        {
            answers.Enqueue(() => OpenIABEventManager.OnBillingSupported());
        }

        public static void queryInventory()
        {
            var inventory = new Inventory(owned);
            answers.Enqueue(() => OpenIABEventManager.OnQueryInventorySucceeded(inventory));
        }

        public static void queryInventory(string[] skus)
        {
            queryInventory();
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            if (paidPurchases == 0)
            {
                answers.Enqueue(() => OpenIABEventManager.OnPurchaseFailed(BILLING_RESPONSE_RESULT_ERROR, "Payment not made: there is no payment service"));
                return;
            }
            paidPurchases--;
            orders++;
            var purchase = new Purchase(sku, "TEST." + orders, developerPayload, "token." + orders);
            owned.Add(purchase);
            answers.Enqueue(() => OpenIABEventManager.OnPurchaseSucceeded(purchase));
        }

        public static void purchaseSubscription(string sku, string developerPayload)
        {
            purchaseProduct(sku, developerPayload);
        }

        public static void consumeProduct(Purchase purchase)
        {
            if (!owned.Remove(purchase))
            {
                answers.Enqueue(() => OpenIABEventManager.OnConsumePurchaseFailed("Item not owned: " + purchase.Sku));
                return;
            }
            answers.Enqueue(() => OpenIABEventManager.OnConsumePurchaseSucceeded(purchase));
        }

        public static void restoreTransactions()
        {
            answers.Enqueue(() => OpenIABEventManager.OnRestoreSucceeded());
        }

        // The store's receipt refresh (iOS): there is no receipt to refresh here
        public static void RefreshReceipt()
        {
        }
    }
}
