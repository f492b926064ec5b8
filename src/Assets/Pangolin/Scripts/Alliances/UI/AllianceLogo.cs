/*
 * One selectable tile in a logo picker. Setup shows the config's sprite, sets the highlight, and
 * makes a click report the config back through the given callback. The owner then calls
 * SetIsSelected on each tile to move the highlight, so selection state lives outside the tile.
 */
using System;
using com.torvinex.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

namespace com.torvinex.pangolin.ui.alliance
{
    public class AllianceLogo : MonoBehaviour
    {
        [SerializeField]
        private Image logoImage;

        [SerializeField]
        private GameObject isSelectedObject;

        [SerializeField]
        private Button button;

        public CrewLogoConfig Config { get; private set; }

        public void Setup(CrewLogoConfig config, bool isSelected, Action<CrewLogoConfig> logoSelected)
        {
            Config = config;
            if (logoImage)
            {
                logoImage.sprite = ResourceCache.Load<Sprite>(config.sprite, ResourceCache.Scope.Scene);
            }
            SetIsSelected(isSelected);
            if (button)
            {
                // Listeners are cleared first, so calling Setup again does not stack callbacks
                // that would report several configs from one click.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => logoSelected(config));
            }
        }

        public void SetIsSelected(bool isSelected)
        {
            if (isSelectedObject)
            {
                isSelectedObject.SetActive(isSelected);
            }
        }
    }
}
