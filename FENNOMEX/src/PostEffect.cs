/*
 * Wraps a shader effect so game code can set matrices, material color, fog, alpha testing and
 * clipping through typed members, which are then written to the shader. Parameter handles are
 * looked up on baseEffect. It starts as the effect passed to the constructor and can be swapped,
 * after which every handle is re-cached and all state is marked dirty. Setters for matrices,
 * material, fog and alpha test only record values and OR bits into dirtyFlags. ApplyChanges then
 * pushes just the flagged groups and clears their bits, so it must run after the setters and
 * before drawing. SpriteVertex describes the vertex layout used for sprite quads.
 */
#pragma warning disable 1591

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

/// <summary>
/// Effect wrapper that supports optional texturing, vertex coloring, fog, and lighting.
/// </summary>
public sealed class ExtendedEffect : Effect, IEffectFog, IEffectMatrices
{
    #region Effect Parameters

    EffectParameter textureParam;
    EffectParameter lightingParam;
    EffectParameter secondTextureParam;
    EffectParameter diffuseColorParam;
    EffectParameter alphaTestParam;
    EffectParameter fogColorParam;
    EffectParameter fogVectorParam;
    EffectParameter worldViewProjParam;
    EffectParameter shaderIndexParam;
    EffectParameter clipEnabledParam;
    EffectParameter clipOffsetParam;
    EffectParameter alphaParam;
    EffectParameter emissiveColorParam;
    EffectParameter specularParam;
    EffectParameter vertexColorEnabledParam;
    EffectParameter fogParam;
    EffectParameter normalTextureParam;

    Effect baseEffect;

    #endregion

    #region Fields

    // Matrix values.
    Matrix world = Matrix.Identity;
    Matrix view = Matrix.Identity;
    Matrix projection = Matrix.Identity;
    Matrix worldView;

    // Material values.
    Vector3 diffuseColor = Vector3.One;
    float diffuseIntensity = 1;

    // Fog values.
    bool fogEnabled;
    bool pixelFogEnabled;
    float fogStart;
    float fogEnd = 1;

    // Alpha test values.
    CompareFunction alphaFunction = CompareFunction.Greater;
    int referenceAlpha;
    /// <summary>
    /// Set by ApplyChanges when the alpha function is Equal or NotEqual; it feeds the 4 bit of the
    /// shader index.
    /// </summary>
    bool backgroundGradient;

    // Clipping values.
    float clipOffset;
    bool clipEnabled;
    /// <summary>
    /// Only stored and returned; nothing in this class writes it to the shader.
    /// </summary>
    bool lightingFlag;

    // Keep track of data used when computing the next set of effect shader parameter hashes.
    EffectDirtyFlags dirtyFlags = EffectDirtyFlags.All;

    #endregion

    /// <summary>
    /// Creates a new ExtendedEffect object using an existing effect as template.
    /// </summary>
    public ExtendedEffect(Effect cloneSource)
        : base(cloneSource)
    {
        // Parameters are cached from cloneSource itself, not from this new copy, so the accessors
        // below read and write the template's parameters.
        baseEffect = cloneSource;
        CacheEffectParameters();
    }


    /// <summary>
    /// Points one shared ExtendedEffect at every mesh part. Each part's current effect supplies its
    /// source effect as def's base, and then def replaces it. Because def is a single instance,
    /// after the loop its base effect is the one from the last part visited.
    /// </summary>
    public static void ApplyToModel(Model model, ExtendedEffect def)
    {
        foreach (ModelMesh mesh in model.Meshes)
        {
            foreach (ModelMeshPart part in mesh.MeshParts)
            {
                // The cast through object compiles for any type and throws InvalidCastException at
                // run time when a part's effect is not an EffectSource.
                EffectSource modelpawn = (EffectSource)(object)part.Effect;

                def.SetBaseEffect(modelpawn.GetSourceEffect());

                part.Effect = def;
            }
        }
    }

    public Effect GetBaseEffect()
    {
        return baseEffect;
    }

    public void SetBaseEffect(Effect effect)
    {
        baseEffect = effect;
        CacheEffectParameters();
        // Marking everything dirty makes the next ApplyChanges write all tracked state to the
        // newly cached parameters.
        dirtyFlags |= EffectDirtyFlags.All;
    }


    #region IEffectMatrices Members

    /// <summary>
    /// Gets or sets the world matrix.
    /// </summary>
    public Matrix World
    {
        get { return world; }
        set
        {
            world = value;
            dirtyFlags |= EffectDirtyFlags.WorldViewProj | EffectDirtyFlags.Fog;
        }
    }


