/*
 * Runs the per-frame pickup, enemy-attack and flying-object checks for the in-game scene, plus two
 * spawn routines that feed the pickup check. Pickups scale CullBox around each player and around
 * each dropped item, test the boxes for overlap, apply the item's effect by its type id, and
 * remove taken items from DroppedItems after the scan. The spawn routines put smoke near
 * flagPosition and add new DroppedItem entries there, which the pickup check later finds. Enemy
 * attacks use the same box test to hurt players or to wear down map tile charges, and replace a
 * tile with its remainder when its charge runs out. Flying scene objects are updated, and those
 * that land or leave range trigger effects and are queued in landedObjects for removal.
 */
namespace FENNOMEX.Scene
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using RendaTro.GameModel;
    using RendaTro;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input.Touch;
    using Microsoft.Xna.Framework.Input;
    using FENNOMEX.Gfx.ParticleEx;

    public partial class InGameScene : GameSceneBase
    {
        /// <summary>
        /// Tests every player against every dropped item. On contact it applies the effect chosen
        /// by the item's type id and queues the item for removal unless the effect reports it could
        /// not be taken. Afterwards it hurries out gun items the whole team already owns.
        /// </summary>
        private void UpdateItemPickups()
        {
            // Items picked up this frame are collected in pickedUpItems and removed only after both
            // loops finish, so indices into DroppedItems stay valid while scanning.
            pickedUpItems.Clear();

            // worldMatrix, pb and ib are scratch values reused on every pass: pb is rebuilt once
            // per player, and ib once per player-item pair, so each item box is recomputed for
            // every player.
            Matrix worldMatrix;

            BoundingBox pb;

            BoundingBox ib;

            Player p;

            for (int pl = 0; pl < this.playerTeam.Players.Count; ++pl)
            {
                p = this.playerTeam.Players[pl];

                // Scale comes before translation, so CullBox is stretched 8 by 1 by 6 about the
                // origin and then moved to the player. If CullBox ran from (-1,-1,-1) to (1,1,1)
                // and the player stood at (10,0,5), pb would span (2,-1,-1) to (18,1,11).
                worldMatrix = Matrix.CreateScale(8, 1, 6) * Matrix.CreateTranslation(p.DrawPosition);

                // Only the two corners are transformed, which keeps Min below Max because this
                // matrix holds just a positive scale and a translation, with no rotation.
                pb.Min = Vector3.Transform(CullBox.Min, worldMatrix);
                pb.Max = Vector3.Transform(CullBox.Max, worldMatrix);

                for (int i = 0; i < this.DroppedItems.Count; ++i)
                {
                    // droppedItemScale plays the same part for items that the fixed 8 by 1 by 6
                    // scale plays for players.
                    worldMatrix = droppedItemScale * Matrix.CreateTranslation(this.DroppedItems[i].Position);

                    ib.Min = Vector3.Transform(CullBox.Min, worldMatrix);
                    ib.Max = Vector3.Transform(CullBox.Max, worldMatrix);

                    // Starts true, so on contact the item is removed for the ammo, fuel and cash
                    // cases and for any type id the switch does not list. Only the power-up and
                    // gun cases can set it false.
                    bool removeObject = true;

                    // Because every player is checked against every item, two players overlapping
                    // the same item in one frame both get its effect before it is removed.
                    if (pb.Intersects(ib))
                    {
                        // Going by the Player methods they call, the cases group into ammo (35,
                        // 34), power-ups (48 to 50 and 55 to 58), fuel (51), cash (98, 99) and
                        // guns (101 to 111).
                        switch (DroppedItems[i].mItemType.Id)
                        {
                            case 35:
                                p.AddSmallAmmoPack();

                                SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);

                                this.SpawnAmmoParticles(p.DrawPosition, 3);
                                break;

                            case 34:
                                p.AddBigAmmoPack();

                                SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);

                                this.SpawnAmmoParticles(p.DrawPosition, 3);
                                break;

                            case 48:
                                // A power-up is taken only when its Do call returns true. On false
                                // the item stays on the ground and no sound plays, so a later
                                // frame or another player can still pick it up.
                                if (!p.DoPowerUpNapalm())
                                {
                                    removeObject = false;
                                }
                                else
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);
                                }
                                break;

                            case 49:
                                if (!p.DoPowerUpAtom())
                                {
                                    removeObject = false;
                                }
                                else
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);
                                }
                                break;

                            case 50:
                                if (!p.DoPowerUpMini())
                                {
                                    removeObject = false;
                                }
                                else
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);
                                }
                                break;

                            case 55:
                                if (!p.DoPowerUpGun())
                                {
                                    removeObject = false;
                                }
                                else
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);
                                }
                                break;

                            case 56:
                                if (!p.DoPowerUpFlamer())
                                {
                                    removeObject = false;
                                }
                                else
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);
                                }
                                break;

                            case 57:
                                if (!p.DoPowerUpToxin())
                                {
                                    removeObject = false;
                                }
                                else
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);
                                }
                                break;

                            case 58:
                                if (!p.DoPowerUpExplo())
                                {
                                    removeObject = false;
                                }
                                else
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);
                                }
                                break;

                            case 51:
                                p.AddFuelPack();

                                this.SpawnAmmoParticles(p.DrawPosition, 3);

                                SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);
                                break;

                            case 98:
                                this.SpawnDollarParticles(p.DrawPosition, 5);

                                // Cash goes to the shared team total, not to the player: item 98
                                // adds 50 and item 99 adds 100, with one more dollar particle for
                                // the larger amount.
                                this.playerTeam.Cash += 50;

                                SoundPlayer.Play2DSfx(SfxType.PickUp);
                                break;

                            case 99:
                                this.SpawnDollarParticles(p.DrawPosition, 6);

                                this.playerTeam.Cash += 100;

                                SoundPlayer.Play2DSfx(SfxType.PickUp);
                                break;

                            case 101:
                                // Gun items map to gun types by subtracting 100, so item 101 gives
                                // GunTypesById[1] and item 105 gives [5]. The result of AddNewGun
                                // decides removal, so a gun the player does not take stays on the
                                // ground with no sound or flash.
                                removeObject = p.AddNewGun(new Gun(GameAssets.GunTypesById[1].Id, GameAssets.GunTypesById[1]));

                                if (removeObject)
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);

                                    // The flash slot passed is the same gun type index, 1 here,
                                    // and it rises in step with the item id through 111.
                                    this.DoGunPickupFlash(p, 1);
                                }
                                break;

                            case 102:
                                removeObject = p.AddNewGun(new Gun(GameAssets.GunTypesById[2].Id, GameAssets.GunTypesById[2]));
                                if (removeObject)
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);

                                    this.DoGunPickupFlash(p, 2);
                                }
                                break;

                            case 103:
                                removeObject = p.AddNewGun(new Gun(GameAssets.GunTypesById[3].Id, GameAssets.GunTypesById[3]));
                                if (removeObject)
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);

                                    this.DoGunPickupFlash(p, 3);
                                }
                                break;

                            case 104:
                                removeObject = p.AddNewGun(new Gun(GameAssets.GunTypesById[4].Id, GameAssets.GunTypesById[4]));
                                if (removeObject)
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);

                                    this.DoGunPickupFlash(p, 4);
                                }
                                break;

                            case 105:
                                removeObject = p.AddNewGun(new Gun(GameAssets.GunTypesById[5].Id, GameAssets.GunTypesById[5]));
                                if (removeObject)
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);

                                    this.DoGunPickupFlash(p, 5);
                                }
                                break;

                            case 106:
                                removeObject = p.AddNewGun(new Gun(GameAssets.GunTypesById[6].Id, GameAssets.GunTypesById[6]));
                                if (removeObject)
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);

                                    this.DoGunPickupFlash(p, 6);
                                }
                                break;

                            case 107:
                                removeObject = p.AddNewGun(new Gun(GameAssets.GunTypesById[7].Id, GameAssets.GunTypesById[7]));
                                if (removeObject)
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);

                                    this.DoGunPickupFlash(p, 7);
                                }
                                break;

                            case 108:
                                removeObject = p.AddNewGun(new Gun(GameAssets.GunTypesById[8].Id, GameAssets.GunTypesById[8]));
                                if (removeObject)
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);

                                    this.DoGunPickupFlash(p, 8);
                                }
                                break;

                            case 109:
                                removeObject = p.AddNewGun(new Gun(GameAssets.GunTypesById[9].Id, GameAssets.GunTypesById[9]));
                                if (removeObject)
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);

                                    this.DoGunPickupFlash(p, 9);
                                }
                                break;

                            case 110:
                                removeObject = p.AddNewGun(new Gun(GameAssets.GunTypesById[10].Id, GameAssets.GunTypesById[10]));
                                if (removeObject)
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);

                                    this.DoGunPickupFlash(p, 10);
                                }
                                break;

                            case 111:
                                removeObject = p.AddNewGun(new Gun(GameAssets.GunTypesById[11].Id, GameAssets.GunTypesById[11]));
                                if (removeObject)
                                {
                                    SoundPlayer.Play2DSfx(SfxType.AmmoOrWeapon, 0.2f);

                                    this.DoGunPickupFlash(p, 11);
                                }
                                break;
                        }

                        // The item's own DropSound plays only when Rand.Next(0, 20) returns 1, in
                        // addition to any sound the case already played.
                        if (removeObject)
                        {
                            if (GameUtilities.Rand.Next(0, 20) == 1)
                            {
                                SoundPlayer.Play2DSfx(this.DroppedItems[i].mItemType.DropSound);
                            }

                            // The same item can be added to pickedUpItems more than once when
                            // several players touch it. Remove then simply finds nothing the
                            // second time.
                            this.pickedUpItems.Add(this.DroppedItems[i]);
                        }
                    }
                }
            }

            foreach (DroppedItem d in this.pickedUpItems)
            {
                this.DroppedItems.Remove(d);
            }

            // Gun items still on the ground are hurried out once the whole team owns that gun
            // type. The same id-minus-100 mapping gives the type, so item 103 asks
            // HasEveryOneGun(3).
            foreach (DroppedItem d in this.DroppedItems)
            {
                if (d.mItemType.Id >= 101 && d.mItemType.Id <= 111)
                {
                    if(this.playerTeam.HasEveryOneGun(d.mItemType.Id - 100))
                    {
                        // The timer is only moved forward, never back, so an item that is already
                        // blending out keeps its progress.
                        if (d.DisplayTimer < d.ShowBlendOutStartTime)
                        {
                            d.DisplayTimer = d.ShowBlendOutStartTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records a pickup flash for one player, indexed by Player.Index: the entry is marked
        /// active, tied to the gun slot and given a timer of 5. Each of the three arrays must have
        /// an entry for every player index that reaches here.
        /// </summary>
        private void DoGunPickupFlash(Player p, int pickupSlot)
        {
            this.playerActive[p.Index] = true;
            this.playerGunIndex[p.Index] = pickupSlot;
            this.playerTimers[p.Index] = 5f;
        }

        /// <summary>
        /// Puts a cluster of smoke near the flag and drops one ammo item beside it. tempV3 starts
        /// from flagPosition, has X shifted by RandomFloat(35, -5), Y fixed at 4 and Z pulled back
        /// by RandomFloat(5, 10).
        /// </summary>
        private void StartFlyZwarm()
        {
            Vector3 tempV3 = flagPosition;
            tempV3.X += GameUtilities.RandomFloat(35, -5);
            tempV3.Y = 4;
            tempV3.Z -= GameUtilities.RandomFloat(5, 10);

            int r;

            for (r = 0; r < 6; ++r)
            {
                // tempPosition is a shared scene field used as scratch. It is overwritten on each
                // of the 6 passes and handed straight to the particle system.
                tempPosition.X = tempV3.X + GameUtilities.RandomFloat(-9, 9);

                tempPosition.Y = tempV3.Y + GameUtilities.RandomFloat(0, 3);

                tempPosition.Z = tempV3.Z + GameUtilities.RandomFloat(-10, -5);

                this.mSmokeFirePoisonParticleSystem.AddNewSmokeParticle(tempPosition);
            }

            // addin wind wheel item
            if (this.level.MansionExtensionWindWheel > 1)
            {
                // When MansionExtensionWindWheel is above 1 the drop is item 34, which
                // UpdateItemPickups turns into AddBigAmmoPack; otherwise it is item 35, the
                // AddSmallAmmoPack case. Either way it lands at RandomPosAroundVector3XZ(tempV3,
                // 2).
                this.DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[34], GameUtilities.RandomPosAroundVector3XZ(tempV3, 2)));
            }
            else
            {
                this.DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[35], GameUtilities.RandomPosAroundVector3XZ(tempV3, 2)));
            }
            SoundPlayer.Play2DSfx(SfxType.PickUp);
        }

        /// <summary>
        /// Spends the team's Brains, marks a spot near the flag with splatter and smoke, and drops
        /// one power-up whose pool depends on the current day.
        /// </summary>
        private void StartPowerUpZwarm()
        {
            SoundPlayer.Play2DSfx(SfxType.Tube);

            // Brains is set to 0 with no test in this method, so any check on Brains is not made
            // here.
            this.playerTeam.Brains = 0;

            Vector3 tempV3 = flagPosition;
            tempV3.X += GameUtilities.RandomFloat(25, -5);
            tempV3.Y = 4;
            tempV3.Z -= GameUtilities.RandomFloat(5, 10);
            // Splatters use the Y of 4 set just above, while the smoke that follows uses a base Y
            // of 1 and the same random X and Z.
            ExplosionEffects.SpawnSplatters(tempV3, 4, 8, 4, this);

            tempV3.Y = 1;


            for (int r = 0; r < 6; ++r)
            {
                tempPosition.X = tempV3.X + GameUtilities.RandomFloat(-9, 9);

                tempPosition.Y = tempV3.Y + GameUtilities.RandomFloat(0, 3);

                tempPosition.Z = tempV3.Z + GameUtilities.RandomFloat(-10, -5);

                this.mSmokeFirePoisonParticleSystem.AddNewSmokeParticle(tempPosition);
            }




            // The power-up position starts over from flagPosition, so it drops the random X offset
            // and uses a fixed Z pull of 5 instead.
            tempV3 = flagPosition;

            tempV3.Z -= 5;

            // Below day 10 the pool is items 55 and 48, the DoPowerUpGun and DoPowerUpNapalm
            // cases. Above day 25 it is 56, 57, 58, 49 and 50. Days 10 to 25 fall to the last
            // branch. The greater-than-25 test must come before the 10-or-more test, or later days
            // would never reach the larger pool.
            if (this.level.CurrentDay < 10)
            {
                int poss = GameUtilities.Rand.Next(0, 2);
                switch (poss)
                {
                    case 0:
                        {
                            this.DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[55], GameUtilities.RandomPosAroundVector3XZ(tempV3, 2)));
                            break;
                        }
                    case 1:
                        {
                            this.DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[48], GameUtilities.RandomPosAroundVector3XZ(tempV3, 2)));
                            break;
                        }
                }

            }
            else if (this.level.CurrentDay > 25)
            {
                int poss = GameUtilities.Rand.Next(0, 5);
                switch (poss)
                {
                    case 0:
                        {
                            this.DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[56], GameUtilities.RandomPosAroundVector3XZ(tempV3, 2)));
                            break;
                        }
                    case 1:
                        {
                            this.DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[57], GameUtilities.RandomPosAroundVector3XZ(tempV3, 2)));
                            break;
                        }
                    case 2:
                        {
                            this.DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[58], GameUtilities.RandomPosAroundVector3XZ(tempV3, 2)));
                            break;
                        }
                    case 3:
                        {
                            this.DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[49], GameUtilities.RandomPosAroundVector3XZ(tempV3, 2)));
                            break;
                        }
                    case 4:
                        {
                            this.DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[50], GameUtilities.RandomPosAroundVector3XZ(tempV3, 2)));
                            break;
                        }
                }

            }
            else if (this.level.CurrentDay >= 10)
            {
                // This tier adds item 56, 57 or 58, the Flamer, Toxin and Explo cases in
                // UpdateItemPickups.
                int poss = GameUtilities.Rand.Next(0, 4);

                switch (poss)
                {
                    case 0:
                        {
                            this.DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[56], GameUtilities.RandomPosAroundVector3XZ(tempV3, 2)));
                            break;
                        }
                    case 1:
                        {
                            this.DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[57], GameUtilities.RandomPosAroundVector3XZ(tempV3, 2)));
                            break;
                        }
                    case 2:
                        {
                            this.DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[58], GameUtilities.RandomPosAroundVector3XZ(tempV3, 2)));
                            break;
                        }
                }
            }

            SoundPlayer.Play2DSfx(SfxType.PickUp);
        }

        /// <summary>
        /// Resolves contact for every living enemy whose AttackCoolDown has run out. The action the
        /// enemy is in picks the target: its primary player, any player in reach, a map tile, or
        /// the house base.
        /// </summary>
        private void UpdateEnemyAttacks()
        {
            // Reused across enemies, but each attack branch assigns it before reading it, so no
            // value carries over from one enemy to the next.
            bool biteAttack = false;

            Matrix mp; // Matrix in Map for boundingBox. 

            BoundingBox mb; // Map BoundingBox

            BoundingBox pb; // Player BoundingBox

            Enemy e;



            for (int i = 0; i < this.enemies.Count; ++i)
            {
                e = this.enemies[i];
                // Enemies that are dying, dead or still digging out are skipped entirely, the
                // proximity explosion included.
                if (!e.IsDying && !e.IsDead && e.IsDiggingOutOfEarthTimer <= 0)
                {
                    // A negative ExplodeNearPlayerRange turns the proximity explosion off. A value
                    // of 0 or more is compared with the distance from the enemy's draw position to
                    // each player's draw position.
                    if (e.EnemyType.ExplodeNearPlayerRange >= 0)
                    {
                        int j;

                        for (j = 0; j < this.playerTeam.Players.Count; ++j)
                        {
                            if (System.Math.Abs(Vector3.Distance(this.playerTeam.Players[j].DrawPosition, e.DrawPosition)) <= e.EnemyType.ExplodeNearPlayerRange)
                            {
                                // The flag is set before DoDamageKill is called, so it is already
                                // in place during the kill.
                                e.IsForceExploding = true;
                                e.DoDamageKill();
                            }
                        }
                    }

                    // Contact is checked only once the cooldown has reached 0. Each hit reloads it
                    // from AttackCoolDownGen, which spaces out the attacks.
                    if (e.AttackCoolDown <= 0)
                    {
                        // The enemy's box uses enemyHitBoxScale, while player boxes use
                        // playerHitBoxScale. Both are moved to the draw positions.
                        mp = enemyHitBoxScale * Matrix.CreateTranslation(this.enemies[i].DrawPosition);
                        mb.Min = Vector3.Transform(CullBox.Min, mp);

                        mb.Max = Vector3.Transform(CullBox.Max, mp);

                        // checkin if the enemy is in front of the target.
                        if (e.PrimaryTarget != null && e.CurrentAction == EnemyAction.PlayerAttackNormal
                            && e.PrimaryTarget.CurrentHealth > 0)
                        {
                            // Only the primary target is tested here, and only while its health is
                            // above 0, so a target at 0 or below is not hit again.
                            mp = playerHitBoxScale * Matrix.CreateTranslation(e.PrimaryTarget.DrawPosition);
                            pb.Min = Vector3.Transform(CullBox.Min, mp);

                            pb.Max = Vector3.Transform(CullBox.Max, mp);

                            if (pb.Intersects(mb))
                            {
                                // IsTargetEnemyNear is rewritten only while the cooldown is at 0,
                                // so between attacks it keeps its last value.
                                e.IsTargetEnemyNear = true;

                                e.AttackCoolDown = e.AttackCoolDownGen;

                                // A bite doubles the damage below. It needs one particular value
                                // out of Rand.Next(0, 20).
                                if (GameUtilities.Rand.Next(0, 20) == 0)
                                {
                                    biteAttack = true;
                                }
                                else
                                {
                                    biteAttack = false;
                                }

                                int h, c;
                                float randNextX;
                                float randNextY;
                                float randNextZ;

                                // h is fixed at 5, so five medium splash particles spawn around
                                // the target, offset by RandomFloat(-3, 3) in X, (2, 4) in Y and
                                // (-1, 0) in Z.
                                for (h = 5, c = 0; c < h; ++c)
                                {
                                    tempPosition = e.PrimaryTarget.DrawPosition;

                                    randNextX = GameUtilities.RandomFloat(-3f, 3f);

                                    randNextY = GameUtilities.RandomFloat(2, 4);

                                    randNextZ = GameUtilities.RandomFloat(-1, 0);

                                    tempPosition.X += randNextX;

                                    tempPosition.Y += randNextY;

                                    tempPosition.Z += randNextZ;

                                    this.mFastSplashParticleSystem.AddNewStandardSplashMediumParticle(tempPosition,
                                         new Vector3(GameUtilities.RandomFloat(-.6f, .6f), GameUtilities.RandomFloat(-.6f, .6f), GameUtilities.RandomFloat(-.2f, -.1f)));
                                }

                                // Damage is 2 times a roll between MinDamage and MaxDamage,
                                // doubled on a bite. A roll of 4 gives 8, or 16 with a bite. PANSY
                                // then cuts 16 to 5.6, and NF2N_ING_SOILLED raises it to 28.8.
                                float randNext = 2 * GameUtilities.Rand.Next(e.MinDamage, e.MaxDamage) * (biteAttack ? 2f : 1f);

                                if (this.level.LevelDifficulty == LevelDifficulty.PANSY)
                                {
                                    randNext *= 0.35f;
                                }
                                else if (this.level.LevelDifficulty == LevelDifficulty.NF2N_ING_SOILLED)
                                {
                                    randNext *= 1.8f;
                                }

                                // Health is lowered directly. The CurrentHealth test above keeps
                                // later hits off this target once it reaches 0.
                                e.PrimaryTarget.CurrentHealth -= randNext;

                                // The voice line and the floating text particle share one roll.
                                // The taunt and chomp sounds below each roll on their own, so any
                                // mix of them can play on one hit.
                                if (GameUtilities.Rand.Next(0, 4) == 0)
                                {
                                    this.PlayPlayerVoice(e.PrimaryTarget);

                                    tempPosition = e.DrawPosition;

                                    // Y is set outright rather than offset, so the text particle
                                    // appears at a height of 18 to 22 whatever the enemy's own Y.
                                    tempPosition.Y = GameUtilities.RandomFloat(18f, 22f);

                                    tempPosition.X += GameUtilities.RandomFloat(-4f, 0f);

                                    // SplashOffset is a scene field reused as the particle's
                                    // motion, straight up by 1 to 2.
                                    this.SplashOffset = new Vector3(0f, GameUtilities.RandomFloat(1f, 2f), 0f);

                                    this.mComicLetterParticleSystemEx.AddNewAhhParticle(tempPosition, this.SplashOffset);
                                }

                                #region Taunt Sound
                                if (GameUtilities.Rand.Next(0, 4) == 0)
                                {
                                    SoundPlayer.Play2DSfx(SfxType.Taunt);
                                }
                                #endregion
                                #region Attack Sound
                                if (GameUtilities.Rand.Next(0, 4) == 0)
                                {
                                    SoundPlayer.Play2DSfx(SfxType.Chomp);
                                }
                                #endregion


                                // NORMAL_WALKER enemies and enemy types 20 and 32 may hop after a
                                // hit. Half the rolls qualify, and Jumping becomes 1.5 times
                                // RandomFloat(0.5, 1.0).
                                if ((e.EnemyType.Category == EnemyClass.NORMAL_WALKER ||
                                    e.EnemyType.Id == 20 ||
                                    e.EnemyType.Id == 32) &&
                                    GameUtilities.Rand.Next(0, 2) == 0)
                                {
                                    e.Jumping = 1.5f * GameUtilities.RandomFloat(0.5f, 1.0f);
                                }

                            }
                            else // if (pb.Intersects(mb))
                            {
                                // A primary target out of reach clears the flag, but the cooldown
                                // stays at 0, so the test repeats next frame.
                                e.IsTargetEnemyNear = false;
                            }
                        }
                        else if (enemies[i].CurrentAction == EnemyAction.PlayerAttackHandSlot)
                        {
                            // Hand-slot attacks test every player. Each player whose box overlaps
                            // gets a separate bite roll and damage roll, and the cooldown is
                            // reloaded on each hit.
                            for (int targ = 0; targ < this.playerTeam.Players.Count; ++targ)
                            {
                                Player target = this.playerTeam.Players[targ];

                                mp = playerHitBoxScale * Matrix.CreateTranslation(target.DrawPosition);
                                pb.Min = Vector3.Transform(CullBox.Min, mp);

                                pb.Max = Vector3.Transform(CullBox.Max, mp);

                                if (pb.Intersects(mb))
                                {
                                    e.AttackCoolDown = e.AttackCoolDownGen;

                                    if (GameUtilities.Rand.Next(0, 20) == 0)
                                    {
                                        biteAttack = true;
                                    }
                                    else
                                    {
                                        biteAttack = false;
                                    }

                                    int h, c;

                                    // The splatter count goes through MainGame.ScaleValue here,
                                    // not a fixed 5 as in the branch above.
                                    for (h = MainGame.ScaleValue(5), c = 0; c < h; ++c)
                                    {
                                        AddStandardSplatterAt(new Vector3(target.DrawPosition.X, target.DrawPosition.Y,
                                            target.DrawPosition.Z),
                                            new Vector3(GameUtilities.RandomFloat(-0.4f, 0.4f), GameUtilities.RandomFloat(-0.4f, 0.4f),
                                            GameUtilities.RandomFloat(-0.2f, -0.1f)));
                                    }

                                    // Same formula and difficulty scaling as the primary-target
                                    // branch, applied to each player in reach.
                                    float randNext = 2 * GameUtilities.Rand.Next(e.MinDamage, e.MaxDamage) * (biteAttack ? 2f : 1f);

                                    if (this.level.LevelDifficulty == LevelDifficulty.PANSY)
                                    {
                                        randNext *= 0.35f;
                                    }
                                    else if (this.level.LevelDifficulty == LevelDifficulty.NF2N_ING_SOILLED)
                                    {
                                        randNext *= 1.8f;
                                    }
                                    target.CurrentHealth -= randNext;

                                    if (GameUtilities.Rand.Next(0, 4) == 0)
                                    {
                                        this.PlayPlayerVoice(target);
                                    }


                                }
                            }

                        }
                        else if (enemies[i].CurrentAction == EnemyAction.PlayerAttackTile && enemies[i].IsAttackTileNear)
                        {
                            // This branch runs only when IsAttackTileNear is set; player boxes
                            // play no part in it.
                            if (GameUtilities.Rand.Next(0, 20) == 0)
                            {
                                biteAttack = true;
                            }
                            else
                            {
                                biteAttack = false;
                            }


                            // e and enemies[i] are the same enemy in this branch. TileTargetPos
                            // gives the map cell being attacked.
                            int x = enemies[i].TileTargetPos.X;
                            int y = enemies[i].TileTargetPos.Y;

                            enemies[i].AttackCoolDown = enemies[i].AttackCoolDownGen;

                            // Tile charge uses the same 2 times roll times bite formula but no
                            // difficulty scaling: a roll of 3 with a bite takes 12 off
                            // MapTilesCharges[x, y].
                            this.level.GameMap.MapTilesCharges[x, y] -= 2 * GameUtilities.Rand.Next(enemies[i].MinDamage, enemies[i].MaxDamage) * (biteAttack ? 2f : 1f);

                            // Tile 8025 hurts its attacker on every hit, whether or not the charge
                            // runs out. The multiplier is 0.1 for the enemy type whose Name
                            // matches the localized text and 0.4 for any other, so with MaxHealth
                            // 50 the enemy takes 5 or 20.
                            if (this.level.GameMap.MapTiles[x, y].Id == 8025)
                            {

                                float damageMultiplier = 0;

                                if (e.EnemyType.Name == LocalizedText.GetName(184332008))
                                {
                                    damageMultiplier = .1f;
                                }
                                else
                                {
                                    damageMultiplier = .4f;
                                }

                                e.DoDamage(e.MaxHealth * damageMultiplier);
                                // Poison spawns at the attacked tile's world position.
                                this.tempPosition = this.TileToWorld(x, y);
                                this.SpawnGreenPoison(this.tempPosition, 0.0f, 1f, 4f, 7f, 4.5f);
                            }

                            // At 0 charge or below the tile is destroyed: a smoke burst at the
                            // enemy, an effect chosen by the old tile id, then the tile is
                            // replaced.
                            if (this.level.GameMap.MapTilesCharges[x, y] <= 0)
                            {
                                this.SpawnSmokeBurst(
                                    new Vector2(enemies[i].DrawPosition.X, enemies[i].DrawPosition.Y),
                                    -1f, 7f, -1f, 12f,
		                            30);

                                // The id tests in this chain all read the tile before replacement,
                                // which happens after the chain.
                                if (this.level.GameMap.MapTiles[x, y].Id == 8020)
                                {
                                    this.tempPosition = this.TileToWorld(x, y);
                                    ExplosionEffects.SpawnSplatters(this.tempPosition, 4, 8, 4, this);
                                }
                                else if (this.level.GameMap.MapTiles[x, y].Id == 8021)
                                {
                                    this.tempPosition = TileToWorld(x, y);
                                    ExplosionEffects.SpawnSplatters(this.tempPosition, 8, 12, 8, this);
                                }
                                else if (this.level.GameMap.MapTiles[x, y].Id == 8022)
                                {
                                    this.tempPosition = TileToWorld(x, y);
                                    ExplosionEffects.SpawnSplatters(this.tempPosition, 13, 13, 12, this);
                                }
                                else if (this.level.GameMap.MapTiles[x, y].Id == 8023)
                                {
                                    this.tempPosition = TileToWorld(x, y);
                                    ExplosionEffects.SpawnSplatterSet(this.tempPosition, this);

                                    ExplosionEffects.ExplodeWithCredit(this.tempPosition, this, null, 10);
                                }
                                else if (this.level.GameMap.MapTiles[x, y].Id == 8024)
                                {
                                    this.tempPosition = TileToWorld(x, y);
                                    ExplosionEffects.SpawnSplatterSet(this.tempPosition, this);

                                    int tryX;
                                    int tryY;

                                    // 8024 scatters marks over a 7 by 7 square from x-3 to x+3 and
                                    // y-3 to y+3. The bounds check skips cells off the map edge.
                                    for (tryX = x - 3; tryX < x + 4; ++tryX)
                                    {
                                        for (tryY = y - 3; tryY < y + 4; ++tryY)
                                        {
                                            if (tryX >= 0 && tryY >= 0 && tryX < this.level.GameMap.WidthInTiles && tryY < this.level.GameMap.HeightInTiles)
                                            {
                                                // Only cells whose Marks value is above 6 or below 0
                                                // can be overwritten, and each one gets a separate
                                                // Rand.Next(0, 3) roll.
                                                if (this.level.GameMap.Marks[tryX, tryY] > 6 || this.level.GameMap.Marks[tryX, tryY] < 0)
                                                {
                                                    if (GameUtilities.Rand.Next(0, 3) == 0)
                                                    {
                                                        this.level.GameMap.MarksTimer[tryX, tryY] = GameUtilities.RandomFloat(10, 20);

                                                        // The new Marks value comes from Rand.Next(10, 12),
                                                        // and MarksTimer gets RandomFloat(10, 20).
                                                        this.level.GameMap.Marks[tryX, tryY] = GameUtilities.Rand.Next(10, 12);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                                else if (this.level.GameMap.MapTiles[x, y].Id == 8025)
                                {
                                    // A destroyed 8025 tile also explodes with radius argument 22,
                                    // on top of the damage it dealt to the attacker above.
                                    this.tempPosition = TileToWorld(x, y);
                                    ExplosionEffects.SpawnSplatterSet(this.tempPosition, this);

                                    ExplosionEffects.ExplodeLarge(this.tempPosition, this, 22f, null);
                                }
                                else if (this.level.GameMap.MapTiles[x, y].Id == 8026)
                                {
                                    this.tempPosition = TileToWorld(x, y);
                                    ExplosionEffects.SpawnSplatterSet(this.tempPosition, this);

                                    ExplosionEffects.SpawnBulletRing(this.tempPosition, 15, this);
                                }

                                // The destroyed tile becomes the type its Remainder ids name. If
                                // none is found, a random small tile is used, so the cell ends up
                                // with a tile type.
                                MapTileType tempType = GameAssets.PickMapTileFromIds(this.level.GameMap.MapTiles[x, y].Remainder);

                                if (tempType == null)
                                {
                                    tempType = GameAssets.GetRandomSmallTile();
                                }

                                this.level.GameMap.MapTiles[x, y] = tempType;
                                // The clean-up timer, scale and bullet hit box follow the new tile.
                                this.level.GameMap.CurrentCleanUpTime[x, y] = this.level.GameMap.MapTiles[x, y].CleanUpTime;
                                // The scale matrix is rebuilt from the new tile's YScale, so the
                                // cell is drawn at the new tile's height.
                                this.level.GameMap.ScaleMats[x, y] = Matrix.CreateScale(1, this.level.GameMap.MapTiles[x, y].YScale, 1);
                                // The bullet hit box is refreshed last, after MapTiles and the
                                // scale already hold the new tile.
                                ExplosionEffects.UpdateBulletHitBox(x, y, this.level);
                            }
                            else
                            {
                                // While the tile still has charge, each attack has one chance in
                                // the Rand.Next(0, 60) draw to throw up a ground particle.
                                if (GameUtilities.Rand.Next(0, 60) == 0)
                                {
                                    tempPosition = enemies[i].DrawPosition;

                                    // The particle starts at the enemy's X and Z but a fixed
                                    // height of 1.5.
                                    tempPosition.Y = 1.5f;

                                    this.mFastSplashParticleSystem.AddNewGroundParticle(tempPosition,
                                        new Vector3(GameUtilities.RandomFloat(-.3f, .3f), GameUtilities.RandomFloat(.3f, .6f), GameUtilities.RandomFloat(-.5f, -.1f)));
                                }
                            }

                        }
                        else if (enemies[i].IsHouseNear && enemies[i].CurrentAction == EnemyAction.AttackHouseBase)
                        {
                            // An enemy that reaches the house base while in AttackHouseBase is
                            // killed on contact; no damage is dealt in this method.
                            e.DoDamageKill();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates every flying object and handles its landing. Objects to drop are gathered in
        /// landedObjects and removed after the loop so the index walk stays valid.
        /// </summary>
        private void UpdateSceneEffects(float dt)
        {
            // b.Update runs before the height tests, so each test sees this frame's position.
            for (int i = 0; i < this.GameObjects.Count; ++i)
            {
                InGameObject b = this.GameObjects[i];

                b.Update(dt);

                // Objects with no InGameObjectType are updated but get no landing handling.
                if (b.InGameObjectType != null)
                {
                    // Most types count as landed once Position.Y drops below -2 and are queued for
                    // removal. Above 2, some types get an in-flight effect instead, and between -2
                    // and 2 nothing happens.
                    if (b.InGameObjectType.Id == 0 && b.Position.Y > 2.0f) // bullet
                    {
                        if (GameUtilities.Rand.Next(0, 200) == 0)
                        {
                            SoundPlayer.Play2DSfx(SfxType.GunRaked);
                        }
                    }
                    else if (b.InGameObjectType.Id == 0 && b.Position.Y < -2.0f) // bullet
                    {
                        this.landedObjects.Add(b);

                        // Landing effects use the object's X and Z but a fixed height, here 2, not
                        // the object's negative Y.
                        this.tempPosition = b.Position;

                        tempPosition.Y = 2.0f;

                        SoundPlayer.Play2DSfx(SfxType.Barrel);

                        ExplosionEffects.SpawnSplatterBurst(this.tempPosition, 16, 8, this);

                        for (int r = 0; r < 8; ++r)
                        {
                            effectPosition = b.Position;

                            effectPosition.Y = 2.0f;

                            this.mFastSplashParticleSystem.AddNewStandardSplashSmallParticle(effectPosition,
                                new Vector3(GameUtilities.RandomFloat(-.2f, .2f), GameUtilities.RandomFloat(-.3f, .3f), GameUtilities.RandomFloat(-.1f, -.2f)));
                        }
                    }
                    else if (b.InGameObjectType.Id == 1 && b.Position.Y < -2.0f)
                    {
                        this.landedObjects.Add(b);

                        this.tempPosition = b.Position;

                        this.tempPosition.Y = 0.1f;

                        if (GameUtilities.Rand.Next(0, 3) == 0)
                        {
                            SoundPlayer.Play2DSfx(SfxType.Bubbling);
                        }

                        // The poison explosion size argument is rolled from Rand.Next(3, 7) on
                        // each landing.
                        ExplosionEffects.SpawnPoisonExplosion(this.tempPosition, 5, GameUtilities.Rand.Next(3, 7), this, 10f, null);


                        for (int r = 0; r < 3; ++r)
                        {
                            this.effectPosition = b.Position;

                            effectPosition.Y = 1f;

                            this.mSlowSplatterParticleSystem.AddNewPoisonSplatterParticle(effectPosition);
                        }
                    }
                    else if (b.InGameObjectType.Id == 2 && b.Position.Y < -2.0f)
                    {
                        this.landedObjects.Add(b);

                        this.tempPosition = b.Position;

                        this.tempPosition.Y = 0.1f;

                        int x = 0;
                        int y = 0;

                        // The landing point is turned into tile coordinates so the blast applies
                        // to that map cell. x and y start at 0 and are filled by reference.
                        this.ConvertPosToMapTile(this.tempPosition, ref x, ref y);

                        if (GameUtilities.Rand.Next(0, 3) == 0)
                        {
                            SoundPlayer.Play2DSfx(SfxType.Bubbling);
                        }
                        ExplosionEffects.ApplyBlastWithOwner(x, y, this.tempPosition, this, null);
                    }
                    else if (b.InGameObjectType.Id == 3 && b.Position.Y < -2.0f)
                    {
                        this.landedObjects.Add(b);

                        this.tempPosition = b.Position;

                        this.tempPosition.Y = 0.1f;

                        SoundPlayer.Play2DSfx(SfxType.Barrel);

                        ExplosionEffects.SpawnSplatterBurst(this.tempPosition, 6, 4, this);

                        for (int r = 0; r < 3; ++r)
                        {
                            effectPosition = b.Position;

                            effectPosition.Y = 1f;

                            AddStandardSplatterAt(this.effectPosition,
                                new Vector3(GameUtilities.RandomFloat(-0.4f, 0.4f), GameUtilities.RandomFloat(-0.4f, 0.4f), GameUtilities.RandomFloat(-0.2f, -0.1f)));
                        }
                    }
                    else if (b.InGameObjectType.Id == 3 &&  b.Position.Y > 2.0f) // pig
                    {
                        // Type 3 has both a landing branch above and this in-flight branch, which
                        // may start a fire 5 units above the object.
                        if (GameUtilities.Rand.Next(0, 40) == 0)
                        {
                            this.SpawnFire(b.Position, -2f, 2f, 0f, -1f, b.Position.Y + 5f);
                        }
                    }
                    else if (b.InGameObjectType.Id == 10) // plane
                    {
                        // Planes are queued for removal once X goes above 20 or below -600. Until
                        // then there is no height test for them.
                        if (b.Position.X > 20 || b.Position.X < -600)
                        {
                            this.landedObjects.Add(b);
                        }
                        else
                        {

                            if (GameUtilities.Rand.Next(0, 200) == 0)
                            {
                                tempPosition = b.Position;

                                tempPosition.Y -= 2;

                                // The dropped object is type 11, the id the branch below handles
                                // on landing. It starts 2 units under the plane.
                                this.LaunchObjectInRange(11, tempPosition, -19f, -29f);
                            }
                        }
                    }
                    else if (b.InGameObjectType.Id == 11 && b.Position.Y < -2.0f) // bomb
                    {
                        this.landedObjects.Add(b);

                        this.tempPosition = b.Position;

                        this.tempPosition.Y = 0.1f;

                        SoundPlayer.Play2DSfx(SfxType.Barrel);

                        ExplosionEffects.SpawnSplatterBurst(this.tempPosition, 6, 4, this);

                        for (int r = 0; r < 3; ++r)
                        {
                            effectPosition = b.Position;

                            // The splatter from this landing starts at height 3, higher than the 1
                            // used for type 3.
                            effectPosition.Y = 3f;

                            this.AddStandardSplatterAt(this.effectPosition,
                                new Vector3(GameUtilities.RandomFloat(-0.4f, 0.4f), GameUtilities.RandomFloat(-0.4f, 0.4f), GameUtilities.RandomFloat(-0.2f, -0.1f)));
                        }
                    }

                }
            }

            // landedObjects is not cleared in the code shown, so objects already removed may be
            // passed to Remove again, which then finds nothing.
            foreach (InGameObject r in this.landedObjects)
            {
                // Removal is deferred to here so the index loop above never skips an object.
                this.GameObjects.Remove(r);
            }

			// Removing from GameObjects inside its own foreach would break the enumeration, so the
			// loop stops right after the first null it removes. Any further nulls wait for later
			// frames.
			foreach (InGameObject r in this.GameObjects) 
			{
				if (r == null) {
					this.GameObjects.Remove (r);
					break;
				}
			}
                        

        }

    }
}
