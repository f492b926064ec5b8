// Stands in for OpenIAB's OpenIABEventManager (OnePF): the object that receives the billing service's answers
// and raises them as events, one frame after they were asked for.
using System;
using UnityEngine;

namespace OnePF
{
    public class OpenIABEventManager : MonoBehaviour
    {
        public static event Action billingSupportedEvent;
        /// <summary>
        /// In this stub nothing raises billingNotSupportedEvent, queryInventoryFailedEvent,
        /// purchaseDeferredEvent, transactionRestoredEvent or restoreFailedEvent, while the real
        /// manager raises them from the store's answers.
        /// </summary>
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<Purchase> purchaseDeferredEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;
        public static event Action<string> transactionRestoredEvent;
        public static event Action restoreSucceededEvent;
        public static event Action<string> restoreFailedEvent;

        private const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;
        private const int IABHELPER_USER_CANCELLED = -1005;

        public static bool IsPurchaseErrorCodeCancel(int errorCode)
        {
            return errorCode == BILLING_RESPONSE_RESULT_USER_CANCELED || errorCode == IABHELPER_USER_CANCELLED;
        }

        /// <summary>
        /// Here the answers come from OpenIAB's queue and run on the next Update, while the real
        /// manager receives them as messages from the native billing plugin.
        /// </summary>
        private void Update()
        {
            while (OpenIAB.answers.Count > 0)
            {
                OpenIAB.answers.Dequeue()();
            }
        }

        // Answers still on their way when the object goes (when the game quits) are lost
        private void OnDestroy()
        {
            OpenIAB.answers.Clear();
        }

        internal static void OnBillingSupported()
        {
            if (billingSupportedEvent != null)
            {
                billingSupportedEvent();
            }
        }

        internal static void OnQueryInventorySucceeded(Inventory inventory)
        {
            if (queryInventorySucceededEvent != null)
            {
                queryInventorySucceededEvent(inventory);
            }
        }

        internal static void OnPurchaseSucceeded(Purchase purchase)
        {
            if (purchaseSucceededEvent != null)
            {
                purchaseSucceededEvent(purchase);
            }
        }

        internal static void OnPurchaseFailed(int errorCode, string errorMessage)
        {
            if (purchaseFailedEvent != null)
            {
                purchaseFailedEvent(errorCode, errorMessage);
            }
        }

        internal static void OnConsumePurchaseSucceeded(Purchase purchase)
        {
            if (consumePurchaseSucceededEvent != null)
            {
                consumePurchaseSucceededEvent(purchase);
            }
        }

        internal static void OnConsumePurchaseFailed(string error)
        {
            if (consumePurchaseFailedEvent != null)
            {
                consumePurchaseFailedEvent(error);
            }
        }

        internal static void OnRestoreSucceeded()
        {
            if (restoreSucceededEvent != null)
            {
                restoreSucceededEvent();
            }
        }
    }
}
