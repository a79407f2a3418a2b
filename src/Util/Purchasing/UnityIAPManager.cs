/*
 * Singleton bridge between PurchaseProducts and Unity IAP. Initialize registers the products and
 * starts store setup. OnInitialized stores the controller, which makes IsInitialized true, and
 * replays completion for owned non-consumables. Purchase and RestorePurchases run coroutines that
 * first poll once a second for setup, giving up after WaitTime seconds. ProcessPurchase runs the
 * completion of the product whose ID matches, while timeouts, unknown IDs and store failures
 * invoke _OnPurchaseFailed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;
using Util.Singleton;

namespace Util.Purchasing
{
    public class UnityIAPManager : SingletonMonoBehaviour<UnityIAPManager>, IStoreListener
    {
        [Tooltip("課金アイテム")]
        public PurchaseProduct[] PurchaseProducts;

        /// <summary>
        /// These are set only in OnInitialized, and both must be non-null for IsInitialized.
        /// </summary>
        IStoreController StoreController;
        IExtensionProvider StoreExtensionProvider;

        [SerializeField]
        [Tooltip("初期化待ち時間(秒) 0未満なら無制限")]
        int WaitTime = -1;

        public Action _OnPurchaseFailed { get; set; }

        public bool IsInitialized
        {
            get
            {
                return StoreController != null && StoreExtensionProvider != null;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            if (!IsInitialized)
            {
                ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                foreach (var purchase in PurchaseProducts)
                {
                    switch (purchase.ProductType)
                    {
                        case ProductType.Consumable:
                        case ProductType.NonConsumable:
                        case ProductType.Subscription:
                            builder.AddProduct(purchase.PurchaseProductId, purchase.ProductType);
                            break;
                        default:
                            break;
                    }
                }
                // Setup finishes asynchronously, and the result arrives in OnInitialized or
                // OnInitializeFailed.
                UnityPurchasing.Initialize(this, builder);
            }
        }

        /// <summary>
        /// Yields its outcome as its last value, true when ready or false on timeout, and callers
        /// read it from Current after nesting it. With WaitTime 3 it waits a second at counts 0, 1
        /// and 2 and gives up at count 3. WaitTime 0 gives up at once, and a negative value waits
        /// without limit.
        /// </summary>
        IEnumerator WaitInitialized()
        {
            var count = 0;
            while (!IsInitialized)
            {
                if (0 <= WaitTime && WaitTime <= count)
                {
                    Debug.LogWarning("タイムアウト");
                    _OnPurchaseFailed?.Invoke();
                    yield return false;
                    yield break;
                }
                yield return new WaitForSeconds(1);
                count++;
            }
            yield return true;
        }

        /// <summary>
        /// PurchaseProductsに設定されているインデックス番地を使用してください。
        /// </summary>
        /// <param name="index"></param>
        public void Purchase(int index)
        {
            StartCoroutine(PurchaseAsync(index));
        }

        /// <summary>
        /// Linear search by ID, so with duplicates the first entry wins. An unknown ID only logs an
        /// error.
        /// </summary>
        public void Purchase(string purchaseProductId)
        {
            for (int i = 0; i < PurchaseProducts.Length; i++)
            {
                if (PurchaseProducts[i].PurchaseProductId == purchaseProductId)
                {
                    Purchase(i);
                    return;
                }
            }
            Debug.LogError($"該当なし : {purchaseProductId}");
        }

        IEnumerator PurchaseAsync(int index)
        {
            var waitInitialized = WaitInitialized();
            yield return waitInitialized;
            // On timeout WaitInitialized has already invoked the failure callback, so nothing more
            // happens here.
            if ((bool)waitInitialized.Current)
            {
                var product = StoreController.products.WithID(PurchaseProducts[index].PurchaseProductId);
                // A missing or unavailable product only logs, and _OnPurchaseFailed is not
                // invoked.
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log($"購入処理開始 : {product.definition.id}");
                    StoreController.InitiatePurchase(product);
                }
                else
                {
                    Debug.LogError($"購入失敗 : {PurchaseProducts[index].PurchaseProductId}");
                }
            }
        }

        public void RestorePurchases()
        {
            StartCoroutine(RestorePurchasesAsync());
        }

        IEnumerator RestorePurchasesAsync()
        {
            Debug.Log("課金復元");
            var waitInitialized = WaitInitialized();
            yield return waitInitialized;
            if ((bool)waitInitialized.Current)
            {
                InitializedRestore();
            }
        }


        /// <summary>
        /// Index i is used for both the store's product list and PurchaseProducts, so the two must
        /// share one order and PurchaseProducts must be at least as long. Consumables are skipped,
        /// and any other product with a receipt reruns its completion.
        /// </summary>
        private void InitializedRestore()
        {
            for (int i = 0; i < StoreController.products.all.Length; i++)
            {
                if (StoreController.products.all[i].definition.type != ProductType.Consumable &&
                    StoreController.products.all[i].hasReceipt)
                {
                    PurchaseProducts[i].OnCompletePurchase();
                }
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("課金処理の初期化成功");
            StoreController = controller;
            StoreExtensionProvider = extensions;
            InitializedRestore();
        }

        /// <summary>
        /// IsInitialized stays false, so waiting coroutines run on until WaitTime expires, or
        /// indefinitely when it is negative.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError($"課金処理の初期化失敗 : {error}");
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            foreach (var purchase in PurchaseProducts)
            {
                if (args.purchasedProduct.definition.id == purchase.PurchaseProductId)
                {
                    purchase.OnCompletePurchase();
                    // Complete finishes the transaction. Pending below leaves an unknown ID
                    // unfinished, so the store can deliver it again.
                    return PurchaseProcessingResult.Complete;
                }
            }
            _OnPurchaseFailed?.Invoke();
            Debug.LogError($"購入処理失敗　設定されていないid : {args.purchasedProduct.definition.id}");
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            _OnPurchaseFailed?.Invoke();
            Debug.LogError($"購入処理失敗 : {product.definition.storeSpecificId}\n原因 : {failureReason}");
        }
    }
}
