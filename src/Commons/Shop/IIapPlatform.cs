using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;

/// <summary>
/// Handles all stuff with regards to different platforms
/// </summary>
internal interface IIapPlatform
{
	string GetStorePublicKey();
	string GetStoreId();
	StoreType GetStoreType();
	/// <summary>
	/// Maps one template to the SKU of the current store, so the same template can give a different
	/// string for each StoreType.
	/// </summary>
	string GetPlatformSku(InAppPurchaseSkuTemplate sku);
}
