// Stands in for OpenIAB's Options (OnePF): how billing is set up, with each store's public key.
using System.Collections.Generic;

namespace OnePF
{
    public class Options
    {
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
        public bool simulateAskToBuyInSandbox;
    }
}
