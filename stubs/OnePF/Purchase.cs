// Stands in for OpenIAB's Purchase (OnePF): a store purchase, as the store reports it.
using System.Collections.Generic;
using System.Text.Json;

namespace OnePF
{
    public class Purchase
    {
        public Purchase(string sku, string orderId, string developerPayload, string token)
        {
            Sku = sku;
            OrderId = orderId;
            DeveloperPayload = developerPayload;
            Token = token;
        }

        public string OrderId { get; private set; }
        public string Sku { get; private set; }
        public string DeveloperPayload { get; private set; }
        public string Token { get; private set; }

        // The purchase as JSON, in the store's field names
        public string Serialize()
        {
            return JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "orderId", OrderId },
                { "sku", Sku },
                { "developerPayload", DeveloperPayload },
                { "token", Token },
            });
        }

        public override string ToString()
        {
            return "SKU:" + Sku + ";" + Serialize();
        }
    }
}
