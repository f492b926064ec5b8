// Stands in for OpenIAB's SkuDetails (OnePF): the store's listing of a product (its price and currency).
namespace OnePF
{
    public class SkuDetails
    {
        public string Price { get; private set; }
        public string PriceValue { get; private set; }
        public string CurrencyCode { get; private set; }
        public string StoreCountry { get; private set; }
        public string Json { get; private set; }

        public override string ToString()
        {
            return "[SkuDetails: Price=" + Price + ", CurrencyCode=" + CurrencyCode + ", Json=" + Json + "]";
        }
    }
}
