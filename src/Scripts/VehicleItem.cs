/*
 * Draws a vehicle with UI images. The body sprite gets its own copy of a material for colouring,
 * armor panels are shown by upgrade level, and weapon sprites match their unlocked upgrade levels.
 * One of the two Init overloads has to run first: each sets Template, which the drawing methods
 * read, subscribes to garage upgrade events and skin changes, and calls Refresh. An upgrade event
 * for the same template redraws everything and plays the animation for the upgraded slot, while a
 * skin change only reapplies colours. OnDestroy removes the garage listeners.
 */
using System.Linq;

using Fabric;

using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using com.torvinex.pangolin.config;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using DG.Tweening;

public class VehicleItem : IMonoBehaviour
{
	private VehicleProfileTO vehicleProfile;

	[FormerlySerializedAs("Material")]
	public Material VehicleMaterial;

	[FormerlySerializedAs("Image")]
	public Image VehicleImage;

    public Image VehicleShadowImage;
	public Image VehicleGunImage;

	public Image VehicleSideGun1Image;
	public Image VehicleSideGun2Image;

	public UIAnimSequence WeaponUpgradedAnim;
	public UIAnimSequence SideWeaponUpgradedAnim;
	public UIAnimSequence ArmorUpgradeAnim;

	public Image MountImage;
	/// <summary>
	/// Matched by index to the template's weapon hardpoints; hardpoints beyond this array's length
	/// are ignored and null entries are skipped.
	/// </summary>
	public Image[] HardpointImages;

	/// <summary>
	/// SetupArmorImage reads the loaded armor prefab's section at the same index for each entry,
	/// and each entry's Levels supplies one sprite per pass, up to four.
	/// </summary>
	public ArmorSection[] ArmorSections;

	public VehicleTemplate Template { get; private set; }

	// for inventory view
	internal void Init(VehicleTemplate template)
	{
		Template = template;

		var playerProfile = App.Instance.Profile;
		playerProfile.Garage.OnVehicleUpgradeUnlocked.AddListener(VehicleUpgraded);
		playerProfile.Garage.OnVehicleUpgraded.AddListener(VehicleUpgraded);

        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<CurrentVehicleSkinChanged>(HandleSkinChanged, this.gameObject);

        Refresh();
	}

	// for shop view
	internal void Init(VehicleProfileTO vehicleProfile)
	{
		this.vehicleProfile = vehicleProfile;

		Template = GameConfigHandler.Instance.GetVehicleById(vehicleProfile.Template);

		var playerProfile = App.Instance.Profile;
		playerProfile.Garage.OnVehicleUpgradeUnlocked.AddListener(VehicleUpgraded);
		playerProfile.Garage.OnVehicleUpgraded.AddListener(VehicleUpgraded);

        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<CurrentVehicleSkinChanged>(HandleSkinChanged, this.gameObject);

        Refresh();
	}

	protected override void OnDestroy()
	{
        var playerProfile = App.Instance.Profile;
        playerProfile.Garage.OnVehicleUpgradeUnlocked.RemoveListener(VehicleUpgraded);
        playerProfile.Garage.OnVehicleUpgraded.RemoveListener(VehicleUpgraded);

        base.OnDestroy();
	}

	private void VehicleUpgraded(VehicleTemplate template, UpgradeType upgrade)
	{
		// Ignores upgrade events that belong to other templates.
		if (Template != template)
		{
			return;
		}

		Refresh();

		// Only MainWeapon1, SideWeapon1 and Armor have animations; other upgrade types just
		// redraw.
		switch (upgrade)
		{
		case UpgradeType.MainWeapon1:
			if(WeaponUpgradedAnim != null)
			{
				WeaponUpgradedAnim.OnTriggerSequence();
			}
			break;

		case UpgradeType.SideWeapon1:
			if(SideWeaponUpgradedAnim != null)
			{
				SideWeaponUpgradedAnim.OnTriggerSequence();
			}
			break;

		case UpgradeType.Armor:
			if(ArmorUpgradeAnim != null)
			{
				ArmorUpgradeAnim.OnTriggerSequence();
			}
			break;
		}
	}

