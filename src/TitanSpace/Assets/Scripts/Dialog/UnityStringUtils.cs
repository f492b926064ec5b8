using System.Globalization;
using UnityEngine;

/// <summary>
/// Colours to and from the hex strings of rich text and of the config ("RRGGBB" or "RRGGBBAA", with or without '#').
/// </summary>
public static class UnityStringUtils
{
    public static string GetHexFromColor(this Color color)
    {
        return ToHex(color.r) + ToHex(color.g) + ToHex(color.b) + ToHex(color.a);
    }

    private static string ToHex(float channel)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255).ToString("X2");
    }

    public static Color32 GetColor32FromHexString(string hex)
    {
        hex = hex.TrimStart('#');
        byte alpha = hex.Length >= 8 ? ParseByte(hex, 6) : (byte)255;
        return new Color32(ParseByte(hex, 0), ParseByte(hex, 2), ParseByte(hex, 4), alpha);
    }

    public static Color GetColorFromHexString(this string hex)
    {
        return GetColor32FromHexString(hex);
    }

    private static byte ParseByte(string hex, int index)
    {
        return byte.Parse(hex.Substring(index, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
    }
}