    /// <summary>
    /// Gets or sets the view matrix.
    /// </summary>
    public Matrix View
    {
        get { return view; }
        set
        {
            view = value;
            dirtyFlags |= EffectDirtyFlags.WorldViewProj | EffectDirtyFlags.Fog;
        }
    }


    /// <summary>
    /// Gets or sets the projection matrix.
    /// </summary>
    public Matrix Projection
    {
        get { return projection; }
        set
        {
            projection = value;
            // Projection marks only the combined matrix; World and View also mark Fog.
            dirtyFlags |= EffectDirtyFlags.WorldViewProj;
        }
    }


    #endregion

    #region Material Members

    public Vector3 GetDiffuseColor()
    {
        return diffuseColor;
    }

    public void SetDiffuseColor(Vector3 value)
    {
        diffuseColor = value;
        dirtyFlags |= EffectDirtyFlags.MaterialColor;
    }

    public float GetDiffuseIntensity()
    {
        return diffuseIntensity;
    }

    public void SetDiffuseIntensity(float value)
    {
        diffuseIntensity = value;
        // Intensity both scales the color and is sent on its own in W; see ApplyChanges.
        dirtyFlags |= EffectDirtyFlags.MaterialColor;
    }


    #endregion

    #region IEffectFog Members

    /// <summary>
    /// Gets or sets whether fog is enabled.
    /// </summary>
    public bool FogEnabled
    {
        get { return fogEnabled; }
        set
        {
            // Equal values are ignored, so a repeated set does not force a shader index recompute.
            if (fogEnabled != value)
            {
                fogEnabled = value;
                dirtyFlags |= EffectDirtyFlags.FogEnable | EffectDirtyFlags.ShaderIndex;
            }
        }
    }

    /// <summary>
    /// Gets or sets the fog start distance.
    /// </summary>
    public float FogStart
    {
        get { return fogStart; }
        set
        {
            fogStart = value;
            dirtyFlags |= EffectDirtyFlags.Fog;
        }
    }


    /// <summary>
    /// Gets or sets the fog end distance.
    /// </summary>
    public float FogEnd
    {
        get { return fogEnd; }
        set
        {
            fogEnd = value;
            dirtyFlags |= EffectDirtyFlags.Fog;
        }
    }


    /// <summary>
    /// Gets or sets the fog color.
    /// </summary>
    public Vector3 FogColor
    {
        get { return fogColorParam.GetValueVector3(); }
        // Not dirty-tracked: the color goes straight to the parameter and takes effect
        // immediately.
        set { fogColorParam.SetValue(value); }
    }


    #endregion

    #region Parameter Accessors

    /// <summary>
    /// Each accessor below reads or writes its shader parameter directly, bypassing dirtyFlags. A
    /// handle is null when the base effect has no parameter of that name, and a call through it
    /// then throws NullReferenceException.
    /// </summary>
    public Texture2D GetSecondTexture()
    {
        return secondTextureParam.GetValueTexture2D();
    }

    public void SetSecondTexture(Texture2D value)
    {
        secondTextureParam.SetValue(value);
    }

    public Texture2D GetTexture()
    {
        return textureParam.GetValueTexture2D();
    }

    public void SetTexture(Texture2D value)
    {
        textureParam.SetValue(value);
    }

    public bool GetLighting()
    {
        return lightingParam.GetValueBoolean();
    }

    public void SetLighting(bool value)
    {
        lightingParam.SetValue(value);
    }

    public float GetAlpha()
    {
        return alphaParam.GetValueSingle();
    }

    public void SetAlpha(float value)
    {
        alphaParam.SetValue(value);
    }

    public Vector3 GetEmissiveColor()
    {
        return emissiveColorParam.GetValueVector3();
    }

    public void SetEmissiveColor(Vector3 value)
    {
        emissiveColorParam.SetValue(value);
    }

    public bool GetSpecular()
    {
        return specularParam.GetValueBoolean();
    }

    public void SetSpecular(bool value)
    {
        specularParam.SetValue(value);
    }

    public bool GetVertexColorEnabled()
    {
        return vertexColorEnabledParam.GetValueBoolean();
    }

    public void SetVertexColorEnabled(bool value)
    {
        vertexColorEnabledParam.SetValue(value);
    }

    public Texture2D GetNormalTexture()
    {
        return normalTextureParam.GetValueTexture2D();
    }

    public void SetNormalTexture(Texture2D value)
    {
        normalTextureParam.SetValue(value);
    }

    public bool GetFogParam()
    {
        return fogParam.GetValueBoolean();
    }

    public void SetFogParam(bool value)
    {
        fogParam.SetValue(value);
    }

    #endregion

