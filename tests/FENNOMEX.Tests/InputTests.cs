using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FENNOMEX.Tests
{
    public class InputTests
    {
        [Fact]
        public void ReleasesOfKeysPadButtonsAndTheMouseReachTheHandlersOnceEach()
        {
            // The last poll saw W and Up held, pad 3's A and the left mouse button; this poll reads
            // the devices, where nothing is held. MainGame listens to both release events.
            List<string> events = new List<string>();
            KeyPressHandler any = (action, player, pad) => events.Add("any " + action + " " + player + " " + pad);
            KeyPressHandler released = (action, player, pad) => events.Add("released " + action + " " + player + " " + pad);
            InputManager.AddButtonReleasedAny(any);
            InputManager.AddButtonReleased(released);
            try
            {
                InputManager.PreviousKeyboard = new KeyboardState(Keys.W, Keys.Up);
                InputManager.PreviousGamePads[2] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.A), new GamePadDPad());
                InputManager.PreviousMouse = new MouseState(0, 0, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);

                InputManager.PollInput(null);
                InputManager.PollInput(null);
            }
            finally
            {
                InputManager.RemoveButtonReleasedAny(any);
                InputManager.RemoveButtonReleased(released);
            }

            Assert.Equal(new[]
            {
                "any Fire 2 True", "released Fire 2 True",
                "any Up 0 False", "released Up 0 False",
                "any MouseLeft 0 False", "released MouseLeft 0 False",
            }, events);
        }

        [Fact]
        public void AfterAPollTheTwoFramesAgoStickQueryReadsTheStateThePollBeforeSaw()
        {
            // The last poll saw pad 1's left stick pushed; this poll reads the pads, at rest.
            InputManager.PreviousGamePads[0] = new GamePadState(new GamePadThumbSticks(new Vector2(0.5f, 0f), Vector2.Zero), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad());

            InputManager.PollInput(null);

            Assert.True(InputManager.WasLeftStickActiveTwoFramesAgo(0));
            Assert.False(InputManager.WasLeftStickActive(0));
        }
    }
}
