/*
 * Holds the game's shared colors as public static fields, gives them role names through read-only
 * properties, and offers byte and float blending helpers plus ButtonStyle factories. The global
 * using lets every file refer to the class as Colors. Fields are plain mutable statics initialized
 * in textual order, and the role properties read their field on each access, so reassigning a
 * field changes every alias that points to it. Fields built from other fields, such as
 * DefaultPrimary or WarmOrangeVector, copy the Color value once at type initialization and do not
 * follow later changes.
 */
global using Colors = Palette;
using System;
using RendaTro.GameModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

public static class Palette {
    /// <summary>
    /// Three-argument integer colors get full alpha, and four-argument ones take alpha last, so
    /// WarningRed is (255, 240, 0) at alpha 75.
    /// </summary>
    public static Color MutedGray = new Color(123, 137, 138);
    public static Color WarningRed = new Color(255, 240, 0, 75);
    public static Color PaleWhite = new Color(255, 240, 240, 255);
    public static Color OliveShade = new Color(181, 181, 21, 127);
    public static Color BlueShade = new Color(77, 122, 181, 127);
    public static Color BlueSolid = new Color(77, 122, 181, 215);
    public static Color OrangeShade = new Color(181, 122, 77, 127);

    public static Color OrangeSolid = new Color(181, 122, 77, 175);

    public static Color DarkShadow = new Color(61, 61, 61, 144);

    /// <summary>
    /// ToVector3 keeps only red, green and blue scaled to 0..1, here about 0.239 each, so the alpha
    /// passed in has no effect; the same holds for GreyVector.
    /// </summary>
    public static Vector3 DarkShadowVector = new Color(61, 61, 61, 255).ToVector3();

    public static Color GreyFaint = new Color(111, 111, 111, 45);
    public static Color GreyLow = new Color(111, 111, 111, 135);
    public static Color GreyHigh = new Color(111, 111, 111, 205);
    public static Color GreyOpaque = new Color(111, 111, 111, 255);
    public static Color LightGrey = new Color(171, 171, 171, 255);
    public static Color RedAccent = new Color(205, 55, 55, 255);
    /// <summary>
    /// Same value as RedAccent but a separate field: FadedRed reads RedAccent and Red reads this
    /// one, so changing either field moves only its own alias.
    /// </summary>
    public static Color RedAccentAlt = new Color(205, 55, 55, 255);
    public static Color BrownTan = new Color(195, 150, 91, 255);
    public static Color GoldAccent = new Color(255, 185, 99, 255);
    public static Color DarkGrey = new Color(80, 80, 80, 255);
    public static Color MidGrey = new Color(110, 110, 110, 255);
    public static Color GoldYellow = new Color(222, 199, 33, 255);
    /// <summary>
    /// Four entries, read by index 0 to 3; TeamColorsFaded keeps the same RGB in the same order
    /// with alpha 122.
    /// </summary>
    public static Color[] TeamColors = { new Color(255, 43, 21), new Color(31, 166, 0), new Color(244, 233, 0), new Color(0, 98, 244) };
    public static Color[] TeamColorsFaded = { new Color(255, 43, 21, 122), new Color(31, 166, 0, 122), new Color(244, 233, 0, 122), new Color(0, 98, 244, 122) };
    public static Color WhiteSoft = new Color(255, 255, 255, 215);
    public static Color WhiteMid = new Color(255, 255, 255, 175);
    public static Color WhiteFaint = new Color(255, 255, 255, 125);
    public static Color WhiteGhost = new Color(255, 255, 255, 55);
    public static Color ShadowBlack = new Color(0, 0, 0, 122);
    public static Color LightBlueTint = Color.LightBlue;
    /// <summary>
    /// The float constructor expects components in 0..1 and clamps, so 255f acts as 1 and this is
    /// pure blue (0, 0, 1); RedVector, GreenVector and MagentaVector work the same way.
    /// </summary>
    public static Vector3 BlueVector = new Color(0f, 0f, 255f).ToVector3();
    public static Color GreenColor = Color.Green;
    public static Vector3 MagentaVector = new Color(255f, 0f, 255f).ToVector3();
    public static Color BlackColor = Color.Black;
    public static Color ShadowFaint = new Color(0, 0, 0, 55);
    public static Color ShadowDeep = new Color(0, 0, 0, 225);
    public static Vector3 BlackVector = Color.Black.ToVector3();
    public static Vector3 NavyVector = new Color(0, 20, 150).ToVector3();
    public static Vector3 DarkRedVector = new Color(90, 0, 0, 255).ToVector3();
    public static Color WhiteColor = Color.White;
    public static Color TransparentWhite = new Color(255, 255, 255, 0);
    public static Vector3 WhiteVector = Color.White.ToVector3();
    public static Vector3 GreyVector = new Color(155, 155, 155, 0).ToVector3();
    public static Vector3 OrangeRedVector = Color.OrangeRed.ToVector3();
    public static Vector3 RedVector = new Color(255f, 0f, 0f).ToVector3();
    public static Vector3 GreenVector = new Color(0f, 255f, 0f).ToVector3();
    /// <summary>
    /// The 0.3 components are stored as bytes, so the vector comes back close to 0.3 but not
    /// exactly 0.3.
    /// </summary>
    public static Vector3 SoftGreenVector = new Color(0.3f, 1f, 0.3f).ToVector3();

