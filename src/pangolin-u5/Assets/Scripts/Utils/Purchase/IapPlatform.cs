using System;
using raksha;
using raksha.Response;

public class IapPlatform : IIapPlatform
{
    public string GetPlatformSku(InAppPurchaseSkuTemplate sku)
    {
        return sku.playStoreSkuId;
    }

    public string GetStoreId()
    {
        return OpenIAB_Android.STORE_GOOGLE;
    }

    public string GetStoreType()
    {
        return CommandConstants.StoreType.GOOGLE_PLAY;
    }

    public string GetStorePublicKey()
    {
#if UNITY_ANDROID
        var publicKey = GooglePlay_Key.get(null);
        if (String.IsNullOrEmpty(publicKey) || publicKey.Equals("{\"type\":\"service_account\",\"project_id\":\"\",\"private_key_id\":\"\",\"private_key\":\"\",\"client_email\":\"\",\"client_id\":\"\",\"auth_uri\":\"https://accounts.google.com/o/oauth2/auth\",\"token_uri\":\"https://accounts.google.com/o/oauth2/token\",\"auth_provider_x509_cert_url\":\"https://www.googleapis.com/oauth2/v1/certs\",\"client_x509_cert_url\":\"\"}"))
        {
            BasicDialog.AppendSequence("Google Play Transactions Disabled", true);
        }
        return publicKey;
#else
        return null;
#endif
    }
}