    public bool GetPixelFogEnabled()
    {
        return pixelFogEnabled;
    }

    public void SetPixelFogEnabled(bool value)
    {
        if (pixelFogEnabled != value)
        {
            pixelFogEnabled = value;
            dirtyFlags |= EffectDirtyFlags.ShaderIndex;
        }
    }

    /// <summary>
    /// Gets the current alpha test function.
    /// </summary>
    public CompareFunction GetAlphaCompareFunction()
    {
        return alphaFunction;
    }

    /// <summary>
    /// Sets the current alpha test function.
    /// </summary>
    public void SetAlphaCompareFunction(CompareFunction value)
    {
        alphaFunction = value;
        dirtyFlags |= EffectDirtyFlags.AlphaTest;
    }


    /// <summary>
    /// Gets the reference alpha value for alpha testing.
    /// </summary>
    public int GetAlphaReference()
    {
        return referenceAlpha;
    }

    /// <summary>
    /// Sets the reference alpha value for alpha testing.
    /// </summary>
    public void SetAlphaReference(int value)
    {
        // ApplyChanges divides this by 255 to get the shader threshold, so 255 maps to 1.0.
        referenceAlpha = value;
        dirtyFlags |= EffectDirtyFlags.AlphaTest;
    }

    public float GetClipOffset()
    {
        return clipOffset;
    }

    public void SetClipOffset(float value)
    {
        // Not dirty-tracked: ApplyChanges writes both clip values on every call.
        clipOffset = value;
    }

    public bool GetClipEnabled()
    {
        return clipEnabled;
    }

    public void SetClipEnabled(bool value)
    {
        clipEnabled = value;
    }

    public bool GetLightingFlag()
    {
        return lightingFlag;
    }

    public void SetLightingFlag(bool value)
    {
        lightingFlag = value;
    }

    /// <summary>
    /// Gets the underlying effect technique.
    /// </summary>
    public EffectTechnique GetCurrentTechnique()
    {
        return baseEffect.CurrentTechnique;
    }


    #region Effect Parameters


    /// <summary>
    /// Handles are fetched by name from baseEffect, so this must run again whenever baseEffect
    /// changes, as SetBaseEffect does.
    /// </summary>
    void CacheEffectParameters()
    {
        textureParam = baseEffect.Parameters[LocalizedText.byx(184346989)];
        lightingParam = baseEffect.Parameters[LocalizedText.byx(184346993)];
        secondTextureParam = baseEffect.Parameters["Texture"];
        diffuseColorParam = baseEffect.Parameters["UserColor"];
        alphaTestParam = baseEffect.Parameters["ScreenTint"];
        fogColorParam = baseEffect.Parameters["FogColor"];
        fogVectorParam = baseEffect.Parameters[LocalizedText.byx(184346889)];
        worldViewProjParam = baseEffect.Parameters[LocalizedText.byx(184346905)];
        shaderIndexParam = baseEffect.Parameters["ShaderIndex"];
        clipEnabledParam = baseEffect.Parameters[LocalizedText.byx(184347135)];
        clipOffsetParam = baseEffect.Parameters[LocalizedText.byx(184347073)];
        alphaParam = baseEffect.Parameters[LocalizedText.byx(184347095)];
        emissiveColorParam = baseEffect.Parameters["EmissiveColor"];
        specularParam = baseEffect.Parameters[LocalizedText.byx(184347059)];
        vertexColorEnabledParam = baseEffect.Parameters[LocalizedText.byx(184347036)];
        fogParam = baseEffect.Parameters[LocalizedText.byx(184346744)];
        normalTextureParam = baseEffect.Parameters[LocalizedText.byx(184346697)];
    }


    #endregion

    #region Methods

