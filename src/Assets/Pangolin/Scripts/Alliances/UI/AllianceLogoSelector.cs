/*
 * Creates one AllianceLogo tile per configured crew logo and keeps one of them marked as
 * SelectedLogo, which CreateAllianceDialog reads when it sends a create request. Start preselects
 * a random logo. Each tile click replaces the selection and refreshes the highlight on every tile.
 */
using System.Collections.Generic;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.ui.alliance;
using com.torvinex.unityui;
using UnityEngine;

namespace com.torvinex.pangolin.UI.Alliance
{
    /// <summary>
    /// Handles selecting one crew logo out of n
    /// </summary>
    public class AllianceLogoSelector : MonoBehaviour
    {
        public CrewLogoConfig SelectedLogo { get; private set; }

        [SerializeField]
        private RectTransform crewLogosContainer;

        [SerializeField]
        private AllianceLogo logoPrefab;

        private readonly List<AllianceLogo> logoUis = new List<AllianceLogo>();

        void Start()
        {
            var logoConfigs = GameConfigHandler.Instance.Data.CrewLogos;
            // With no logos, or without a prefab or container, SelectedLogo stays null, and
            // CreateAllianceDialog then sends a null logo id.
            if (logoPrefab && crewLogosContainer && logoConfigs.Length > 0)
            {
                logoUis.Clear();
                // The int overload of Random.Range excludes its upper bound, so with 5 logos the
                // index runs from 0 to 4.
                SelectedLogo = logoConfigs[Random.Range(0, logoConfigs.Length)];
                foreach (var logoConfig in logoConfigs)
                {
                    var newLogo = Instantiate(logoPrefab);
                    newLogo.transform.SetParent(crewLogosContainer, false);
                    newLogo.Setup(logoConfig, logoConfig == SelectedLogo, HandleLogoSelected);
                    logoUis.Add(newLogo);
                }
            }
        }

        private void HandleLogoSelected(CrewLogoConfig selectedLogo)
        {
            SelectedLogo = selectedLogo;
            foreach (var logoUi in logoUis)
            {
                // Uses the same == test that Start used to pick the preselected tile, so the
                // highlight follows the clicked config.
                logoUi.SetIsSelected(logoUi.Config == selectedLogo);
            }
        }
    }
}
