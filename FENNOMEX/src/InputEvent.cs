using System;

/// <summary>
/// Event data passed to a FrameHandler.
/// </summary>
public class InputEvent : EventArgs
{
}
