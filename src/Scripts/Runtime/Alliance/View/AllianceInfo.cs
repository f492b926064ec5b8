/*
 * Fills an alliance panel's name, description and logo from an alliance info object, skipping any
 * UI field left unassigned. The logo is set only when the info is a PangolinAllianceInfoTO whose
 * logo ID matches a crew logo in the game config, and its sprite is loaded with scene scope.
 * LoadMyCurrentAllianceInfo draws the current alliance at once, then draws it again from
 * myAlliance.Info when RefreshAlliance invokes its callback.
 */
using System.Runtime.CompilerServices;
using com.torvinex.alliances.model;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using UnityEngine;
using UnityEngine.UI;

namespace com.torvinex.pangolin.ui.alliance
{
    public class AllianceInfo : MonoBehaviour, IAllianceComponent
    {
        [SerializeField]
        private Text allianceNameText;
        [SerializeField]
        private Text allianceDescriptionText;
        [SerializeField]
        private Image allianceLogoImage;

        public void Setup(AllianceInfoTO info)
        {
            if (allianceNameText)
            {
                allianceNameText.text = info.name;
            }

            if (allianceDescriptionText)
            {
	            allianceDescriptionText.text = info.description;
            }

            var pangolinAllianceInfo = info as PangolinAllianceInfoTO;
            if (allianceLogoImage && pangolinAllianceInfo != null)
            {
                var logoConfig = GameConfigHandler.Instance.Data.GetCrewLogoById(pangolinAllianceInfo.logo);
                if (logoConfig != null)
                {
                    allianceLogoImage.sprite = ResourceCache.Load<Sprite>(logoConfig.sprite, ResourceCache.Scope.Scene);
                }
            }
        }

        public void LoadMyCurrentAllianceInfo()
        {
            var myAlliance = App.Instance.Profile.Alliance.MyAlliance;
            // Without an alliance nothing is drawn and no refresh is requested, so the previous
            // contents stay in place.
            if (myAlliance != null)
            {
                SetupAlliance(myAlliance);
                App.Instance.Profile.Alliance.RefreshAlliance(myAlliance, () => Setup(myAlliance.Info));
            }
        }

        public void SetupAlliance(com.torvinex.alliances.Alliance myAlliance)
        {
            Setup(myAlliance.Info);
        }
    }
}
