/*
 * Serializable entry for one store product: its ID, its type, and what runs when its purchase
 * completes. That is an assignable Action, plus an optional static method found by reflection.
 */
using System;


using UnityEngine;
using UnityEngine.Purchasing;

namespace Util.Purchasing
{
    [System.Serializable]
    public class PurchaseProduct
    {
        [SerializeField]
        string _PurchaseProductId;
        [SerializeField]
        ProductType _ProductType;

        [SerializeField]
        string TargetFullName;
        

        public string PurchaseProductId { get { return _PurchaseProductId; } }
        public ProductType ProductType { get { return _ProductType; } }
        public Action _OnCompletePurchase { get; set; }

        public void OnCompletePurchase()
        {
            _OnCompletePurchase?.Invoke();
            if (!string.IsNullOrEmpty(TargetFullName))
            {
                // TargetFullName must resolve through Type.GetType, and OnCompletePurchase must be
                // public, static, parameterless and void to bind to Action. Otherwise the chain
                // throws.
                var method = Type.GetType(TargetFullName).GetMethod("OnCompletePurchase").CreateDelegate(typeof(Action)) as Action;
                method();
            }
        }
    }
}
