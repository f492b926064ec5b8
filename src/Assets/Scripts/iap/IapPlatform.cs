/*
 * Binds in-app purchases to Google Play: every method returns a fixed Google Play value or field,
 * with no shared state or call order.
 */
using UnityEngine;
using OnePF;

public class IapPlatform : IIapPlatform
{
    public IapPlatform ()
    {
    }

    /// <summary>
    /// Picks only the Google Play SKU from the template.
    /// </summary>
    public string GetPlatformSku (com.torvinex.pangolin.config.InAppPurchaseSkuTemplate sku)
    {
        return sku.googlePlaySku;
    }

    public string GetStoreId ()
    {
        return OpenIAB_Android.STORE_GOOGLE;
    }
    
    public string GetStorePublicKey ()
    {
		return "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
    }

    public com.torvinex.pangolin.model.StoreType GetStoreType ()
    {
        return com.torvinex.pangolin.model.StoreType.GooglePlay;
    }
}