    /// <summary>
    /// Lazily computes derived parameter values immediately before applying the effect.
    /// </summary>
    public void ApplyChanges()
    {
        // Equals 0.5 / 255, half of one 8-bit alpha step. Adding or subtracting it lets strict and
        // inclusive comparisons share a single threshold.
        const float halfStep = 0.0019607844f;

        // Recompute the world+view+projection matrix.
        dirtyFlags = EffectStateUpdater.SetWorldViewProjAndFog(dirtyFlags, ref world, ref view, ref projection, ref worldView, fogEnabled, fogStart, fogEnd, worldViewProjParam, fogVectorParam);

        // The shader receives the color scaled by intensity, with the intensity itself in W. For
        // example, color (1, 0.5, 0) at intensity 0.5 becomes (0.5, 0.25, 0, 0.5).
        if ((dirtyFlags & EffectDirtyFlags.MaterialColor) != 0)
        {
            diffuseColorParam.SetValue(new Vector4(diffuseColor * diffuseIntensity, diffuseIntensity));

            dirtyFlags &= ~EffectDirtyFlags.MaterialColor;
        }

        if ((dirtyFlags & EffectDirtyFlags.AlphaTest) != 0)
        {
            Vector4 vector = new Vector4();
            bool gradient = false;
            float refAlpha = referenceAlpha / 255.0f;

            // X holds the threshold, Y a tolerance for the equality cases, and Z and W a mirrored
            // pair of signs. Less-type cases give (+1, -1), Greater-type (-1, +1), Never both -1
            // and Always both +1. For Greater with referenceAlpha 128, X = 128/255 + 0.5/255 ≈
            // 0.5039, halfway between 128/255 and 129/255.
            switch (alphaFunction)
            {
                case CompareFunction.Less:
                    vector.X = refAlpha - halfStep;
                    vector.Z = +1;
                    vector.W = -1;
                    break;

                case CompareFunction.LessEqual:
                    vector.X = refAlpha + halfStep;
                    vector.Z = +1;
                    vector.W = -1;
                    break;

                case CompareFunction.GreaterEqual:
                    vector.X = refAlpha - halfStep;
                    vector.Z = -1;
                    vector.W = +1;
                    break;

                case CompareFunction.Greater:
                    vector.X = refAlpha + halfStep;
                    vector.Z = -1;
                    vector.W = +1;
                    break;

                // The equality cases keep the exact threshold, put the half-step tolerance in Y,
                // and switch on the gradient shader variant.
                case CompareFunction.Equal:
                    vector.X = refAlpha;
                    vector.Y = halfStep;
                    vector.Z = +1;
                    vector.W = -1;
                    gradient = true;
                    break;

                case CompareFunction.NotEqual:
                    vector.X = refAlpha;
                    vector.Y = halfStep;
                    vector.Z = -1;
                    vector.W = +1;
                    gradient = true;
                    break;

                case CompareFunction.Never:
                    vector.Z = -1;
                    vector.W = -1;
                    break;

                case CompareFunction.Always:
                // Any unlisted function value falls through to the Always setting.
                default:
                    vector.Z = +1;
                    vector.W = +1;
                    break;
            }

            alphaTestParam.SetValue(vector);

            dirtyFlags &= ~EffectDirtyFlags.AlphaTest;

            // The shader index is marked dirty only when the variant actually changes. The block
            // below runs after this one, so it picks up that change in the same call.
            if(backgroundGradient != gradient)
            {
                backgroundGradient = gradient;
                dirtyFlags |= EffectDirtyFlags.ShaderIndex;
            }
        }

        if ((dirtyFlags & EffectDirtyFlags.ShaderIndex) != 0)
        {
            // Three independent bits: 1 when fog is off, 2 for pixel fog, 4 for the gradient
            // variant, giving 0 to 7. For example, fog off with gradient and no pixel fog gives 5.
            int shaderIndex = 0;

            if (!fogEnabled)
            {
                shaderIndex++;
            }

            if (pixelFogEnabled)
            {
                shaderIndex += 2;
            }

            if (backgroundGradient)
            {
                shaderIndex += 4;
            }

            shaderIndexParam.SetValue(shaderIndex);

            dirtyFlags &= ~EffectDirtyFlags.ShaderIndex;
        }

        // Clip state is not dirty-tracked and is re-sent on every call.
        clipEnabledParam.SetValue(clipEnabled);
        clipOffsetParam.SetValue(clipOffset);
    }

    #endregion
}

/// <summary>
/// Vertex layout for sprite quads: 28 bytes, made of 12 for Position, 8 for TextureCoordinate, 4
/// for Opacity and 4 for Frame, matching element offsets 0, 12, 20 and 24.
/// </summary>
public struct SpriteVertex : IVertexType
{
	public Vector3 Position;
	public Vector2 TextureCoordinate;
	public float Opacity;
	public float Frame;

	public static int SizeInBytes = 28;

	/// <summary>
	/// Opacity is declared as the first Color channel and Frame as a second texture coordinate set,
	/// each a single float. The order and offsets must match the struct fields.
	/// </summary>
	public static VertexElement[] VertexElements = new VertexElement[]
		{
			new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
			new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
			new VertexElement(20, VertexElementFormat.Single, VertexElementUsage.Color, 0),
			new VertexElement(24, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 1)
		};
	public static VertexDeclaration Declaration = new VertexDeclaration (VertexElements);
	VertexDeclaration IVertexType.VertexDeclaration
	{
		get { return Declaration; }
	}
}

#pragma warning restore 1591
