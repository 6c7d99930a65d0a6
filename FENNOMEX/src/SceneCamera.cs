using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// The scene's follow camera: an eye (Position) looking at a target, with a perspective
/// projection fitted to the viewport. InGameScene moves it above the team every frame
/// (SetPosition, LookAt, CalculateCam_View); FlagScene culls and draws with it.
/// </summary>
public class SceneCamera
{
    const float NearPlane = 1f;
    const float FarPlane = 1000f;

    /// <summary>
    /// The eye position. A field, since FlagScene passes it by ref.
    /// </summary>
    public Vector3 Position;

    Vector3 target;
    Vector3 up = Vector3.Up;
    Viewport viewport;
    Matrix view;
    Matrix projection;

    public SceneCamera(GraphicsDevice device, Vector3 eye, Vector3 lookAt)
    {
        recalc_proj_view(device, eye, lookAt, Vector3.Up);
    }

    /// <summary>
    /// Places the camera and rebuilds both matrices.
    /// </summary>
    public void recalc_proj_view(GraphicsDevice device, Vector3 eye, Vector3 lookAt, Vector3 upVector)
    {
        LookAt(device.Viewport, eye, lookAt, upVector);
        CalculateCam_View();
    }

    /// <summary>
    /// Sets eye, target and up and refits the projection to the viewport; the view matrix
    /// follows on CalculateCam_View.
    /// </summary>
    public void LookAt(Viewport port, Vector3 eye, Vector3 lookAt, Vector3 upVector)
    {
        viewport = port;
        Position = eye;
        target = lookAt;
        up = upVector;
        projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, port.AspectRatio, NearPlane, FarPlane);
    }

    public void CalculateCam_View()
    {
        view = Matrix.CreateLookAt(Position, target, up);
    }

    public void SetPosition(Vector3 eye)
    {
        Position = eye;
    }

    public Matrix GetViewMatrix()
    {
        return view;
    }

    public Matrix GetProjectionMatrix()
    {
        return projection;
    }

    /// <summary>
    /// The far plane in screen depth (the viewport's MaxDepth), which the scene passes to
    /// GameUtilities.UnprojectPoint as the far end of its pick ray.
    /// </summary>
    public float GetWorldMatrix()
    {
        return viewport.MaxDepth;
    }

    public BoundingFrustum GetBoundingFrustum()
    {
        return new BoundingFrustum(view * projection);
    }

    // The same values under the names FlagScene and the scene's draw code use.
    public Vector3 Eye() { return Position; }
    public Vector3 GetPosition() { return Position; }
    public Matrix GetView() { return view; }
    public Matrix GetProjection() { return projection; }
}
