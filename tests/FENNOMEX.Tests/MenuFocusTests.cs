/*
 * Checks how a ScreenManager moves focus among menu controls and how it routes input to them. A
 * manager is built with no owner, and controls are added through Show in the order the screen
 * lists them. The tests then drive Focus, FocusNext, FocusPrevious, HandleInput and HandleMouse.
 * They assert which control is focused and what the change and value handlers reported. The second
 * test sends Left, Right and Fire to a focused slider and toggle.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace FENNOMEX.Tests
{
    /// <summary>
    /// The menus' ScreenManager. MainGame, which owns it, cannot be built here (its constructor
    /// reads the hidden strings); focus and input dispatch do not use it.
    /// </summary>
    public class MenuFocusTests
    {
        /// <summary>
        /// Adds the controls with AddFirst in screen order, top to bottom, as ShowOptions does.
        /// </summary>
        static void Show(ScreenManager screens, params GameScreen[] topToBottom)
        {
            // Controls are handed over in the caller's top-to-bottom order, so the focus order the
            // tests expect follows the argument order.
            foreach (GameScreen control in topToBottom)
            {
                screens.GetControls().AddFirst(control);
            }
        }

        /// <summary>
        /// Each button is 140 by 35 at x 100. With the 40-pixel steps used below, buttons at y 0,
        /// 40 and 80 leave 5-pixel gaps, so no point falls inside two buttons.
        /// </summary>
        static UIButton Button(ScreenManager screens, int y)
        {
            return new UIButton(screens, new Point(100, y), new Point(140, 35), null, null);
        }

        [Fact]
        public void FocusWalksTheControlsInScreenOrderWrapsAtBothEndsAndFollowsThePointer()
        {
            ScreenManager screens = new ScreenManager(null);
            UIButton top = Button(screens, 0), middle = Button(screens, 40), bottom = Button(screens, 80);
            Show(screens, top, middle, bottom);
            List<object> changes = new List<object>();
            // The handler records the sender every time focus changes, so the list also catches
            // the initial Focus(top) and can be checked against the whole path at the end.
            screens.AddChangedHandler((sender, args, id) => changes.Add(sender));
            screens.Focus(top);

            // Moving forward from top lands on middle, and top's own focus flag must be cleared as
            // middle's is set.
            screens.FocusNext();
            Assert.Same(middle, screens.GetFocused());
            Assert.Equal((false, true), (top.IsFocused(), middle.IsFocused()));
            // Two more steps go from middle to bottom and then wrap from bottom back to top.
            screens.FocusNext();
            screens.FocusNext();
            Assert.Same(top, screens.GetFocused());
            // Stepping back from top wraps to the last control.
            screens.FocusPrevious();
            Assert.Same(bottom, screens.GetFocused());
            // Up behaves as FocusPrevious and Down as FocusNext: bottom goes to middle, then back
            // to bottom.
            screens.HandleInput(InputAction.Up, 0);
            Assert.Same(middle, screens.GetFocused());
            screens.HandleInput(InputAction.Down, 0);
            Assert.Same(bottom, screens.GetFocused());
            // The point (150, 10) lies inside top's rectangle, x 100 to 240 and y 0 to 35, so
            // moving the pointer there focuses top.
            screens.HandleMouse(150, 10);
            Assert.Same(top, screens.GetFocused());
            // There are eight entries: the initial Focus(top) followed by the seven moves, each
            // adding its newly focused control.
            Assert.Equal(new object[] { top, middle, bottom, top, bottom, middle, bottom, top }, changes);
        }

        [Fact]
        public void OtherActionsGoToTheFocusedControl_ASliderStepsWithinItsRangeUnlessDisabled_AToggleFlips()
        {
            ScreenManager screens = new ScreenManager(null);
            // The slider starts at 0.95, one step below the top of its range.
            VolumeSlider slider = new VolumeSlider(screens, new Point(100, 0), new Point(129, 32), null, null, null, 0.95f, null, null);
            Toggle toggle = new Toggle(screens, new Point(100, 40), new Point(32, 32), (Texture2D)null, null, null, false, null, null);
            Show(screens, slider, toggle);
            List<float> reported = new List<float>();
            slider.SetValueChangedHandler((sender, value, id) => reported.Add((float)value));
            bool? toggled = null;
            toggle.SetToggledHandler((sender, value, id) => toggled = (bool)value);
            screens.Focus(slider);

            // The first Right raises 0.95 to 1. The second Right is held at the top and reports
            // nothing. Left then lowers the value to 0.9, so only real changes reach the handler,
            // in steps of 0.05.
            screens.HandleInput(InputAction.Right, 0);
            screens.HandleInput(InputAction.Right, 0);
            screens.HandleInput(InputAction.Left, 0);
            Assert.Equal(2, reported.Count);
            Assert.Equal(1f, reported[0], 4);
            Assert.Equal(0.9f, reported[1], 4);
            // Once disabled, the slider ignores Left and keeps 0.9.
            slider.SetEnabled(false);
            screens.HandleInput(InputAction.Left, 0);
            Assert.Equal(0.9f, slider.GetValue(), 4);

            // Focus moves to the toggle, and Fire flips it from unchecked to checked, passing true
            // to its handler.
            screens.FocusNext();
            screens.HandleInput(InputAction.Fire, 0);
            Assert.Equal((true, true), (toggle.IsChecked(), toggled));
        }
    }
}
