// Stand-in for Unity IAP (UnityEngine.Purchasing) over a plain stand-in for the app store, not a
// billing service. Initialize answers on the next frame with the configured products, priced from
// StoreStandIn.Prices (StoreStandIn.DefaultPrice for the rest). Every purchase fails with
// PaymentDeclined and a restore finds nothing. Only a test's own call may make the store pay:
// StoreStandIn.PayNextPurchase = true makes the next purchase go through ProcessPurchase with a receipt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only one product type exists in this stub, while Unity's ProductType also has Consumable and
    /// Subscription.
    /// </summary>
    public enum ProductType { NonConsumable = 1 }
    /// <summary>
    /// Only Complete is defined here, while Unity also has Pending, which leaves a purchase
    /// unfinished until the game confirms it.
    /// </summary>
    public enum PurchaseProcessingResult { Complete = 0 }
    /// <summary>
    /// This stub has fewer reasons than Unity's enum, which also has PurchasingUnavailable,
    /// SignatureInvalid, UserCancelled, DuplicateTransaction and Unknown; only these three are ever
    /// reported here.
    /// </summary>
    public enum PurchaseFailureReason { ExistingPurchasePending = 1, ProductUnavailable = 2, PaymentDeclined = 5 }
    /// <summary>
    /// Unity's enum also has PurchasingUnavailable and AppNotKnown, but this stub reports only
    /// NoProductsAvailable, and only when no product was added.
    /// </summary>
    public enum InitializationFailureReason { NoProductsAvailable = 1 }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId) { this.id = id; this.storeSpecificId = storeSpecificId; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public override bool Equals(object obj) { return obj is ProductDefinition d && d.id == id; }
        public override int GetHashCode() { return id.GetHashCode(); }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, decimal localizedPrice) { localizedPriceString = priceString; this.localizedPrice = localizedPrice; }
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        readonly Product[] m_products;
        internal ProductCollection(Product[] products) { m_products = products; }
        public Product WithID(string id) { return m_products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    /// <summary>A product's id in each store, when it differs from the product id.</summary>
    public class IDs
    {
        readonly Dictionary<string, string> m_ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) m_ids[s] = id; }
        internal string ForStore(string store, string fallback) { return m_ids.TryGetValue(store, out string id) ? id : fallback; }
    }

    public class GooglePlay { public const string Name = "GooglePlay"; }
    public class AppleAppStore { public const string Name = "AppleAppStore"; }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule s_instance;
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() { return s_instance ?? (s_instance = new StandardPurchasingModule()); }
    }

    public class ConfigurationBuilder
    {
        readonly List<IPurchasingModule> m_modules;
        ConfigurationBuilder(List<IPurchasingModule> modules) { m_modules = modules; }
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            List<IPurchasingModule> modules = new List<IPurchasingModule> { first };
            modules.AddRange(rest);
            return new ConfigurationBuilder(modules);
        }
        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string specific = storeIDs == null ? id : storeIDs.ForStore(StoreStandIn.StoreName, id);
            products.Remove(new ProductDefinition(id, id));
            products.Add(new ProductDefinition(id, specific));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null || builder == null) throw new ArgumentNullException(listener == null ? "listener" : "builder");
            ProductDefinition[] defs = builder.products.ToArray();
            StoreStandIn.Later(() =>
            {
                if (defs.Length == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
                listener.OnInitialized(new StoreStandIn.Controller(listener, defs), new StoreStandIn.Extensions());
            });
        }
    }

    /// <summary>
    /// The app store behind Unity IAP: a plain stand-in that prices products from its table and answers
    /// unpaid. Its callbacks come on the next frame, as a store's would come later.
    /// </summary>
    public static class StoreStandIn
    {
        /// <summary>The price of each product by product id; products not listed cost DefaultPrice.</summary>
        public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();
        public static decimal DefaultPrice = 2.99m;
        public static string CurrencySymbol = "$";
        /// <summary>The store this device buys from: it picks each product's store-specific id and names the receipt's store.</summary>
        public static string StoreName = GooglePlay.Name;
        /// <summary>For a test's own call only: the next purchase is paid (then this turns false again).</summary>
        public static bool PayNextPurchase;

        static int s_transactions;
        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        internal static ProductMetadata Metadata(ProductDefinition d)
        {
            decimal price = Prices.TryGetValue(d.id, out decimal p) ? p : DefaultPrice;
            return new ProductMetadata(CurrencySymbol + price.ToString("0.00", CultureInfo.InvariantCulture), price);
        }

        internal static void Later(Action action) { Runner.Get().m_queue.Enqueue(action); }

        internal sealed class Controller : IStoreController
        {
            readonly IStoreListener m_listener;
            readonly ProductCollection m_products;
            bool m_purchasing;

            internal Controller(IStoreListener listener, ProductDefinition[] defs)
            {
                m_listener = listener;
                m_products = new ProductCollection(defs.Select(d => new Product(d, Metadata(d))).ToArray());
            }
            public ProductCollection products { get { return m_products; } }
            public void InitiatePurchase(Product product)
            {
                if (product == null) return;
                if (m_purchasing) { Later(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending)); return; }
                if (!product.availableToPurchase || m_products.WithID(product.definition.id) != product)
                {
                    Later(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                    return;
                }
                bool pay = PayNextPurchase;
                PayNextPurchase = false;
                m_purchasing = true;
                Later(() =>
                {
                    m_purchasing = false;
                    if (!pay) { m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                    Pay(product);
                    // This stub ignores the result ProcessPurchase returns, unlike Unity, where
                    // Pending keeps the purchase open and Complete finishes it.
                    m_listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
        }

        /// <summary>Gives the product the receipt of a paid purchase: {"Store","TransactionID","Payload"}.</summary>
        static void Pay(Product product)
        {
            string transaction = "STANDIN." + (++s_transactions).ToString("D4") + "." + Guid.NewGuid().ToString("N").Substring(0, 12);
            string payload = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", transaction }, { "productId", product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 }
            }, s_json);
            product.transactionID = transaction;
            product.receipt = JsonSerializer.Serialize(new Dictionary<string, object> { { "Store", StoreName }, { "TransactionID", transaction }, { "Payload", payload } }, s_json);
        }

        internal sealed class Extensions : IExtensionProvider, IAppleExtensions
        {
            public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }
            /// <summary>The store has no purchase to restore: the callback reports success and nothing is processed.</summary>
            public void RestoreTransactions(Action<bool> callback) { Later(() => callback?.Invoke(true)); }
        }

        /// <summary>The hidden object that delivers the store's answers from the player loop.</summary>
        internal sealed class Runner : MonoBehaviour
        {
            static Runner s_runner;
            internal readonly Queue<Action> m_queue = new Queue<Action>();

            internal static Runner Get()
            {
                if (s_runner == null)
                {
                    GameObject go = new GameObject("StoreStandIn") { hideFlags = HideFlags.HideAndDontSave };
                    DontDestroyOnLoad(go);
                    s_runner = go.AddComponent<Runner>();
                }
                return s_runner;
            }

            void Update()
            {
                int count = m_queue.Count;
                for (int i = 0; i < count; i++)
                {
                    Action a = m_queue.Dequeue();
                    try { a(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
