using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Paints vehicles, drones and weapons: their material takes the livery mask, the specular map, the three colours
/// (primary, secondary, trim: a skin or colour set with fewer colours repeats its first) and the brightness.
/// </summary>
public static class VehicleSpriteUtil
{
    private const string MaskProperty = "_MaskTex";
    private const string SpecularProperty = "_SpecularTex";
    private const string PrimaryColourProperty = "_PrimaryColor";
    private const string SecondaryColourProperty = "_SecondaryColor";
    private const string TrimColourProperty = "_TrimColor";
    private const string BrightnessProperty = "_Brightness";

    public static void SetupColours(Material material, Texture mask, Texture specular, string primaryColour, string trimColour, string secondaryColour, float brightness)
    {
        material.SetTexture(MaskProperty, mask);
        material.SetTexture(SpecularProperty, specular);
        material.SetColor(PrimaryColourProperty, primaryColour.GetColorFromHexString());
        material.SetColor(SecondaryColourProperty, secondaryColour.GetColorFromHexString());
        material.SetColor(TrimColourProperty, trimColour.GetColorFromHexString());
        material.SetFloat(BrightnessProperty, brightness);
    }

    /// <summary>
    /// A vehicle in the skin and livery it has in the profile, or in its defaults when it has no profile.
    /// </summary>
    public static void SetupColours(Material material, VehicleTemplate template, VehicleProfileTO vehicle = null)
    {
        if (vehicle == null)
        {
            SetupColours(material, template, template.defaultSkin_id, template.defaultLivery);
        }
        else
        {
            SetupColours(material, template, vehicle.CurrentSkin, vehicle.CurrentLivery);
        }
    }

    public static void SetupColours(SpriteRenderer sprite, VehicleTemplate template, string skinId, LiverySlot livery)
    {
        SetupColours(sprite.material, template, skinId, livery);
    }

    public static void SetupColours(Image image, ColourSet colours)
    {
        SetupColours(image.material, colours);
    }

    public static void SetupColours(SpriteRenderer sprite, ColourSet colours)
    {
        SetupColours(sprite.material, colours);
    }

    /// <summary>
    /// Whether the skin may be painted in the livery: its liveries are a mask of livery slot bits.
    /// </summary>
    public static bool IsLiveryValid(SkinConfig skin, LiverySlot livery)
    {
        return (skin.liveries & (1 << (int)livery)) != 0;
    }

    /// <summary>
    /// Where a livery stands in the garage's row of liveries.
    /// </summary>
    public static int GetLiveryRank(LiverySlot livery)
    {
        return (int)livery;
    }

    private static void SetupColours(Material material, VehicleTemplate template, string skinId, LiverySlot livery)
    {
        SkinConfig skin = template.GetDb<GameConfig>().GetSkinConfigById(skinId) ?? template.defaultSkin;
        if (skin == null)
        {
            return;
        }

        if (livery == LiverySlot.None)
        {
            livery = template.defaultLivery;
        }
        VehicleLiveryTemplate liveryTemplate = ArrayUtils.Find(template.liveries, l => l.slot == livery);
        Texture mask = liveryTemplate != null ? ResourceCache.Load<Texture2D>(liveryTemplate.mask) : null;
        SetupColours(material, mask, ResourceCache.Load<Texture2D>(template.specular), skin.colours, skin.brightness);
    }

    private static void SetupColours(Material material, ColourSet colours)
    {
        SetupColours(material, ResourceCache.Load<Texture2D>(colours.Livery), ResourceCache.Load<Texture2D>(colours.Specular), colours.colours, colours.brightness);
    }

    private static void SetupColours(Material material, Texture mask, Texture specular, string[] colours, float brightness)
    {
        string primary = colours.Length > 0 ? colours[0] : "FFFFFF";
        string secondary = colours.Length > 1 ? colours[1] : primary;
        string trim = colours.Length > 2 ? colours[2] : primary;
        SetupColours(material, mask, specular, primary, trim, secondary, brightness);
    }
}
