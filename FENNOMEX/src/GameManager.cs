/*
 * Declares the delegate signatures used for callbacks across the program, several of them over
 * SharpZipLib's scan and directory event types. It also declares the input action and cursor kind
 * enumerations. None of these types carries behaviour of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ICSharpCode.SharpZipLib.Core;

public delegate void ResultHandler(object sender, DirectoryEventArgs e);
public delegate void DataHandler(object sender, ScanEventArgs e);
public delegate void ItemHandler(object sender, ScanEventArgs e);
public delegate void FrameHandler(object sender, InputEvent e);
public delegate void PacketHandler(object sender, ScanFailureEventArgs packet);
public delegate void ValueHandler(object sender, ScanFailureEventArgs packet);
public delegate void ErrorHandler(SceneRequest request, ArchiveEntry entry, string message);
public delegate void StatusHandler(Bullet bullet);
public delegate void MessageHandler(ProgressBase sender, string message);
public delegate void ProgressHandler(GameScreen screen, object data, int value);
public delegate void KeyHandler(Microsoft.Xna.Framework.Input.Keys key, int controllerId, bool isGamePad);
public delegate void ObjectHandler(object sender, object args, int controllerId);
/// <summary>
/// Has the same shape as OnKeyPressed overrides such as the one in LoadingScene, taking an
/// InputAction rather than a raw key.
/// </summary>
public delegate void KeyPressHandler(InputAction key, int controllerId, bool isGamePad);
public delegate void PairHandler(int first, int second);
public delegate void PositionHandler(Microsoft.Xna.Framework.Vector2 pos, int controllerId);

/// <summary>
/// Values start at 1, so a default InputAction of 0 matches no named action.
/// </summary>
public enum InputAction
{
    Up = 1,
    Down = 2,
    Left = 3,
    Right = 4,
    Fire = 5,
    X = 6,
    Y = 7,
    Jump = 8,
    Back = 9,
    Start = 10,
    MouseLeft = 11,
    MouseRight = 12,
    MouseWheel = 13,
    F5 = 14,
    LeftShoulder = 15,
    RightShoulder = 16,
    LeftFire = 17,
    RightFire = 18,
    Build = 19,
    Directions = 20,
    ThumbstickL = 21,
    ThumbstickR = 22,
    Space = 23,
    Z = 24,
    LeftStick = 25,
}

public enum CursorKind
{
    Direction = 0,
    Crosshair = 1,
    Line = 2,
}
