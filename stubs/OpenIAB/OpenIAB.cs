// Stand-in for the OnePF OpenIAB billing plugin: a store that answers unpaid. It lists the products mapped to it,
// owns nothing, and fails every purchase unless a test's own call pays the next one (OpenIAB.PayNextPurchase).
// Its events are raised at once, in the order the plugin raises them.
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace OnePF
{
    public enum OptionsVerifyMode { VERIFY_SKIP }

    public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

    public class Options
    {
        public int discoveryTimeoutMs;
        public bool checkInventory;
        public int checkInventoryTimeoutMs;
        public OptionsVerifyMode verifyMode;
        public SearchStrategy storeSearchStrategy;
        public string[] prefferedStoreNames = new string[0];
        public string[] availableStoreNames = new string[0];
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
        public const string STORE_AMAZON = "com.amazon.apps";
        public const string STORE_SAMSUNG = "com.samsung.apps";
    }

    public static class OpenIAB_iOS
    {
        public const string STORE = "appstore";
    }

    public class SkuDetails
    {
        public string Sku { get; private set; }
        public string PriceValue { get; private set; }
        public string CurrencyCode { get; private set; }

        public SkuDetails(string sku, string priceValue, string currencyCode)
        {
            Sku = sku;
            PriceValue = priceValue;
            CurrencyCode = currencyCode;
        }
    }

    public class Purchase
    {
        public string Sku { get; private set; }
        public string OriginalJson { get; private set; }
        public string Signature { get; private set; }
        public string Token { get; private set; }
        public string Receipt { get; private set; }

        public Purchase(string sku, string storeSku, string orderId)
        {
            Sku = sku;
            JSONClass json = new JSONClass();
            json["orderId"] = orderId;
            json["productId"] = storeSku;
            json["purchaseState"] = "0";
            OriginalJson = json.ToString();
            // Left empty here, whereas a Google Play purchase carries the store's signature of
            // OriginalJson.
            Signature = "";
            Token = orderId;
            Receipt = OriginalJson;
        }

        public string Serialize()
        {
            JSONClass json = new JSONClass();
            json["sku"] = Sku;
            json["originalJson"] = OriginalJson;
            json["signature"] = Signature;
            json["token"] = Token;
            return json.ToString();
        }

        public override string ToString()
        {
            return Serialize();
        }
    }

    public class Inventory
    {
        readonly Dictionary<string, SkuDetails> details = new Dictionary<string, SkuDetails>();
        readonly List<Purchase> purchases = new List<Purchase>();

        public Inventory(IEnumerable<SkuDetails> details, IEnumerable<Purchase> purchases)
        {
            foreach (SkuDetails d in details) this.details[d.Sku] = d;
            this.purchases.AddRange(purchases);
        }

        public SkuDetails GetSkuDetails(string sku)
        {
            SkuDetails d;
            return details.TryGetValue(sku, out d) ? d : null;
        }

        public List<Purchase> GetAllPurchases()
        {
            return new List<Purchase>(purchases);
        }

        public bool HasPurchase(string sku)
        {
            return purchases.Exists(p => p.Sku == sku);
        }

        public override string ToString()
        {
            return "Inventory(" + details.Count + " skus, " + purchases.Count + " purchases)";
        }
    }

    public static class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;
        public static event Action<string> transactionRestoredEvent;
        public static event Action restoreSucceededEvent;
        public static event Action<string> restoreFailedEvent;

        internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
        internal static void BillingNotSupported(string e) { if (billingNotSupportedEvent != null) billingNotSupportedEvent(e); }
        internal static void QueryInventorySucceeded(Inventory i) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(i); }
        internal static void QueryInventoryFailed(string e) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(e); }
        internal static void PurchaseSucceeded(Purchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
        internal static void PurchaseFailed(int code, string e) { if (purchaseFailedEvent != null) purchaseFailedEvent(code, e); }
        internal static void ConsumeSucceeded(Purchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
        internal static void ConsumeFailed(string e) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(e); }
        internal static void TransactionRestored(string sku) { if (transactionRestoredEvent != null) transactionRestoredEvent(sku); }
        internal static void RestoreSucceeded() { if (restoreSucceededEvent != null) restoreSucceededEvent(); }
        internal static void RestoreFailed(string e) { if (restoreFailedEvent != null) restoreFailedEvent(e); }
    }

    public static class OpenIAB
    {
        // Google Play's "user canceled" response: what an unpaid purchase ends in.
        public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;

        // Set by a test only: the next purchaseProduct is paid and succeeds (then it falls back to false).
        public static bool PayNextPurchase;

        public static bool Bound { get; private set; }

        // sku -> (store name -> store sku)
        static readonly Dictionary<string, Dictionary<string, string>> skuMap = new Dictionary<string, Dictionary<string, string>>();
        static readonly List<Purchase> owned = new List<Purchase>();
        static string store;
        static int orders;

        public static List<Purchase> OwnedPurchases { get { return new List<Purchase>(owned); } }

        /// <summary>
        /// Of the options, this stub reads only the first entry of availableStoreNames. The plugin
        /// also uses the store keys, preferred store names, search strategy, verify mode and the
        /// discovery and inventory settings to find and set up a store.
        /// </summary>
        public static void init(Options options)
        {
            store = options.availableStoreNames.Length > 0 ? options.availableStoreNames[0] : null;
            Bound = store != null;
            if (Bound) OpenIABEventManager.BillingSupported();
            else OpenIABEventManager.BillingNotSupported("No store available");
        }

        public static void unbindService()
        {
            Bound = false;
        }

        /// <summary>
        /// Does nothing in this stub, whereas the plugin turns its own debug log output on or off.
        /// </summary>
        public static void enableDebugLogging(bool enabled)
        {
        }

        /// <summary>
        /// This and samsungIapMode do nothing here, whereas the plugin hands both settings to its
        /// Samsung store setup on Android.
        /// </summary>
        public static void samsungForcedMode(bool forced)
        {
        }

        public static void samsungIapMode(int mode)
        {
        }

        public static void mapSku(string sku, string storeName, string storeSku)
        {
            Dictionary<string, string> stores;
            if (!skuMap.TryGetValue(sku, out stores))
            {
                stores = new Dictionary<string, string>();
                skuMap[sku] = stores;
            }
            stores[storeName] = storeSku;
        }

        static string StoreSku(string sku)
        {
            Dictionary<string, string> stores;
            string storeSku;
            if (store != null && skuMap.TryGetValue(sku, out stores) && stores.TryGetValue(store, out storeSku)) return storeSku;
            return sku;
        }

        // The store knows every product mapped to it, but gives no local price: the game keeps its own.
        public static void queryInventory(string[] skus)
        {
            if (!Bound)
            {
                OpenIABEventManager.QueryInventoryFailed("Billing service is not bound");
                return;
            }
            List<SkuDetails> details = new List<SkuDetails>();
            foreach (string sku in skus)
            {
                if (skuMap.ContainsKey(sku)) details.Add(new SkuDetails(sku, "", ""));
            }
            OpenIABEventManager.QueryInventorySucceeded(new Inventory(details, owned));
        }

        public static void restoreTransactions()
        {
            if (!Bound)
            {
                OpenIABEventManager.RestoreFailed("Billing service is not bound");
                return;
            }
            foreach (Purchase p in owned) OpenIABEventManager.TransactionRestored(p.Sku);
            OpenIABEventManager.RestoreSucceeded();
        }

        /// <summary>
        /// This stub ignores developerPayload, whereas the plugin sends it to the store with the
        /// order.
        /// </summary>
        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            if (!Bound || !PayNextPurchase)
            {
                OpenIABEventManager.PurchaseFailed(BILLING_RESPONSE_RESULT_USER_CANCELED, "Purchase not paid: " + sku);
                return;
            }
            PayNextPurchase = false;
            orders++;
            Purchase purchase = new Purchase(sku, StoreSku(sku), "order." + orders);
            owned.Add(purchase);
            OpenIABEventManager.PurchaseSucceeded(purchase);
        }

        public static void consumeProduct(Purchase purchase)
        {
            if (purchase == null || !owned.Remove(purchase))
            {
                OpenIABEventManager.ConsumeFailed("Item not owned");
                return;
            }
            OpenIABEventManager.ConsumeSucceeded(purchase);
        }

        // For tests: forget the store's state between runs.
        public static void Reset()
        {
            PayNextPurchase = false;
            Bound = false;
            store = null;
            skuMap.Clear();
            owned.Clear();
            orders = 0;
        }
    }
}
