/*
 * Scene singleton that forwards a purchase id and callback to IAPMobile.instance.Buy.
 */
using System;
using UnityEngine;

public class IAPController : MonoBehaviour
{
    public static IAPController instance;

    private void Awake()
    {
        instance = this;
    }

    public void BuyIAP(String id, Action action)
    {
        IAPMobile.instance.Buy(id, action);
    }
}
