using com.torvinex.pangolin.config;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Tells the player that a vehicle has become available in the garage.
/// </summary>
public class VehicleUnlockedDialog : BaseDialog
{
    public Text VehicleTitle;
    public Image VehicleSprite;

    public void Set(VehicleTemplate vehicleTemplate)
    {
        // A null template leaves the title and image as the prefab has them.
        if (vehicleTemplate != null)
        {
            VehicleTitle.text = Lang.Tran(vehicleTemplate.name);
            VehicleSprite.sprite = ResourceCache.Load<SpriteRenderer>(vehicleTemplate.prefab).sprite;
            // A copy, so the colours set next change this image only and not others sharing the
            // material.
            VehicleSprite.material = new Material(VehicleSprite.material);
            VehicleSpriteUtil.SetupColours(VehicleSprite.material, vehicleTemplate);
        }
    }
}
