#pragma warning disable 1591

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// The models' effect: texture, fog, ambient and diffuse colour, a point light, clipping and
/// distortion, over a model shader from content. Every mesh part of a model carries one (see
/// ApplyToModel(Model, EffectSource)); Model.Draw sets the matrices through IEffectMatrices, and
/// the values reach the shader whenever a pass is applied.
/// </summary>
public class EffectSource : Effect, IEffectFog, IEffectMatrices
{
    Effect sourceEffect;

    Matrix world = Matrix.Identity;
    Matrix view = Matrix.Identity;
    Matrix projection = Matrix.Identity;

    bool fogEnabled;
    float fogStart;
    float fogEnd = 1;
    Vector3 fogColor;

    bool lightingEnabled;
    bool perPixelLighting;
    Vector3 lightPosition;
    float lightRange;

    Vector3 ambientColor;
    Vector3 diffuseColor = Vector3.One;
    float alpha = 1;
    Texture2D texture;
    bool textureEnabled;

    bool clipEnabled;
    bool distortionEnabled;
    float distortionScale;

    /// <summary>
    /// Creates a new EffectSource from the shader it copies.
    /// </summary>
    public EffectSource(Effect cloneSource)
        : base(cloneSource)
    {
        sourceEffect = cloneSource;
    }

    /// <summary>
    /// Puts source on every mesh part of model, so the model draws with it.
    /// </summary>
    public static void ApplyToModel(Model model, EffectSource source)
    {
        foreach (ModelMesh mesh in model.Meshes)
        {
            foreach (ModelMeshPart part in mesh.MeshParts)
            {
                part.Effect = source;
            }
        }
    }

    /// <summary>
    /// Gets the shader this effect was copied from.
    /// </summary>
    public Effect GetSourceEffect()
    {
        return sourceEffect;
    }

    #region IEffectMatrices Members

    public Matrix World
    {
        get { return world; }
        set { world = value; }
    }

    public Matrix View
    {
        get { return view; }
        set { view = value; }
    }

    public Matrix Projection
    {
        get { return projection; }
        set { projection = value; }
    }

    public void SetView(Matrix value)
    {
        view = value;
    }

    #endregion

    #region IEffectFog Members

    public bool FogEnabled
    {
        get { return fogEnabled; }
        set { fogEnabled = value; }
    }

    public float FogStart
    {
        get { return fogStart; }
        set { fogStart = value; }
    }

    public float FogEnd
    {
        get { return fogEnd; }
        set { fogEnd = value; }
    }

    public Vector3 FogColor
    {
        get { return fogColor; }
        set { fogColor = value; }
    }

    #endregion

    #region Settings

    public bool LightingEnabled
    {
        get { return lightingEnabled; }
        set { lightingEnabled = value; }
    }

    public void SetClipEnabled(bool value)
    {
        clipEnabled = value;
    }

    public void SetDistortionEnabled(bool value)
    {
        distortionEnabled = value;
    }

    public void SetDistortionScale(float value)
    {
        distortionScale = value;
    }

    public void SetAmbientColor(Vector3 value)
    {
        ambientColor = value;
    }

    public void SetTextureEnabled(bool value)
    {
        textureEnabled = value;
    }

    public void SetDiffuseColor(Vector3 value)
    {
        diffuseColor = value;
    }

    public void SetPerPixelLighting(bool value)
    {
        perPixelLighting = value;
    }

    /// <summary>
    /// Sets the texture.
    /// </summary>
    public void SetTexture(Texture2D value)
    {
        texture = value;
    }

    /// <summary>
    /// Sets how far the point light reaches.
    /// </summary>
    public void SetLightRange(float value)
    {
        lightRange = value;
    }

    /// <summary>
    /// Sets the point light's position.
    /// </summary>
    public void SetLightPosition(Vector3 value)
    {
        lightPosition = value;
    }

    /// <summary>
    /// Sets the opacity (1 is opaque).
    /// </summary>
    public void SetAlpha(float value)
    {
        alpha = value;
    }

    #endregion

    /// <summary>
    /// Writes the values to the shader before each pass; a parameter the shader does not declare
    /// is left out.
    /// </summary>
    protected override void OnApply()
    {
        EffectParameterCollection parameters = Parameters;
        parameters["World"]?.SetValue(world);
        parameters["View"]?.SetValue(view);
        parameters["Projection"]?.SetValue(projection);
        parameters["FogEnabled"]?.SetValue(fogEnabled);
        parameters["FogStart"]?.SetValue(fogStart);
        parameters["FogEnd"]?.SetValue(fogEnd);
        parameters["FogColor"]?.SetValue(fogColor);
        parameters["LightingEnabled"]?.SetValue(lightingEnabled);
        parameters["PerPixelLighting"]?.SetValue(perPixelLighting);
        parameters["LightPosition"]?.SetValue(lightPosition);
        parameters["LightRange"]?.SetValue(lightRange);
        parameters["AmbientColor"]?.SetValue(ambientColor);
        parameters["DiffuseColor"]?.SetValue(diffuseColor);
        parameters["Alpha"]?.SetValue(alpha);
        parameters["Texture"]?.SetValue(texture);
        parameters["TextureEnabled"]?.SetValue(textureEnabled);
        parameters["ClipEnabled"]?.SetValue(clipEnabled);
        parameters["DistortionEnabled"]?.SetValue(distortionEnabled);
        parameters["DistortionScale"]?.SetValue(distortionScale);
    }
}
