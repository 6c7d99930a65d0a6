using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// The world-view-projection and fog step shared by the stock effects, which MonoGame keeps
/// internal; ExtendedEffect.ApplyChanges calls it first.
/// </summary>
public static class EffectStateUpdater
{
    /// <summary>
    /// Writes world * view * projection when the matrices changed and the fog vector when fog or
    /// its range changed (zero when fog is off); returns the flags with those bits cleared.
    /// </summary>
    public static EffectDirtyFlags SetWorldViewProjAndFog(EffectDirtyFlags dirtyFlags,
        ref Matrix world, ref Matrix view, ref Matrix projection, ref Matrix worldView,
        bool fogEnabled, float fogStart, float fogEnd,
        EffectParameter worldViewProjParam, EffectParameter fogVectorParam)
    {
        if ((dirtyFlags & EffectDirtyFlags.WorldViewProj) != 0)
        {
            Matrix worldViewProj;
            Matrix.Multiply(ref world, ref view, out worldView);
            Matrix.Multiply(ref worldView, ref projection, out worldViewProj);
            worldViewProjParam.SetValue(worldViewProj);
            dirtyFlags &= ~EffectDirtyFlags.WorldViewProj;
        }

        if (fogEnabled)
        {
            if ((dirtyFlags & (EffectDirtyFlags.Fog | EffectDirtyFlags.FogEnable)) != 0)
            {
                SetFogVector(ref worldView, fogStart, fogEnd, fogVectorParam);
                dirtyFlags &= ~(EffectDirtyFlags.Fog | EffectDirtyFlags.FogEnable);
            }
        }
        else if ((dirtyFlags & EffectDirtyFlags.FogEnable) != 0)
        {
            fogVectorParam.SetValue(Vector4.Zero);
            dirtyFlags &= ~EffectDirtyFlags.FogEnable;
        }

        return dirtyFlags;
    }

    /// <summary>
    /// Fog amount is dot(position, vector) in object space: 0 at fogStart, 1 at fogEnd along the
    /// view depth. Equal start and end give full fog everywhere.
    /// </summary>
    static void SetFogVector(ref Matrix worldView, float fogStart, float fogEnd, EffectParameter fogVectorParam)
    {
        if (fogStart == fogEnd)
        {
            fogVectorParam.SetValue(new Vector4(0, 0, 0, 1));
        }
        else
        {
            float scale = 1f / (fogStart - fogEnd);

            Vector4 fogVector = new Vector4();
            fogVector.X = worldView.M13 * scale;
            fogVector.Y = worldView.M23 * scale;
            fogVector.Z = worldView.M33 * scale;
            fogVector.W = (worldView.M43 + fogStart) * scale;

            fogVectorParam.SetValue(fogVector);
        }
    }
}
