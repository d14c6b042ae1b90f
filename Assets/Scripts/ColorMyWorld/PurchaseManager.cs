/*
 * Wraps the native store layer for buying products, checking ownership and reading localized price
 * data. A product counts as owned when the native layer says so or when a PlayerPrefs int under
 * its id is 1. Both Purchase overloads set that flag and notify the native layer once the callback
 * arrives with the expected tag. The price helpers scan the list from LBNative.GetProductInfoList,
 * treat each item as a string-keyed dictionary, and return a fixed default when no entry with the
 * id is found.
 */
using DownloadModule;
using TORVILOR;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ColorMyWorld
{
    public class PurchaseManager
    {

        /// <summary>
        /// Tag sent with every purchase request; a callback is acted on only when it comes back
        /// with this same value.
        /// </summary>
        private static int PURCHASED_TAG = -1;

        /// <summary>
        /// check if a product is purchased.
        /// </summary>
        public static bool IsPurchased(string iapId)
        {
            // Null or empty ids are never owned. LockManager.IsItemLock relies on this when a
            // sub-theme has no product.
            if (string.IsNullOrEmpty(iapId))
            {
               return false;
            }
            return LBNative.Instance.IsInAppPurchased(iapId) || UnityEngine.PlayerPrefs.GetInt(iapId) == 1;
        }


        public static void Purchase(string iapId, Action callBack)
        {
            int purchase_tag = PURCHASED_TAG;

            // The native callback can arrive later. Nothing is saved and callBack is not run
            // unless the returned tag matches.
            LBNative.Instance.InAppPurchase(PURCHASED_TAG, iapId, delegate(int callbackTag, string callbackValue)
            {
                if (callbackTag == purchase_tag)
                {
                    // The local flag is keyed by the requested iapId, while the native layer is
                    // told callbackValue.
                    PlayerPrefs.SetInt(iapId, 1);
                    LBNative.Instance.SetInAppPurchased(callbackValue, true);
                    
                    ProductInfo iap = ServerManager.Instance.GetProductInfoByCode(iapId);
                    // Tracks the purchase with the source last stored under
                    // LockManager.MTIAPSource and the server's product name, or "" when the server
                    // has no entry.
                    MagicTavernHelper.Track("iap",
                                2,
                                "",
                                LockManager.GetMTAdsSource(LockManager.MTIAPSource),
                    iap == null ? "" : iap.product_name); //<--productName
                    
                    if (callBack != null)
                    {
                        callBack();
                    }
                }
            });
        }

        /// <summary>
        /// Same flow as the string overload but without tracking, and the local flag is keyed by
        /// callbackValue rather than product_code. productInfo must not be null.
        /// </summary>
        public static void Purchase(ProductInfo productInfo, Action callBack)
        {
            int purchase_tag = PURCHASED_TAG;

            LBNative.Instance.InAppPurchase(PURCHASED_TAG, productInfo.product_code, delegate (int callbackTag, string callbackValue)
            {
                if (callbackTag == purchase_tag)
                {
                    PlayerPrefs.SetInt(callbackValue, 1);
                    LBNative.Instance.SetInAppPurchased(callbackValue, true);

                    if (callBack != null)
                    {
                        callBack();
                    }
                }
            });
        }



        public static string GetProductNumericPriceByIapId(string iapId, bool isRenveVan)
        {
            List<object> _priceData = LBNative.Instance.GetProductInfoList() as List<object>;
            // Each entry must hold a "productID" key, since it is read here by indexer.
            foreach (Dictionary<string, object> _data in _priceData)
            {
                if ((string)_data["productID"] == iapId)
                {

                    // The numeric price field is preferred. isRenveVan rounds it with
                    // Convert.ToInt32, which rounds halves to even, so 4.99 gives "5" and 2.5
                    // gives "2"; otherwise two decimals are kept, e.g. "4.99".
                    if (_data.ContainsKey("productPriceNumber"))
                    {
                        if (isRenveVan)
                            return Convert.ToInt32(Convert.ToSingle(_data["productPriceNumber"])).ToString();

                        return Convert.ToSingle(_data["productPriceNumber"]).ToString("F2", CultureInfo.InvariantCulture);
                    }

                    // Without the numeric field, leading non-digit characters are treated as the
                    // currency symbol and skipped: "US$4.99" has a prefix of 3, leaving "4.99". A
                    // price with no digit at all is passed over and the search goes on.
                    string _price = (string)_data["productPrice"];
                    int _currencySymbolLength = 0;
                    foreach (char c in _price)
                    {
                        if (c >= '0' && c <= '9') break;

                        ++_currencySymbolLength;
                    }
                    if (_currencySymbolLength < _price.Length)
                    {
                        if (isRenveVan)
                            return Convert.ToInt32(Convert.ToSingle(_price.Substring(_currencySymbolLength))).ToString();

                        return Convert.ToSingle(_price.Substring(_currencySymbolLength)).ToString("F2", CultureInfo.InvariantCulture);
                    }
                }
            }
            // Returned when no entry matches or none has a usable price.
            return "0";
        }

        /// <summary>
        /// Rebuilds a pre-discount price by dividing the displayed amount by discount and keeping
        /// the symbol prefix: "$4.99" with discount 0.5 gives "$9.98".
        /// </summary>
        public static string GetProductOriginPriceByIapId(string iapId, float discount)
        {
            List<object> _priceData = LBNative.Instance.GetProductInfoList() as List<object>;
            foreach (Dictionary<string, object> _data in _priceData)
            {
                if ((string)_data["productID"] == iapId)
                {
                    string _price = (string)_data["productPrice"];

                    int _currencySymbolLength = 0;
                    foreach (char c in _price)
                    {
                        if (c >= '0' && c <= '9') break;

                        ++_currencySymbolLength;
                    }
                    if (_currencySymbolLength < _price.Length)
                        return _price.Substring(0, _currencySymbolLength) + (Convert.ToSingle(_price.Substring(_currencySymbolLength))/ discount).ToString("F2", CultureInfo.InvariantCulture);
                }
            }
            return "0";
        }

        public static string GetProductCurrencyCodeByIapId(string iapId)
        {
            List<object> _priceData = LBNative.Instance.GetProductInfoList() as List<object>;
            foreach (Dictionary<string, object> _data in _priceData)
            {
                if ((string)_data["productID"] == iapId)
                {
                    if (_data.ContainsKey("productCurrencyCode"))
                    {
                        return (string)_data["productCurrencyCode"];
                    }
                }
            }
            // Falls back to "USD" when the id is unknown or the entry has no currency code.
            return "USD";
        }

        public static string GetProductNameByIapId(string iapId)
        {
            List<object> _priceData = LBNative.Instance.GetProductInfoList() as List<object>;
            foreach (Dictionary<string, object> _data in _priceData)
            {
                if ((string)_data["productID"] == iapId)
                {
                    if (_data.ContainsKey("productName"))
                    {
                        return (string)_data["productName"];
                    }
                }
            }
            return "";
        }


        public static string GetProductPriceByIapId(string iapId)
        {
            List<object> _priceData = LBNative.Instance.GetProductInfoList() as List<object>;
            foreach (Dictionary<string, object> _data in _priceData)
            {
                // Unlike the methods above, this one and GetProductInfoByIapId check for
                // "productID" first, so entries without it are skipped instead of throwing.
                if (_data.ContainsKey("productID") && _data["productID"].Equals(iapId))
                {
                    return _data["productPrice"] as string;
                }
            }
            return "Unknown";
        }

        public static ProductInfo GetProductInfoByIapId(string iapId)
        {
            List<object> _priceData = LBNative.Instance.GetProductInfoList() as List<object>;
            foreach (Dictionary<string, object> _data in _priceData)
            {
                if (_data.ContainsKey("productID") && _data["productID"].Equals(iapId))
                {
                    // price is parsed as an int from the display price string and is 0 when that
                    // string is null or empty. The method returns null when no entry matches.
                    string priceStr = _data["productPrice"] as string;
                    return new ProductInfo()
                    {
                        product_code = _data["productID"] as string,
                        product_name = _data["productName"] as string,
                        price = string.IsNullOrEmpty(priceStr) ? 0 : int.Parse(priceStr),
                        description = _data["productDescription"] as string,

                    };
                }
            }
            return null;
        }

        
    }

}
