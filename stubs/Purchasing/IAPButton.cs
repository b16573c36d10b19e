// Stand-in for Unity IAP (billing): a purchase button whose store answers unpaid; only a test's own call makes it pay.
using System;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public class IAPButton : MonoBehaviour
    {
        [Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<Product> { }

        [Serializable]
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        private static bool payNextPurchase;

        public string productId;

        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();

        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        /// <summary>
        /// TEST ONLY: the next purchase is paid. Nothing but a test calls this; the game, the start
        /// and the stand-ins never do, so every other purchase answers unpaid.
        /// </summary>
        public static void PayNextPurchaseForTest()
        {
            payNextPurchase = true;
        }

        public void Purchase()
        {
            var product = new Product(productId);
            if (payNextPurchase)
            {
                payNextPurchase = false;
                Debug.Log("[IAP] purchase paid: " + productId);
                onPurchaseComplete?.Invoke(product);
            }
            else
            {
                Debug.Log("[IAP] purchase unpaid: " + productId);
                onPurchaseFailed?.Invoke(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }

    public class Product
    {
        public Product(string id)
        {
            definition = new ProductDefinition(id);
        }

        public ProductDefinition definition { get; private set; }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id)
        {
            this.id = id;
            storeSpecificId = id;
        }

        public string id { get; private set; }

        public string storeSpecificId { get; private set; }
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
    }
}
