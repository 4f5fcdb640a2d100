/*
 * Formats a Unity Color as "#RRGGBBAA" text.
 */
using UnityEngine;

public static class ColorExtensions
{
    public static string ColorToHex(this Color color)
    {
        // Each 0–1 channel is multiplied by 255, truncated and written as two uppercase hex
        // digits, so (1, 0.5, 0, 1) gives "#FF7F00FF".
        string hex = "#" + ((int)(color.r * 255)).ToString("X2") + ((int)(color.g * 255)).ToString("X2") + ((int)(color.b * 255)).ToString("X2") + ((int)(color.a * 255)).ToString("X2");
        return hex;
    }
}
