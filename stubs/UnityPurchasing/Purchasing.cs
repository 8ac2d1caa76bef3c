// Stand-in for Unity IAP (UnityEngine.Purchasing): initialises with the configured products; every purchase answers unpaid unless a test called StandardPurchasingModule.TestPayNext().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Imitates Unity IAP; every store answer waits for the next Update of a Driver component.
    /// ProductType here lacks Unity's Subscription value, and the failure-reason enums carry fewer
    /// values than Unity's.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_dStoreIds = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) m_dStoreIds[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_dStoreIds.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        internal string For(string store, string fallback) { return m_dStoreIds.TryGetValue(store, out string id) ? id : fallback; }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule s_pInstance = new StandardPurchasingModule();
        internal static bool s_isPayNext;
        public static StandardPurchasingModule Instance() { return s_pInstance; }
        /// <summary>Test hook: the next purchase (only that one) answers paid.</summary>
        public static void TestPayNext() { s_isPayNext = true; }
    }

    public class ConfigurationBuilder
    {
        public readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.RemoveAll(p => p.id == id);
            // The store-specific id is always the GooglePlay entry (else the plain id), whatever
            // the platform; Unity takes the entry for the store in use.
            products.Add(new ProductDefinition(id, storeIDs == null ? id : storeIDs.For("GooglePlay", id), type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public readonly string id, storeSpecificId;
        public readonly ProductType type;
        public bool enabled = true;
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
    }

    public class ProductMetadata { }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        /// <summary>
        /// Metadata is always empty and every product is always available; in Unity the store fills
        /// localized price and title and decides availability.
        /// </summary>
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get { return receipt != null; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers on the next frame: OnInitialized with the builder's products, then ProcessPurchase for each paid purchase not yet confirmed.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener, builder.products);
            Store.Later(() =>
            {
                listener.OnInitialized(store, store);
                foreach (Product p in store.products.all.Where(p => Store.s_dPending.ContainsKey(p.definition.id)).ToArray())
                    store.Deliver(p, Store.s_dPending[p.definition.id]);
            });
        }
    }

    /// <summary>The store behind the controller: keeps paid, unconfirmed receipts (per product id) across initialisations.</summary>
    internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal static readonly Dictionary<string, string[]> s_dPending = new Dictionary<string, string[]>();
        static int s_iTransactions;
        readonly IStoreListener m_pListener;
        public ProductCollection products { get; } = new ProductCollection();

        internal Store(IStoreListener listener, List<ProductDefinition> definitions)
        {
            m_pListener = listener;
            products.all = definitions.Select(d => new Product { definition = d }).ToArray();
        }

        public void InitiatePurchase(Product product)
        {
            bool isPaid = StandardPurchasingModule.s_isPayNext;
            StandardPurchasingModule.s_isPayNext = false;
            Later(() =>
            {
                if (!isPaid) { m_pListener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                string transaction = "STUB." + (++s_iTransactions);
                // Receipts always take the GooglePlay format with a fixed signature string on
                // every platform; in Unity the receipt comes from the store in use.
                string json = Json("orderId", transaction, "productId", product.definition.storeSpecificId, "purchaseState", 0, "purchaseToken", transaction);
                string payload = Json("json", json, "signature", "stub-signature");
                string[] receipt = { Json("Store", "GooglePlay", "TransactionID", transaction, "Payload", payload), transaction };
                s_dPending[product.definition.id] = receipt;
                Deliver(product, receipt);
            });
        }

        internal void Deliver(Product product, string[] receipt)
        {
            product.receipt = receipt[0];
            product.transactionID = receipt[1];
            if (m_pListener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete) ConfirmPendingPurchase(product);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            s_dPending.Remove(product.definition.id);
            product.receipt = null;
            product.transactionID = null;
        }

        static string Json(params object[] kv)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
            return System.Text.Json.JsonSerializer.Serialize(d, new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }
        /// <summary>
        /// Reports success on the next Update without delivering anything; Unity's Apple extension
        /// restores through the App Store.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) { Later(() => callback?.Invoke(true)); }

        /// <summary>Runs the store's answer on the next frame, as the store's own callbacks come asynchronously.</summary>
        internal static void Later(Action action)
        {
            if (Driver.s_pInst == null)
            {
                GameObject go = new GameObject("UnityPurchasing");
                Object.DontDestroyOnLoad(go);
                Driver.s_pInst = go.AddComponent<Driver>();
            }
            Driver.s_qActions.Enqueue(action);
        }
    }

    internal class Driver : MonoBehaviour
    {
        internal static Driver s_pInst;
        internal static readonly Queue<Action> s_qActions = new Queue<Action>();
        void Update() { for (int n = s_qActions.Count; n > 0; n--) s_qActions.Dequeue()(); }
        void OnDestroy() { if (s_pInst == this) s_pInst = null; }
    }
}
