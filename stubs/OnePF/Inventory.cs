// Stands in for OpenIAB's Inventory (OnePF): what the store says the player owns and what it lists.
// Here the store lists nothing, and the player owns only purchases paid and not yet consumed.
using System.Collections.Generic;

namespace OnePF
{
    public class Inventory
    {
        private readonly List<Purchase> purchases;

        public Inventory(IEnumerable<Purchase> purchases)
        {
            this.purchases = new List<Purchase>(purchases);
        }

        public List<Purchase> GetAllPurchases()
        {
            return new List<Purchase>(purchases);
        }

        public bool HasDetails(string sku)
        {
            return false;
        }

        public SkuDetails GetSkuDetails(string sku)
        {
            return null;
        }
    }
}
