/*
 * Follows two timed colour and progress envelopes through exact time steps. One is TimedEffect,
 * which rises, holds, falls and stops. The other is ButtonStyle, used both as a pulse that swings
 * back and forth and as a button fade that stops at the end its focus points to.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace FENNOMEX.Tests
{
    public class EffectEnvelopeTests
    {
        [Fact]
        public void TheCountdownFogRisesHoldsFallsAndEndsAndResetRestartsIt()
        {
            // InGameScene's fogRenderer: 2 s in, 7 s held, 3 s out, advanced while preparing.
            TimedEffect fog = new TimedEffect(2f, 7f, 3f);

            // The effect runs 12 s in all. At 1 s it is halfway up the 2 s rise, so progress is
            // 0.5.
            fog.Advance(1f);
            Assert.Equal(0.5f, fog.GetProgress(), 4);
            // At 5 s it is inside the hold, which runs from 2 s to 9 s.
            fog.Advance(4f);
            Assert.Equal(1f, fog.GetProgress(), 4);
            // At 10.5 s it is 1.5 s into the 3 s fall, so progress is 1 - 0.5 = 0.5.
            fog.Advance(5.5f);
            Assert.Equal(0.5f, fog.GetProgress(), 4);
            Assert.True(fog.IsRunning());
            // At 12.5 s it is past the end: progress drops to 0 and the effect stops.
            fog.Advance(2f);
            Assert.Equal(0f, fog.GetProgress());
            Assert.False(fog.IsRunning());
            // Reset starts the timer from zero again, so 0.5 s later the effect is a quarter of
            // the way up the rise.
            fog.Reset();
            fog.Advance(0.5f);
            Assert.Equal((true, 0.25f), (fog.IsRunning(), fog.GetProgress()));
        }

        [Fact]
        public void APulseSwingsBetweenItsColoursWhileAFocusFadeStopsAtItsEnd()
        {
            // The in-game pulse: Reset starts it back and forth, 5 progress a second.
            ButtonStyle pulse = Palette.CreatePulse();
            pulse.Reset();
            pulse.ProceedTime(0.3f);
            Assert.Equal(pulse.GetToColor(), pulse.ReturnColor());
            pulse.ProceedTime(0.3f);
            Assert.Equal(pulse.GetFromColor(), pulse.ReturnColor());
            // In all 0.7 s have passed, which at 5 a second is 3.5 progress. The expected value
            // there is 0.5.
            pulse.ProceedTime(0.1f);
            Assert.Equal(0.5f, pulse.GetProgress(), 4);

            // A menu button's fade runs to the end its focus change points at and stays there.
            UIButton button = new UIButton(new ScreenManager(null), Point.Zero, new Point(140, 35), null, null);
            ButtonStyle fade = button.GetFadeState();
            button.SetFocused(true);
            button.SetFocused(false);
            // Focusing and then unfocusing points the fade at its from-colour.
            button.Update(0.2f);
            Assert.Equal(0.5f, fade.GetProgress(), 4);
            // Further updates leave it at the end rather than swinging back.
            button.Update(1f);
            button.Update(1f);
            Assert.Equal(fade.GetFromColor(), fade.GetCurrentColor());
            button.SetFocused(true);
            button.Update(1f);
            button.Update(1f);
            Assert.Equal(fade.GetToColor(), fade.GetCurrentColor());
        }
    }
}