    private void HandleSkinChanged(CurrentVehicleSkinChanged even)
    {
        SetVehicleColours();
    }

	private void Refresh()
	{
        // fetch the vehicles sprite
        var vehiclePrefabPath = Template.prefab;
        var vehiclePrefab = ResourceCache.Load<SpriteRenderer>(vehiclePrefabPath);
        var vehicleSprite = (vehiclePrefab != null) ? vehiclePrefab.GetComponent<SpriteRenderer>().sprite : null;

        // Each refresh gives the body a new copy of VehicleMaterial, so the colours set next do
        // not change the shared asset or other items.
        VehicleImage.material = new Material(VehicleMaterial);

		VehicleImage.sprite = vehicleSprite;
        VehicleShadowImage.sprite = vehicleSprite;

		// set the vehicle colours
		SetVehicleColours();

			// set armor level
		SetupArmorImage();

		if (Template.weaponSystem != null)
		{
			SetupWeaponImage(VehicleGunImage, UpgradeType.MainWeapon1);
			SetupWeaponImage(VehicleSideGun1Image, UpgradeType.SideWeapon1);
			// Both side gun images show the SideWeapon1 upgrade.
			SetupWeaponImage(VehicleSideGun2Image, UpgradeType.SideWeapon1);
		}

		// set the mounting weapon position
		if (Template.weaponSystem != null)
		{
			var vehicle = GameConfigHandler.Instance.GetVehicleIfOwned(App.Instance.Profile.Garage, Template);
			var weaponUnlocked = App.Instance.Profile.Garage.IsUpgradeUnlocked(vehicle, UpgradeType.MainWeapon1);

			// MountPosition is used as the x offset and MountDistance as the y offset.
			MountImage.transform.localPosition = new Vector3(Template.weaponSystem.MountPosition, Template.weaponSystem.MountDistance, 0);
			// The mount is visible only once the main weapon upgrade is unlocked.
			MountImage.enabled = weaponUnlocked;

			for (var i=0; i < Template.weaponSystem.weaponHardpoints.Length; i++)
            {
                if (i >= HardpointImages.Length)
                {
                    break;
                }
                if(HardpointImages[i] != null)
                {
				    HardpointImages[i].transform.localPosition = new Vector3(Template.weaponSystem.weaponHardpoints[i].positionOffset, Template.weaponSystem.weaponHardpoints[i].distanceOffset, 0);

				    // aim angle is from the left but we want the localRotation from the front
				    if (i == 0)
				    {
					    HardpointImages[i].transform.localRotation = Quaternion.Euler(0, 0, -Template.weaponSystem.weaponHardpoints[i].aimAngle);
				    }
				    else
				    {
					    HardpointImages[i].transform.localRotation = Quaternion.Euler(0, 0, 0);
				    }
                }
			}
		}
	}


    private void SetVehicleColours()
    {
        var mine = App.Instance.Profile.Garage.GetVehicleTO(Template);
        VehicleSpriteUtil.SetupColours(VehicleImage.material, Template, mine);
    }

