/*
 * Turns a key or button press into state on the player who owns the device: it finds that player,
 * then sets jump, movement or fire flags, and plays a sound for a jump and for some shots. It only
 * sets flags and plays sounds; it does not move the player or fire directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RendaTro;
using RendaTro.GameModel;

namespace FENNOMEX.Scene
{
    public partial class InGameScene : GameSceneBase
    {
        public override void OnKeyDown(InputAction key,
                                       int controllerId,
                                       bool isGamePad)
        {
            // Presses are dropped while hudBuilt or arePlayersSuspended is true, before any player
            // lookup.
            if (hudBuilt == true)
            {
                return;
            }

            if (arePlayersSuspended == true)
            {
                return;
            }

            Player p = null;
            // Gamepad presses are matched to a player by controller id, and every keyboard or
            // mouse press goes to the single keyboard-and-mouse player. A press with no matching
            // player is ignored.
            if (isGamePad == true)
            {
                p = playerTeam.GetPlayerForControllerId(controllerId);
            }
            else
            {
                p = playerTeam.MouseKeyboardPlayer;
            }
            if (p == null)
            {
                return;
            }
            // Keys only count when no build menu or placement is active and health is above 0, so
            // a player at 0 health ignores every key.
            if (p.IsShowBuildMenu == false && p.IsPlaceBuild == false &&
                p.CurrentHealth > 0)
            {
                if (key == InputAction.Jump || key == InputAction.Space)
                {
                    // A press while Jumping is 1 or more neither restarts the jump nor replays its
                    // sound.
                    if (p.Jumping <= 0)
                    {
                        p.Jumping = 1;
                        SoundPlayer.PlaySfx(SfxType.Jump);
                    }
                }
                else if (key == InputAction.Left)
                {
                    p.MoveLeftKeyboard = true;
                }
                else if (key == InputAction.Right)
                {
                    p.MoveRightKeyboard = true;
                }
                else if (key == InputAction.Up)
                {
                    p.MoveUpKeyboard = true;
                }
                else if (key == InputAction.Down)
                {
                    p.MoveDownKeyboard = true;
                }

                // Fire keys do nothing while SpawnGunTimer is above 0. The sniper sound plays only
                // when that gun's ammo count is above 0, but IsFireGun is set either way.
                if (p.SpawnGunTimer <= 0)
                {
                    if (key == InputAction.Fire || key == InputAction.MouseLeft ||
                        key == InputAction.RightFire)
                    {
                        if (p.CurrentGun.GunType.Id == GunType.Sniper)
                        {
                            if (p.AmmoCounts[(int) p.CurrentGun.GunType.AmmoType] >
                                0)
                            {
                                SoundPlayer.PlaySfx(p.CurrentGun.GunType.GunSfx);
                            }
                        }
                        else if (p.IsPowerUpFlamer > 0 || p.IsPowerUpToxin > 0)
                        {
                            SoundPlayer.PlaySfx(SfxType.FlameThrower);
                        }

                        p.IsFireGun = true;
                    }
                }
            }
        }
    }
}
