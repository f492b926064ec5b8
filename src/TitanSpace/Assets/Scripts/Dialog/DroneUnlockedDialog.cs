/*
 * Fills the drone-unlock dialog with the translated drone name and the sprite taken from the drone
 * prefab's SpriteRenderer, tinted with the first colour entry. It also sets a star count and an
 * "UNLOCKED!" or "RANKED UP!" label chosen by unlock type. A null template leaves the dialog
 * unchanged.
 */
using com.torvinex.pangolin.config;


using UnityEngine;
using UnityEngine.UI;
using UI;
using com.torvinex.pangolin.util;


public class DroneUnlockedDialog : BaseDialog
{
  public Text DroneTitle;
  public Image DroneSprite;
  public Text UnlockedText;

  [SerializeField]
  private UnlockedStarSprite unlockedStar;


  public enum UnlockTypes
  {
    Unlocked,
    RankedUp
  }

  public void Set(DroneTemplate droneTemplate, UnlockTypes unlockType, int stars)
  {
    if (droneTemplate != null)
    {
      DroneTitle.text = Lang.Tran(droneTemplate.name);
      // The prefab must have a SpriteRenderer and the template at least one colour, because both
      // are used without checks.
      GameObject droneObj = ResourceCache.Load<GameObject>(droneTemplate.prefab);
      SpriteRenderer srd = droneObj.GetComponent<SpriteRenderer>();
      DroneSprite.sprite = srd.sprite;
      VehicleSpriteUtil.SetupColours(DroneSprite, droneTemplate.colors[0]);

      if (unlockedStar)
      {
        unlockedStar.Setup(stars);
      }

      if(UnlockedText != null)
      {
        switch(unlockType)
        {
          case UnlockTypes.Unlocked:
            UnlockedText.text = Lang.Tran("drone-unlocked", "UNLOCKED!");
            break;
          case UnlockTypes.RankedUp:
            UnlockedText.text = Lang.Tran("drone-rankedup", "RANKED UP!");
            break;
        }
      }

    }
  }
}
