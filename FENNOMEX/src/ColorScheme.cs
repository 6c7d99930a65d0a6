using Microsoft.Xna.Framework;

/// <summary>
/// The colours the menus and MainGame draw with, taken from Palette. Normal and AllWhite tint
/// full-screen blits and must stay white. Like Palette's fields, these are static and writable.
/// </summary>
public static class ColorScheme
{
    public static Color Text = Palette.WhiteColor;
    public static Color Normal = Palette.WhiteColor;
    public static Color AllWhite = Palette.WhiteColor;
    public static Color Backdrop = Palette.ShadowBlack;
    public static Color Positive = Palette.GreenColor;
    public static Color Warning = Palette.ErrorRed;
    public static Color Alert = Palette.WarmOrange;
    public static Color Highlight = Palette.GoldYellow;
    public static Color Muted = Palette.MutedGray;
    public static Color WindowFrameColor = Palette.PaleWhite;
    public static Color WindowFrameColor2 = Palette.WhiteMid;
}