    public static Color ErrorRed = new Color(238, 52, 34);
    public static Color WarmOrange = new Color(255, 173, 34);
    public static Color Silver = new Color(225, 223, 221);
    public static Color Gray175 = new Color(175, 175, 175);
    public static Vector3 PureRedVector = Color.Red.ToVector3();
    public static Vector3 WarmOrangeVector = WarmOrange.ToVector3();
    /// <summary>
    /// Unlike the Color-based vectors, these are built directly as Vector3, so components above 1
    /// survive.
    /// </summary>
    public static Vector3 TintMint = new Vector3(0.7f, 1.4f, 0.7f);
    public static Vector3 TintPeach = new Vector3(1.4f, 0.9f, 0.6f);
    public static Vector3 TintSky = new Vector3(0.7f, 0.85f, 1.5f);
    public static Vector3 TintPurple = new Vector3(1.2f, 0.25f, 1.2f);
    public static Vector3 TintAmber = new Vector3(1.6f, 0.8f, 0.4f);
    public static Vector3 TintGold = new Vector3(1.3f, 1.25f, 0.4f);
    public static Vector3 TintIndigo = new Vector3(0.5f, 0.4f, 1.6f);
    public static Vector3 TintTeal = new Vector3(0.5f, 0.8f, 1.4f);
    public static Vector3 TintSage = new Vector3(1.35f, 0.4f, 1.35f);
    public static Vector3 TintSoftBlue = new Vector3(1.1f, 0.4f, 1.1f);
    public static Vector3 TintViolet = new Vector3(0.5f, 0.7f, 1.5f);
    public static Vector3 TintRose = new Vector3(1.3f, 0.4f, 1.3f);
    public static Vector3 TintCoral = new Vector3(1.4f, 0.7f, 0.7f);
    public static Vector3 TintLime = new Vector3(1.7f, 0.4f, 1f);
    public static Vector3 TintClay = new Vector3(1.4f, 0.3f, 0.9f);
    public static Vector3 TintBrick = new Vector3(1.5f, 0.5f, 0.5f);
    public static Vector3 TintCobalt = new Vector3(0.5f, 0.5f, 1.5f);
    public static Vector3 TintSunflower = new Vector3(1.5f, 1.3f, 0.5f);
    public static Vector3 TintSlate = new Vector3(0.3f, 0.7f, 0.7f);
    public static Vector3 TintCream = new Vector3(1.2f, 1.2f, 0.85f);
    public static Vector3 TintIvory = new Vector3(1f, 1f, 0.8f);
    public static Vector3 TintLemon = new Vector3(1.5f, 1.5f, 0.5f);
    public static Vector3 TintRedShade = new Vector3(1.5f, 0.5f, 0.5f);
    public static Vector3 TintBright = new Vector3(1.4f, 1.4f, 1.4f);
    public static Vector3 TintNeutral = new Vector3(1.2f, 1.2f, 1.2f);
    /// <summary>
    /// Color is a struct, so this copies ErrorRed's value at initialization. It must stay after
    /// ErrorRed, or it would copy the default transparent black.
    /// </summary>
    public static Color DefaultPrimary = ErrorRed;
    public static Color DefaultSecondary = WarmOrange;

    /// <summary>
    /// Each call builds the style anew from the current DefaultPrimary and DefaultSecondary values.
    /// Reassigning those fields changes styles made afterward, but not ones already made.
    /// </summary>
    public static ButtonStyle CreateDefaultStyle() {
        return new ButtonStyle(DefaultPrimary, DefaultSecondary, 1f, 2.5f);
    }

    public static ButtonStyle CreateFadingStyle() {
        return new ButtonStyle(Gray175, DefaultSecondary, 0f, 2.5f);
    }

    public static ButtonStyle CreateSilverStyle() {
        return new ButtonStyle(Gray175, WhiteColor, 0f, 2f);
    }

    public static ButtonStyle CreateLightGreyStyle() {
        return new ButtonStyle(new Color(190, 190, 190), new Color(222, 222, 222), 0f,
        2f);
    }

    public static ButtonStyle CreateWarmStyle() {
        return new ButtonStyle(new Color(255, 88, 55), new Color(255, 244, 155), 0f, 5f) ;
    }

