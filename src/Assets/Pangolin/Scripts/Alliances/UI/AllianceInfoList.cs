/*
 * Rebuilds a container so it holds one info entry per alliance in the given list. Each new entry
 * passes its alliance to every IAllianceComponent on the entry's root object, which is how join
 * buttons and member lists on the prefab get their data without this class knowing about them.
 */
using System.Collections.Generic;
using com.torvinex.alliances;
using UnityEngine;

namespace com.torvinex.pangolin.ui.alliance
{
    public class AllianceInfoList : MonoBehaviour
    {
        [SerializeField]
        private AllianceInfo infoPrefab;

        [SerializeField]
        private RectTransform infosContainer;

        public void Setup(IList<Alliance> alliances)
        {
            // When no prefab is set, nothing happens at all, so the container is not even cleared.
            if (infoPrefab)
            {
                GameObjectUtils.DestroyChildren(infosContainer, false);
                foreach (Alliance alliance in alliances)
                {
                    AllianceInfo newPrefab = App.Instance.RootUI.AddPrefabToLayer(infoPrefab, infosContainer);
                    var components = newPrefab.GetComponents<IAllianceComponent>();
                    foreach (var c in components)
                    {
                        c.SetupAlliance(alliance);
                    }
                }
            }
        }
    }
}
