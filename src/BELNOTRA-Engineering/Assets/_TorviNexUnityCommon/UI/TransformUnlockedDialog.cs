/*
 * Shows an unlocked transformation: the translated vehicle name and a sprite loaded from the
 * Transformations folder by vehicle id. A null template leaves the dialog unchanged.
 */
using com.torvinex.pangolin.config;
using UnityEngine.UI;
using UnityEngine;

public class TransformUnlockedDialog : BaseDialog
{
    public Text TransformationTitle;
    public Image TransformationSprite;

    public void Set(VehicleTemplate vehicleTemplate)
    {
        if (vehicleTemplate != null)
        {
            TransformationTitle.text = Lang.Tran(vehicleTemplate.name);
            ResourceCache.LoadSpriteIntoImage(string.Format("Transformations/{0}", vehicleTemplate.id), TransformationSprite);
        }
    }
}