    public static ButtonStyle CreateGreenStyle() {
        return new ButtonStyle(Color.Green, Color.White, 1f, 2.5f) ;
    }

    public static ButtonStyle CreateOrangeStyle() {
        return new ButtonStyle(Color.Orange, Color.White, 1f, 2.5f) ;
    }

    public static ButtonStyle CreateRedStyle() {
        return new ButtonStyle(Color.Red, Color.White, 1f, 2.5f) ;
    }

    /// <summary>
    /// An amount of 0 or less returns from unchanged and 1 or more returns to unchanged, alpha
    /// included.
    /// </summary>
    public static Color LerpColor(Color from, Color to, Single amount) {
        if (amount <= 0) {
            amount = 0;
            return from;
        }

        if (amount >= 1) {
            amount = 1;
            return to;
        }

        // Each term is truncated to a byte before adding, so the sum never passes 255 but can fall
        // short. For example, 255 to 255 at 0.5 gives 127 + 127 = 254, and 200 to 100 at 0.5 gives
        // 100 + 50 = 150.
        Byte red = (Byte)((Byte)(from.R * (1.0f - amount)) + (Byte)(to.R * (Single)(amount))) ;
        Byte green = (Byte)((Byte)(from.G * (1.0f - amount)) + (Byte)(to.G * (Single)(amount))) ;
        Byte blue = (Byte)((Byte)(from.B * (1.0f - amount)) + (Byte)(to.B * (Single)(amount))) ;
        // The three-component constructor sets alpha to 255, so any in-between result is opaque
        // even when both inputs are translucent.
        return new Color(red, green, blue) ;
    }

    public static Color LerpColorWithAlpha(Color from, Color to, Single amount) {
        if (amount <= 0) {
            amount = 0;
            return from;
        }

        if (amount >= 1) {
            amount = 1;
            return to;
        }

        Byte red = (Byte)((Byte)(from.R * (1.0f - amount)) + (Byte)(to.R * (Single)(amount))) ;
        Byte green = (Byte)((Byte)(from.G * (1.0f - amount)) + (Byte)(to.G * (Single)(amount))) ;
        Byte blue = (Byte)((Byte)(from.B * (1.0f - amount)) + (Byte)(to.B * (Single)(amount))) ;
        // Alpha is blended like the color channels and truncated the same way: 75 to 255 at 0.5
        // gives 37 + 127 = 164.
        Byte alpha = (Byte)((Byte)(from.A * (1.0f - amount)) + (Byte)(to.A * (Single)(amount)));
        return new Color(red, green, blue, (Int32)alpha);
    }

    public static Color WithAlpha(Color color, Single alpha) {
        // Clamps to 0..1, then truncates: 0.5 gives alpha 127 and 1 gives 255.
        if (alpha > 1.0) alpha = 1.0f; if (alpha < 0f) alpha = 0f;
        return new Color(color.R, color.G, color.B,
        (Int32)((Byte)(alpha * 255)));
    }

    public static Color ClampAlpha(Color color, Single alpha, Single min, Single max) {
        // Only min and max bound alpha here, with no 0..1 clamp. The below-min test runs first, so
        // if min exceeds max the result is min. Example: 0.9 with max 0.5 becomes 0.5, which gives
        // alpha 127.
        if (alpha < min) {
            alpha = min;
        }
        else if (alpha > max) {
            alpha = max;
        }

        return new Color(color.R, color.G, color.B, (Int32)((Byte)(alpha * 255)));
    }

    /// <summary>
    /// Works in floats without clamping the components, so tints above 1 blend exactly; only the
    /// amount is clamped.
    /// </summary>
    public static Vector3 LerpVector(Vector3 from, Vector3 to, Single amount) {
        if (amount <= 0) {
            amount = 0;
            return from;
        }

        if (amount >= 1) {
            amount = 1;
            return to;
        }

        Single x = from.X * (1.0f - amount) + to.X * amount;
        Single y = from.Y * (1.0f - amount) + to.Y * amount;
        Single z = from.Z * (1.0f - amount) + to.Z * amount;
        return new Vector3(x, y, z);
    }