	private void SetupArmorImage()
	{
		// Every section starts hidden, so returning early below leaves no armor visible.
		foreach (var q in ArmorSections)
		{
			q.SpriteUI.enabled = false;
		}

		string armorPrefab = Template.armorPrefab;
		if (string.IsNullOrEmpty(armorPrefab))
		{
			return;
		}

		var panels = ResourceCache.Load<ArmorView>(armorPrefab);
		if (panels == null)
		{
			return;
		}

		var vehiclePrefab = ResourceCache.Load<VehicleView>(Template.prefab);
		var bodySprite = vehiclePrefab.GetComponent<SpriteRenderer>();
		if (bodySprite == null)
		{
			return;
		}

		var shipSize = VehicleImage.sprite.bounds.size;

		// now offset the armor sections according to the panel that is being adjusted
		for (var i = 0; i < ArmorSections.Length; i++)
		{
			var pos = panels.ArmorSections[i].SpriteRenderer.transform.localPosition;

            ArmorSections[i].SpriteUI.transform.localPosition = pos * 100;

			ArmorSections[i].SpriteUI.transform.localScale = new Vector3(panels.ArmorSections[i].SpriteRenderer.transform.localScale.x, panels.ArmorSections[i].SpriteRenderer.transform.localScale.y, panels.ArmorSections[i].SpriteRenderer.transform.localScale.z);
		}

		var armorUpgrade = Template.levelSystem.armorUpgrade;
		var vehicle = GameConfigHandler.Instance.GetVehicleIfOwned(App.Instance.Profile.Garage, Template);

		var armorUnlocked = App.Instance.Profile.Garage.IsUpgradeUnlocked(vehicle, armorUpgrade);
		if (armorUnlocked)
		{
			var armorLevel = App.Instance.Profile.Garage.GetUpgradeLevel(vehicle, armorUpgrade) + 2;
            // Sections are filled in passes. p counts placements across passes, each pass k walks
            // the sections again, and only the last Length placements take the sprite Levels[k].
            // Example with 3 sections and upgrade level 2, so armorLevel is 4: pass 0 enables
            // sections 0–2 and gives Levels[0] to sections 1 and 2, then pass 1 gives section 0
            // Levels[1]. With level 0, armorLevel is 2, so only sections 0 and 1 show.
            for (int k = 0, p = 0; k < 4 && p < armorLevel; k++)
            {
                for (int i = 0; i < ArmorSections.Length && p < armorLevel; p++, i++)
                {
				    ArmorSections[i].SpriteUI.enabled = true;

                    // update the sprite to the matching armor damage level
                    if (p + ArmorSections.Length >= armorLevel)
                    {
                        ArmorSections[i].SpriteUI.sprite = ArmorSections[i].Levels[k];
                    }
                }
            }
		}
	}

	private void SetupWeaponImage(Image image, UpgradeType upgradeType)
	{
		// Takes the progression of the hardpoint whose upgradeRef matches this upgrade type.
		var weaponSystem = 	ArrayUtils.Find(Template.weaponSystem.weaponHardpoints, s => s.upgradeRef == upgradeType).weaponProgression;

		var vehicle = GameConfigHandler.Instance.GetVehicleIfOwned(App.Instance.Profile.Garage, Template);
		var weaponUnlocked = App.Instance.Profile.Garage.IsUpgradeUnlocked(vehicle, upgradeType);

		// The image stays hidden while the upgrade is locked, and nothing else changes on it.
		image.enabled = weaponUnlocked;

		if (weaponUnlocked)
		{
			var vehicleUpgradelevel = App.Instance.Profile.Garage.GetUpgradeLevel(vehicle, upgradeType);

		    // The current upgrade level indexes weaponLevels directly.
		    var weaponprefab = weaponSystem.weaponLevels[vehicleUpgradelevel].weapon.prefab;
		    var weaponPrefabSprite = ResourceCache.Load<SpriteRenderer>(weaponprefab);
		    var weaponSprite = (weaponPrefabSprite != null) ? weaponPrefabSprite.GetComponent<SpriteRenderer>().sprite : null;

            // A weapon with colours gets its own material copy and is tinted; otherwise only the
            // sprite changes and the image keeps its current material.
            if (weaponSystem.weaponLevels[vehicleUpgradelevel].weapon.Colors != null)
            {
                image.material = new Material(VehicleMaterial);
                image.sprite = weaponSprite;

                VehicleSpriteUtil.SetupColours(image, weaponSystem.weaponLevels[vehicleUpgradelevel].weapon.Colors);
            }
            else
            {
                image.sprite = weaponSprite;
            }
		}
	}
}
