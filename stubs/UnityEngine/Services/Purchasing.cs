// Stand-in for UnityEngine.Purchasing (Unity IAP): an offline store that answers unpaid - no product has a receipt and purchases fail - unless a test calls StoreStandIn.SetPaid.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    // Store names for IDs.
    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class MacAppStore { public const string Name = "MacAppStore"; }

    // Per-store product ids: { "id_on_store", StoreName.Name }.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) byStore[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => byStore.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public string receipt { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
        internal Product(ProductDefinition definition) { this.definition = definition; }

        internal void Pay()
        {
            string transactionID = "standin-" + definition.id;
            receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + transactionID + "\",\"Payload\":\"\"}";
        }
    }

    public class ProductCollection
    {
        readonly Product[] products;
        internal ProductCollection(Product[] products) { this.products = products; }
        public Product[] all => (Product[])products.Clone();
        public Product WithID(string id) => Array.Find(products, p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs() { }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        ConfigurationBuilder() { }
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Answers at once: OnInitialized with every product added (receipts only for products a test set paid),
        // or OnInitializeFailed(NoProductsAvailable) when none were added.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            if (builder == null || builder.products.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
            var products = builder.products.ConvertAll(d => new Product(d)).ToArray();
            foreach (var p in products) if (StoreStandIn.IsPaid(p.definition.id)) p.Pay();
            var controller = new StoreStandIn.Controller(listener, new ProductCollection(products));
            StoreStandIn.controller = controller;
            listener.OnInitialized(controller, controller);
        }
    }

    // The store stand-in. SetPaid is the one test-only switch: nothing in the game, a setting or a file calls it.
    public static class StoreStandIn
    {
        static readonly HashSet<string> paid = new HashSet<string>();
        static StoreStandIn() { EngineHost.OnReset += () => { paid.Clear(); controller = null; }; }

        // TEST ONLY: the account owns this product from now on - stores initialized after this report it with a
        // receipt, and InitiatePurchase of it succeeds (ProcessPurchase). Cleared by EngineHost.Reset.
        public static void SetPaid(string productId) { if (productId != null) paid.Add(productId); }
        internal static bool IsPaid(string productId) => productId != null && paid.Contains(productId);

        // The controller handed to the last listener initialized (null before any and after a reset), so a test can start a purchase.
        public static IStoreController controller { get; internal set; }

        internal class Controller : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; }
            internal Controller(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public void InitiatePurchase(string productId)
            {
                var p = products.WithID(productId);
                if (p == null) { listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable); return; }
                InitiatePurchase(p);
            }
            // Paid products go through ProcessPurchase; others fail with PaymentDeclined.
            public void InitiatePurchase(Product product)
            {
                if (product == null) return;
                if (!IsPaid(product.definition.id)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                product.Pay();
                listener.ProcessPurchase(new PurchaseEventArgs());
            }
        }
    }
}
