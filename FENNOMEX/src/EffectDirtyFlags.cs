using System;

/// <summary>
/// What ExtendedEffect must recompute before its next draw. MonoGame keeps its own copy of this
/// enum internal, so the effect keeps one here with the same values.
/// </summary>
[Flags]
public enum EffectDirtyFlags
{
    WorldViewProj = 1,
    MaterialColor = 8,
    Fog = 16,
    FogEnable = 32,
    AlphaTest = 64,
    ShaderIndex = 128,
    All = -1
}
