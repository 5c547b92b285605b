// Stand-in for the store billing that IAPMobile wraps: no store is reachable, so a purchase stays
// unpaid and nothing is granted. Only a test's own call to Pay completes a pending purchase.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IAPMobile : MonoBehaviour
{
    public static IAPMobile instance;
    public event Action<string> IAP_BOUGHT_ID_EVENT;
    readonly Dictionary<string, Action> pending = new Dictionary<string, Action>();

    void Awake() { instance = this; }

    public void Buy(string productId, Action onBought)
    {
        pending[productId] = onBought;
        Debug.Log("IAPMobile: " + productId + " not bought (no store)");
    }

    /// Host side, for tests: the store reports the pending purchase of productId paid.
    public void Pay(string productId)
    {
        if (!pending.TryGetValue(productId, out var onBought)) return;
        pending.Remove(productId);
        onBought?.Invoke();
        IAP_BOUGHT_ID_EVENT?.Invoke(productId);
    }
}
