/*
 * Tracks one playable character: health, guns and ammo, power-up and buff timers, movement input,
 * and the sprite and draw data that depend on facing. Input setters and the aim vector feed
 * CheckDirection, which picks the facing. Update, called once per frame with the level, counts
 * down every timer, moves the character against the map's block values and safe rectangle, and
 * mixes in explosion pushes and gun recoil. It then refreshes the tile coordinates and the
 * world-space bounding box. Events are raised from the CurrentHealth,
 * SpecialAbilityCurrentCoolDown and gun-switch paths. WriteToBinaryStream and
 * CreateFromBinaryStream share one field order that must stay in step.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RendaTro.GameModel
{
    public class Player
    {
      /// <summary>
      /// Values double as slot indexes into mGuns; the ammo packs index mGuns with them. The nine
      /// values match MaxPlayerGuns, and slot 0 is the one gun the code never checks for ammo.
      /// </summary>
      public enum GunIds
      {
        Pitchfork,
        Uzi,
        Ak,
        Pump,
        Mg,
        DoubleShot,
        Chainsaw,
        Sniper,
        HMG,
      }

        /// <summary>
        /// The first seven values index AmmoCounts and MaxCarryAmmoCount, and Count equals that
        /// length of 7. CanBuyAmmoType takes the namespace-level AmmoType instead of this nested
        /// one.
        /// </summary>
        public enum AmmoType { Pistol, Shotgun, Rifle, Caliber50, Fuel, Toxin, Grenade, Count, None = -1 }

        public static readonly int MaxPlayerGuns = 9;

        /// <summary>
        /// Per-type carry caps indexed by AmmoType, for example Pistol 500 and Shotgun 150.
        /// CheckAmmoMaxLimits clamps AmmoCounts down to these after every gain.
        /// </summary>
        public readonly static int[] MaxCarryAmmoCount =    new int[7] { 500, 150, 999,999, 200, 200, 50 };

        /// <summary>
        /// Each axis of mPositionForce is clamped to plus or minus this value by both
        /// ApplyPressureForceFrom overloads.
        /// </summary>
        public const float MaxForceValueDirection = 0.1f;

        public const float DefaultGunFlashTime = 0.1f;

        /// <summary>
        /// Seconds granted by the DoPowerUp methods; DoPowerUpGoldenAk47Special grants 3 less,
        /// which is 7.
        /// </summary>
        public const float DefaultPowerUpTime = 10.0f;

        /// <summary>
        /// The radius-based ApplyPressureForceFrom also uses this as its push multiplier.
        /// </summary>
        public const float DefaultReviveTime = 20.0f;

        public const float JumpHeightY = 9f;

        public const float JumpingMaxTime = 1f;

        /// <summary>
        /// Half the jump length; JumpingY divides by it so each half of the jump maps onto 0..1
        /// before the sine.
        /// </summary>
        public const float JumpingMaxTimeD2 = 0.5f;

        public const float SplatterMaxTime = 0.75f;

        public const float DefaultUnstoppableTime = 10f;

        public const float DefaultRageTime = 7f;

        public const float DefaultHolyAuraTime = 7f;

        /// <summary>
        /// Each of these events is raised with this player as sender and null args, except
        /// OnGunChanged, which passes the newly selected Gun.
        /// </summary>
        public event GameEvent OnDead;

        public event GameEvent OnLowAmmo;

        public event GameEvent OnLowHealth;

        public event GameEvent OnGunChanged;

        public event GameEvent OnSpecialReady;

        /// <summary>
        /// Latch for OnLowAmmo: Update sets it while the current non-slot-0 gun has 30 or fewer
        /// rounds and raises the event only on the false-to-true change.
        /// </summary>
        public bool IsLowAmmo = false;

        /// <summary>
        /// Latch for OnLowHealth so the event fires once per drop to a quarter of max health, not
        /// on every hit.
        /// </summary>
        public bool IsLowHealth = false;

        private bool mIsMyLocalChar = true;
        public bool IsMyLocalChar
        {
          get
          {
            return mIsMyLocalChar;
          }
          set
          {
            mIsMyLocalChar = value;
          }
        }

        /// <summary>
        /// Controller-driven move flags; the Keyboard set below is tracked separately, and either
        /// set moving in a direction counts.
        /// </summary>
        private bool mMoveUp = false;
        private bool mMoveDown = false;
        private bool mMoveLeft = false;
        private bool mMoveRight = false;

        private bool mMoveUpKeyboard = false;
        private bool mMoveDownKeyboard = false;
        private bool mMoveLeftKeyboard = false;
        private bool mMoveRightKeyboard = false;

        /// <summary>
        /// Chooses how CheckDirection picks the facing: from mCurrentFreeAimDirection when true, or
        /// from the move flags when false.
        /// </summary>
        private bool mIsFreeAimGun = true;
        
        private int mPower;
        private Vector3 mPosition;
        /// <summary>
        /// Scratch vectors reused by the draw-position getters. Vector3 is a struct, so each
        /// getter's result reaches the caller as a copy, and reusing these fields does not alias
        /// earlier results.
        /// </summary>
        private Vector3 mDrawPosition;
        private Vector3 mPositionWithMovementUpDown;

        private CharacterType mCharType;
        private Direction6 mDirection;
        /// <summary>
        /// Reset to 0 by every move-flag setter, and advanced at twice real time in Update.
        /// </summary>
        private float mMoveAnimTimer = 0.0f;
        private bool mIsFireGun = false;
        
        private float mGunCoolDown = 0f;
        /// <summary>
        /// Vertical bob offset, sin(mMoveTimer * MovementSpeed), always within -1..1, added to Y by
        /// the MovementUpDown getters.
        /// </summary>
        private float mMoveZValue = 0f;
        private float mMoveTimer = 0f;

        private float mCurrentHealth;

        private Matrix mShadowScaleMatrix;

        /// <summary>
        /// Aim vector in the X/Z plane; CheckDirection reads it for facing, and DoGunBackForce
        /// pushes opposite to it.
        /// </summary>
        private Vector3 mCurrentFreeAimDirection = Vector3.Zero;

        /// <summary>
        /// Idle time in seconds; Update resets it whenever the gun is cooling down or the character
        /// moves.
        /// </summary>
        public float mDidNothingTime = 0f;

        /// <summary>
        /// Pending push per axis, consumed by Update's back-force step; AddBackForce adds to it,
        /// while DoGunBackForce overwrites X and Z.
        /// </summary>
        private Vector3 mCurrentBackForce = Vector3.Zero;

        private float mGunFlashTime = 0f;

        /// <summary>
        /// Set on every Update; the CurrentHealth setter uses it in fortification mode. Before the
        /// first Update it is null, so fortification damage is then simply dropped.
        /// </summary>
        private Level mLevel;


        private float mJerkTimer = 0f;

      /// <summary>
      /// Adds to any pending push rather than replacing it.
      /// </summary>
      public void AddBackForce(Vector3 currentbackforce)
      {
        mCurrentBackForce += currentbackforce;
      }

      public Vector3 CurrentBackForce
      {
        get
        {
          return mCurrentBackForce;
        }
      }

        public Direction6 Direction
        {
            get
            {
                return mDirection;
            }
        }

        /// <summary>
        /// Slot in mGuns of the selected gun; starts at slot 0.
        /// </summary>
        private int mCurrentGunIndex = 0;

        /// <summary>
        /// No null check: the selected slot must hold a gun, or callers get null and the ammo
        /// lookups in Update throw.
        /// </summary>
        public Gun CurrentGun
        {
            get
            {
                return mGuns[mCurrentGunIndex];
            }
        }

        /// <summary>
        /// The last two committed steps per axis, [0] older and [1] newer. Update subtracts both to
        /// back the character out when it stands on a blocked tile.
        /// </summary>
        private float[] mLastMovementX = new float[2];
        private float[] mLastMovementZ = new float[2];

        /// <summary>
        /// Explosion push added to movement each frame until mPositionMaxForceTimer runs out; each
        /// axis stays within MaxForceValueDirection.
        /// </summary>
        private Vector3 mPositionForce = Vector3.Zero;

        public Vector3 PreBuildMousePosV3 = Vector3.Zero;

        public Vector3 PlayerAimDirection = Vector3.Zero;

        /// <summary>
        /// While true, Update drains the special-ability cooldown faster.
        /// </summary>
        private bool mIsOnGuaranaPlant;
        public bool IsOnGuaranaPlant
        {
          get
          {
            return mIsOnGuaranaPlant;
          }
          set
          {
            mIsOnGuaranaPlant = value;
          }
        }

        private bool mIsGunForcing = true;
        public bool IsGunForcing
        {
          get
          {
            return mIsGunForcing;
          }
          set
          {
            mIsGunForcing = value;
          }
        }

        /// <summary>
        /// Seconds left; Update counts it down and zeroes it one frame after it reaches 0 or below,
        /// so it can be slightly negative for a frame. Test with &gt; 0.
        /// </summary>
        private float mHasDragonBullets = 0f;

        public float HasDragonBullets
        {
          get
          {
            return mHasDragonBullets;
          }
          set
          {
            mHasDragonBullets = value;
          }
        }

        private float mHasYetiBullets = 0f;

        public float HasYetiBullets
        {
          get
          {
            return mHasYetiBullets;
          }
          set
          {
            mHasYetiBullets = value;
          }
        }

        private float mHasCobraBullets = 0f;

        public float HasCobraBullets
        {
          get
          {
            return mHasCobraBullets;
          }
          set
          {
            mHasCobraBullets = value;
          }
        }

        private bool mHasFortification = false;

        public bool HasFortification
        {
          get
          {
            return mHasFortification;
          }
          set
          {
            mHasFortification = value;
          }
        }
        

        /// <summary>
        /// Seconds left for each power-up; &gt; 0 means active. The DoPowerUp methods grant one
        /// only when none of these is positive, except DoPowerUpGoldenAk47Special.
        /// </summary>
        public float IsPowerUpGoldenAk47 = 0f;
        public float IsPowerUpMini = 0f;
        public float IsPowerUpAtom = 0f;
        public float IsPowerUpNapalm = 0f;
        public float IsPowerUpGun = 0f;
        public float IsPowerUpFlamer = 0f;
        public float IsPowerUpToxin = 0f;
        public float IsPowerUpExplo = 0f;

        /// <summary>
        /// Counts down in Update only while the player's team is not dead.
        /// </summary>
        public float IsReviveTimer = 0f;

        /// <summary>
        /// Slot index equals GunType.Id (see AddNewGun); empty slots are null.
        /// </summary>
        private Gun[] mGuns = new Gun[Player.MaxPlayerGuns];

        /// <summary>
        /// Rounds held per AmmoType index. Guns sharing an ammo type draw from the same count.
        /// </summary>
        public int[] AmmoCounts = new int[7] { 0, 0, 0, 0, 0, 0, 0 };

        /// <summary>
        /// Multiplier on mPositionForce; as computed in Update it works out to 1 whenever
        /// mPositionMaxForceTimer is nonzero.
        /// </summary>
        float mFactorMoveForce = 0f;
        float mPositionForceTimer = 0f;
        float mPositionMaxForceTimer = 0f;

        /// <summary>
        /// Character-type box offset by mPosition. It is refreshed only by
        /// UpdateTransformedBoundingBox, so it lags a direct Position change until the next Update.
        /// </summary>
        BoundingBox mTransformedBoundingBox;

        /// <summary>
        /// Seconds until the special ability is ready; 0 means ready.
        /// </summary>
        private float mSpecialAbilityCurrentCoolDown=0f;

        /// <summary>
        /// Remaining seconds of the current firing burst; when it runs out, Update stops firing and
        /// clears the gun cooldown.
        /// </summary>
        float mSpawnGunTimer = 0f;
        int mIndex;
        /// <summary>
        /// Fractional animation frame; GetCurrentTexture truncates it to an index.
        /// </summary>
        float mCurrentMoveAnimCounter = 0f;

        /// <summary>
        /// Written by CheckDirection in free-aim mode from the aim vector.
        /// </summary>
        public float MouseDegree = 0;

        /// <summary>
        /// Jump progress from 1 down to 0; Update subtracts elapsed time, so a full jump lasts one
        /// second.
        /// </summary>
        private float mJumping = 0f;

        /// <summary>
        /// While mShockTimer is positive, Update multiplies movement speed by this value.
        /// </summary>
        private float mShockValue;
        private float mShockTimer = 0f;

        public bool IsShowBuildMenu;

        public bool IsPlaceBuild;

        public int CurrentBuildCategoryId;

        /// <summary>
        /// Build-menu selection, kept in 0..7 by the BuildButSelIndex setter.
        /// </summary>
        private int mBuildButSelIndex;

        public float SplatterTimer;


        public Gun[] Guns
        {
          get
          {
            return mGuns;
          }
          set
          {
            mGuns = value;
          }
        }

        public float SpawnGunTimer
        {
            get
            {
                return mSpawnGunTimer;
            }
            set
            {
                mSpawnGunTimer = value;
                // Any value at or below zero ends firing through IsFireGun, whose false branch
                // also zeros this timer and GunCoolDown.
                if (mSpawnGunTimer<=0f)
                {
                    IsFireGun = false;
                }
            }
        }

        /// <summary>
        /// IsPowerUpGun is included here, so it blocks the other DoPowerUp grants even though the
        /// firing and damage code ignores it.
        /// </summary>
        public bool IsAPowerUpActive()
        {
          if (IsPowerUpAtom > 0f || IsPowerUpMini > 0f || IsPowerUpNapalm > 0f || IsPowerUpGun > 0f || IsPowerUpGoldenAk47 > 0f || IsPowerUpFlamer > 0f || IsPowerUpToxin > 0f || IsPowerUpExplo > 0f)
          {
            return true;
          }
          return false;
        }

        /// <summary>
        /// Checks the timers in a fixed priority and returns the first positive one, or -1 when
        /// none is active. With only IsPowerUpGun at 4 seconds it returns 4.
        /// </summary>
        public float GetActivePowerUpTime()
        {
          if (IsPowerUpAtom > 0f)
          {
            return IsPowerUpAtom;
          }
          else if (IsPowerUpMini > 0f)
          {
            return IsPowerUpMini;
          }
          else if (IsPowerUpNapalm > 0f)
          {
            return IsPowerUpNapalm;
          }
          else if (IsPowerUpGun > 0f)
          {
            return IsPowerUpGun;
          }
          else if (IsPowerUpGoldenAk47 > 0f)
          {
            return IsPowerUpGoldenAk47;
          }
          else if (IsPowerUpFlamer > 0f)
          {
            return IsPowerUpFlamer;
          }
          else if (IsPowerUpToxin > 0f)
          {
            return IsPowerUpToxin;
          }
          else if (IsPowerUpExplo > 0f)
          {
            return IsPowerUpExplo;
          }
          
          return -1f;
        }

        /// <summary>
        /// ammoType must be 0..6, the length of both arrays, or indexing throws.
        /// </summary>
        public bool IsAmmoLimitReached(int ammoType)
        {
          if (AmmoCounts[ammoType] >= MaxCarryAmmoCount[ammoType])
          {
            return true;
          }
          return false;
        }

        public float SpecialAbilityCurrentCoolDown
        {
            get
            {
                return mSpecialAbilityCurrentCoolDown;
            }
            set
            {
                mSpecialAbilityCurrentCoolDown = value;
                // Clamps any value at or below zero to 0 and raises OnSpecialReady on every such
                // assignment, even if it was already 0. Update only assigns while the cooldown is
                // positive, so there it fires once per cooldown.
                if (mSpecialAbilityCurrentCoolDown<=0f)
                {
                    mSpecialAbilityCurrentCoolDown = 0f;
                    if (OnSpecialReady!=null)
                    {
                        OnSpecialReady(this,null);
                    }
                }
            }
        }
        public float Jumping
        {
            get
            {
                return mJumping;
            }
            set
            {
                // Capped at 1 so a stronger blast cannot lengthen a jump past one second; there is
                // no lower clamp here.
                mJumping = value;
                if (mJumping>1f)
                {
                    mJumping = 1f;
                }
            }
        }

        /// <summary>
        /// A sine arc raised to the power 1.3. At Jumping 1 and 0 the height is 0; at 0.5 both
        /// branches give sin(1) ≈ 0.841, so (9 * 0.841)^1.3 ≈ 13.9 at the peak. The final return is
        /// reached only if Jumping is NaN.
        /// </summary>
        public float JumpingY
        {
            get
            {
              if (Jumping >= 0.5f)
              {
                return (float)Math.Pow(JumpHeightY * (float)Math.Sin(1f - ((Jumping - 0.5f) / JumpingMaxTimeD2)), 1.3f);
              }
              else if (Jumping < 0.5f)
              {
                return (float)Math.Pow(JumpHeightY * (float)Math.Sin(Jumping / JumpingMaxTimeD2), 1.3f);
              }
              return JumpHeightY;
            }
        }

        public bool IsJumping
        {
            get
            {
                if (mJumping <= 0f)
                {
                    return false;
                }
                return true;
            }
        }

        public float ShockValue
        {
            get
            {
                return mShockValue;
            }
            set
            {
                mShockValue = value;
            }
        }


        public float ShockTimer
        {
            get
            {
                return mShockTimer;
            }
            set
            {
                mShockTimer = value;
            }
        }

        /// <summary>
        /// Seconds spent on the current map tile; Update resets it when the tile changes or the
        /// player is dead.
        /// </summary>
        public float OnTheSameMapTileTimer
        {
            get;
            set;
        }

      
        public float JerkTimer
        {
          get
          {
            return mJerkTimer;
          }
          set
          {
            mJerkTimer = value;
          }
        }

        public bool IsMaxHealth
        {
          get
          {
            // Compares against the character type's MaxHealth; the CurrentHealth setter keeps
            // health at or below it when MaxHealth is positive.
            if (CurrentHealth >= mCharType.MaxHealth)
            {
              return true;
            }
            return false;
          }
        }

        private float mBurningTime = 0f;
        public float BurningTime
        {
          get
          {
            return mBurningTime;
          }
          set
          {
            mBurningTime = value;
          }
        }

        /// <summary>
        /// While positive, movement through partial blocks is halved in cost and speed doubled; see
        /// UnstoppableBlockReduction and UnstoppableSpeedEnhancement.
        /// </summary>
        public float IsUnstoppableTime
        {
          set;get;
        }

        public float IsRageTime
        {
          set;get;
        }

        public float IsHolyAuraTime
        {
          set;get;
        }

        public float IsHolyAuraSpawnTime
        {
          set;get;
        }

        /// <summary>
        /// While positive, the CurrentHealth setter ignores any decrease but still allows healing.
        /// </summary>
        public float ImmunityTimer
        {
          set;
          get;
        }

        public bool IsFreeAimGun
        {
          get
          {
            return mIsFreeAimGun;
          }
          set
          {
            mIsFreeAimGun = value;
          }
        }

        public Vector3 CurrentFreeAimDirection
        {
            get
            {
                return mCurrentFreeAimDirection;
            }
            set
            {
                mCurrentFreeAimDirection = value;
            }
        }

        

        public BoundingBox TransformedBoundingBox
        {
          get
          {
            return mTransformedBoundingBox;
          }
          set
          {
            mTransformedBoundingBox = value;
          }
        }

      
        public float HealthInPercent
        {
            get
            {
                // Fraction of MaxHealth, 0 when dead and 1 when full, since the setter clamps
                // health to MaxHealth.
                return mCurrentHealth / mCharType.MaxHealth;
            }
        }
        public float SpecialAbilityCurrentCoolDownPercent
        {
            get
            {
                // Rises from 0 when the cooldown starts to 1 when ready: with
                // SpecialAbilityCoolDown 20 and 5 seconds left, (20 - 5) / 20 = 0.75.
                return (mCharType.SpecialAbilityCoolDown - mSpecialAbilityCurrentCoolDown) / mCharType.SpecialAbilityCoolDown;
            }
        }
        public float CurrentHealth
        {
            set
            {
              // The old value is kept so each branch can tell damage (value < cur) from healing
              // and detect the transition to death.
              float cur = mCurrentHealth;

              // Immunity blocks only decreases; healing passes through.
              if (value < cur && ImmunityTimer > 0f)
              {
                return;
              }

              // In fortification mode damage never touches health; it is taken from the charge of
              // the map tile the player stands on, and healing is ignored too because of the
              // return.
              if (mHasFortification && cur > value)
              {
                // Damage on fortification mode
                if (mLevel!=null)
                {
                  if (mLevel.GameMap.IsInsideMapBounds(CurrentXTilePosition, CurrentYTilePosition))
                  {
                    mLevel.GameMap.MapTilesCharges[CurrentXTilePosition, CurrentYTilePosition]-= cur-value;
                  }
                }
                return;
              }

              // With the explo power-up active, damage is dropped entirely; healing falls through
              // to the branch below.
              if (IsPowerUpExplo > 0f && cur > value)
              {
                // No damage while the explo power-up is active
              }
              else if (IsPowerUpAtom > 0f || IsPowerUpMini>0f || IsPowerUpNapalm>0f || IsPowerUpGoldenAk47>0f || IsPowerUpFlamer>0f || IsPowerUpToxin>0f || IsPowerUpExplo>0f)
              {
                // Damage during any other listed power-up is cut to a quarter: a hit from 80 to 60
                // removes only 5. IsPowerUpGun is not in the list, so it takes full damage.
                if (cur > value)
                {
                  float diff = (cur - value);
                  diff *= 0.25f;
                  mCurrentHealth-= diff;
                }
                else
                {
                  mCurrentHealth = value;
                }
              }
              else
              {
                mCurrentHealth = value;
              }

              // Healing above the cap is trimmed; the cap is skipped when MaxHealth is not
              // positive.
              if (mCurrentHealth > mCharType.MaxHealth && mCharType.MaxHealth>0)
                {
                    mCurrentHealth = mCharType.MaxHealth;
                }

                // Raises OnLowHealth once, when health first falls to a quarter of MaxHealth or
                // below while still alive; the latch clears above the threshold or at death.
                if (mCurrentHealth <= mCharType.MaxHealth/4 && mCurrentHealth>0f && !IsLowHealth)
                {
                    if (OnLowHealth!=null)
                    {
                        OnLowHealth(this, null);
                    }
                    IsLowHealth = true;
                }
                else if (mCurrentHealth > mCharType.MaxHealth/4 || mCurrentHealth <= 0f)
                {
                    IsLowHealth = false;
                }

                // OnDead fires only on the step from positive to non-positive, so further damage
                // to a dead player raises nothing and health stays pinned at 0.
                if (mCurrentHealth <= 0 && cur>0f)
                {
                    mCurrentHealth = 0;
                    if (OnDead != null)
                    {
                        OnDead(this,null);
                    }
                }
            }
            get
            {
                return mCurrentHealth;
            }
        }

        public bool IsDead
        {
            get
            {
                if (mCurrentHealth <= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public int Power
        {
            get { return mPower; }
            set { mPower = value; }
        }

        public float GunCoolDown
        {
            get { return mGunCoolDown; }
            set { mGunCoolDown = value; }
        }

        public Vector3 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        /// <summary>
        /// Offsets X and Z by 5 from the logical position; both ApplyPressureForceFrom overloads
        /// measure distance from this point, not from Position.
        /// </summary>
        public Vector3 DrawPosition
        {
          get
          {
            mDrawPosition.X = mPosition.X + 5f;
            mDrawPosition.Y = mPosition.Y;
            mDrawPosition.Z = mPosition.Z + 5f;
            return mDrawPosition;
          }
        }

        public CharacterType CharacterType
        {
            get
            {
                return mCharType;
            }
            set
            {
                mCharType = value;
            }
        }

        public Matrix ShadowScaleMatrix
        {
            get
            {
                return mShadowScaleMatrix;
            }
            set
            {
                mShadowScaleMatrix = value;
            }
        }
      
        /// <summary>
        /// Logical position with the walking bob added to Y; the getters below add the same +5 X/Z
        /// draw offset and shift Z slightly for the gun (-0.1) and arm (-0.2) layers.
        /// </summary>
        public Vector3 PositionWithMovementUpDown
        {
          get
          {
            mPositionWithMovementUpDown.X = mPosition.X;
            mPositionWithMovementUpDown.Y = mPosition.Y + mMoveZValue ;
            mPositionWithMovementUpDown.Z = mPosition.Z ;
            return mPositionWithMovementUpDown;
          }
        }


        public Vector3 DrawPositionWithMovementUpDown
        {
          get
          {
            mPositionWithMovementUpDown.X = mPosition.X + 5f;
            mPositionWithMovementUpDown.Y = mPosition.Y + mMoveZValue;
            mPositionWithMovementUpDown.Z = mPosition.Z + 5f;
            return mPositionWithMovementUpDown;
          }
        }

        public Vector3 DrawPositionWithMovementUpDownGun
        {
          get
          {
            mPositionWithMovementUpDown.X = mPosition.X + 5f;
            mPositionWithMovementUpDown.Y = mPosition.Y + mMoveZValue;
            mPositionWithMovementUpDown.Z = mPosition.Z + 5f - 0.1f;
            return mPositionWithMovementUpDown;
          }
        }


        public Vector3 DrawPositionGun
        {
          get
          {
            mPositionWithMovementUpDown.X = mPosition.X + 5f;
            mPositionWithMovementUpDown.Y = mPosition.Y;
            mPositionWithMovementUpDown.Z = mPosition.Z + 5f - 0.1f;
            return mPositionWithMovementUpDown;
          }
        }

        public Vector3 DrawPositionWithMovementUpDownArm
        {
          get
          {
            mPositionWithMovementUpDown.X = mPosition.X + 5f;
            mPositionWithMovementUpDown.Y = mPosition.Y + mMoveZValue;
            mPositionWithMovementUpDown.Z = mPosition.Z + 5f - 0.2f;
            return mPositionWithMovementUpDown;
          }
        }

        public Vector3 DrawPositionWithMovementUpDownTalkBubblePos
        {
          get
          {
            mPositionWithMovementUpDown.X = mPosition.X + 5f;
            // Raises the bubble 14 units above the bobbing body position.
            mPositionWithMovementUpDown.Y = mPosition.Y + mMoveZValue + 14f;
            mPositionWithMovementUpDown.Z = mPosition.Z + 5f;
            return mPositionWithMovementUpDown;
          }
        }

        public int Index
        {
            get
            {
                return mIndex;
            }
            set
            {
                mIndex = value;
            }
        }

        /// <summary>
        /// -1 until assigned; the constructors set it from their controllerId argument.
        /// </summary>
        private int mControllerId = -1;
        public int ControllerId
        {
            get
            {
                return mControllerId;
            }
            set
            {
                mControllerId = value;
            }
        }


        public float IsMovingSoundTimer
        {
          set;get;
        }

        /// <summary>
        /// Same eight-flag test that Update uses to advance the walk animation.
        /// </summary>
        public bool IsMoving
        {
          get
            {
                if (mMoveDown || mMoveUp || mMoveLeft || mMoveRight || mMoveDownKeyboard || mMoveUpKeyboard || mMoveLeftKeyboard || mMoveRightKeyboard)
                {
                    return true;
                }
                return false;
            }
        }

        public bool MoveUp
        {
            get { return mMoveUp; }
            set
            {
                // Every move setter resets the animation timer and recomputes the facing, even
                // when the flag value does not change.
                mMoveUp = value;
                mMoveAnimTimer = 0;

                CheckDirection();
            }
        }

        public bool MoveDown
        {
            get { return mMoveDown; }
            set
            {
                mMoveDown = value;
                mMoveAnimTimer = 0;

                CheckDirection();
            }
        }

        public bool MoveLeft
        {
            get { return mMoveLeft; }
            set
            {
                mMoveLeft = value;
                mMoveAnimTimer = 0;
                CheckDirection();
            }
        }

        public bool MoveRight
        {
            get { return mMoveRight; }
            set
            {
                mMoveRight = value;
                mMoveAnimTimer = 0;
                CheckDirection();
            }
        }

        public bool MoveUpKeyboard
        {
            get { return mMoveUpKeyboard; }
            set
            {
                mMoveUpKeyboard = value;
                mMoveAnimTimer = 0;
                CheckDirection();
            }
        }

        public bool MoveDownKeyboard
        {
            get { return mMoveDownKeyboard; }
            set
            {
                mMoveDownKeyboard = value;
                mMoveAnimTimer = 0;
                CheckDirection();
            }
        }

        public bool MoveLeftKeyboard
        {
            get { return mMoveLeftKeyboard; }
            set
            {
                mMoveLeftKeyboard = value;
                mMoveAnimTimer = 0;
                CheckDirection();
            }
        }

        public bool MoveRightKeyboard
        {
            get { return mMoveRightKeyboard; }
            set
            {
                mMoveRightKeyboard = value;
                mMoveAnimTimer = 0;
                CheckDirection();
            }
        }

        public Direction6 Direction6
        {
            get { return mDirection; }
            set { mDirection = value; }
        }

        public float MoveAnimTimer
        {
            get { return mMoveAnimTimer; }
            set { mMoveAnimTimer = value; }
        }

        public bool IsFireGun
        {
            get 
            { 
                return mIsFireGun; 
            }
            set 
            {
              // Only the false-to-true edge starts a burst; setting true while already firing
              // changes nothing. The burst length follows the first active power-up in this order,
              // or the gun's SpawnBulletsTime otherwise.
              if (value && !mIsFireGun)
              {
                mIsFireGun = value;
                if (IsPowerUpMini > 0f)
                {
                  mSpawnGunTimer = 4f;
                }
                else if (IsPowerUpGoldenAk47 > 0f)
                {
                  mSpawnGunTimer = 2f;
                }
                else if (IsPowerUpAtom > 0f)
                {
                  mSpawnGunTimer = 0.5f;
                }
                else if (IsPowerUpToxin > 0f)
                {
                  mSpawnGunTimer = 2.5f;
                }
                else if (IsPowerUpExplo > 0f)
                {
                  // Unlimited
                }
                else if (IsPowerUpFlamer > 0f)
                {
                  mSpawnGunTimer = 2.5f;
                }
                else if (IsPowerUpNapalm > 0f)
                {
                  mSpawnGunTimer = 3f;
                }
                else
                {
                  // Reached also when only IsPowerUpGun is active, and needs a non-null
                  // CurrentGun.
                  mSpawnGunTimer = CurrentGun.GunType.SpawnBulletsTime;
                }
              }
              else if (!value)
              {
                // Stopping clears the burst timer and the gun cooldown together, so the next press
                // starts a fresh burst.
                mIsFireGun = false;
                mSpawnGunTimer = 0;
                GunCoolDown = 0f;
              }
            }
        }

        public float MoveTimer
        {
            get
            {
                return mMoveTimer;
            }
            set
            {
                mMoveTimer = value;
            }
        }

        public float MoveZValue
        {
            get
            {
                return mMoveZValue;
            }
            set
            {
                mMoveZValue = value;
            }
        }


        public float GunFlashTime
        {
            get
            {
                return mGunFlashTime;
            }
            set
            {
                mGunFlashTime = value;
            }
        }


        /// <summary>
        /// Scales how much a tile's block value slows movement: a 0.6 tile leaves 1 - 0.6 = 0.4 of
        /// normal speed, but 1 - 0.3 = 0.7 while unstoppable.
        /// </summary>
        public float UnstoppableBlockReduction
        {
          get
          {
            if (IsUnstoppableTime > 0f)
            {
              return 0.5f;
            }
            return 1f;
          }
        }

        public float UnstoppableSpeedEnhancement
        {
          get
          {
            if (IsUnstoppableTime > 0f)
            {
              return 2f;
            }
            return 1f;
          }
        }

        /// <summary>
        /// Tile coordinates from the last Update, -1 before the first one.
        /// </summary>
        public int CurrentXTilePosition
        {
          get
          {
            return mCurrentXTilePosition;
          }
        }

        public int CurrentYTilePosition
        {
          get
          {
            return mCurrentYTilePosition;
          }
        }

        int mCurrentXTilePosition = -1;
        int mCurrentYTilePosition = -1;

        /// <summary>
        /// Cycles forward to the next filled slot, wrapping after the last. A switch is allowed
        /// only when no burst is running or the current non-slot-0 gun has no ammo. It needs at
        /// least one filled slot, or the loop never exits. Guns with no ammo are not skipped;
        /// Update calls it again each frame while the selected gun is empty.
        /// </summary>
        public bool NextWeapon()
        {
            bool canFire = false;
            if (mCurrentGunIndex > 0)
            {
                // Despite its name, this is true when the current gun is out of ammo; slot 0 is
                // never treated as empty.
                canFire = AmmoCounts[(int)mGuns[mCurrentGunIndex].GunType.AmmoType] <= 0;
            }

            if (mSpawnGunTimer <= 0f || canFire)
            {
                if (canFire)
                {
                    IsFireGun = false;
                    GunCoolDown = 0f;
                    mSpawnGunTimer = 0f;
                }
                int orgIndex = mCurrentGunIndex;
                // Example with guns in slots 0, 1 and 3 and current slot 1: slot 2 is null, so it
                // stops at 3.
                do
                {
                    mCurrentGunIndex++;
                    if (mCurrentGunIndex >= Player.MaxPlayerGuns)
                    {
                        mCurrentGunIndex = 0;
                    }
                }
                while (mGuns[mCurrentGunIndex] == null);

                // Returning to the start slot means there is only one gun, so no switch and no
                // event.
                if (orgIndex == mCurrentGunIndex)
                {
                    //Do not switch -> still cool down or same gun
                    return false;
                }
                else
                {
                    if (OnGunChanged!=null)
                    {
                        OnGunChanged(this, mGuns[mCurrentGunIndex]);
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Like NextWeapon, but walking backwards and also skipping non-slot-0 guns with no ammo.
        /// Slot 0 is always accepted, so the loop ends as long as slot 0 or some gun with ammo
        /// exists.
        /// </summary>
        public bool PreviousWeapon()
        {
            bool canFire = false;
            if (mCurrentGunIndex > 0)
            {
                canFire = AmmoCounts[(int)mGuns[mCurrentGunIndex].GunType.AmmoType] <= 0;
            }

            if (mSpawnGunTimer <= 0f || canFire)
            {
                if (canFire)
                {
                  IsFireGun = false;
                  GunCoolDown = 0f;
                  mSpawnGunTimer = 0f;
                }

              
                int orgIndex = mCurrentGunIndex;
                do
                {
                    mCurrentGunIndex--;
                    if (mCurrentGunIndex < 0)
                    {
                        mCurrentGunIndex = Player.MaxPlayerGuns-1;
                    }
                }
                while (mGuns[mCurrentGunIndex] == null || (mCurrentGunIndex!=0 && AmmoCounts[(int)mGuns[mCurrentGunIndex].GunType.AmmoType] <= 0));

                if (orgIndex == mCurrentGunIndex)
                {
                    //Do not switch -> still cool down or same gun
                    return false;
                }
                else
                {
                  if (OnGunChanged != null)
                  {
                    OnGunChanged(this, mGuns[mCurrentGunIndex]);
                  }
                    return true;
                }
            }

            return false;
        }

        public int BuildButSelIndex
        {
            get
            {
                return mBuildButSelIndex;
            }
            set
            {
                // Wraps rather than clamps: -1 becomes 7 and any value above 7 becomes 0. While
                // IsInCategoryBuildMenu, the chosen index is mirrored into CurrentBuildCategoryId.
                if (value < 0)
                {
                    mBuildButSelIndex = 7;
                    if (IsInCategoryBuildMenu)
                    {
                        CurrentBuildCategoryId = 7;
                    }
                }
                else if (value > 7)
                {
                    mBuildButSelIndex = 0;
                    if (IsInCategoryBuildMenu)
                    {
                        CurrentBuildCategoryId = 0;
                    }
                }
                else
                {
                    mBuildButSelIndex = value;
                    if (IsInCategoryBuildMenu)
                    {
                        CurrentBuildCategoryId = value;
                    }
                }
            }
        }




        public bool IsInCategoryBuildMenu = true;



        /// <summary>
        /// Uses one number for both controller id and index.
        /// </summary>
        public Player(CharacterType chartype, int controllerIdOrIndex, bool isMyLocalChar)
          : this(chartype,controllerIdOrIndex,controllerIdOrIndex, isMyLocalChar)
        {
           
        }

        /// <summary>
        /// Starts at full health, power 100, at the origin, with no guns. CurrentGun is null until
        /// AddNewGun fills slot 0, so Update must not run before then.
        /// </summary>
        public Player(CharacterType chartype, int controllerId, int index, bool isMyLocalChar)
        {
          mIsMyLocalChar = isMyLocalChar;
            Power = 100;            
            Position = new Vector3(0f, 0.0f, 0f);
            mCharType = chartype;
            ControllerId = controllerId;
            mIndex = index;

            mCurrentHealth = mCharType.MaxHealth;
            mShadowScaleMatrix = Matrix.CreateScale(mCharType.ShadowScale);
            
            // AmmoCounts is already zeroed by its initializer; this reset keeps the constructor
            // self-contained.
            for (int i = 0; i < 7; i++)
            {
              AmmoCounts[i] = 0;
            }

            // Brings the world box in line with the initial position.
            UpdateTransformedBoundingBox();
        }

        public Player(float health, int power, Vector3 position, CharacterType chartype, int controllerId, bool isMyLocalChar)
          : this(health, power,position,chartype,controllerId, controllerId, isMyLocalChar)
        {
        }

        /// <summary>
        /// Same as the other constructor but with caller-supplied health, power and position.
        /// </summary>
        public Player(float health, int power, Vector3 position, CharacterType chartype, int controllerId, int index, bool isMyLocalChar)
        {
          mIsMyLocalChar = isMyLocalChar;
            mPower = power;
            mPosition = position;
            mCharType = chartype;
            ControllerId = controllerId;
            mIndex = index;

            mCurrentHealth = health;
            mShadowScaleMatrix = Matrix.CreateScale(mCharType.ShadowScale);
            
            for (int i = 0; i < 7; i++)
            {
              AmmoCounts[i] = 0;
            }

            UpdateTransformedBoundingBox();
        }

        /// <summary>
        /// Resets power, position and health for the new type but keeps guns, ammo and timers. The
        /// bounding box is not refreshed until the next Update.
        /// </summary>
        public void SetCharacterType(CharacterType chartype)
        {
            mPower = 100;
            Position = new Vector3(0f, 0.0f, 0f);
            mCharType = chartype;

            mCurrentHealth = mCharType.MaxHealth;
            mShadowScaleMatrix = Matrix.CreateScale(mCharType.ShadowScale);
            
        }

        /// <summary>
        /// Shifts the type's local box by the position: a box from (-2,0,-2) to (2,10,2) at
        /// (100,0,50) becomes (98,0,48) to (102,10,52).
        /// </summary>
        public void UpdateTransformedBoundingBox()
        {
            mTransformedBoundingBox.Min.X = mCharType.BoundingBox.Min.X + mPosition.X;
            mTransformedBoundingBox.Min.Y = mCharType.BoundingBox.Min.Y + mPosition.Y;
            mTransformedBoundingBox.Min.Z = mCharType.BoundingBox.Min.Z + mPosition.Z;
            mTransformedBoundingBox.Max.X = mCharType.BoundingBox.Max.X + mPosition.X;
            mTransformedBoundingBox.Max.Y = mCharType.BoundingBox.Max.Y + mPosition.Y;
            mTransformedBoundingBox.Max.Z = mCharType.BoundingBox.Max.Z + mPosition.Z;
        }

        /// <summary>
        /// Order matters: timers are decremented first, then movement is resolved against the map
        /// using the block value, and finally tile tracking and the bounding box are refreshed from
        /// the new position.
        /// </summary>
        public void Update(float elapsedTimeInSec, Level level,float tileSize, Team team)
        {
            mLevel = level;
            OnTheSameMapTileTimer += elapsedTimeInSec;

            SplatterTimer -= elapsedTimeInSec;
            
            // Requires the selected slot to be non-null, since its GunType is read.
            if (mCurrentGunIndex!=0 && AmmoCounts[(int)Guns[mCurrentGunIndex].GunType.AmmoType]<=0)
            {
                NextWeapon();
            }

            // The low-ammo threshold is 30 rounds; slot 0 never counts as low.
            if (mCurrentGunIndex!=0 && AmmoCounts[(int)Guns[mCurrentGunIndex].GunType.AmmoType]<=30)
            {
                if (IsLowAmmo == false)
                {
                    if (OnLowAmmo!=null)
                    {
                        OnLowAmmo(this,null);
                    }
                }
                IsLowAmmo = true;
            }
            else
            {
                IsLowAmmo = false;
            }

            if (ImmunityTimer > 0f)
            {
              ImmunityTimer -= elapsedTimeInSec;
              if (ImmunityTimer < 0f)
              {
                ImmunityTimer = 0f;
              }
            }

            if (mJumping > 0f)
            {
                mJumping -= elapsedTimeInSec;
                if (mJumping < 0f)
                {
                    mJumping = 0f;
                }
            }

            if (mJerkTimer>0f)
            {
              mJerkTimer -= elapsedTimeInSec;
              if (mJerkTimer<0f)
              {
                mJerkTimer = 0f;
              }
            }

            if (mBurningTime>0f)
            {
              mBurningTime -= elapsedTimeInSec;
              if (mBurningTime<0f)
              {
                mBurningTime = 0f;
              }
            }
            if (IsReviveTimer > 0f && !team.IsDead)
            {
              IsReviveTimer -= elapsedTimeInSec;
              if (IsReviveTimer < 0f)
              {
                IsReviveTimer = 0f;
              }
            }

            // When the burst runs out, firing stops and the cooldown is cleared so the next press
            // can start a new burst.
            if (mSpawnGunTimer > 0f)
            {
                mSpawnGunTimer -= elapsedTimeInSec;
                if (mSpawnGunTimer <= 0f)
                {
                  mSpawnGunTimer = 0f;
                  IsFireGun = false;
                  GunCoolDown = 0f;
                }
            }


            if (mShockTimer > 0f)
            {
                mShockTimer -= elapsedTimeInSec;
                if (mShockTimer<0f)
                {
                    mShockTimer = 0f;
                }
            }

            if (SpecialAbilityCurrentCoolDown > 0f)
            {
              if (mIsOnGuaranaPlant)
              {
                // On the plant, each frame also subtracts 0.35% of the remaining time: with 10 s
                // left and a 0.016 s frame, it drops by 0.051 instead of 0.016. The property
                // setter raises OnSpecialReady when it reaches 0.
                SpecialAbilityCurrentCoolDown -= elapsedTimeInSec + (SpecialAbilityCurrentCoolDown * 0.35f/100f);
              }
              else
              {
                SpecialAbilityCurrentCoolDown -= elapsedTimeInSec;
              }
              if (SpecialAbilityCurrentCoolDown < 0f)
              {
                SpecialAbilityCurrentCoolDown = 0f;
              }
            }

            
            if (mHasCobraBullets > 0f)
            {
              mHasCobraBullets -= elapsedTimeInSec;
            }
            else
            {
              mHasCobraBullets = 0f;
            }
            if (mHasDragonBullets > 0f)
            {
              mHasDragonBullets -= elapsedTimeInSec;
            }
            else
            {
              mHasDragonBullets = 0f;
            }
            if (mHasYetiBullets > 0f)
            {
              mHasYetiBullets -= elapsedTimeInSec;
            }
            else
            {
              mHasYetiBullets = 0f;
            }

            IsUnstoppableTime -= elapsedTimeInSec;
            if (IsUnstoppableTime < 0f)
            {
              IsUnstoppableTime = 0f;
            }

            IsRageTime -= elapsedTimeInSec;
            if (IsRageTime < 0f)
            {
              IsRageTime = 0f;
            }

            if (IsPowerUpGun > 0f)
            {
              IsPowerUpGun -= elapsedTimeInSec;
            }

            // Atom and golden AK are chained with else-if, so while atom time is positive the
            // golden AK timer does not count down. Each power-up that expires also ends the
            // current burst.
            if (IsPowerUpAtom > 0f)
            {
              IsPowerUpAtom -= elapsedTimeInSec;
              if (IsPowerUpAtom <= 0f)
              {
                GunCoolDown = 0f;
                mSpawnGunTimer = 0f;
                IsFireGun = false;
              }
            }

            else if (IsPowerUpGoldenAk47 > 0f)
            {
              IsPowerUpGoldenAk47 -= elapsedTimeInSec;

              if (IsPowerUpGoldenAk47 <= 0f)
              {
                GunCoolDown = 0f;
                mSpawnGunTimer = 0f;
                IsFireGun = false;
              }
            }
            if (IsPowerUpMini > 0f)
            {
              IsPowerUpMini -= elapsedTimeInSec;
              if (IsPowerUpMini <= 0f)
              {
                GunCoolDown = 0f;
                mSpawnGunTimer = 0f;
                IsFireGun = false;
              }
            }
            if (IsPowerUpNapalm > 0f)
            {
              IsPowerUpNapalm -= elapsedTimeInSec;
              if (IsPowerUpNapalm <= 0f)
              {
                GunCoolDown = 0f;
                mSpawnGunTimer = 0f;
                IsFireGun = false;
              }
            }

            if (IsPowerUpFlamer > 0f)
            {
              IsPowerUpFlamer -= elapsedTimeInSec;
              if (IsPowerUpFlamer <= 0f)
              {
                GunCoolDown = 0f;
                mSpawnGunTimer = 0f;
                IsFireGun = false;
              }
            }

            if (IsPowerUpToxin > 0f)
            {
              IsPowerUpToxin -= elapsedTimeInSec;
              if (IsPowerUpToxin <= 0f)
              {
                GunCoolDown = 0f;
                mSpawnGunTimer = 0f;
                IsFireGun = false;
              }
            }

            if (IsPowerUpExplo > 0f)
            {
              IsPowerUpExplo -= elapsedTimeInSec;
              if (IsPowerUpExplo <= 0f)
              {
                GunCoolDown = 0f;
                mSpawnGunTimer = 0f;
                IsFireGun = false;
              }
            }
            
            
            mDidNothingTime += elapsedTimeInSec;

            mGunFlashTime -= elapsedTimeInSec;
            if (mGunFlashTime < 0f)
            {
                mGunFlashTime = 0f;
            }

            // Tile indices use the absolute position: X = -130 with tileSize 32 gives 4.06, which
            // truncates to tile 4.
            float XTilePosition = System.Math.Abs(mPosition.X) / tileSize;
            float YTilePosition = System.Math.Abs(mPosition.Z) / tileSize;
            float blockvalue = level.GameMap.GetBlockValueAt((int)XTilePosition, (int)YTilePosition, IsJumping);

            // Anything outside the map's player-safe rectangle counts as fully blocked.
            Rectangle rectSafe = level.GameMap.PlayerSafeRectReal;
            if (!rectSafe.Contains((int)mPosition.X,(int)mPosition.Z))
            {
              blockvalue = 1.0f;
            }

            // A value of 1 or more means the current tile is blocked, so both remembered steps are
            // undone and the block value is sampled again at the restored spot.
            if (blockvalue >= 1f)
            {
                mPosition.X -= mLastMovementX[0];
                mPosition.X -= mLastMovementX[1];
                mPosition.Z -= mLastMovementZ[0];
                mPosition.Z -= mLastMovementZ[1];
                XTilePosition = System.Math.Abs(mPosition.X / tileSize);
                YTilePosition = System.Math.Abs(mPosition.Z / tileSize);
                blockvalue = level.GameMap.GetBlockValueAt((int)XTilePosition, (int)YTilePosition, IsJumping);
            }

            //
            // Updates position
            //

            float diffX = 0f;
            float diffZ = 0f;




            // Gun force
            if (mPositionForce.X != 0 || mPositionForce.Z != 0)
            {
                // The push lasts mPositionMaxForceTimer seconds; after that the force, timer and
                // limit are all zeroed together.
                mFactorMoveForce = (mPositionMaxForceTimer) / mPositionMaxForceTimer;

                mPositionForceTimer += elapsedTimeInSec;
                if (mPositionForceTimer > mPositionMaxForceTimer)
                {
                    mPositionForce.X = mPositionForce.Z = mPositionMaxForceTimer = mPositionForceTimer = 0;
                }
            }

            // Speed is MovementSpeed times the unstoppable boost, times the shock factor, times
            // the block slowdown. With speed 100, a 0.02 s frame and a 0.5 tile, the step is 100 *
            // 0.02 * 0.5 = 1. On each axis a later flag overrides an earlier one, and Left moves
            // +X while Right moves -X.
            if (mMoveDown || mMoveDownKeyboard)
            {
                diffZ = -elapsedTimeInSec * (mCharType.MovementSpeed * UnstoppableSpeedEnhancement) * (mShockTimer > 0f ? mShockValue : 1f) * (1.0f - blockvalue * UnstoppableBlockReduction);
            }
            if (mMoveUp || mMoveUpKeyboard)
            {
                diffZ = elapsedTimeInSec * (mCharType.MovementSpeed * UnstoppableSpeedEnhancement)* (mShockTimer > 0f ? mShockValue : 1f) * (1.0f - blockvalue * UnstoppableBlockReduction);
            }
            if (mMoveLeft || mMoveLeftKeyboard)
            {
                diffX = +elapsedTimeInSec * (mCharType.MovementSpeed * UnstoppableSpeedEnhancement) * (mShockTimer > 0f ? mShockValue : 1f) * (1.0f - blockvalue * UnstoppableBlockReduction);
            }
            if (mMoveRight || mMoveRightKeyboard)
            {
                diffX = -elapsedTimeInSec * (mCharType.MovementSpeed * UnstoppableSpeedEnhancement) * (mShockTimer > 0f ? mShockValue : 1f) * (1.0f - blockvalue * UnstoppableBlockReduction);
            }

            if (mPositionForce.X != 0 || mPositionForce.Z != 0)
            {
                diffX += mPositionForce.X * mFactorMoveForce;
                diffZ += mPositionForce.Z * mFactorMoveForce;
            }

            float tmp = 0;
            // If input opposes a stronger back force, the input is spent reducing the back force
            // and the player does not move on that axis. Example: diffZ +0.5 against back force -2
            // gives diffZ 0 and back force -1.5. With no input next frame, the else branch moves
            // -1.5 and clears it.
            if (diffZ > 0f && diffZ + mCurrentBackForce.Z < 0)
            {
              tmp = diffZ;
              diffZ = 0f;
              mCurrentBackForce.Z += tmp;
            }
            else if (diffZ < 0f && diffZ + mCurrentBackForce.Z > 0)
            {
              tmp = diffZ;
              diffZ = 0f;
              mCurrentBackForce.Z += tmp;
            }
            else
            {
              diffZ += mCurrentBackForce.Z;
              mCurrentBackForce.Z = 0f;
            }

            if (diffX > 0f && diffX + mCurrentBackForce.X < 0)
            {
              tmp = diffX;
              diffX = 0f;
              mCurrentBackForce.X += tmp;
            }
            else if (diffX < 0f && diffX + mCurrentBackForce.X > 0)
            {
              tmp = diffX;
              diffX = 0f;
              mCurrentBackForce.X += tmp;
            }
            else
            {
              diffX += mCurrentBackForce.X;
              mCurrentBackForce.X = 0f;
            }
            
            
            // The destination tile is probed before moving; the step is committed only if it is
            // not fully blocked and stays inside the safe rectangle.
            XTilePosition = System.Math.Abs((mPosition.X + diffX) / tileSize);
            YTilePosition = System.Math.Abs((mPosition.Z + diffZ) / tileSize);
            float blockvalue2 = level.GameMap.GetBlockValueAt((int)XTilePosition, (int)YTilePosition,IsJumping);
            if (!level.GameMap.PlayerSafeRectReal.Contains((int)(mPosition.X + diffX), (int)(mPosition.Z + diffZ)))
            {
              blockvalue2 = 1.0f;
            }

            if (blockvalue2 < 1f)
            {
                mPosition.X += diffX;
                mPosition.Z += diffZ;
                // Shifts the step history so the undo at the top of Update always removes the last
                // two committed steps.
                mLastMovementX[0] = mLastMovementX[1];
                mLastMovementZ[0] = mLastMovementZ[1];
                mLastMovementX[1] = diffX;
                mLastMovementZ[1] = diffZ;
            }

            mMoveAnimTimer += elapsedTimeInSec * 2f;

            // While the gun cools down the player is not idle; once cooled, any muzzle flash is
            // cut immediately.
            if (mGunCoolDown > 0f)
            {
              mGunCoolDown -= elapsedTimeInSec;                
              mDidNothingTime = 0f;
            }
            else
            {
              mGunCoolDown = 0f;
              mGunFlashTime = 0f;
            }

            if (IsMoving)
            {
                mMoveTimer += elapsedTimeInSec;
                
                mDidNothingTime = 0f;
            }
            else
            {
                mMoveTimer = 0f;
            }

            // Idle frames reset mMoveTimer to 0, so the bob returns to sin(0) = 0.
            mMoveZValue = (float)Math.Sin((mMoveTimer*mCharType.MovementSpeed));

            // Wraps the frame counter by sprite array length. Diagonal and side directions use
            // SpriteStandRight's length, and Up and Down allow one past the last index.
            // GetCurrentTexture re-checks the bound on its own array before indexing.
            if (mMoveDown || mMoveUp || mMoveLeft || mMoveRight || mMoveDownKeyboard || mMoveUpKeyboard || mMoveLeftKeyboard || mMoveRightKeyboard)
            {
                mCurrentMoveAnimCounter += elapsedTimeInSec * mCharType.AnimSpeed; 

                if (mDirection == Direction6.DownLeft)
                {
                  if (mCurrentMoveAnimCounter > mCharType.SpriteStandRight.Length - 1)
                  {
                    mCurrentMoveAnimCounter = 0f;
                  }
                }
                else if (mDirection == Direction6.DownRight)
                {
                  if (mCurrentMoveAnimCounter > mCharType.SpriteStandRight.Length - 1)
                  {
                    mCurrentMoveAnimCounter = 0f;
                  }
                }
                else if (mDirection == Direction6.UpLeft)
                {
                  if (mCurrentMoveAnimCounter > mCharType.SpriteStandRight.Length - 1)
                  {
                    mCurrentMoveAnimCounter = 0f;
                  }
                }
                else if (mDirection == Direction6.UpRight)
                {
                  if (mCurrentMoveAnimCounter > mCharType.SpriteStandRight.Length - 1)
                  {
                    mCurrentMoveAnimCounter = 0f;
                  }
                }
                else if (mDirection == Direction6.Right)
                {
                  if (mCurrentMoveAnimCounter > mCharType.SpriteStandRight.Length - 1)
                  {
                    mCurrentMoveAnimCounter = 0f;
                  }
                }
                else if (mDirection == Direction6.Down)
                {
                  if (mCurrentMoveAnimCounter > mCharType.SpriteStandDown.Length)
                  {
                    mCurrentMoveAnimCounter = 0f;
                  }
                }
                else if (mDirection == Direction6.Up)
                {
                  if (mCurrentMoveAnimCounter > mCharType.SpriteStandUp.Length)
                  {
                    mCurrentMoveAnimCounter = 0f;
                  }
                }
                else if (mDirection == Direction6.Left)
                {
                  if (mCurrentMoveAnimCounter > mCharType.SpriteStandRight.Length - 1)
                  {
                    mCurrentMoveAnimCounter = 0f;
                  }
                }
            }
            else
            {
                mCurrentMoveAnimCounter = 0f;
            }

            // Any change of tile, or being dead, restarts the same-tile timer.
            int currentXTilePosition = (int)(System.Math.Abs(mPosition.X) / tileSize);
            int currentYTilePosition = (int)(System.Math.Abs(mPosition.Z) / tileSize);
            if (IsDead || currentXTilePosition != this.mCurrentXTilePosition || currentYTilePosition != this.mCurrentYTilePosition)
            {
                OnTheSameMapTileTimer = 0f;
            }
            mCurrentXTilePosition = currentXTilePosition;
            mCurrentYTilePosition = currentYTilePosition;

            UpdateTransformedBoundingBox();
        }

        /// <summary>
        /// With free aim off, diagonals match only when both flags come from the same input set, so
        /// keyboard Down plus controller Left yields Down. With no flag set the facing is left
        /// unchanged. With free aim on, the facing comes from the aim angle.
        /// </summary>
        public void CheckDirection()
        {
            if (mIsFreeAimGun==false)
            {

                if ((mMoveDownKeyboard && mMoveLeftKeyboard) || (mMoveDown && mMoveLeft))
                {
                  mDirection = Direction6.DownLeft;
                    return;
                }
                else if ((mMoveDownKeyboard && mMoveRightKeyboard) || (mMoveDown && mMoveRight))
                {
                  mDirection = Direction6.DownRight;
                    return;
                }
                else if ((mMoveUpKeyboard && mMoveLeftKeyboard) || (mMoveUp && mMoveLeft))
                {
                  mDirection = Direction6.UpLeft;
                    return;
                }
                else if ((mMoveUpKeyboard && mMoveRightKeyboard) || (mMoveUp && mMoveRight))
                {
                  mDirection = Direction6.UpRight;
                    return;
                }
                if (mMoveDown || mMoveDownKeyboard)
                {
                    mDirection = Direction6.Down;
                    return;
                }
                if (mMoveUp || mMoveUpKeyboard)
                {
                    mDirection = Direction6.Up;
                    return;
                }
                if (mMoveLeft || mMoveLeftKeyboard)
                {
                    mDirection = Direction6.Left;
                    return;
                }
                if (mMoveRight || mMoveRightKeyboard)
                {
                  mDirection = Direction6.Right;
                    return;
                }
            }
            else
            {
                float dX = System.Math.Abs(mCurrentFreeAimDirection.X);
                float dY = System.Math.Abs(mCurrentFreeAimDirection.Z);

                // Each listed degree sector maps to one facing; angles not matched fall back to
                // comparing the aim vector's X and Z sizes.
                MouseDegree = GameUtilities.DegreeFromDirection(new Vector2(mCurrentFreeAimDirection.X, mCurrentFreeAimDirection.Z));

                if (MouseDegree > 25f && MouseDegree < 75f)
                {
                  mDirection = Direction6.UpRight;
                    return;
                }
                else if (MouseDegree < 335f && MouseDegree > 295f)
                {
                    mDirection = Direction6.UpLeft;
                    return;
                }
                else if (MouseDegree >= 335f && MouseDegree <= 25f)
                {
                    mDirection = Direction6.Up;
                    return;
                }
                else if (MouseDegree >= 155f && MouseDegree <= 205f)
                {
                    mDirection = Direction6.Down;
                    return;
                }
                else if (MouseDegree >= 75f && MouseDegree <= 115f)
                {
                    mDirection = Direction6.Right;
                    return;
                }
                else if (MouseDegree > 205f && MouseDegree <= 255f)
                {
                    mDirection = Direction6.DownLeft;
                    return;
                }
                else if (MouseDegree > 115f && MouseDegree < 155f)
                {
                    mDirection = Direction6.DownRight;
                    return;
                }
                else if (dX > dY)
                {
                    if (mCurrentFreeAimDirection.X < 0f)
                    {
                        mDirection = Direction6.Right;
                    }
                    else
                    {
                        mDirection = Direction6.Left;
                    }
                    
                }
                else if (dX <= dY)
                {
                    if (mCurrentFreeAimDirection.Z > 0f)
                    {
                        mDirection = Direction6.Up;
                    }
                    else
                    {
                        mDirection = Direction6.Down;
                    }
                }
            }

            
        }

        /// <summary>
        /// Looks up the texture for the opposite side of each left/right pair. GetCurrentTexture
        /// resolves both sides of a pair to the same right-facing array.
        /// </summary>
        public Texture2D GetCurrentShadowTexture()
        {
            if (mDirection == Direction6.Left)
            {
              return GetCurrentTexture(Direction6.Right);
            }
            else if (mDirection == Direction6.UpLeft)
            {
              return GetCurrentTexture(Direction6.UpRight);
            }
            else if (mDirection == Direction6.DownLeft)
            {
              return GetCurrentTexture(Direction6.DownRight);
            }
            else if (mDirection == Direction6.Right)
            {
              return GetCurrentTexture(Direction6.Left);
            }
            else if (mDirection == Direction6.UpRight)
            {
              return GetCurrentTexture(Direction6.UpLeft);
            }
            else if (mDirection == Direction6.DownRight)
            {
              return GetCurrentTexture(Direction6.DownLeft);
            }
            return GetCurrentTexture();
        }

        /// <summary>
        /// Left-facing directions are drawn with right-facing sprites, so the caller must flip
        /// them.
        /// </summary>
        public bool IsNeedMirrorTexture()
        {
            if (mDirection == Direction6.DownLeft || mDirection == Direction6.Left || mDirection == Direction6.UpLeft)
            {
                return true;
            }
            return false;
        }

        public Texture2D GetCurrentTexture()
        {      
            return GetCurrentTexture(mDirection);
        }

        /// <summary>
        /// Also wraps mCurrentMoveAnimCounter back to 0 when it has run past this array, so calling
        /// it changes state. Left directions reuse the right-facing arrays, and an unknown
        /// direction returns frame 0 of SpriteStandRight.
        /// </summary>
        public Texture2D GetCurrentTexture(Direction6 d6)
        {
            
            if (d6== Direction6.DownLeft)
            {
                if ((int)mCurrentMoveAnimCounter > mCharType.SpriteStandDownRight.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0f;
                }
                return mCharType.SpriteStandDownRight[(int)mCurrentMoveAnimCounter];
            }

            else if (d6 == Direction6.DownRight)
            {
                if ((int)mCurrentMoveAnimCounter > mCharType.SpriteStandDownRight.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0f;
                }
                return mCharType.SpriteStandDownRight[(int)mCurrentMoveAnimCounter];
            }
            else if (d6 == Direction6.UpLeft)
            {
                if ((int)mCurrentMoveAnimCounter > mCharType.SpriteStandUpRight.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0f;
                }
                return mCharType.SpriteStandUpRight[(int)mCurrentMoveAnimCounter];
            }
            else if (d6 == Direction6.UpRight)
            {
                if ((int)mCurrentMoveAnimCounter > mCharType.SpriteStandUpRight.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0f;
                }
                return mCharType.SpriteStandUpRight[(int)mCurrentMoveAnimCounter];
            }

            else if (d6 == Direction6.Right)
            {
              if ((int)mCurrentMoveAnimCounter > mCharType.SpriteStandRight.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0f;
                }
                return mCharType.SpriteStandRight[(int)mCurrentMoveAnimCounter];
            }
            else if (d6 == Direction6.Down)
            {
              if ((int)mCurrentMoveAnimCounter > mCharType.SpriteStandDown.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0f;
                }
                return mCharType.SpriteStandDown[(int)mCurrentMoveAnimCounter];
            }
            else if (d6 == Direction6.Up)
            {
              if ((int)mCurrentMoveAnimCounter > mCharType.SpriteStandUp.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0f;
                }
                return mCharType.SpriteStandUp[(int)mCurrentMoveAnimCounter];
            }
            else if (d6 == Direction6.Left)
            {
              if ((int)mCurrentMoveAnimCounter > mCharType.SpriteStandRight.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0f;
                }
                return mCharType.SpriteStandRight[(int)mCurrentMoveAnimCounter];
            }

            return mCharType.SpriteStandRight[0];
        }


        /// <summary>
        /// Recoil opposite the aim, randomly scaled between 0.1 and 1 and reduced by the current
        /// tile's block value. Aim (1,0,0), random 0.5, force 4 and block 0.25 give X = -2 * 0.75 =
        /// -1.5. It replaces X and Z rather than adding to them.
        /// </summary>
        public void DoGunBackForce(float tileSize, Level level, float force)
        {
          float XTilePosition = System.Math.Abs(mPosition.X / tileSize);
          float YTilePosition = System.Math.Abs(mPosition.Z / tileSize);
          Vector3 backforce = -mCurrentFreeAimDirection*GameUtilities.RandomFloat(0.1f, 1.0f) * force;
          backforce *= (1.0f - level.GameMap.GetBlockValueAt((int)XTilePosition, (int)YTilePosition, IsJumping));
          mCurrentBackForce.X = backforce.X;
          mCurrentBackForce.Z = backforce.Z;

        }

        /// <summary>
        /// Same as the overload above, with the current gun's KickBackGun as the force; needs a
        /// non-null current gun.
        /// </summary>
        public void DoGunBackForce(float tileSize, Level level)
        {
            float XTilePosition = System.Math.Abs(mPosition.X / tileSize);
            float YTilePosition = System.Math.Abs(mPosition.Z / tileSize);
            Vector3 backforce = -mCurrentFreeAimDirection*GameUtilities.RandomFloat(0.1f,1.0f) *mGuns[mCurrentGunIndex].GunType.KickBackGun;
            backforce *= (1.0f- level.GameMap.GetBlockValueAt((int)XTilePosition, (int)YTilePosition,IsJumping));
            mCurrentBackForce.X = backforce.X;
            mCurrentBackForce.Z = backforce.Z;
            
        }


        /// <summary>
        /// Returns -1 above 90% health; otherwise 9 - percent * 10, truncated and capped at 8. At
        /// 0.85 that is 0.5, giving 0; at 0.5 it is 4; at 0.05 it is 8.5, giving 8; at 0 it is 9,
        /// capped to 8.
        /// </summary>
        public int GetCurrentDamageTextureId()
        {
            if (HealthInPercent > 0.9f)
            {
                return -1;
            }
           
            int idx = (int)((10-1) - HealthInPercent * 10);

            if (idx > 8)
            {
                idx = 8;
            }

            return idx;
        }


        /// <summary>
        /// Left-facing directions reuse the right-facing gun sprites; needs a non-null current gun.
        /// </summary>
        public Texture2D GetCurrentGunTexture()
        {
            if (mDirection == Direction6.DownLeft)
            {
                return mGuns[mCurrentGunIndex].GunType.SpriteStandDownRight;
            }
            
            else if (mDirection == Direction6.DownRight)
            {
                  return mGuns[mCurrentGunIndex].GunType.SpriteStandDownRight;
          }
            else if (mDirection == Direction6.UpLeft)
            {
                return mGuns[mCurrentGunIndex].GunType.SpriteStandUpRight;
            }
            else if (mDirection == Direction6.UpRight)
            {
                return mGuns[mCurrentGunIndex].GunType.SpriteStandUpRight;
            }

            else if (mDirection == Direction6.Right)
            {
              return mGuns[mCurrentGunIndex].GunType.SpriteStandRight;
            }
            else if (mDirection == Direction6.Down)
            {
              return mGuns[mCurrentGunIndex].GunType.SpriteStandDown;
            }
            else if (mDirection == Direction6.Up)
            {
              return mGuns[mCurrentGunIndex].GunType.SpriteStandUp;
            }
            else if (mDirection == Direction6.Left)
            {
              return mGuns[mCurrentGunIndex].GunType.SpriteStandRight;
            }
            return mGuns[mCurrentGunIndex].GunType.SpriteStandRight;
        }

      /// <summary>
      /// Same mapping as the overload above, but for any gun type instead of the selected one.
      /// </summary>
      public Texture2D GetCurrentGunTexture(GunType overrideGunType)
      {
        if (mDirection == Direction6.DownLeft)
        {
          return overrideGunType.SpriteStandDownRight;
        }

        else if (mDirection == Direction6.DownRight)
        {
          return overrideGunType.SpriteStandDownRight;
        }
        else if (mDirection == Direction6.UpLeft)
        {
          return overrideGunType.SpriteStandUpRight;
        }
        else if (mDirection == Direction6.UpRight)
        {
          return overrideGunType.SpriteStandUpRight;
        }

        else if (mDirection == Direction6.Right)
        {
          return overrideGunType.SpriteStandRight;
        }
        else if (mDirection == Direction6.Down)
        {
          return overrideGunType.SpriteStandDown;
        }
        else if (mDirection == Direction6.Up)
        {
          return overrideGunType.SpriteStandUp;
        }
        else if (mDirection == Direction6.Left)
        {
          return overrideGunType.SpriteStandRight;
        }
        return overrideGunType.SpriteStandRight;
      }

        /// <summary>
        /// Unlike the gun sprites, muzzle flashes have a separate sprite for each direction,
        /// including the left-facing ones.
        /// </summary>
        public Texture2D GetMuzzleFlashTexture()
        {
            if (mDirection == Direction6.DownLeft)
            {
                return mGuns[mCurrentGunIndex].GunType.SpriteMuzzleDownLeft;
            }
            
            else if (mDirection == Direction6.DownRight)
            {
                  return mGuns[mCurrentGunIndex].GunType.SpriteMuzzleDownRight;
          }
            else if (mDirection == Direction6.UpLeft)
            {
                return mGuns[mCurrentGunIndex].GunType.SpriteMuzzleUpLeft;
            }
            else if (mDirection == Direction6.UpRight)
            {
                return mGuns[mCurrentGunIndex].GunType.SpriteMuzzleUpRight;
            }

            else if (mDirection == Direction6.Right)
            {
              return mGuns[mCurrentGunIndex].GunType.SpriteMuzzleRight;
            }
            else if (mDirection == Direction6.Down)
            {
              return mGuns[mCurrentGunIndex].GunType.SpriteMuzzleDown;
            }
            else if (mDirection == Direction6.Up)
            {
              return mGuns[mCurrentGunIndex].GunType.SpriteMuzzleUp;
            }
            else if (mDirection == Direction6.Left)
            {
              return mGuns[mCurrentGunIndex].GunType.SpriteMuzzleLeft;
            }
            return mGuns[mCurrentGunIndex].GunType.SpriteMuzzleLeft;
        }


        public Texture2D GetMuzzleFlashTexture(GunType gt)
      {
        if (mDirection == Direction6.DownLeft)
        {
          return gt.SpriteMuzzleDownLeft;
        }

        else if (mDirection == Direction6.DownRight)
        {
          return gt.SpriteMuzzleDownRight;
        }
        else if (mDirection == Direction6.UpLeft)
        {
          return gt.SpriteMuzzleUpLeft;
        }
        else if (mDirection == Direction6.UpRight)
        {
          return gt.SpriteMuzzleUpRight;
        }

        else if (mDirection == Direction6.Right)
        {
          return gt.SpriteMuzzleRight;
        }
        else if (mDirection == Direction6.Down)
        {
          return gt.SpriteMuzzleDown;
        }
        else if (mDirection == Direction6.Up)
        {
          return gt.SpriteMuzzleUp;
        }
        else if (mDirection == Direction6.Left)
        {
          return gt.SpriteMuzzleLeft;
        }
        return gt.SpriteMuzzleLeft;
      }
      /// <summary>
      /// Offset of the muzzle flash for the given gun type in the current facing.
      /// </summary>
      public Vector3 GetMuzzleFlashOffset(GunType gt)
      {
        if (mDirection == Direction6.DownLeft)
        {
          return gt.MuzzleFlashDownLeftOffset;
        }

        else if (mDirection == Direction6.DownRight)
        {
          return gt.MuzzleFlashDownRightOffset;
        }
        else if (mDirection == Direction6.UpLeft)
        {
          return gt.MuzzleFlashUpLeftOffset;
        }
        else if (mDirection == Direction6.UpRight)
        {
          return gt.MuzzleFlashUpRightOffset;
        }

        else if (mDirection == Direction6.Right)
        {
          return gt.MuzzleFlashRightOffset;
        }
        else if (mDirection == Direction6.Down)
        {
          return gt.MuzzleFlashDownOffset;
        }
        else if (mDirection == Direction6.Up)
        {
          return gt.MuzzleFlashUpOffset;
        }
        else if (mDirection == Direction6.Left)
        {
          return gt.MuzzleFlashLeftOffset;
        }
        return gt.MuzzleFlashLeftOffset;
      }

        /// <summary>
        /// Same lookup as the overload above, using the selected gun; needs a non-null current gun.
        /// </summary>
        public Vector3 GetMuzzleFlashOffset()
        {
            if (mDirection == Direction6.DownLeft)
            {
                return mGuns[mCurrentGunIndex].GunType.MuzzleFlashDownLeftOffset;
            }
   
            else if (mDirection == Direction6.DownRight)
            {
                  return mGuns[mCurrentGunIndex].GunType.MuzzleFlashDownRightOffset;
          }
            else if (mDirection == Direction6.UpLeft)
            {
                return mGuns[mCurrentGunIndex].GunType.MuzzleFlashUpLeftOffset;
            }
            else if (mDirection == Direction6.UpRight)
            {
                return mGuns[mCurrentGunIndex].GunType.MuzzleFlashUpRightOffset;
            }

            else if (mDirection == Direction6.Right)
            {
              return mGuns[mCurrentGunIndex].GunType.MuzzleFlashRightOffset;
            }
            else if (mDirection == Direction6.Down)
            {
              return mGuns[mCurrentGunIndex].GunType.MuzzleFlashDownOffset;
            }
            else if (mDirection == Direction6.Up)
            {
              return mGuns[mCurrentGunIndex].GunType.MuzzleFlashUpOffset;
            }
            else if (mDirection == Direction6.Left)
            {
              return mGuns[mCurrentGunIndex].GunType.MuzzleFlashLeftOffset;
            }
            return mGuns[mCurrentGunIndex].GunType.MuzzleFlashLeftOffset;
        }

        /// <summary>
        /// Each setter resets the animation timer and re-runs CheckDirection. Setting IsFireGun
        /// false also clears the burst timer and cooldown, so repeating it is harmless.
        /// </summary>
        public void Stop()
        {
            MoveUp = MoveDown = MoveLeft = MoveRight = IsFireGun = false;
            MoveUpKeyboard = MoveDownKeyboard = MoveLeftKeyboard = MoveRightKeyboard = IsFireGun = false;
        }

        /// <summary>
        /// Per-facing gun scale; Up and any facing not listed use the same scale as Left and Right.
        /// </summary>
        public Matrix GetGunScaleMatrix()
        {
            if (mDirection == Direction6.Left || mDirection == Direction6.Right)
            {
              return Matrix.CreateScale(1.3f, 0.4f, 1f);
            }
            else if (mDirection == Direction6.UpLeft || mDirection == Direction6.UpRight)
            {
              return Matrix.CreateScale(1.4f, 1.1f, 1f);
            }
            else if (mDirection == Direction6.DownLeft || mDirection == Direction6.DownRight)
            {
              return Matrix.CreateScale(1.4f, 1.0f, 1f);
            }
            else if (mDirection == Direction6.Down)
            {
              return Matrix.CreateScale(1.1f, 0.8f, 1f);
            }

            return Matrix.CreateScale(1.3f, 0.4f, 1f);
        }

        /// <summary>
        /// Skipped for the dead and during the explo power-up. Damage falls off linearly with
        /// distance to zero at ExploDamageRange * rangeFactor. For ExploDamage = 100 and an
        /// effective range of 50, a blast 20 units away deals 100 * 0.6 = 60.
        /// </summary>
        public void ApplyPressureForceFrom(Vector3 from, bool makesDamage, float rangeFactor, float damageFactor)
        {
            if (IsDead || IsPowerUpExplo>0f)
            {
                return;
            }

            float distance = System.Math.Abs( Vector3.Distance(DrawPosition, from));

             int damage = (int)(damageFactor*GameConstants.ExploDamage*(1f-distance/(GameConstants.ExploDamageRange*rangeFactor)));

            if (makesDamage)
            {
              CurrentHealth -= damage;
            }

            Vector2 planeDIr = GameUtilities.DirectionFirstToSecond(new Vector2(from.X, from.Z), new Vector2(DrawPosition.X, DrawPosition.Z));
            // The push falloff uses ExploDamageRange without rangeFactor. rangeFactor then scales
            // the result, and /60 turns it into a per-frame force before the axis clamp.
            planeDIr *= (1f - distance / GameConstants.ExploDamageRange) * 30f;

            mPositionForce.X += rangeFactor*(planeDIr.X / 60f);

            mPositionForce.Z += rangeFactor*(planeDIr.Y / 60f);

            

            // Each hit restarts a 1.2 second push window.
            mPositionForceTimer = 0f;
            mPositionMaxForceTimer = 1.2f;

            if (Math.Abs(mPositionForce.X) > MaxForceValueDirection)
            {
                if (mPositionForce.X < 0f)
                {
                    mPositionForce.X = -MaxForceValueDirection;
                }
                else if (mPositionForce.X > 0f)
                {
                    mPositionForce.X = MaxForceValueDirection;
                }
            }
            if (Math.Abs(mPositionForce.Z) > MaxForceValueDirection)
            {
                if (mPositionForce.Z < 0f)
                {
                    mPositionForce.Z = -MaxForceValueDirection;
                }
                else if (mPositionForce.Z > 0f)
                {
                    mPositionForce.Z = MaxForceValueDirection;
                }
            }

            // A player already in the air is not relaunched. Otherwise jump length grows with
            // distance: 5 units gives 0.5, and 10 or more is capped at 1 by the Jumping setter.
            if (IsJumping)
            {
                return;
            }

            Jumping = 1f * (distance / (10f));
        }


        /// <summary>
        /// Damage is truncated to int and falls to zero at damageRadius. The push is applied only
        /// if the player survives, scaled by DefaultReviveTime and /60, clamped per axis, and lasts
        /// 1 second. This overload never launches a jump.
        /// </summary>
        public void ApplyPressureForceFrom(Vector3 from, float damage, float damageRadius, bool makesDamage)
        {
          if (IsDead || IsPowerUpExplo>0f)
          {
            return;
          }
          float distance = System.Math.Abs(Vector3.Distance(DrawPosition, from));

          int d = (int)(damage*(1f- distance / damageRadius));


          if (makesDamage)
          {
              CurrentHealth -= d;
          }

          if (CurrentHealth>0f)
          {
              Vector2 planeDIr = GameUtilities.DirectionFirstToSecond(new Vector2(from.X, from.Z), new Vector2(DrawPosition.X, DrawPosition.Z));
              planeDIr *= (1f- distance / damageRadius) * DefaultReviveTime;

              mPositionForce.X += planeDIr.X / 60f;

              mPositionForce.Z += planeDIr.Y / 60f;



              mPositionForceTimer = 0f;
              mPositionMaxForceTimer = 1f;

              if (Math.Abs(mPositionForce.X) > MaxForceValueDirection)
              {
                  if (mPositionForce.X < 0f)
                  {
                      mPositionForce.X = -MaxForceValueDirection;
                  }
                  else if (mPositionForce.X > 0f)
                  {
                      mPositionForce.X = MaxForceValueDirection;
                  }
              }
              if (Math.Abs(mPositionForce.Z) > MaxForceValueDirection)
              {
                  if (mPositionForce.Z < 0f)
                  {
                      mPositionForce.Z = -MaxForceValueDirection;
                  }
                  else if (mPositionForce.Z > 0f)
                  {
                      mPositionForce.Z = MaxForceValueDirection;
                  }
              }
          }

        }

        /// <summary>
        /// Grants only to a living player with no power-up running; the return value tells the
        /// caller whether it took effect.
        /// </summary>
        public bool DoPowerUpGun()
        {
          if (IsDead || IsAPowerUpActive())
          {
            return false;
          }
          IsPowerUpGun = DefaultPowerUpTime;
          return true;
        }

        public bool DoPowerUpFlamer()
        {
          if (IsDead || IsAPowerUpActive())
          {
            return false;
          }
          IsPowerUpFlamer = DefaultPowerUpTime;
          return true;
        }

        public bool DoPowerUpToxin()
        {
          if (IsDead || IsAPowerUpActive())
          {
            return false;
          }
          IsPowerUpToxin = DefaultPowerUpTime;
          return true;
        }

        public bool DoPowerUpExplo()
        {
          if (IsDead || IsAPowerUpActive())
          {
            return false;
          }
          IsPowerUpExplo = DefaultPowerUpTime;
          return true;
        }

        public bool DoPowerUpMini()
        {
            if (IsDead || IsAPowerUpActive())
            {
              return false;
            }
            IsPowerUpMini = DefaultPowerUpTime;
            return true;
        }

        /// <summary>
        /// The guard already ensures no other timer is positive; the reset also zeros any that went
        /// slightly negative.
        /// </summary>
        public bool DoPowerUpGoldenAk47()
        {
          if (IsDead || IsAPowerUpActive())
          {
            return false;
          }
          IsPowerUpMini = IsPowerUpGun = IsPowerUpNapalm = IsPowerUpAtom = IsPowerUpFlamer = IsPowerUpToxin = IsPowerUpExplo = 0f;
          IsPowerUpGoldenAk47 = DefaultPowerUpTime;
          return true;
        }

        /// <summary>
        /// Skips the active-power-up check, so it replaces whatever is running, with 3 seconds less
        /// than usual (7).
        /// </summary>
        public bool DoPowerUpGoldenAk47Special()
        {
          if (IsDead)
          {
              return false;
          }
          IsPowerUpMini = IsPowerUpGun = IsPowerUpNapalm = IsPowerUpAtom = IsPowerUpFlamer = IsPowerUpToxin = IsPowerUpExplo = 0f;
          IsPowerUpGoldenAk47 = DefaultPowerUpTime-3.0f;
          return true;
        }

        public bool DoPowerUpNapalm()
        {
          if (IsDead || IsAPowerUpActive())
          {
            return false;
          }
          IsPowerUpNapalm = DefaultPowerUpTime;
          return true;
        }

        public bool DoPowerUpAtom()
        {
          if (IsDead || IsAPowerUpActive())
          {
            return false;
          }
          IsPowerUpAtom = DefaultPowerUpTime;
          return true;
        }

        /// <summary>
        /// Sets the remaining seconds outright rather than adding to them; Update counts them down.
        /// </summary>
        public void ActivateDragonBullets(float x)
        {
          if (IsDead)
          {
              return;
          }
          mHasDragonBullets = x;
        }

        public void StopDragonBullets()
        {
          mHasDragonBullets = 0f;
        }

        public void ActivateYetiBullets(float x)
        {
          if (IsDead)
          {
              return;
          }
          mHasYetiBullets = x;
        }

        public void StopYetiBullets()
        {
          mHasYetiBullets = 0f;
        }

        public void ActivateCobraBullets(float x)
        {
          if (IsDead)
          {
              return;
          }
          mHasCobraBullets = x;
        }

        public void StopCobraBullets()
        {
          mHasCobraBullets = 0f;
        }

        public void DoUnstoppable()
        {
          if (IsDead)
          {
              return;
          }
          IsUnstoppableTime = DefaultUnstoppableTime;
        }

        public void DoHolyAura()
        {
          if (IsDead)
          {
              return;
          }
          IsHolyAuraTime = DefaultHolyAuraTime;
          IsHolyAuraSpawnTime = 0f;
        }

        public void DoAcidDamage()
        {
          if (IsDead)
          {
              return;
          }
        }

        public void DoRage()
        {
          if (IsDead)
          {
              return;
          }
          IsRageTime = DefaultRageTime;

        }

        /// <summary>
        /// Drains 4 health per second of exposure, so a 0.5 s frame costs 2. It goes through the
        /// CurrentHealth setter, so immunity, fortification and power-up reductions all apply.
        /// </summary>
        public void DoFlameDamage(float elapsedSec)
        {
          CurrentHealth -= (4f * elapsedSec);
        }

      

        /// <summary>
        /// Adds rounds only for ammo types used by owned guns; a type shared by two guns is added
        /// once. Toxin and Grenade are never topped up here. The clamp then caps each type: Rifle
        /// at 980 + 40 becomes 999.
        /// </summary>
        public void AddSmallAmmoPack()
        {
          if (mGuns[(int)GunIds.Uzi] != null)
          {
            AmmoCounts[(int)AmmoType.Pistol] += 40;
          }

          if (mGuns[(int)GunIds.Ak] != null || mGuns[(int)GunIds.Mg] != null)
          {
            AmmoCounts[(int)AmmoType.Rifle] += 40;
          }

          if (mGuns[(int)GunIds.Pump] != null || mGuns[(int)GunIds.DoubleShot] != null)
          {
            AmmoCounts[(int)AmmoType.Shotgun] += 20;
          }
          

          if (mGuns[(int)GunIds.HMG] != null || mGuns[(int)GunIds.Sniper] != null)
          {
            AmmoCounts[(int)AmmoType.Caliber50] += 15;
          }

          if (mGuns[(int)GunIds.Chainsaw] != null)
          {
            AmmoCounts[(int)AmmoType.Fuel] += 25;
          }

          CheckAmmoMaxLimits();
        }

        /// <summary>
        /// Same rules as the small pack, with twice the amounts.
        /// </summary>
        public void AddBigAmmoPack()
        {
          if (mGuns[(int)GunIds.Uzi] != null)
          {
            AmmoCounts[(int)AmmoType.Pistol]+=80;
          }

          if (mGuns[(int)GunIds.Ak] != null || mGuns[(int)GunIds.Mg] != null)
          {
            AmmoCounts[(int)AmmoType.Rifle] += 80;
          }

          if (mGuns[(int)GunIds.Pump] != null || mGuns[(int)GunIds.DoubleShot] != null)
          {
            AmmoCounts[(int)AmmoType.Shotgun] += 40;
          }


          if (mGuns[(int)GunIds.HMG] != null || mGuns[(int)GunIds.Sniper] != null)
          {
            AmmoCounts[(int)AmmoType.Caliber50] += 30;
          }

          if (mGuns[(int)GunIds.Chainsaw] != null)
          {
            AmmoCounts[(int)AmmoType.Fuel] += 50;
          }

          CheckAmmoMaxLimits();
        }

        public void AddFuelPack()
        {
          if (mGuns[(int)GunIds.Chainsaw] != null)
          {
            AmmoCounts[(int)AmmoType.Fuel] += 100;
          }

          CheckAmmoMaxLimits();
        }
      

        /// <summary>
        /// Runs over all seven ammo types; it must follow every increase, because the add methods
        /// do not check caps themselves.
        /// </summary>
        public void CheckAmmoMaxLimits()
        {
          for (int i = 0; i < 7; i++)
          {
            if (AmmoCounts[i] > MaxCarryAmmoCount[i])
            {
              AmmoCounts[i] = MaxCarryAmmoCount[i];
            }
          }
        }

        

      

        /// <summary>
        /// Stores the gun in the slot matching its type id and returns false, with no ammo added,
        /// if that slot is taken. Non-slot-0 guns bring their StartAmmo, capped. An id outside 0..8
        /// throws.
        /// </summary>
        public bool AddNewGun(Gun g)
        {
          if (mGuns[g.GunType.Id] == null)
          {
            mGuns[g.GunType.Id] = g;


            if (g.GunType.Id != 0)
            {
              AmmoCounts[(int)g.GunType.AmmoType] += g.GunType.StartAmmo;
              CheckAmmoMaxLimits();
            }
            return true;
          }
          return false;
        }

        /// <summary>
        /// Returns true as soon as an owned gun uses this ammo type and the count is below its cap.
        /// fullAmmo is set true when owned guns use it but it is full, and left as the caller
        /// passed it when no owned gun uses it.
        /// </summary>
        public bool CanBuyAmmoType(RendaTro.GameModel.AmmoType ammotype, ref bool fullAmmo)
        {
          for (int i=0;i<mGuns.Length;i++)
          {
            if (mGuns[i] != null && mGuns[i].GunType.AmmoType == ammotype && AmmoCounts[(int)ammotype] < MaxCarryAmmoCount[(int)ammotype])
            {
              fullAmmo = false;
              return true;
            }
            else if (mGuns[i] != null && mGuns[i].GunType.AmmoType == ammotype && AmmoCounts[(int)ammotype] >= MaxCarryAmmoCount[(int)ammotype])
            {
              fullAmmo = true;
            }
          }
          return false;
        }

        /// <summary>
        /// Returns false if any gun in slots 0..7 has this in-game item id; the loop stops before
        /// the last slot, 8.
        /// </summary>
        public bool CanMagnetItem(int ingameItemId)
        {
          for (int i = 0; i < 8; i++)
          {
            if (mGuns[i] != null && mGuns[i].GunType.InGameItemId == ingameItemId)
            {
              return false;
            }
          }
          return true;
        }

        

        /// <summary>
        /// No bounds check: ids outside 0..8 throw.
        /// </summary>
        public bool HasGun(int gunId)
        {
            if (mGuns[gunId] != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets to slot 0, then steps to the next filled slot. If a burst is running, NextWeapon
        /// refuses and slot 0 stays selected.
        /// </summary>
        public void SetDefaultGun()
        {
            mCurrentGunIndex = 0;
            NextWeapon();            
        }

        /// <summary>
        /// Copies guns (rebuilt from their types), health, position and ammo into a new local
        /// player. The index equals the controller id, and gun selection, power-ups, timers and day
        /// and total stats start at their defaults.
        /// </summary>
        public Player MakeClone()
        {
            Player newplayer = new Player(mCharType, mControllerId, true);
            for (int i = 0; i < MaxPlayerGuns; i++)
            {
                if (mGuns[i] != null)
                {
                    newplayer.mGuns[i] = new Gun(mGuns[i].GunType.Id,mGuns[i].GunType);
                }
            }
            // Goes through the setter on a fresh player at full health, so no immunity or power-up
            // rules interfere; only the cap and low-health latch apply.
            newplayer.CurrentHealth = mCurrentHealth;
            newplayer.Position = new Vector3(mPosition.X,mPosition.Y,mPosition.Z);

            newplayer.AmmoCounts = new int[7];
            for (int i = 0; i < 7; i++)
            {
                newplayer.AmmoCounts[i] = AmmoCounts[i];
            }

            return newplayer;

        }

        /// <summary>
        /// Only the _Total counters are saved by WriteToBinaryStream; the _ThisDay ones are not
        /// persisted.
        /// </summary>
        public int KilledEnemies_ThisDay
        {
          set;get;
        }

        public int Cash_ThisDay
        {
          set;get;
        }

        public int Brains_ThisDay
        {
          set;get;
        }

        public int KilledEnemies_Total
        {
          set;get;
        }

        public int Cash_Total
        {
          set;get;
        }

        public int Brains_Total
        {
          set;get;
        }

        /// <summary>
        /// Layout: nine gun ids (-1 for empty), character type id, controller id, health as a
        /// float, cash, brains and kill totals, position, then seven ammo counts.
        /// CreateFromBinaryStream reads exactly this order, so the two must change together.
        /// </summary>
        public void WriteToBinaryStream(System.IO.BinaryWriter bw)
        {
          for (int i = 0; i < Player.MaxPlayerGuns; i++)
          {
            if (mGuns[i] != null)
            {
              bw.Write(mGuns[i].GunType.Id);
            }
            else
            {
              bw.Write(-1);
            }
          }

          bw.Write(this.CharacterType.Id);

          bw.Write(mControllerId);
          bw.Write(mCurrentHealth);
          bw.Write(Cash_Total);
          bw.Write(Brains_Total);
          bw.Write(KilledEnemies_Total);
          GameUtilities.WriteVector3ToBinaryStream(bw, mPosition);



          for (int i = 0; i < (int)AmmoType.Count; i++)
          {
            bw.Write(AmmoCounts[i]);
          }
          
        }

        /// <summary>
        /// Rebuilds a player from the WriteToBinaryStream layout. Guns are created with a null
        /// GunType and the CharacterType carries only its id, so both must be resolved to full
        /// objects before the player is drawn or updated. The index is set to the controller id and
        /// power to 100.
        /// </summary>
        public static Player CreateFromBinaryStream(System.IO.BinaryReader br)
        {
          Gun[] loadedGuns = new Gun[Player.MaxPlayerGuns];
          int g = 0;
          int gunId;
          for (g = 0; g < Player.MaxPlayerGuns; g++)
          {
            gunId = br.ReadInt32();
            if (gunId!=-1)
            {
              loadedGuns[g] = new Gun(gunId,null);
            }
            else
            {
              loadedGuns[g] = null;
            }
          }
          int charTypeId = br.ReadInt32();
          int controllerId = br.ReadInt32();
          float currentHealth = br.ReadSingle();

          int cash_total = br.ReadInt32();
          int brains_total = br.ReadInt32();
          int kills_total = br.ReadInt32();
          Vector3 loadedPosition = GameUtilities.ReadVector3FromBinaryStream(br);

          int[] loadedAmmo = new int[7];
          for (int i = 0; i < 7; i++)
          {
            loadedAmmo[i] = br.ReadInt32();
          }

          CharacterType chartype = new CharacterType();
          chartype.Id = charTypeId;


          Player p = new Player(currentHealth,100,loadedPosition,chartype,controllerId,true);
          // Re-applies health through the setter, so the cap and low-health latch run against the
          // placeholder character type.
          p.CurrentHealth = currentHealth;
          p.Guns = loadedGuns;
          p.AmmoCounts = loadedAmmo;
          p.Cash_Total = cash_total;
          p.Brains_Total = brains_total;
          p.KilledEnemies_Total = kills_total;
          return p;
        }
    }
}
