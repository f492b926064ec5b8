using System;
using System.Collections.Generic;
using System.Globalization;
using OnePF;
using JsonFx.Json;
using com.torvinex.logger;

/// <summary>
/// Exposes IInAppBilling functionality in a friendlier way.
/// </summary>
public static class SkuDetailsExtension
{
	/// <summary>
	/// A string containing the numeric value of the total price of the item in its currency.
	/// The price is in micro-dollars, so a $1.99 price would return "1.99";
	/// The price is formatted according to the Invariant culture.
	/// </summary>
	/// <returns>The price value.</returns>
	/// <param name="self">Self.</param>
	public static string GetPriceValue(this SkuDetails self)
	{
		// Any failure falls through to self.PriceValue; the warning is logged only on Android.
		try
		{
			//We use the price in micro dollars to get the true value of our currency.
			Dictionary<string, object> obj = JsonReader.Deserialize<Dictionary<string, object>>(self.Json);
            object amountObj;
			if (obj.TryGetValue("price_amount_micros", out amountObj)) 
            {
                double amount = Convert.ToDouble(amountObj); 
                // Example: 1990000 micros gives 1.99.
                double value = amount / 1000000;
                // Invariant culture keeps a dot as the decimal separator whatever the device
                // locale.
                return value.ToString(CultureInfo.InvariantCulture);
            }
		}
		catch (Exception e)
		{
		    if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
		    {
		        Logger.WarnCh("iap", "Failed to get price_amount_micros for tracking ", e);
		    }
		}

        // Fall-back when the reply has no price_amount_micros key
		return self.PriceValue;
	}
}
