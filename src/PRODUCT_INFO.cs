/*
 * Holds one store product as the app sees it: a decimal price, a display price string, an id, a
 * receipt flag, a count and a currency. The constructor fills each of these, while the purchase
 * kind starts as PURCHASE_KIND.NONE for callers to set.
 */
using UnityEngine;
using ApiProtocol;
using ApiProtocol.Net;
using ApiProtocol.Net.Service;
using ApiProtocol.Net.Service.Friend;
using ApiProtocol.Util;
using Newtonsoft.Json;
using Firebase.Analytics;

public class PRODUCT_INFO
{
    public decimal _price;              // PURCHASE_INFO의 price
    public string _priceString;         // PURCHASE_INFO의 localizedPriceString
    public string _id;                  
    public bool _hasReceipt;
    public int _presentCount;
    public PURCHASE_KIND _purchaseKind;
    public string _currency;            // 통화 타입

    public PRODUCT_INFO(decimal price, string str, string id, bool hasReceipt, int count, string currency)
    {
        _price = price;
        _priceString = str;
        _id = id;
        _hasReceipt = hasReceipt;
        _presentCount = count;
        _currency = currency;

        _purchaseKind = PURCHASE_KIND.NONE;
    }
}
