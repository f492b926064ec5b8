// Stands in for Fabric's FabricManager (the audio middleware's root component): the one audio root there is.
using UnityEngine;

namespace Fabric
{
    public class FabricManager : MonoBehaviour
    {
        public static FabricManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
