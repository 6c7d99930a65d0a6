/*
 * Keeps a static snapshot of keyboard, mouse and four gamepads and turns the difference between
 * successive snapshots into callbacks. PollInput is the only method that refreshes the snapshots,
 * so the game must call it once per update. It reads the devices into the Current fields and
 * compares them with the Previous fields, raising press and release handlers on each edge. It then
 * shifts Current into Previous, keeping one extra pad snapshot in Older. Handlers are subscribed
 * through the Add and Remove pairs, and the Is and Was queries read the same shared snapshots
 * directly.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using PlayerIndex = Microsoft.Xna.Framework.PlayerIndex;

/// <summary>
/// Keyboard, mouse and gamepad input handling.
/// </summary>
public static class InputManager {
    /// <summary>
    /// Four colours, the same count as the pad slots; nothing in this class reads the array.
    /// </summary>
    public static Color[] PlayerColors = new Color[] { Color.Green, Color.Blue, Color.Yellow, Color.Red };
    /// <summary>
    /// Every value of the Keys enum, captured once; PollInput walks it on each call to raise
    /// keyPressed for any newly pressed key.
    /// </summary>
    public static Array AllKeys = Enum.GetValues(typeof(Keys));
    /// <summary>
    /// Keyboard state from the previous PollInput call; an edge is detected by comparing it with
    /// CurrentKeyboard.
    /// </summary>
    public static KeyboardState PreviousKeyboard;
    public static KeyboardState CurrentKeyboard;
    /// <summary>
    /// Pad states from the previous poll, indexed 0 to 3 for PlayerIndex One to Four; PollInput
    /// overwrites them with CurrentGamePads at the end of each call.
    /// </summary>
    public static GamePadState[] PreviousGamePads = new GamePadState[4];
    /// <summary>
    /// Pad states from two polls back, filled from PreviousGamePads just before PreviousGamePads is
    /// overwritten.
    /// </summary>
    public static GamePadState[] OlderGamePads = new GamePadState[4];
    /// <summary>
    /// Filled at the start of each PollInput call; the Is queries read these, so between calls they
    /// show the latest poll.
    /// </summary>
    public static GamePadState[] CurrentGamePads = new GamePadState[4];
    /// <summary>
    /// Raised after buttonReleasedAny for the same release; each subscriber list becomes null again
    /// once every handler has been removed, which is why every call site null-checks it.
    /// </summary>
    private static KeyPressHandler buttonReleased = null;
    private static KeyPressHandler buttonPressed = null;
    /// <summary>
    /// Raised for the same release edges as buttonReleased and always just before it, so these
    /// subscribers see a release first.
    /// </summary>
    private static KeyPressHandler buttonReleasedAny = null;
    /// <summary>
    /// Invoked with InputAction.MouseWheel and the absolute scroll wheel value in the int slot, not
    /// a player index.
    /// </summary>
    private static KeyPressHandler mouseWheelUp = null;
    private static KeyPressHandler mouseWheelDown = null;
    /// <summary>
    /// Receives each newly pressed key with 0 and false, on top of any action event the same key
    /// raised.
    /// </summary>
    private static KeyHandler keyPressed = null;
    /// <summary>
    /// Receives the raw stick vector and the pad index whenever either axis changed since the
    /// previous poll.
    /// </summary>
    private static PositionHandler thumbRightMoved = null;
    private static PositionHandler thumbLeftMoved = null;
    public static MouseState PreviousMouse;
    public static MouseState CurrentMouse;
    /// <summary>
    /// Receives the new mouse X and Y whenever the cursor position changed between polls.
    /// </summary>
    private static PairHandler mouseMoved = null;
    /// <summary>
    /// Copy of the last polled cursor position as floats, updated at the very end of PollInput.
    /// </summary>
    public static Vector2 MousePosition = Vector2.Zero;

    /// <summary>
    /// Runs before the first use of the class and seeds only the Previous snapshots from live
    /// devices. Current and Older stay at their default values until Initialize or PollInput fills
    /// them.
    /// </summary>
    static InputManager() {
        PreviousMouse = Mouse.GetState();
        PreviousKeyboard = Keyboard.GetState();
        PreviousGamePads[0] = GamePad.GetState(PlayerIndex.One);
        PreviousGamePads[1] = GamePad.GetState(PlayerIndex.Two);
        PreviousGamePads[2] = GamePad.GetState(PlayerIndex.Three);
        PreviousGamePads[3] = GamePad.GetState(PlayerIndex.Four);
    }


    /// <summary>
    /// Subscribes without a lock. It reads the list, builds a combined copy, and publishes the copy
    /// only if the field still holds the list it read. If another thread changed the field in
    /// between, CompareExchange returns that newer list and the loop retries with it. Combining
    /// onto null yields just the handler, and adding the same handler twice makes it run twice per
    /// event.
    /// </summary>
    public static void AddButtonReleased(KeyPressHandler handler) {
        KeyPressHandler original;
        KeyPressHandler current = buttonReleased;
        // The loop ends when CompareExchange returns the value that was read, meaning the exchange
        // took place.
        do {
            original = current;
            // Delegate.Combine builds a new list instead of changing the old one, so a PollInput
            // already invoking the old list is not disturbed.
            current = System.Threading.Interlocked.CompareExchange(ref buttonReleased, (KeyPressHandler)Delegate.Combine(original, handler), original);
        } while (current != original);
    }

    /// <summary>
    /// Same retry pattern as AddButtonReleased. Delegate.Remove drops the last occurrence of the
    /// handler, returns the list unchanged if the handler is absent, and returns null when the last
    /// handler goes.
    /// </summary>
    public static void RemoveButtonReleased(KeyPressHandler handler) {
        KeyPressHandler original;
        KeyPressHandler current = buttonReleased;
        do {
            original = current;
            // A null result is stored as is; PollInput's null checks then skip the event entirely.
            current = System.Threading.Interlocked.CompareExchange(ref buttonReleased, (KeyPressHandler)Delegate.Remove(original, handler), original);
        } while (current != original);
    }

    /// <summary>
    /// Same lock-free subscribe pattern, for press edges from pads, mouse buttons and mapped keys.
    /// </summary>
    public static void AddButtonPressed(KeyPressHandler handler) {
        KeyPressHandler original;
        KeyPressHandler current = buttonPressed;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref buttonPressed, (KeyPressHandler)Delegate.Combine(original, handler), original);
        } while (current != original);
    }

    /// <summary>
    /// Same lock-free unsubscribe pattern for the press handlers.
    /// </summary>
    public static void RemoveButtonPressed(KeyPressHandler handler) {
        KeyPressHandler original;
        KeyPressHandler current = buttonPressed;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref buttonPressed, (KeyPressHandler)Delegate.Remove(original, handler), original);
        } while (current != original);
    }

    /// <summary>
    /// Same pattern for the release list that runs ahead of buttonReleased on every release edge.
    /// </summary>
    public static void AddButtonReleasedAny(KeyPressHandler handler) {
        KeyPressHandler original;
        KeyPressHandler current = buttonReleasedAny;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref buttonReleasedAny, (KeyPressHandler)Delegate.Combine(original, handler), original);
        } while (current != original);
    }

    public static void RemoveButtonReleasedAny(KeyPressHandler handler) {
        KeyPressHandler original;
        KeyPressHandler current = buttonReleasedAny;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref buttonReleasedAny, (KeyPressHandler)Delegate.Remove(original, handler), original);
        } while (current != original);
    }

    /// <summary>
    /// Same pattern; these handlers run when the wheel value falls between two polls.
    /// </summary>
    public static void AddMouseWheelUp(KeyPressHandler handler) {
        KeyPressHandler original;
        KeyPressHandler current = mouseWheelUp;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref mouseWheelUp, (KeyPressHandler)Delegate.Combine(original, handler), original);
        } while (current != original);
    }

    public static void RemoveMouseWheelUp(KeyPressHandler handler) {
        KeyPressHandler original;
        KeyPressHandler current = mouseWheelUp;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref mouseWheelUp, (KeyPressHandler)Delegate.Remove(original, handler), original);
        } while (current != original);
    }

    /// <summary>
    /// Same pattern; these handlers run when the wheel value rises between two polls.
    /// </summary>
    public static void AddMouseWheelDown(KeyPressHandler handler) {
        KeyPressHandler original;
        KeyPressHandler current = mouseWheelDown;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref mouseWheelDown, (KeyPressHandler)Delegate.Combine(original, handler), original);
        } while (current != original);
    }

    public static void RemoveMouseWheelDown(KeyPressHandler handler) {
        KeyPressHandler original;
        KeyPressHandler current = mouseWheelDown;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref mouseWheelDown, (KeyPressHandler)Delegate.Remove(original, handler), original);
        } while (current != original);
    }

    /// <summary>
    /// Same pattern for the per-key handler list fed by the AllKeys loop.
    /// </summary>
    public static void AddKeyPressed(KeyHandler handler) {
        KeyHandler original;
        KeyHandler current = keyPressed;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref keyPressed, (KeyHandler)Delegate.Combine(original, handler), original);
        } while (current != original);
    }

    public static void RemoveKeyPressed(KeyHandler handler) {
        KeyHandler original;
        KeyHandler current = keyPressed;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref keyPressed, (KeyHandler)Delegate.Remove(original, handler), original);
        } while (current != original);
    }

    /// <summary>
    /// Same pattern for right-stick motion, which is reported for every pad whose stick vector
    /// changed.
    /// </summary>
    public static void AddThumbRightMoved(PositionHandler handler) {
        PositionHandler original;
        PositionHandler current = thumbRightMoved;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref thumbRightMoved, (PositionHandler)Delegate.Combine(original, handler), original);
        } while (current != original);
    }

    public static void RemoveThumbRightMoved(PositionHandler handler) {
        PositionHandler original;
        PositionHandler current = thumbRightMoved;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref thumbRightMoved, (PositionHandler)Delegate.Remove(original, handler), original);
        } while (current != original);
    }

    public static void AddThumbLeftMoved(PositionHandler handler) {
        PositionHandler original;
        PositionHandler current = thumbLeftMoved;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref thumbLeftMoved, (PositionHandler)Delegate.Combine(original, handler), original);
        } while (current != original);
    }

    public static void RemoveThumbLeftMoved(PositionHandler handler) {
        PositionHandler original;
        PositionHandler current = thumbLeftMoved;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref thumbLeftMoved, (PositionHandler)Delegate.Remove(original, handler), original);
        } while (current != original);
    }

    /// <summary>
    /// Same pattern for cursor motion handlers.
    /// </summary>
    public static void AddMouseMoved(PairHandler handler) {
        PairHandler original;
        PairHandler current = mouseMoved;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref mouseMoved, (PairHandler)Delegate.Combine(original, handler), original);
        } while (current != original);
    }

    /// <summary>
    /// Same unsubscribe pattern; removing a handler that was never added leaves the list as it was.
    /// </summary>
    public static void RemoveMouseMoved(PairHandler handler) {
        PairHandler original;
        PairHandler current = mouseMoved;
        do {
            original = current;
            current = System.Threading.Interlocked.CompareExchange(ref mouseMoved, (PairHandler)Delegate.Remove(original, handler), original);
        } while (current != original);
    }

    /// <summary>
    /// Any non-zero axis counts as active here, with no dead zone. Once PollInput has returned,
    /// OlderGamePads holds the poll before the latest one, so this looks one poll further back than
    /// WasLeftStickActive.
    /// </summary>
    public static bool WasLeftStickActiveTwoFramesAgo(int player) {
        if (Math.Abs(OlderGamePads[player].ThumbSticks.Left.X) > 0 || Math.Abs(OlderGamePads[player].ThumbSticks.Left.Y) > 0) { return true; }
        return false;
    }

    /// <summary>
    /// Reads PreviousGamePads. Inside a handler raised by PollInput this is the poll before the
    /// current one; after PollInput returns it equals the current poll, because the shift has
    /// already happened. The player index must be 0 to 3, or the array access throws.
    /// </summary>
    public static bool WasLeftStickActive(int player) {
        if (Math.Abs(PreviousGamePads[player].ThumbSticks.Left.X) > 0 || Math.Abs(PreviousGamePads[player].ThumbSticks.Left.Y) > 0) { return true; }
        return false;
    }

    /// <summary>
    /// Uses a 0.2 dead zone on each axis separately. For example, X = 0.15 and Y = 0 gives false,
    /// while X = -0.25 gives true.
    /// </summary>
    public static bool IsLeftStickDeflected(int player) {
        if (Math.Abs(CurrentGamePads[player].ThumbSticks.Left.X) > .2f || Math.Abs(CurrentGamePads[player].ThumbSticks.Left.Y) > .2f) { return true; }
        return false;
    }

    /// <summary>
    /// Unlike the left-stick check, any non-zero value counts here, so even slight drift reports
    /// true.
    /// </summary>
    public static bool IsRightStickDeflected(int player) {
        if (Math.Abs(CurrentGamePads[player].ThumbSticks.Right.X) > 0 || Math.Abs(CurrentGamePads[player].ThumbSticks.Right.Y) > 0) { return true; }
        return false;
    }

    /// <summary>
    /// Held-state query on the latest poll, not an edge; it stays true for every frame the button
    /// is down.
    /// </summary>
    public static bool IsDPadUp(int player) {
        return CurrentGamePads[player].DPad.Up == ButtonState.Pressed;
    }

    public static bool IsDPadDown(int player) {
        return CurrentGamePads[player].DPad.Down == ButtonState.Pressed;
    }

    public static bool IsDPadLeft(int player) {
        return CurrentGamePads[player].DPad.Left == ButtonState.Pressed;
    }

    public static bool IsDPadRight(int player) {
        return CurrentGamePads[player].DPad.Right == ButtonState.Pressed;
    }

    /// <summary>
    /// Held-state shoulder queries read CurrentGamePads, so they are only as fresh as the last
    /// PollInput call.
    /// </summary>
    public static bool IsLeftShoulderPressed(int player) {
        return CurrentGamePads[player].Buttons.LeftShoulder == ButtonState.Pressed;
    }

    public static bool IsRightShoulderPressed(int player) {
        return CurrentGamePads[player].Buttons.RightShoulder == ButtonState.Pressed;
    }

    /// <summary>
    /// True while either the Up arrow or pad 0's DPad Up is held. W is not checked here, although
    /// PollInput maps W to Up events. The right, left and down variants follow the same pattern.
    /// </summary>
    public static bool IsUpPressed() {
        if (CurrentKeyboard[Keys.Up] != KeyState.Down && CurrentGamePads[0].DPad.Up != ButtonState.Pressed) { return false; }
        return true;
    }

    public static bool IsDownPressed() {
        if (CurrentKeyboard[Keys.Down] != KeyState.Down && CurrentGamePads[0].DPad.Down != ButtonState.Pressed) { return false; }
        return true;
    }

    public static bool IsLeftPressed() {
        if (CurrentKeyboard[Keys.Left] != KeyState.Down && CurrentGamePads[0].DPad.Left != ButtonState.Pressed) { return false; }
        return true;
    }

    public static bool IsRightPressed() {
        if (CurrentKeyboard[Keys.Right] != KeyState.Down && CurrentGamePads[0].DPad.Right != ButtonState.Pressed) { return false; }
        return true;
    }

    /// <summary>
    /// The key pairs in these queries match PollInput's mapping: Right Control with A, Left Control
    /// with B, digit 1 with X, and digit 2 with Y. They only read pad 0.
    /// </summary>
    public static bool IsAPressed() {
        if (CurrentKeyboard[Keys.RightControl] != KeyState.Down && CurrentGamePads[0].Buttons.A != ButtonState.Pressed) { return false; }
        return true;
    }

    public static bool IsBPressed() {
        if (CurrentKeyboard[Keys.LeftControl] != KeyState.Down && CurrentGamePads[0].Buttons.B != ButtonState.Pressed) { return false; }
        return true;
    }

    /// <summary>
    /// D1 and D2 are the top-row digit keys, not the numeric keypad.
    /// </summary>
    public static bool IsXPressed() {
        if (CurrentKeyboard[Keys.D1] != KeyState.Down && CurrentGamePads[0].Buttons.X != ButtonState.Pressed) { return false; }
        return true;
    }

    public static bool IsYPressed() {
        if (CurrentKeyboard[Keys.D2] != KeyState.Down && CurrentGamePads[0].Buttons.Y != ButtonState.Pressed) { return false; }
        return true;
    }

    // The keys gathering function.
    public static void PollInput(object window) {
        // All devices are read first and every comparison below uses these values, so handlers
        // within one call see one consistent snapshot.
        CurrentKeyboard = Keyboard.GetState();
        CurrentGamePads[0] = GamePad.GetState(PlayerIndex.One);
        CurrentGamePads[1] = GamePad.GetState(PlayerIndex.Two);
        CurrentGamePads[2] = GamePad.GetState(PlayerIndex.Three);
        CurrentGamePads[3] = GamePad.GetState(PlayerIndex.Four);
        
        // Pad events pass the pad index and true as the last argument; keyboard and mouse events
        // below pass 0 and false.
        for (int i = 0; i < 4; i++) {
            // A press fires only on the poll where the button goes from Released to Pressed, so
            // holding a button raises one event. A pad with no press edges raises nothing.
            if (CurrentGamePads[i].DPad.Up == ButtonState.Pressed && PreviousGamePads[i].DPad.Up == ButtonState.Released) { if (buttonPressed != null) buttonPressed(InputAction.Up, i, true); }
            if (CurrentGamePads[i].DPad.Down == ButtonState.Pressed && PreviousGamePads[i].DPad.Down == ButtonState.Released) { if (buttonPressed != null) buttonPressed(InputAction.Down, i, true); }
            if (CurrentGamePads[i].DPad.Left == ButtonState.Pressed && PreviousGamePads[i].DPad.Left == ButtonState.Released) { if (buttonPressed != null) buttonPressed(InputAction.Left, i, true); }
            if (CurrentGamePads[i].DPad.Right == ButtonState.Pressed && PreviousGamePads[i].DPad.Right == ButtonState.Released) { if (buttonPressed != null) buttonPressed(InputAction.Right, i, true); }
            if (CurrentGamePads[i].Buttons.A == ButtonState.Pressed && PreviousGamePads[i].Buttons.A == ButtonState.Released) { if (buttonPressed != null) buttonPressed(InputAction.Fire, i, true); }
            if (CurrentGamePads[i].Buttons.X == ButtonState.Pressed && PreviousGamePads[i].Buttons.X == ButtonState.Released) { if (buttonPressed != null) buttonPressed(InputAction.X, i, true); }
            if (CurrentGamePads[i].Buttons.Y == ButtonState.Pressed && PreviousGamePads[i].Buttons.Y == ButtonState.Released) { if (buttonPressed != null) buttonPressed(InputAction.Y, i, true); }
            if (CurrentGamePads[i].Buttons.B == ButtonState.Pressed && PreviousGamePads[i].Buttons.B == ButtonState.Released) { if (buttonPressed != null) buttonPressed(InputAction.Jump, i, true); }
            if (CurrentGamePads[i].Buttons.LeftStick == ButtonState.Pressed && PreviousGamePads[i].Buttons.LeftStick == ButtonState.Released) { if (buttonPressed != null) buttonPressed(InputAction.LeftStick, i, true); }
            if (CurrentGamePads[i].Buttons.Back == ButtonState.Pressed && PreviousGamePads[i].Buttons.Back == ButtonState.Released) { if (buttonPressed != null) buttonPressed(InputAction.Back, i, true); }
            if (CurrentGamePads[i].Buttons.Start == ButtonState.Pressed && PreviousGamePads[i].Buttons.Start == ButtonState.Released) { if (buttonPressed != null) buttonPressed(InputAction.Start, i, true); }
            if (CurrentGamePads[i].Buttons.LeftShoulder == ButtonState.Pressed && PreviousGamePads[i].Buttons.LeftShoulder == ButtonState.Released) { if (buttonPressed != null) buttonPressed(InputAction.LeftShoulder, i, true); }
            if (CurrentGamePads[i].Buttons.RightShoulder == ButtonState.Pressed && PreviousGamePads[i].Buttons.RightShoulder == ButtonState.Released) { if (buttonPressed != null) buttonPressed(InputAction.RightShoulder, i, true); }
            // Triggers are analog, so 0.1 acts as the press threshold. For example, going from
            // 0.05 to 0.3 is a press, and going from 0.3 back to exactly 0.1 is a release, because
            // the release test is at or below 0.1.
            if (CurrentGamePads[i].Triggers.Left > 0.1f && PreviousGamePads[i].Triggers.Left <= 0.1f) { if (buttonPressed != null) buttonPressed(InputAction.LeftFire, i, true); }
            if (CurrentGamePads[i].Triggers.Right > 0.1f && PreviousGamePads[i].Triggers.Right <= 0.1f) { if (buttonPressed != null) buttonPressed(InputAction.RightFire, i, true); }
            // Each release edge calls buttonReleasedAny and then buttonReleased with the same
            // arguments.
            if (CurrentGamePads[i].DPad.Up == ButtonState.Released && PreviousGamePads[i].DPad.Up == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Up, i, true); if (buttonReleased != null) buttonReleased(InputAction.Up, i, true); }
            if (CurrentGamePads[i].DPad.Down == ButtonState.Released && PreviousGamePads[i].DPad.Down == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Down, i, true); if (buttonReleased != null) buttonReleased(InputAction.Down, i, true); }
            if (CurrentGamePads[i].DPad.Left == ButtonState.Released && PreviousGamePads[i].DPad.Left == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Left, i, true); if (buttonReleased != null) buttonReleased(InputAction.Left, i, true); }
            if (CurrentGamePads[i].DPad.Right == ButtonState.Released && PreviousGamePads[i].DPad.Right == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Right, i, true); if (buttonReleased != null) buttonReleased(InputAction.Right, i, true); }
            if (CurrentGamePads[i].Buttons.A == ButtonState.Released && PreviousGamePads[i].Buttons.A == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Fire, i, true); if (buttonReleased != null) buttonReleased(InputAction.Fire, i, true); }
            if (CurrentGamePads[i].Buttons.B == ButtonState.Released && PreviousGamePads[i].Buttons.B == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Jump, i, true); if (buttonReleased != null) buttonReleased(InputAction.Jump, i, true); }
            if (CurrentGamePads[i].Buttons.LeftStick == ButtonState.Released && PreviousGamePads[i].Buttons.LeftStick == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.LeftStick, i, true); if (buttonReleased != null) buttonReleased(InputAction.LeftStick, i, true); }
            if (CurrentGamePads[i].Buttons.X == ButtonState.Released && PreviousGamePads[i].Buttons.X == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.X, i, true); if (buttonReleased != null) buttonReleased(InputAction.X, i, true); }
            if (CurrentGamePads[i].Buttons.Y == ButtonState.Released && PreviousGamePads[i].Buttons.Y == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Y, i, true); if (buttonReleased != null) buttonReleased(InputAction.Y, i, true); }
            if (CurrentGamePads[i].Buttons.Start == ButtonState.Released && PreviousGamePads[i].Buttons.Start == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Start, i, true); if (buttonReleased != null) buttonReleased(InputAction.Start, i, true); }
            if (CurrentGamePads[i].Buttons.Back == ButtonState.Released && PreviousGamePads[i].Buttons.Back == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Back, i, true); if (buttonReleased != null) buttonReleased(InputAction.Back, i, true); }
            // Compared exactly, with no dead zone, so any tiny change in a stick's value raises
            // the handler with the current vector.
            if (CurrentGamePads[i].ThumbSticks.Right.X != PreviousGamePads[i].ThumbSticks.Right.X || CurrentGamePads[i].ThumbSticks.Right.Y != PreviousGamePads[i].ThumbSticks.Right.Y) { if (thumbRightMoved != null) thumbRightMoved(CurrentGamePads[i].ThumbSticks.Right, i); }
            if (CurrentGamePads[i].ThumbSticks.Left.X != PreviousGamePads[i].ThumbSticks.Left.X || CurrentGamePads[i].ThumbSticks.Left.Y != PreviousGamePads[i].ThumbSticks.Left.Y) { if (thumbLeftMoved != null) thumbLeftMoved(CurrentGamePads[i].ThumbSticks.Left, i); }
            if (CurrentGamePads[i].Buttons.LeftShoulder == ButtonState.Released && PreviousGamePads[i].Buttons.LeftShoulder == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.LeftShoulder, i, true); if (buttonReleased != null) buttonReleased(InputAction.LeftShoulder, i, true); }
            if (CurrentGamePads[i].Buttons.RightShoulder == ButtonState.Released && PreviousGamePads[i].Buttons.RightShoulder == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.RightShoulder, i, true); if (buttonReleased != null) buttonReleased(InputAction.RightShoulder, i, true); }
            if (CurrentGamePads[i].Triggers.Left <= 0.1f && PreviousGamePads[i].Triggers.Left > 0.1f) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.LeftFire, i, true); if (buttonReleased != null) buttonReleased(InputAction.LeftFire, i, true); }
            if (CurrentGamePads[i].Triggers.Right <= 0.1f && PreviousGamePads[i].Triggers.Right > 0.1f) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.RightFire, i, true); if (buttonReleased != null) buttonReleased(InputAction.RightFire, i, true); }
        }

        // Mouse presses are checked only when a window object is passed. Mouse releases, wheel and
        // movement are checked later for every call and compare whatever CurrentMouse holds.
        if (window != null) {
            // The argument must be a Game; any other non-null object makes this cast throw
            // InvalidCastException.
            Game game = (Game)window;
            Mouse.GetState();
            // The mouse state is only refreshed while the game window has focus. Otherwise
            // CurrentMouse keeps its last value, so every mouse edge, wheel and move check below
            // compares equal states and raises nothing.
            if (game.IsActive) { CurrentMouse = Mouse.GetState(); }
            // Mouse presses report player 0 and false, like keyboard input.
            if (CurrentMouse.LeftButton == ButtonState.Pressed && PreviousMouse.LeftButton == ButtonState.Released && buttonPressed != null) { buttonPressed(InputAction.MouseLeft, 0, false); }
            if (CurrentMouse.RightButton == ButtonState.Pressed && PreviousMouse.RightButton == ButtonState.Released && buttonPressed != null) { buttonPressed(InputAction.MouseRight, 0, false); }
        }

        // Keyboard action edges compare against PreviousKeyboard, which is updated once after all
        // of them. Every check in this call therefore sees the same previous state.
        if (CurrentKeyboard.IsKeyDown(Keys.B) && PreviousKeyboard.IsKeyUp(Keys.B) && buttonPressed != null) { buttonPressed(InputAction.Build, 0, false); }
        if (CurrentKeyboard.IsKeyDown(Keys.Z) && PreviousKeyboard.IsKeyUp(Keys.Z) && buttonPressed != null) { buttonPressed(InputAction.Z, 0, false); }
        if (CurrentKeyboard.IsKeyDown(Keys.F5) && PreviousKeyboard.IsKeyUp(Keys.F5) && buttonPressed != null) { buttonPressed(InputAction.F5, 0, false); }
        if (CurrentKeyboard.IsKeyDown(Keys.Space) && PreviousKeyboard.IsKeyUp(Keys.Space) && buttonPressed != null) { buttonPressed(InputAction.Space, 0, false); }

        // With && binding tighter than ||, the event fires if either the arrow or its WASD key
        // went down this poll. Pressing Up and W together raises one event, while pressing W while
        // Up is already held raises a second one.
        if (CurrentKeyboard.IsKeyDown(Keys.Up) && PreviousKeyboard.IsKeyUp(Keys.Up) || CurrentKeyboard.IsKeyDown(Keys.W) && PreviousKeyboard.IsKeyUp(Keys.W)) { if (buttonPressed != null) buttonPressed(InputAction.Up, 0, false); }
        if (CurrentKeyboard.IsKeyDown(Keys.Down) && PreviousKeyboard.IsKeyUp(Keys.Down) || CurrentKeyboard.IsKeyDown(Keys.S) && PreviousKeyboard.IsKeyUp(Keys.S)) { if (buttonPressed != null) buttonPressed(InputAction.Down, 0, false); }
        if (CurrentKeyboard.IsKeyDown(Keys.Left) && PreviousKeyboard.IsKeyUp(Keys.Left) || CurrentKeyboard.IsKeyDown(Keys.A) && PreviousKeyboard.IsKeyUp(Keys.A)) { if (buttonPressed != null) buttonPressed(InputAction.Left, 0, false); }
        if (CurrentKeyboard.IsKeyDown(Keys.Right) && PreviousKeyboard.IsKeyUp(Keys.Right) || CurrentKeyboard.IsKeyDown(Keys.D) && PreviousKeyboard.IsKeyUp(Keys.D)) { if (buttonPressed != null) buttonPressed(InputAction.Right, 0, false); }
        
        // These mappings mirror the pad buttons: Right Control fires as Fire (A), Left Control as
        // Jump (B), and Escape as Back.
        if (CurrentKeyboard.IsKeyDown(Keys.RightControl) && PreviousKeyboard.IsKeyUp(Keys.RightControl) && buttonPressed != null) { buttonPressed(InputAction.Fire, 0, false); }
        if (CurrentKeyboard.IsKeyDown(Keys.D1) && PreviousKeyboard.IsKeyUp(Keys.D1) && buttonPressed != null) { buttonPressed(InputAction.X, 0, false); }
        if (CurrentKeyboard.IsKeyDown(Keys.D2) && PreviousKeyboard.IsKeyUp(Keys.D2) && buttonPressed != null) { buttonPressed(InputAction.Y, 0, false); }
        if (CurrentKeyboard.IsKeyDown(Keys.LeftControl) && PreviousKeyboard.IsKeyUp(Keys.LeftControl) && buttonPressed != null) { buttonPressed(InputAction.Jump, 0, false); }
        if (CurrentKeyboard.IsKeyDown(Keys.Escape) && PreviousKeyboard.IsKeyUp(Keys.Escape) && buttonPressed != null) { buttonPressed(InputAction.Back, 0, false); }
        // Either Enter or F1 going down raises Start.
        if (CurrentKeyboard.IsKeyDown(Keys.Enter) && PreviousKeyboard.IsKeyUp(Keys.Enter) || CurrentKeyboard.IsKeyDown(Keys.F1) && PreviousKeyboard.IsKeyUp(Keys.F1)) { if (buttonPressed != null) buttonPressed(InputAction.Start, 0, false); }

        // Key releases follow the same two-list order as pad releases: buttonReleasedAny first,
        // then buttonReleased.
        if (CurrentKeyboard.IsKeyUp(Keys.B) && PreviousKeyboard.IsKeyDown(Keys.B)) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Build, 0, false); if (buttonReleased != null) buttonReleased(InputAction.Build, 0, false); }
        if (CurrentKeyboard.IsKeyUp(Keys.Z) && PreviousKeyboard.IsKeyDown(Keys.Z)) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Z, 0, false); if (buttonReleased != null) buttonReleased(InputAction.Z, 0, false); }
        if (CurrentKeyboard.IsKeyUp(Keys.F5) && PreviousKeyboard.IsKeyDown(Keys.F5)) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.F5, 0, false); if (buttonReleased != null) buttonReleased(InputAction.F5, 0, false); }
        if (CurrentKeyboard.IsKeyUp(Keys.Space) && PreviousKeyboard.IsKeyDown(Keys.Space)) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Space, 0, false); if (buttonReleased != null) buttonReleased(InputAction.Space, 0, false); }

        // A release fires if either paired key was released this poll. Releasing only W while Up
        // is still held still raises Up released.
        if (CurrentKeyboard.IsKeyUp(Keys.Up) && PreviousKeyboard.IsKeyDown(Keys.Up) || CurrentKeyboard.IsKeyUp(Keys.W) && PreviousKeyboard.IsKeyDown(Keys.W)) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Up, 0, false); if (buttonReleased != null) buttonReleased(InputAction.Up, 0, false); }
        if (CurrentKeyboard.IsKeyUp(Keys.Down) && PreviousKeyboard.IsKeyDown(Keys.Down) || CurrentKeyboard.IsKeyUp(Keys.S) && PreviousKeyboard.IsKeyDown(Keys.S)) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Down, 0, false); if (buttonReleased != null) buttonReleased(InputAction.Down, 0, false); }
        if (CurrentKeyboard.IsKeyUp(Keys.Left) && PreviousKeyboard.IsKeyDown(Keys.Left) || CurrentKeyboard.IsKeyUp(Keys.A) && PreviousKeyboard.IsKeyDown(Keys.A)) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Left, 0, false); if (buttonReleased != null) buttonReleased(InputAction.Left, 0, false); }
        if (CurrentKeyboard.IsKeyUp(Keys.Right) && PreviousKeyboard.IsKeyDown(Keys.Right) || CurrentKeyboard.IsKeyUp(Keys.D) && PreviousKeyboard.IsKeyDown(Keys.D)) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Right, 0, false); if (buttonReleased != null) buttonReleased(InputAction.Right, 0, false); }
        if (CurrentKeyboard.IsKeyUp(Keys.RightControl) && PreviousKeyboard.IsKeyDown(Keys.RightControl)) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Fire, 0, false); if (buttonReleased != null) buttonReleased(InputAction.Fire, 0, false); }
        if (CurrentKeyboard.IsKeyUp(Keys.D1) && PreviousKeyboard.IsKeyDown(Keys.D1)) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.X, 0, false); if (buttonReleased != null) buttonReleased(InputAction.X, 0, false); }
        if (CurrentKeyboard.IsKeyUp(Keys.D2) && PreviousKeyboard.IsKeyDown(Keys.D2)) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Y, 0, false); if (buttonReleased != null) buttonReleased(InputAction.Y, 0, false); }
        if (CurrentKeyboard.IsKeyUp(Keys.LeftControl) && PreviousKeyboard.IsKeyDown(Keys.LeftControl)) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Jump, 0, false); if (buttonReleased != null) buttonReleased(InputAction.Jump, 0, false); }
        if (CurrentKeyboard.IsKeyUp(Keys.Escape) && PreviousKeyboard.IsKeyDown(Keys.Escape)) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Back, 0, false); if (buttonReleased != null) buttonReleased(InputAction.Back, 0, false); }
        if (CurrentKeyboard.IsKeyUp(Keys.Enter) && PreviousKeyboard.IsKeyDown(Keys.Enter) || CurrentKeyboard.IsKeyUp(Keys.F1) && PreviousKeyboard.IsKeyDown(Keys.F1)) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.Start, 0, false); if (buttonReleased != null) buttonReleased(InputAction.Start, 0, false); }


        // Runs after the action events, so a key like Space raises both its action and a
        // keyPressed call in the same poll.
        foreach (Keys key in AllKeys) { if (CurrentKeyboard.IsKeyDown(key) && PreviousKeyboard.IsKeyUp(key) && keyPressed != null) { keyPressed(key, 0, false); } }

        // Right and left mouse releases are checked whether or not a window was passed.
        if (CurrentMouse.RightButton == ButtonState.Released && PreviousMouse.RightButton == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.MouseRight, 0, false); if (buttonReleased != null) buttonReleased(InputAction.MouseRight, 0, false); }
        if (CurrentMouse.LeftButton == ButtonState.Released && PreviousMouse.LeftButton == ButtonState.Pressed) { if (buttonReleasedAny != null) buttonReleasedAny(InputAction.MouseLeft, 0, false); if (buttonReleased != null) buttonReleased(InputAction.MouseLeft, 0, false); }
        
        // A falling wheel value goes to mouseWheelUp and a rising one to mouseWheelDown. For
        // example, 120 to 0 calls mouseWheelUp with 0, and 0 to 120 calls mouseWheelDown with 120.
        if (CurrentMouse.ScrollWheelValue < PreviousMouse.ScrollWheelValue) { 
            if (mouseWheelUp != null) mouseWheelUp(InputAction.MouseWheel, CurrentMouse.ScrollWheelValue, false); 
        } else {
            if (CurrentMouse.ScrollWheelValue > PreviousMouse.ScrollWheelValue) { if (mouseWheelDown != null) mouseWheelDown(InputAction.MouseWheel, CurrentMouse.ScrollWheelValue, false); }
        }
        
        // The shift happens after all edge checks. Moving it earlier would make Current equal
        // Previous and suppress every keyboard and pad event.
        PreviousKeyboard = CurrentKeyboard;
        // Older must be copied before Previous is overwritten; reversing these blocks would leave
        // all three arrays equal to the current poll.
        OlderGamePads[0] = PreviousGamePads[0];
        OlderGamePads[1] = PreviousGamePads[1];
        OlderGamePads[2] = PreviousGamePads[2];
        OlderGamePads[3] = PreviousGamePads[3];
        // From here until the next poll, PreviousGamePads equals CurrentGamePads.
        PreviousGamePads[0] = CurrentGamePads[0];
        PreviousGamePads[1] = CurrentGamePads[1];
        PreviousGamePads[2] = CurrentGamePads[2];
        PreviousGamePads[3] = CurrentGamePads[3];
        
        // Runs before PreviousMouse is replaced, so it still compares this poll's cursor with the
        // last one.
        if (CurrentMouse.X != PreviousMouse.X || CurrentMouse.Y != PreviousMouse.Y) { if (mouseMoved != null) mouseMoved(CurrentMouse.X, CurrentMouse.Y); }
        // PreviousMouse is updated last, so the mouse release and wheel checks above all compared
        // against the prior poll.
        MousePosition.X = CurrentMouse.X; MousePosition.Y = CurrentMouse.Y; PreviousMouse = CurrentMouse;
    }

    /// <summary>
    /// Makes Previous, Current and Older equal to the live device state. The first PollInput after
    /// this therefore raises events only for changes made since this call.
    /// </summary>
    public static void Initialize() {
        PreviousKeyboard = CurrentKeyboard = Keyboard.GetState();
        PreviousMouse = CurrentMouse = Mouse.GetState();
        // The chained assignment stores the same pad state into all three arrays for each index 0
        // to 3.
        for (int i = 0; i < 4; i++) { OlderGamePads[i] = PreviousGamePads[i] = CurrentGamePads[i] = GamePad.GetState(ToPlayerIndex(i)); }
    }

    /// <summary>
    /// Maps 0, 1 and 2 to One, Two and Three.
    /// </summary>
    public static PlayerIndex ToPlayerIndex(int index) {
        switch (index) {
            case 0: return PlayerIndex.One;
            case 1: return PlayerIndex.Two;
            case 2: return PlayerIndex.Three;
        }
        // Any other int, including negatives and values above 3, falls through to
        // PlayerIndex.Four.
        return PlayerIndex.Four;
    }
}