    // Other names the scenes use for the members above.
    public static Color CalcColor(Color color, Single alpha) => WithAlpha(color, alpha);
    public static Color CalcColor(Color color, Single alpha, Single min, Single max) => ClampAlpha(color, alpha, min, max);
    /// <summary>
    /// Two-argument LerpColor sets alpha and does not blend; the three-argument overload that takes
    /// two colors is the blend.
    /// </summary>
    public static Color LerpColor(Color color, Single alpha) => WithAlpha(color, alpha);
    public static Color LerpColor(Color color, Single alpha, Single min, Single max) => ClampAlpha(color, alpha, min, max);
    public static Color Fade(Color color, Single alpha) => WithAlpha(color, alpha);
    public static Color ToAlpha(Color color, Single alpha) => WithAlpha(color, alpha);
    public static Color Blend(Color from, Color to, Single amount) => LerpColor(from, to, amount);
    public static Color Lerp(Color from, Color to, Single amount) => LerpColor(from, to, amount);
    public static Vector3 Lerp(Vector3 from, Vector3 to, Single amount) => LerpVector(from, to, amount);
    public static ButtonStyle CreatePulse() => CreateWarmStyle();
    public static ButtonStyle TabColor() => CreateFadingStyle();
    public static ButtonStyle LevelColor() => CreateLightGreyStyle();
    public static ButtonStyle EasyColor() => CreateGreenStyle();
    public static ButtonStyle NormalColor() => CreateOrangeStyle();
    public static ButtonStyle HardColor() => CreateRedStyle();
    /// <summary>
    /// Reads InputManager's array on every access; it does not read TeamColors.
    /// </summary>
    public static Color[] PlayerColors => InputManager.PlayerColors;

    public static Color White => WhiteColor;
    public static Color Black => BlackColor;
    public static Color Shadow => ShadowBlack;
    public static Color Transparent => TransparentWhite;
    public static Color Plain => WhiteColor;
    public static Color Opaque => WhiteColor;
    public static Color DefaultColor => WhiteColor;
    public static Color DefaultColorAlpha => WhiteMid;
    /// <summary>
    /// Label, Default, MenuTint and Panel all read WhiteSoft, while HelpPanel and DefaultColorAlpha
    /// read WhiteMid, so each set changes together.
    /// </summary>
    public static Color Label => WhiteSoft;
    public static Color Default => WhiteSoft;
    public static Color MenuTint => WhiteSoft;
    public static Color Panel => WhiteSoft;
    public static Color HelpPanel => WhiteMid;
    public static Color ColumnLight => GreyFaint;
    public static Color ColumnDark => ShadowFaint;
    public static Color HeaderDark => BlueSolid;
    public static Color HeaderLight => BlueShade;
    public static Color TitleBar => OrangeSolid;
    /// <summary>
    /// Each row gradient pairs a stronger and a weaker alpha of one color: GreyHigh (205) to
    /// GreyLow (135), and WhiteFaint (125) to WhiteGhost (55).
    /// </summary>
    public static Color RowDarkFrom => GreyHigh;
    public static Color RowDarkTo => GreyLow;
    public static Color RowLightFrom => WhiteFaint;
    public static Color RowLightTo => WhiteGhost;
    public static Color Selection => WarningRed;
    public static Color SavedRow => OliveShade;
    public static Color GlowShadow => DarkShadow;
    public static Color SpinShadow => DarkShadow;
    public static Color SpinTint => GoldAccent;
    public static Color Highlight => GoldYellow;
    public static Color Yellow => GoldYellow;
    public static Color Dim => LightGrey;
    public static Color AlmostBlack => DarkGrey;
    public static Color DarkGray => DarkGrey;
    public static Color LockedTint => MidGrey;
    public static Color RemoveChecker2 => GreyOpaque;
    public static Color Background => MutedGray;
    public static Color WhiteSmoke => Silver;
    public static Color FadedRed => RedAccent;
    public static Color Red => RedAccentAlt;

    // Tints of the 3D effects (Vector3, components may pass 1).
    public static Vector3 ObjectShadow => DarkShadowVector;
    /// <summary>
    /// Each effect reads an A and a B tint live from the Tint fields; Immunity has only one tint.
    /// </summary>
    public static Vector3 Immunity => TintTeal;
    public static Vector3 PowerUpA => TintGold;
    public static Vector3 PowerUpB => TintSunflower;
    public static Vector3 GunPowerA => TintLemon;
    public static Vector3 GunPowerB => TintCream;
    public static Vector3 RageA => TintRedShade;
    public static Vector3 RageB => TintCoral;
    public static Vector3 UnstoppableA => TintPurple;
    public static Vector3 UnstoppableB => TintRose;
    public static Vector3 GunGlowA => TintIvory;
    public static Vector3 GunGlowB => TintBright;
    public static Vector3 FrozenA => TintSky;
    public static Vector3 FrozenB => TintCobalt;
    public static Vector3 BurningA => TintAmber;
    public static Vector3 BurningB => TintBrick;
    public static Vector3 PoisonA => TintMint;
    public static Vector3 PoisonB => TintSage;
    /// <summary>
    /// Color(Vector3) clamps each component to 0..1, so TintNeutral gives opaque white and
    /// TintViolet keeps full blue. A new Color is built on each access.
    /// </summary>
    public static Color PrepareStart => new Color(TintNeutral);
    public static Color PrepareEnd => new Color(TintViolet);
}
