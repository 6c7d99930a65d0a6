/*
 * Simulates one enemy on the tile map: its stats, status effects, a timer-driven choice of
 * EnemyAction, movement blocked by tiles and other enemies, knockback, and sprite selection.
 * Update is the per-frame entry point. It refreshes the tile position, handles the dig-out phase,
 * shooting and jump rolls, counts down the status timers, picks a new action when the decision
 * countdown runs out, and then carries out the current action through DoMovement. DoMovement
 * resolves blocking tiles, crowding, house contact and tile attacks. Damage enters through
 * DoDamage and its wrappers; the first drop to zero health raises OnDying and starts a 1.4 s dying
 * phase before IsDead turns true. Rendering reads the DrawPosition-style getters and
 * GetCurrentTexture, which share the animation counter that Update advances.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RendaTro.GameModel
{
    /// <summary>
    /// Each instance holds the caller's enemy list, which it only reads for crowd checks. It also
    /// holds the Level, which supplies difficulty factors and the GameMap used for blocking, tile
    /// attacks and the house area.
    /// </summary>
    public class Enemy
    {
        /// <summary>
        /// Seconds until the next AI decision in Update. The 0.1 start means the first decision
        /// comes about 0.1 s after digging out, because the dig-out early return skips the
        /// countdown at the end of Update. At or below zero, Update runs the decision block.
        /// Branches that do not reset it (static enemies, a failed attack-tile roll) are therefore
        /// re-evaluated every frame.
        /// </summary>
        private float mCheckActionEveryXTurn = 0.1f;
        /// <summary>
        /// Lowered by the frame time in every Update call, including while digging out. It is never
        /// clamped, so it keeps going negative until it is assigned again.
        /// </summary>
        public float SplatterTimer = 0;
        public const float SpawnBubblesTime = 0.5f;
        /// <summary>
        /// The two most recent applied steps per axis: [0] is the older one and [1] the newest.
        /// DoMovement subtracts both to back the enemy out when it finds itself on a blocking tile
        /// or outside the enemy area.
        /// </summary>
        private float[] mLastMovementX = new float[2];
        private float[] mLastMovementZ = new float[2];

        /// <summary>
        /// Units per second along each axis. The aggro boost in Update multiplies it in place, and
        /// DoFireEndLevelDamage overwrites it for IsCrap enemies, so it can drift away from the
        /// value first assigned.
        /// </summary>
        private float mWalkSpeed = 1;
        public float WalkSpeed { get { return mWalkSpeed; } set { mWalkSpeed = value; } }

        /// <summary>
        /// The constructor reads this default of 100 when it sets starting health, because
        /// object-initializer assignments run after the constructor. Changing MaxHealth later
        /// leaves CurrentHealth alone until SetHealthToMaxHealth or SetHealth is called.
        /// </summary>
        private int mMaxHealth = 100;
        /// <summary>
        /// A world-unit distance. Update compares it with Vector3.Distance to the nearest living
        /// player, only when no target is held and the action is not FollowPlayer.
        /// </summary>
        private float mAggroRange = 1;
        public float AggroRange { get { return mAggroRange; } set { mAggroRange = value; } }
        public int MaxHealth { get { return mMaxHealth; } set { mMaxHealth = value; } }
        /// <summary>
        /// Unscaled damage values. MinDamage and MaxDamage multiply them by the level's
        /// LevelDifficultyDamageFactor on every read.
        /// </summary>
        public int MinDamageGen { get; set; }
        public int MaxDamageGen { get; set; }
        public float AttackCoolDownGen { get; set; }

        public int DropChanceNewGun { get; set; }
        public int DropChanceAmmo { get; set; }
        public int DropChanceHealth { get; set; }
        public int DropChanceMoney { get; set; }
        public int DropChancePowerUp { get; set; }

        public int MinBrains { get; set; }
        public int MaxBrains { get; set; }

        public int MinMaggots { get; set; }
        public int MaxMaggots { get; set; }

        public int MinFlies { get; set; }
        public int MaxFlies { get; set; }

        /// <summary>
        /// When true, Update, TriggerAttackTile and TriggerFollowPlayer send the enemy to GoToHouse
        /// instead of letting it attack tiles or chase players. Its random idle decisions are also
        /// weighted heavily toward the house.
        /// </summary>
        public bool IWillAttackOnlyHouse { get; set; }
        public bool IsForceExploding { get; set; }

        /// <summary>
        /// Written only by DoDamage when health first reaches zero or below. It stays null for
        /// kills through DoDamageKill(null), fire damage, house contact, or Update's own
        /// zero-health check.
        /// </summary>
        Player mKilledByPlayer = null;
        public Player KilledByPlayer { get { return mKilledByPlayer; } }
        /// <summary>
        /// Axis flags written through the MoveUp/Down/Left/Right setters. In the path-following
        /// actions, each axis sets the flag pointing toward the goal, and the step signs come from
        /// these flags.
        /// </summary>
        private bool mMoveUp = false;
        private bool mMoveDown = false;
        private bool mMoveLeft = false;
        private bool mMoveRight = false;
        /// <summary>
        /// The single orientation the sprite shows. Update's movement branches set at most one of
        /// them per frame, and CheckDirection turns them into mDirection. They also gate the run
        /// animation.
        /// </summary>
        private bool mShowMoveLeft = false;
        private bool mShowMoveRight = false;
        private bool mShowMoveUp = false;
        private bool mShowMoveDown = false;
        /// <summary>
        /// Phase of the vertical bobbing. DoMovement advances it only while IsMoving is true and
        /// converts it into mMoveZValue.
        /// </summary>
        private float mMoveAnimTimer = 0;
        private Vector3 mPosition = Vector3.Zero;
        /// <summary>
        /// Scratch vector shared by the three ...UpDown getters. Each getter overwrites all three
        /// components before returning, and Vector3 is a struct, so callers receive their own copy.
        /// </summary>
        private Vector3 mPositionWithMovementUpDown = Vector3.Zero;
        private Vector3 mDigOutPosition = Vector3.Zero;
        private Direction6 mDirection;
        private EnemyType mEnemyType;
        private BoundingBox mTransformedBoundingBox;
        private float mCurrentHealth = 0.0f;
        private bool mIsDying = false;
        private bool mIsDead = false;
        /// <summary>
        /// Seconds spent dying. Update sets IsDead once this passes 1.4.
        /// </summary>
        private float mIsDyingTime = 0;
        /// <summary>
        /// Starts at 0, so the first jump roll happens on the first Update after digging out. Later
        /// rolls come JumpChanceCheckTime (3 s) apart.
        /// </summary>
        private float mJumpChanceTimer = 0.0f;
        public const float JumpChanceCheckTime = 3;
        float mShootTimer = 0;
        public float ShootTimer { get { return mShootTimer; } set { mShootTimer = value; } }
        /// <summary>
        /// A random value from 0 to 2, chosen in DoTriggerDying after OnDying has already been
        /// raised.
        /// </summary>
        int mDyingType = 0;
        Player mPrimaryTarget = null;
        /// <summary>
        /// Update only counts this down to zero. It is set through AttackCoolDown.
        /// </summary>
        private float mAttackCoolDown = 0;
        /// <summary>
        /// Shock slows movement while mShockTimer is positive. Cardinal wandering uses ShockValue
        /// times ShockFactor, and only when ShockFactor is also positive. The path-following
        /// actions use ShockValue alone.
        /// </summary>
        private float mShockTimer = 0;
        private float mShockValue = 0;
        private float mShockFactor = 0;
        /// <summary>
        /// While positive, DoMovement compares the intended next position with every other enemy in
        /// mEnemyList and refuses the step if one is closer than 2 units.
        /// </summary>
        private float mCheckActionOverrunTimer = 0;
        private EnemyAction mCurrentAction = EnemyAction.Stand;

        private Level mLevel;
        private float mTileSize;

        private Vector3 mDrawPosition = Vector3.Zero;
        /// <summary>
        /// Shared list of enemies, read by DoMovement for the crowd check. The reference is held,
        /// so later additions and removals by the owner are seen here.
        /// </summary>
        List<Enemy> mEnemyList;
        /// <summary>
        /// Bobbing offset between -1.1 and 1.1 that the ...UpDown getters add to Y.
        /// </summary>
        private float mMoveZValue = 0.0f;
        private bool mIsMoving = false;
        /// <summary>
        /// Written by GameMap.GetBlockValueAt through a ref argument in DoMovement. While true, a
        /// blocked step does not turn into a tile attack.
        /// </summary>
        private bool mIsHouseNear = false;
        /// <summary>
        /// Set when the enemy is within HitATileDistance (6 units) of mAttackTileV3, both in
        /// Update's AttackTile branch and in DoMovement.
        /// </summary>
        private bool mIsAttackTileNear = false;
        /// <summary>
        /// Only set from outside through IsTargetEnemyNear. While true, FollowPlayer holds still
        /// instead of steering toward the target.
        /// </summary>
        private bool mIsTargetEnemyNear = false;


        public float IsDiggingOutOfEarthTimer { get { return mIsDiggingOutOfEarthTimer; } }

        /// <summary>
        /// Starts at the type's DiggingOutOfEarthTime. While positive, Update only does position
        /// upkeep and returns early, and both force methods ignore hits.
        /// </summary>
        private float mIsDiggingOutOfEarthTimer = 0;
        /// <summary>
        /// Knockback state. DoMovement adds mPositionForce, scaled by mFactorMoveForce, to each
        /// step until mPositionForceTimer passes mPositionMaxForceTimer; Update then zeroes the
        /// force and both timers together.
        /// </summary>
        private float mFactorMoveForce = 0;
        private float mPositionForceTimer = 0;
        private float mPositionMaxForceTimer = 0;
        /// <summary>
        /// World position the GoToHouse action steers toward. It is fixed at construction and
        /// compared with mDrawPosition rather than mPosition.
        /// </summary>
        private Vector3 mHousePositionV3 = Vector3.Zero;
        private Point mTileTargetPos = default(Point);
        /// <summary>
        /// World position of mTileTargetPos. Only the TileTargetPos setter recomputes it, so assign
        /// the property, never the field.
        /// </summary>
        private Vector3 mAttackTileV3 = Vector3.Zero;
        /// <summary>
        /// Each status effect has a duration and a next-damage timer. Update counts all of them
        /// down to exactly 0, and their setters restart the next-damage wait.
        /// </summary>
        private float mBurningTime = 0;
        private float mBurningNextDamageTimer = 0;
        public const float BurningNextDamageTime = 0.7f;
        private float mFrozenNextDamageTimer = 0;
        public const float PoisonNextDamageTime = 0.7f;
        private float mDisorientedNextDamageTimer = 0;
        private float mDisorientedTime = 0;


        public const float DefaultSpawnOutOfEarthTime = 3;
        
        /// <summary>
        /// Remaining jump time in seconds. Any positive value makes IsJumping true, and DoMovement
        /// passes that flag to GetBlockValueAt.
        /// </summary>
        private float mJumping = 0;
        /// <summary>
        /// Only Critter enemies keep the clamp to JumpingMaxTime (1.5 s). For every other category
        /// the second assignment stores the requested value unchanged.
        /// </summary>
        public float Jumping
        {
            get
            {
                return mJumping;
            }
            set
            {
                mJumping = value;
                if (mJumping > JumpingMaxTime)
                {
                    mJumping = JumpingMaxTime;
                }
                if (this.mEnemyType.Category != EnemyClass.Critter)
                {
                    mJumping = value;
                }
            }
        }

        public const float JumpHeightY = 9;
        /// <summary>
        /// Height of the jump arc, symmetric about JumpingMaxTimeD2. The sine argument rises from 0
        /// to 1 radian over the first half and falls back to 0 over the second, and the result is
        /// raised to the power 1.3. At Jumping 0.75 the height is (9 * sin 1)^1.3, about 7.57^1.3 ≈
        /// 13.9. At 0.375 it is (9 * sin 0.5)^1.3, about 4.31^1.3 ≈ 6.7.
        /// </summary>
        public float JumpingY
        {
            get
            {
                if (Jumping >= JumpingMaxTimeD2)
                {
                    return (float)Math.Pow(JumpHeightY * (float)Math.Sin(1 - (Jumping - JumpingMaxTimeD2) / JumpingMaxTimeD2), 1.3f);
                }
                if (Jumping < JumpingMaxTimeD2)
                {
                    return (float)Math.Pow(JumpHeightY * (float)Math.Sin(Jumping / JumpingMaxTimeD2), 1.3f);
                }
                return 9;
            }
        }

        public bool IsJumping
        {
            get
            {
                if (Jumping > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public const float JumpingMaxTime = 1.5f;
        /// <summary>
        /// Must stay half of JumpingMaxTime so that JumpingY reaches 0 at both ends of a
        /// full-length jump.
        /// </summary>
        public const float JumpingMaxTimeD2 = 0.75f;

        private float mCurrentMoveAnimCounter = 0;
        /// <summary>
        /// Counts consecutive DoMovement calls whose step the crowd check refused. Any call that is
        /// not refused resets it to 0. Update reads it to force a random wander.
        /// </summary>
        private int mZombieIsNearCounter = 0;
        private float mIsPoisonTime = 0;
        private float mPoisonTimeNextDamageTimer = 0;
        /// <summary>
        /// Cap in seconds for BurningTime. Update's random decision bands also compare against it
        /// as the number 20.
        /// </summary>
        public const int MaxBurningTime = 20;

        /// <summary>
        /// Stays -1 until the first Update or DoMovement computes it. It comes from -DrawPosition /
        /// 10, so it assumes 10-unit tiles whatever mTileSize holds.
        /// </summary>
        private int mCurrentXTilePosition = -1;
        public int CurrentXTilePosition { get { return mCurrentXTilePosition; } }

        private int mCurrentYTilePosition = -1;


        public int CurrentYTilePosition { get { return mCurrentYTilePosition; } }

        private float mIdleSoundTimer = 0;

        public SpawnDirection SpawnDirection { get; set; }




        /// <summary>
        /// Makes GetCurrentTexture use the SpriteCrap* frame sets. It also changes
        /// DoFireEndLevelDamage from dealing damage to resetting walk speed.
        /// </summary>
        public bool IsCrap { get; set; }


        /// <summary>
        /// Raised from DoTriggerDying with a null argument. Both callers first check that the enemy
        /// is neither dying nor dead, so it fires once per death unless IsDying is cleared from
        /// outside.
        /// </summary>
        public event GameEvent OnDying;
        /// <summary>
        /// Raised from Update each time the shot cooldown runs out. With no subscriber the cooldown
        /// is still reset, so that shot is skipped, not queued.
        /// </summary>
        public event GameEvent OnShoot;
        private float mCheckExplodeNearBuildingTimer = 0;

        public float CheckExplodeNearBuildingTimer
        {
            get
            {
                return mCheckExplodeNearBuildingTimer;
            }
            set
            {
                mCheckExplodeNearBuildingTimer = value;
            }
        }


        private int mMapTilePositionX = 0;
        private int mMapTilePositionY = 0;

        /// <summary>
        /// Built once in the constructor from the type's ShadowScale and Scale. Assigning EnemyType
        /// later does not rebuild them.
        /// </summary>
        public Matrix ShadowScaleMatrix;
        public Matrix ScaleMat;

        /// <summary>
        /// Each assignment restarts the 0.7 s wait before the next burn tick, even when it
        /// refreshes a burn that is already running. The stored duration is capped at
        /// MaxBurningTime (20 s), and Update counts it down to zero.
        /// </summary>
        public float BurningTime
        {
            get
            {
                return mBurningTime;
            }
            set
            {
                mBurningTime = value;
                mBurningNextDamageTimer = BurningNextDamageTime;//SOME BUG AT TIMER, after fire all zombies died at same moment
                if (mBurningTime > MaxBurningTime)
                {
                    mBurningTime = MaxBurningTime;
                }
            }
        }

        public float DisorientedNextDamageTimer
        {
            get
            {
                return mDisorientedNextDamageTimer;
            }
            set
            {
                mDisorientedNextDamageTimer = value;
            }
        }


        public float BurningNextDamageTimer
        {
            get
            {
                return mBurningNextDamageTimer;
            }
            set
            {
                mBurningNextDamageTimer = value;
            }
        }
        public float DisorientedTime
        {
            get
            {
                return mDisorientedTime;
            }
            set
            {
                mDisorientedTime = value;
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
        public float ShockFactor
        {
            get
            {
                return mShockFactor;
            }
            set
            {
                mShockFactor = value;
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
        /// Update counts this down and clamps it at 0.
        /// </summary>
        public float IdleSoundTimer
        {
            get
            {
                return mIdleSoundTimer;
            }
            set
            {
                mIdleSoundTimer = value;
            }
        }
        public bool IsHouseNear
        {
            get
            {
                return mIsHouseNear;
            }
            set
            {
                mIsHouseNear = value;
            }
        }
        public bool IsAttackTileNear
        {
            get
            {
                return mIsAttackTileNear;
            }
            set
            {
                mIsAttackTileNear = value;
            }
        }
        /// <summary>
        /// Assigning also converts the tile to world space as -tile * 10 + 5 per axis, so tile (3,
        /// 4) gives (-25, 0, -35). The negative axes match the -position / 10 tile lookups used
        /// elsewhere in this class.
        /// </summary>
        public Point TileTargetPos
        {
            get
            {
                return mTileTargetPos;
            }
            set
            {
                mTileTargetPos = value;
                mAttackTileV3 = new Vector3(-mTileTargetPos.X * 10 + 5, 0, -mTileTargetPos.Y * 10 + 5);
            }
        }

        private bool mCanDrop = true;
        public bool CanDrop
        {
            get
            {
                return mCanDrop;
            }
            set
            {
                mCanDrop = value;
            }
        }
        public float AttackCoolDown
        {
            get
            {
                return mAttackCoolDown;
            }
            set
            {
                mAttackCoolDown = value;
            }
        }

        private Vector3 mPositionForce = Vector3.Zero;
        /// <summary>
        /// Per-axis cap (0.1) on knockback from explosions. Bullet knockback uses the larger
        /// BulletHitForceLimit (0.9).
        /// </summary>
        public const float MaxForceValueDirection = 0.1f;
        public const float AttackATileDistance = 17;
        /// <summary>
        /// Within 6 units of mAttackTileV3, the AttackTile action stops walking and sets
        /// IsAttackTileNear.
        /// </summary>
        public const float HitATileDistance = 6;
        /// <summary>
        /// Set true by path-following steps (AttackTile, GoToHouse, FollowPlayer). Stand and
        /// cardinal wandering set it false, which also stops the bobbing in DoMovement.
        /// </summary>
        public bool IsMoving
        {
            get
            {
                return mIsMoving;
            }
            set
            {
                mIsMoving = value;
            }
        }
        /// <summary>
        /// Multiplies every movement step while IsFrozenTime is positive. At walk speed 1 and 60
        /// fps a step is 1/60 * 0.3 = 0.005 units.
        /// </summary>
        public const float FrozenMovementReductionFactor = 0.3f;

        public Player PrimaryTarget
        {
            get
            {
                return mPrimaryTarget;
            }
            set
            {
                mPrimaryTarget = value;
            }
        }
        public EnemyAction CurrentAction
        {
            get
            {
                return mCurrentAction;
            }
            set
            {
                mCurrentAction = value;
            }
        }
        /// <summary>
        /// Can exceed 1, because the constructor scales starting health by
        /// LevelDifficultyHealthFactor: MaxHealth 100 with factor 1.5 starts at 150 / 100 = 1.5.
        /// After overkill it turns negative, since DoDamage does not clamp health.
        /// </summary>
        public float CurrentHealthPercent
        {
            get
            {
                return mCurrentHealth / this.MaxHealth;
            }
        }



        /// <summary>
        /// Assigning a new type changes sprite sets, bounding box, category and dig time for later
        /// reads. It does not change the cached scale matrices, health or the dig timer already
        /// running.
        /// </summary>
        public EnemyType EnemyType
        {
            get
            {
                return mEnemyType;
            }
            set
            {
                mEnemyType = value;
            }
        }
        public Vector3 Position
        {
            get
            {
                return mPosition;
            }
            set
            {
                mPosition = value;
            }
        }

        public bool IsTargetEnemyNear
        {
            get
            {
                return mIsTargetEnemyNear;
            }
            set
            {
                mIsTargetEnemyNear = value;
            }
        }

        /// <summary>
        /// Reading scales the stored value by difficulty and truncates it: 7 * 1.3 = 9.1 becomes 9.
        /// The setter stores the raw value in MinDamageGen, so reading back does not return what
        /// was written. MaxDamage works the same way.
        /// </summary>
        public int MinDamage
        {
            get
            {
                return (int)(this.MinDamageGen * this.mLevel.LevelDifficultyDamageFactor);
            }
            set
            {
                MinDamageGen = value;
            }
        }
        public int MaxDamage
        {
            get
            {
                return (int)(this.MaxDamageGen * this.mLevel.LevelDifficultyDamageFactor);
            }
            set
            {
                MaxDamageGen = value;
            }
        }

        /// <summary>
        /// Position raised by the current bobbing offset, without the +5 draw offset.
        /// </summary>
        public Vector3 PositionWithMovementUpDown
        {
            get
            {
                mPositionWithMovementUpDown.X = mPosition.X;
                mPositionWithMovementUpDown.Y = mPosition.Y + mMoveZValue;
                mPositionWithMovementUpDown.Z = mPosition.Z;
                return mPositionWithMovementUpDown;
            }
        }

        /// <summary>
        /// Adds the +5 model offset on X and Z. Reading it also refreshes mDrawPosition, which
        /// Update's path-following branches and DoMovement read directly; that is why Update reads
        /// this property first.
        /// </summary>
        public Vector3 DrawPosition
        {
            get
            {
                mDrawPosition.X = mPosition.X + 5;
                mDrawPosition.Y = mPosition.Y;
                mDrawPosition.Z = mPosition.Z + 5;
                return mDrawPosition;
            }
        }

        /// <summary>
        /// Sinks the sprite below ground in proportion to the remaining dig time, with Y = -(10 *
        /// Scale.Y * timer / DiggingOutOfEarthTime). With Scale.Y 1 it starts at -10 and is -5 at
        /// half time. Once the timer goes negative, the positive result is clamped to 0.
        /// </summary>
        public Vector3 DigOutPosition
        {
            get
            {
                mDigOutPosition.X = (mPosition.X + 5);
                mDigOutPosition.Y = -(10 * mEnemyType.Scale.Y * (IsDiggingOutOfEarthTimer / this.mEnemyType.DiggingOutOfEarthTime));
                if (mDigOutPosition.Y > 0)
                {
                    mDigOutPosition.Y = 0;
                }
                mDigOutPosition.Z = (mPosition.Z + 5);
                return mDigOutPosition;
            }
        }
        public Vector3 DrawPositionWithMovementUpDown
        {
            get
            {
                mPositionWithMovementUpDown.X = mPosition.X + 5;
                mPositionWithMovementUpDown.Y = mPosition.Y + mMoveZValue;
                mPositionWithMovementUpDown.Z = mPosition.Z + 5;
                return mPositionWithMovementUpDown;
            }
        }

        /// <summary>
        /// Same as DrawPositionWithMovementUpDown, but 9 units higher.
        /// </summary>
        public Vector3 DrawPositionWithMovementUpDownTalkBubblePos
        {
            get
            {
                mPositionWithMovementUpDown.X = mPosition.X + 5;
                mPositionWithMovementUpDown.Y = mPosition.Y + mMoveZValue + 9;
                mPositionWithMovementUpDown.Z = mPosition.Z + 5;
                return mPositionWithMovementUpDown;
            }
        }

        /// <summary>
        /// Refreshed at the start of Update and at the end of DoMovement from -DrawPosition / 10.
        /// </summary>
        public int MapTilePositionX
        {
            get
            {
                return this.mMapTilePositionX;
            }
        }
        public int MapTilePositionY
        {
            get
            {
                return this.mMapTilePositionY;
            }
        }

        /// <summary>
        /// Each move setter calls CheckDirection, which reads only the mShow* flags. Inside Update
        /// those flags usually change after the setter runs, so the later explicit CheckDirection
        /// call is the one that settles mDirection.
        /// </summary>
        public bool MoveUp
        {
            get
            {
                return mMoveUp;
            }
            set
            {
                mMoveUp = value;
                CheckDirection();
            }
        }
        public bool MoveDown
        {
            get
            {
                return mMoveDown;
            }
            set
            {
                mMoveDown = value;
                CheckDirection();
            }
        }
        public bool MoveLeft
        {
            get
            {
                return mMoveLeft;
            }
            set
            {
                mMoveLeft = value;
                CheckDirection();
            }
        }
        public bool MoveRight
        {
            get
            {
                return mMoveRight;
            }
            set
            {
                mMoveRight = value;
                CheckDirection();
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

        public float CurrentHealth
        {
            get { return mCurrentHealth; }
        }

        /// <summary>
        /// Sets health directly without starting death. A value at or below zero is caught by
        /// Update's own check on the next frame, and KilledByPlayer is left unchanged.
        /// </summary>
        public void SetHealth(int health)
        {
            mCurrentHealth = health;
        }

        /// <summary>
        /// Restores the unscaled MaxHealth, not the difficulty-scaled amount the constructor used.
        /// </summary>
        public void SetHealthToMaxHealth()
        {
            mCurrentHealth = MaxHealth;
        }

        /// <summary>
        /// Subtracts exactly the current health, which brings a living enemy to 0. The first such
        /// call credits whoIsResponsible as the killer.
        /// </summary>
        public void DoDamageKill(Player whoIsResponsible = null)
        {
            DoDamage(CurrentHealth, whoIsResponsible);
        }

        /// <summary>
        /// Lowers health with no lower bound. Only the first call that reaches zero or below
        /// records the killer and starts dying; later hits on a dying or dead enemy just lower
        /// health further. A negative dmg raises health.
        /// </summary>
        public void DoDamage(float dmg, Player whoIsResponsible = null)
        {
            mCurrentHealth -= dmg;
            if (mCurrentHealth <= 0 && !mIsDying && !mIsDead)
            {
                mKilledByPlayer = whoIsResponsible;
                DoTriggerDying();
            }
        }

        public bool IsDying
        {
            get
            {
                return mIsDying;
            }
            set
            {
                mIsDying = value;
            }
        }
        public float IsDyingTime
        {
            get
            {
                return mIsDyingTime;
            }
        }

        /// <summary>
        /// Becomes true 1.4 s after dying starts and is never cleared in this class.
        /// </summary>
        public bool IsDead
        {
            get
            {
                return mIsDead;
            }
        }

        /// <summary>
        /// Returns -1 above 90% health. Otherwise it returns 9 - percent * 10, truncated and capped
        /// at 8: 0.9 gives 0, 0.5 gives 4, 0.05 gives 8.5 and then 8, and zero or negative health
        /// gives 8. Here BulletHitForceLimit serves as the 0.9 threshold.
        /// </summary>
        public int GetCurrentDamageTextureId()
        {
            if (CurrentHealthPercent > BulletHitForceLimit)
            {
                return -1;
            }
            int res = (int)(9.0f - (CurrentHealthPercent * 10));
            if (res > 8)
            {
                res = 8;
            }
            return res;
        }

        /// <summary>
        /// Assigning restarts the 0.7 s wait before the next frozen damage tick, the same delay
        /// that burning and poison use.
        /// </summary>
        public float IsFrozenTime
        {
            get
            {
                return mIsFrozenTime;
            }
            set
            {
                mIsFrozenTime = value;
                mFrozenNextDamageTimer = 0.7f;
            }
        }
        public float FrozenNextDamageTimer
        {
            get
            {
                return mFrozenNextDamageTimer;
            }
            set
            {
                mFrozenNextDamageTimer = value;
            }
        }
        /// <summary>
        /// A random value from 0 to 2 chosen in the constructor; this class only stores it.
        /// </summary>
        public float LevelEndBurningTimer { get; set; }
        private float mIsFrozenTime = 0;

        /// <summary>
        /// Assigning restarts the wait before the next poison tick at PoisonNextDamageTime.
        /// </summary>
        public float IsPoisonTime
        {
            get
            {
                return mIsPoisonTime;
            }
            set
            {
                mIsPoisonTime = value;
                mPoisonTimeNextDamageTimer = Enemy.PoisonNextDamageTime;
            }
        }
        public float PoisonNextDamageTimer
        {
            get
            {
                return mPoisonTimeNextDamageTimer;
            }
            set
            {
                mPoisonTimeNextDamageTimer = value;
            }
        }
        private float mSpawnOtherEnemyTimer = 0;


        public float SpawnOtherEnemyTimer
        {
            get
            {
                return mSpawnOtherEnemyTimer;
            }
            set
            {
                mSpawnOtherEnemyTimer = value;
            }
        }
        /// <summary>
        /// Returns false only when SpawnOtherEnemy is exactly one entry of -1. Any other array,
        /// including one that mixes -1 with ids, counts as able to spawn.
        /// </summary>
        public bool CanSpawnOtherEnemy
        {
            get
            {
                if ((mEnemyType.SpawnOtherEnemy.Length == 1 && mEnemyType.SpawnOtherEnemy[0] == -1))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Picks an entry uniformly at random. Random.Next excludes its upper bound, so every index
        /// from 0 to Length - 1 can come out.
        /// </summary>
        public int GetSpawnOtherEnemyId
        {
            get
            {
                return mEnemyType.SpawnOtherEnemy[GameUtilities.Rand.Next(0, mEnemyType.SpawnOtherEnemy.Length)];
            }
        }


        /// <summary>
        /// The enemy starts underground with a full dig timer. Its starting health is the default
        /// MaxHealth of 100 times LevelDifficultyHealthFactor, and its initial facing comes from
        /// CalculateDirectionToHouse. The transformed bounding box is built here, so collision
        /// queries work before the first Update.
        /// </summary>
        public Enemy(EnemyType enemyType, Vector3 position, Level level, float tileSize, List<Enemy> enemyList, Vector3 housePositionV3)
        {
            this.IWillAttackOnlyHouse = false;
            IsForceExploding = false;
            mKilledByPlayer = null;
            mEnemyType = enemyType;
            mEnemyList = enemyList;
            mHousePositionV3 = housePositionV3;
            mLevel = level;
            mPosition = position;
            // Uses the MaxHealth field default, because object-initializer assignments run later;
            // a factor of 1.2 gives 120 health.
            mCurrentHealth = MaxHealth * level.LevelDifficultyHealthFactor;
            Matrix.CreateTranslation(mPosition);
            mTileSize = tileSize;
            SpawnDirection = SpawnDirection.None;
            UpdateTransformedBoundingBox();
            mIsDiggingOutOfEarthTimer = mEnemyType.DiggingOutOfEarthTime;
            mDirection = CalculateDirectionToHouse();
            LevelEndBurningTimer = GameUtilities.RandomFloat(0, 2);
            ShadowScaleMatrix = Matrix.CreateScale(mEnemyType.ShadowScale);
            ScaleMat = Matrix.CreateScale(enemyType.Scale);
        }

        /// <summary>
        /// Runs once per frame with the elapsed seconds, and the order of steps matters. Tile
        /// position and mDrawPosition are refreshed first, and the dig-out phase returns before any
        /// timer, AI or death logic. Status timers count down before the decision block reads them,
        /// and that block may return early. Knockback, death and the current action follow;
        /// animation, cooldown, bounding box and decision timers advance last.
        /// </summary>
        public void Update(Team team, Level level, float elapsedTimeInSec)
        {
            // Reading DrawPosition refreshes mDrawPosition, which the action branches below and
            // DoMovement read directly.
            mMapTilePositionX = (int)(-DrawPosition.X / 10);
            mMapTilePositionY = (int)(-DrawPosition.Z / 10);
            SplatterTimer -= elapsedTimeInSec;
            // While digging out, the enemy still runs DoMovement with a zero step, so tile
            // back-off and any leftover knockback still apply. It skips shooting, AI, status
            // countdowns and the death check, but damage still lands through DoDamage.
            if (mIsDiggingOutOfEarthTimer > 0)
            {
                mIsDiggingOutOfEarthTimer -= elapsedTimeInSec;
                DoMovement(0, 0, 0, elapsedTimeInSec, mLevel);
                CheckDirection();
                UpdateTransformedBoundingBox();
                mCurrentXTilePosition = (int)(-mDrawPosition.X / 10);
                mCurrentYTilePosition = (int)(-mDrawPosition.Z / 10);
                return;
            }
            else
            {
                // Shooting runs only while mShootTimer is at least 0. Starting from 0, the first
                // Update after digging drives it negative and fires at once; after that, shots
                // come every FireShotCoolDown seconds. Setting ShootTimer negative from outside
                // stops shooting until it is set back to zero or above.
                if (mEnemyType.CanFireShots && mShootTimer >= 0 && mIsDiggingOutOfEarthTimer <= 0)
                {
                    mShootTimer -= elapsedTimeInSec;
                    if (mShootTimer <= 0 && OnShoot != null)
                    {
                        OnShoot(this, null);
                        mShootTimer = mEnemyType.FireShotCoolDown;
                    }
                    else
                        if (mShootTimer <= 0)
                        {
                            mShootTimer = mEnemyType.FireShotCoolDown;
                        }
                }
            }

            // JumpChance is a percentage. Next(0, 100) returns 0 to 99, so JumpChance 30 starts a
            // jump on rolls 0 to 29, which is 30% of checks. Only moving actions can jump, a new
            // jump never starts mid-air, and the jump lasts 0.75 to 1.5 s.
            if (mEnemyType.JumpChance > 0)
            {
                mJumpChanceTimer -= elapsedTimeInSec;
                if (mJumpChanceTimer <= 0)
                {
                    if (mCurrentAction == EnemyAction.FollowPlayer || mCurrentAction == EnemyAction.MoveE || mCurrentAction == EnemyAction.MoveN || mCurrentAction == EnemyAction.MoveS || mCurrentAction == EnemyAction.MoveW || mCurrentAction == EnemyAction.GoToHouse)
                    {
                        if (mEnemyType.JumpChance > GameUtilities.Rand.Next(0, 100) && Jumping <= 0)
                        {
                            Jumping = JumpingMaxTime * GameUtilities.RandomFloat(0.5f, 1.0f);
                        }
                    }
                    mJumpChanceTimer = Enemy.JumpChanceCheckTime;
                }
            }
            // Fetched before the decision block, which uses it only for the aggro test. It can be
            // null when no player is alive, and that test checks for null.
            Player nearestPlayer = team.GetNearestPlayerAlive(mPosition);
            if (mIdleSoundTimer > 0)
            {
                mIdleSoundTimer -= elapsedTimeInSec;
                if (mIdleSoundTimer < 0)
                {
                    mIdleSoundTimer = 0;
                }
            }

            // Each status timer counts down to exactly 0 instead of going negative, so the > 0
            // tests elsewhere treat 0 as inactive.
            if (mJumping > 0)
            {
                mJumping -= elapsedTimeInSec;
                if (mJumping < 0)
                {
                    mJumping = 0;
                }
            }
            if (mBurningTime > 0)
            {
                mBurningTime -= elapsedTimeInSec;
                if (mBurningTime < 0)
                {
                    mBurningTime = 0;
                }
            }
            if (mIsFrozenTime > 0)
            {
                mIsFrozenTime -= elapsedTimeInSec;
                if (mIsFrozenTime < 0)
                {
                    mIsFrozenTime = 0;
                }
            }
            if (mIsPoisonTime > 0)
            {
                mIsPoisonTime -= elapsedTimeInSec;
                if (mIsPoisonTime < 0)
                {
                    mIsPoisonTime = 0;
                }
            }
            if (mPoisonTimeNextDamageTimer > 0)
            {
                mPoisonTimeNextDamageTimer -= elapsedTimeInSec;
                if (mPoisonTimeNextDamageTimer < 0)
                {
                    mPoisonTimeNextDamageTimer = 0;
                }
            }
            if (mBurningNextDamageTimer > 0)
            {
                mBurningNextDamageTimer -= elapsedTimeInSec;
                if (mBurningNextDamageTimer < 0)
                {
                    mBurningNextDamageTimer = 0;
                }
            }
            if (mFrozenNextDamageTimer > 0)
            {
                mFrozenNextDamageTimer -= elapsedTimeInSec;
                if (mFrozenNextDamageTimer < 0)
                {
                    mFrozenNextDamageTimer = 0;
                }
            }
            if (mDisorientedNextDamageTimer > 0)
            {
                mDisorientedNextDamageTimer -= elapsedTimeInSec;
                if (mDisorientedNextDamageTimer < 0)
                {
                    mDisorientedNextDamageTimer = 0;
                }
            }

            if (mDisorientedTime > 0)
            {
                mDisorientedTime -= elapsedTimeInSec;
                if (mDisorientedTime < 0)
                {
                    mDisorientedTime = 0;
                }
            }

            if (mShockTimer > 0)
            {
                mShockTimer -= elapsedTimeInSec;
                if (mShockTimer < 0)
                {
                    mShockTimer = 0;
                }
            }


            // Both the long crowd block (more than 120 refused steps in a row) and the short one
            // pick a random cardinal direction. Next(0, 40) is split into four bands of 10, with
            // MaxBurningTime standing for 20 here, so each direction has a 25% chance. The two
            // cases differ only in how long the crowd check stays active afterwards: 2 s or 0.5 s.
            if (mZombieIsNearCounter > 120)
            {
                int rand = GameUtilities.Rand.Next(0, 40);
                if (rand < 10)
                {
                    mCurrentAction = EnemyAction.MoveN;
                }
                else if (rand < Enemy.MaxBurningTime)
                {
                    mCurrentAction = EnemyAction.MoveS;
                }
                else if (rand < 30)
                {
                    mCurrentAction = EnemyAction.MoveW;
                }
                else
                {
                    mCurrentAction = EnemyAction.MoveE;
                }
                mCheckActionEveryXTurn = GameUtilities.RandomFloat(2, 3);
                mCheckActionOverrunTimer = 2;
            }
            else if (mZombieIsNearCounter > 0)
            {
                int rand = GameUtilities.Rand.Next(0, 40);
                if (rand < 10)
                {
                    mCurrentAction = EnemyAction.MoveN;
                }
                else if (rand < Enemy.MaxBurningTime)
                {
                    mCurrentAction = EnemyAction.MoveS;
                }
                else if (rand < 30)
                {
                    mCurrentAction = EnemyAction.MoveW;
                }
                else
                {
                    mCurrentAction = EnemyAction.MoveE;
                }
                mCheckActionEveryXTurn = GameUtilities.RandomFloat(2, 3);
                mCheckActionOverrunTimer = 0.5f;
            }
            // Decision block, run when the countdown reaches zero. The checks go in priority
            // order: disorientation, then burning, then an ongoing tile attack, then target
            // handling, then idle behaviour by category.
            if (mCheckActionEveryXTurn <= 0)
            {
                //after movement get random value
                //Can attack other targets, search a player, after this move peaceful
                if (this.mDisorientedTime > 0)
                {
                    // Four equal bands of 25 give each direction a 25% chance. The 2 to 3 s
                    // interval keeps the enemy stumbling in one direction for a while.
                    int rand = GameUtilities.Rand.Next(0, 100);
                    if (rand < 25)
                    {
                        mCurrentAction = EnemyAction.MoveN;
                    }
                    else if (rand < 50)
                    {
                        mCurrentAction = EnemyAction.MoveS;
                    }
                    else if (rand < 75)
                    {
                        mCurrentAction = EnemyAction.MoveW;
                    }
                    else if (rand < 100)
                    {
                        mCurrentAction = EnemyAction.MoveE;
                    }
                    mCheckActionEveryXTurn = GameUtilities.RandomFloat(2, 3);
                }
                else if (mBurningTime > 0)
                {
                    // Out of 0 to 79: 0-9 is Stand, and 10-19, 20-29, 30-39 and 40-49 each pick
                    // one direction, 12.5% apiece. The band 50-79 (37.5%) follows the primary
                    // target; with no target, that band keeps the current action.
                    int randPos = GameUtilities.Rand.Next(0, 80);
                    mCheckActionEveryXTurn = GameUtilities.RandomFloat(2, 6);
                    if (randPos < 10)
                    {
                        mCurrentAction = EnemyAction.Stand;
                    }
                    else if (randPos < Enemy.MaxBurningTime)
                    {
                        mCurrentAction = EnemyAction.MoveN;
                    }
                    else if (randPos < 30)
                    {
                        mCurrentAction = EnemyAction.MoveS;
                    }
                    else if (randPos < 40)
                    {
                        mCurrentAction = EnemyAction.MoveW;
                    }
                    else if (randPos < 50)
                    {
                        mCurrentAction = EnemyAction.MoveE;
                    }
                    else
                    {
                        if (mPrimaryTarget != null)
                        {
                            mCurrentAction = EnemyAction.FollowPlayer;
                        }
                    }
                }
                else if (mCurrentAction == EnemyAction.AttackTile)
                {
                    // The return skips the rest of this Update for the frame, including death
                    // handling, movement and all end-of-frame countdowns.
                    if (IWillAttackOnlyHouse)
                    {
                        mCurrentAction = EnemyAction.GoToHouse;
                        return;
                    }
                    // Next(0, 100) > 98 holds only for 99, a 1% chance. The countdown is not reset
                    // when the roll fails, so this roll repeats every frame while the attack goes
                    // on.
                    if (GameUtilities.Rand.Next(0, 100) > 98)
                    {
                        mCurrentAction = EnemyAction.Stand;
                        mCheckActionEveryXTurn = GameUtilities.RandomFloat(1, 3);
                    }
                }
                else
                {
                    if (mPrimaryTarget != null)
                    {
                        // Same early return as in the tile-attack case. The target is dropped, so
                        // a later decision cannot resume the chase.
                        if (IWillAttackOnlyHouse)
                        {
                            mPrimaryTarget = null;
                            mCurrentAction = EnemyAction.GoToHouse;
                            return;
                        }
                        // && binds tighter than ||. The target is therefore dropped when it is
                        // dead, or when it is more than 25 units away and a 1% roll (99) succeeds.
                        if (mPrimaryTarget.IsDead || Math.Abs(Vector3.Distance(mPrimaryTarget.Position, mPosition)) > 25 && GameUtilities.Rand.Next(0, 100) > 98)
                        {
                            mPrimaryTarget = null;
                            mCurrentAction = EnemyAction.Stand;
                            mCheckActionEveryXTurn = GameUtilities.RandomFloat(1, 3);
                        }
                        else
                        {
                            mCurrentAction = EnemyAction.FollowPlayer;
                            mCheckActionEveryXTurn = GameUtilities.RandomFloat(1, 3);
                        }
                    }
                    else
                    {
                        // mPrimaryTarget is already null here, so the test really only checks for
                        // a FollowPlayer action whose target has been removed.
                        if (mPrimaryTarget == null && mCurrentAction == EnemyAction.FollowPlayer)
                        {
                            mPrimaryTarget = null;
                            mCurrentAction = EnemyAction.Stand;
                            mCheckActionEveryXTurn = GameUtilities.RandomFloat(1, 3);
                        }
                        else
                        {
                            // Aggro uses the nearest living player, not any previous target.
                            if (!IWillAttackOnlyHouse && nearestPlayer != null && Vector3.Distance(nearestPlayer.Position, this.mPosition) < AggroRange)
                            {
                                // The boost multiplies the current speed, so it compounds with
                                // each new aggro. A speed of 4 becomes about 10 to 12, and a
                                // second aggro would pass 20 and be clamped to 20.
                                if (mEnemyType.CanRunFastOnAggro)
                                {
                                    this.mWalkSpeed *= GameUtilities.RandomFloat(2.5f, 3.0f);
                                    if (this.mWalkSpeed > 20)
                                    {
                                        this.mWalkSpeed = 20;
                                    }
                                }
                                mCurrentAction = EnemyAction.FollowPlayer;
                                mCheckActionEveryXTurn = GameUtilities.RandomFloat(1, 3);
                                mPrimaryTarget = nearestPlayer;
                            }
                            else if (IWillAttackOnlyHouse)
                            {
                                // Out of 0 to 79: 0-4 is Stand (6.25%), four 2-wide bands pick the
                                // directions (2.5% each), and 13-79 is GoToHouse (83.75%).
                                int randPos = GameUtilities.Rand.Next(0, 80);
                                mCheckActionEveryXTurn = GameUtilities.RandomFloat(2, 4);
                                if (randPos < 5)
                                {
                                    mCurrentAction = EnemyAction.Stand;
                                }
                                else if (randPos < 7)
                                {
                                    mCurrentAction = EnemyAction.MoveN;
                                }
                                else if (randPos < 9)
                                {
                                    mCurrentAction = EnemyAction.MoveS;
                                }
                                else if (randPos < 11)
                                {
                                    mCurrentAction = EnemyAction.MoveW;
                                }
                                else if (randPos < 13)
                                {
                                    mCurrentAction = EnemyAction.MoveE;
                                }
                                else
                                {
                                    mCurrentAction = EnemyAction.GoToHouse;
                                }
                            }
                            else
                            {
                                if (mEnemyType.Category == EnemyClass.Critter)
                                {
                                    // Critters mostly idle. Out of 0 to 79: 0-29 is Stand (37.5%),
                                    // four 10-wide bands pick the directions (12.5% each), and
                                    // 70-79 is GoToHouse (12.5%).
                                    int randPos = GameUtilities.Rand.Next(0, 80);
                                    mCheckActionEveryXTurn = GameUtilities.RandomFloat(2, 4);
                                    if (randPos < 30)
                                    {
                                        mCurrentAction = EnemyAction.Stand;
                                    }
                                    else if (randPos < 40)
                                    {
                                        mCurrentAction = EnemyAction.MoveN;
                                    }
                                    else if (randPos < 50)
                                    {
                                        mCurrentAction = EnemyAction.MoveS;
                                    }
                                    else if (randPos < 60)
                                    {
                                        mCurrentAction = EnemyAction.MoveW;
                                    }
                                    else if (randPos < 70)
                                    {
                                        mCurrentAction = EnemyAction.MoveE;
                                    }
                                    else
                                    {
                                        mCurrentAction = EnemyAction.GoToHouse;
                                    }
                                }
                                else if (mEnemyType.Category == EnemyClass.Normal)
                                {
                                    // Next(0, 80) returns 0 to 79, so the first test always holds
                                    // and these enemies head for the house on every decision.
                                    int randPos = GameUtilities.Rand.Next(0, 80);
                                    mCheckActionEveryXTurn = GameUtilities.RandomFloat(2, 4);
                                    if (randPos < 80)
                                    {
                                        mCurrentAction = EnemyAction.GoToHouse;
                                    }
                                    else if (randPos < 85)
                                    {
                                        mCurrentAction = EnemyAction.MoveN;
                                    }
                                    else if (randPos < 88)
                                    {
                                        mCurrentAction = EnemyAction.MoveS;
                                    }
                                    else if (randPos < 92)
                                    {
                                        mCurrentAction = EnemyAction.MoveW;
                                    }
                                    else if (randPos < 95)
                                    {
                                        mCurrentAction = EnemyAction.MoveE;
                                    }
                                    else
                                    {
                                        mCurrentAction = EnemyAction.Stand;
                                    }
                                }
                                else if (mEnemyType.Category == EnemyClass.Elite)
                                {
                                    // As for Normal, every roll is below 80, so this always yields
                                    // GoToHouse.
                                    int randPos = GameUtilities.Rand.Next(0, 80);
                                    mCheckActionEveryXTurn = GameUtilities.RandomFloat(2, 4);
                                    if (randPos < 80)
                                    {
                                        mCurrentAction = EnemyAction.GoToHouse;
                                    }
                                    else if (randPos < 85)
                                    {
                                        mCurrentAction = EnemyAction.MoveN;
                                    }
                                    else if (randPos < 88)
                                    {
                                        mCurrentAction = EnemyAction.MoveS;
                                    }
                                    else if (randPos < 92)
                                    {
                                        mCurrentAction = EnemyAction.MoveW;
                                    }
                                    else if (randPos < 95)
                                    {
                                        mCurrentAction = EnemyAction.MoveE;
                                    }
                                    else
                                    {
                                        mCurrentAction = EnemyAction.Stand;
                                    }
                                }
                                else if (mEnemyType.Category == EnemyClass.Special)
                                {
                                    // As for Normal, every roll is below 80, so this always yields
                                    // GoToHouse.
                                    int randPos = GameUtilities.Rand.Next(0, 80);
                                    mCheckActionEveryXTurn = GameUtilities.RandomFloat(2, 4);
                                    if (randPos < 80)
                                    {
                                        mCurrentAction = EnemyAction.GoToHouse;
                                    }
                                    else if (randPos < 85)
                                    {
                                        mCurrentAction = EnemyAction.MoveN;
                                    }
                                    else if (randPos < 88)
                                    {
                                        mCurrentAction = EnemyAction.MoveS;
                                    }
                                    else if (randPos < 92)
                                    {
                                        mCurrentAction = EnemyAction.MoveW;
                                    }
                                    else if (randPos < 95)
                                    {
                                        mCurrentAction = EnemyAction.MoveE;
                                    }
                                    else
                                    {
                                        mCurrentAction = EnemyAction.Stand;
                                    }
                                }
                                else if (mEnemyType.Category == EnemyClass.Static)
                                {
                                    // The countdown is not reset here, so static enemies repeat
                                    // this assignment every frame. DoMovement returns early for
                                    // them, so they never move.
                                    mCurrentAction = EnemyAction.StandAndHurtAnyoneInRange;
                                }
                            }
                        }
                    }
                }
            }
            // Knockback ends once its timer passes the limit set by the force method: 0.05 s for
            // bullets, 1 s for blasts. The force and both timers go back to zero together.
            if (mPositionForce.X != 0 || mPositionForce.Z != 0)
            {
                mFactorMoveForce = mPositionMaxForceTimer / mPositionMaxForceTimer;
                mPositionForceTimer += elapsedTimeInSec;
                if (mPositionForceTimer > mPositionMaxForceTimer)
                {
                    mPositionForce.X = mPositionForce.Z = mPositionMaxForceTimer = mPositionForceTimer = 0;
                }
            }
            // Catches health that reached zero or below without going through DoDamage, for
            // example through SetHealth. This path leaves KilledByPlayer unchanged.
            if (mCurrentHealth <= 0 && !mIsDying && !mIsDead)
            {
                DoTriggerDying();
            }
            else
                if (mIsDying && !mIsDead)
                {
                    // After 1.4 s of dying the enemy is marked dead. While dying, no action runs
                    // and DoMovement is not called.
                    mIsDyingTime += elapsedTimeInSec;
                    if (mIsDyingTime > 1.4f)
                    {
                        mIsDead = true;
                    }
                }
                else
                    if (!mIsDead)
                    {
                        // Shock changes cardinal wandering only when ShockFactor and ShockTimer
                        // are both positive. ShockValue 0.5 with ShockFactor 0.5 moves at a
                        // quarter of normal speed.
                        float factor = 0;
                        if (mShockFactor > 0 && mShockTimer > 0)
                        {
                            factor = mShockValue * mShockFactor;
                        }
                        else
                        {
                            factor = 1;
                        }
                        // Stand leaves the mShow* flags as they were, so the run animation further
                        // down keeps cycling in the last shown direction.
                        if (mCurrentAction == EnemyAction.Stand)
                        {
                            IsMoving = false;
                            //Do nothing
                        }
                        else
                            if (mCurrentAction == EnemyAction.MoveN)
                            {
                                // Wandering moves along one axis: MoveN is +Z, MoveS is -Z, MoveE
                                // is -X and MoveW is +X. IsMoving is cleared after the step, so
                                // only a step right after a path-following action advances the
                                // bobbing timer.
                                MoveUp = true;
                                // At walk speed 1, a 0.016 s frame, no shock and frozen, the step
                                // is 0.016 * 1 * 1 * 0.3 = 0.0048 units.
                                DoMovement(0, 0, elapsedTimeInSec * this.mWalkSpeed * factor * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1), elapsedTimeInSec, mLevel);
                                mShowMoveDown = false;
                                mShowMoveUp = true;
                                mShowMoveLeft = false;
                                mShowMoveRight = false;
                                IsMoving = false;
                                CheckDirection();
                            }
                            else
                                if (mCurrentAction == EnemyAction.MoveS)
                                {
                                    MoveDown = true;
                                    DoMovement(0, 0, -elapsedTimeInSec * this.mWalkSpeed * factor * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1), elapsedTimeInSec, mLevel);
                                    mShowMoveDown = true;
                                    mShowMoveUp = false;
                                    mShowMoveLeft = false;
                                    mShowMoveRight = false;
                                    IsMoving = false;
                                    CheckDirection();
                                }
                                else
                                    if (mCurrentAction == EnemyAction.MoveE)
                                    {
                                        MoveRight = true;
                                        DoMovement(-elapsedTimeInSec * this.mWalkSpeed * factor * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1), 0, 0, elapsedTimeInSec, mLevel);
                                        mShowMoveDown = false;
                                        mShowMoveUp = false;
                                        mShowMoveLeft = false;
                                        mShowMoveRight = true;
                                        IsMoving = false;
                                        CheckDirection();
                                    }
                                    else
                                        if (mCurrentAction == EnemyAction.MoveW)
                                        {
                                            MoveLeft = true;
                                            DoMovement(elapsedTimeInSec * this.mWalkSpeed * factor * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1), 0, 0, elapsedTimeInSec, mLevel);
                                            mShowMoveDown = false;
                                            mShowMoveUp = false;
                                            mShowMoveLeft = true;
                                            mShowMoveRight = false;
                                            IsMoving = false;
                                            CheckDirection();
                                        }
                                        else
                                            if (mCurrentAction == EnemyAction.AttackTile)
                                            {
                                                #region MoveOnly in attackable
                                                // If the tile is no longer attackable, the action
                                                // switches to Stand with a 0 to 1 s recheck, but
                                                // this frame still walks toward the tile.
                                                // mTileTargetPos must be in range here, because this
                                                // indexing happens before DoMovement's bounds check.
                                                if (!mLevel.GameMap.MapTiles[mTileTargetPos.X, mTileTargetPos.Y].IsAttackable)
                                                {
                                                    mCurrentAction = EnemyAction.Stand;
                                                    mCheckActionEveryXTurn = GameUtilities.RandomFloat(0, 1);
                                                }
                                                float valueX = 0;
                                                float valueY = 0;
                                                // Each axis sets its move flag toward the target and
                                                // records the gap on that axis. When a coordinate
                                                // matches exactly, that axis keeps its flags from
                                                // earlier frames.
                                                if (mAttackTileV3.Z < mDrawPosition.Z)
                                                {
                                                    MoveDown = true;
                                                    MoveUp = false;
                                                    valueY = mDrawPosition.Z - mAttackTileV3.Z;
                                                    IsMoving = true;
                                                }
                                                if (mAttackTileV3.Z > mDrawPosition.Z)
                                                {
                                                    MoveUp = true;
                                                    MoveDown = false;
                                                    valueY = mAttackTileV3.Z - mDrawPosition.Z;
                                                    IsMoving = true;
                                                }
                                                if (mAttackTileV3.X < mDrawPosition.X)
                                                {
                                                    MoveRight = true;
                                                    MoveLeft = false;
                                                    valueX = mDrawPosition.X - mAttackTileV3.X;
                                                    IsMoving = true;
                                                }
                                                if (mAttackTileV3.X > mDrawPosition.X)
                                                {
                                                    MoveLeft = true;
                                                    MoveRight = false;
                                                    valueX = mAttackTileV3.X - mDrawPosition.X;
                                                    IsMoving = true;
                                                }
                                                valueX = Math.Abs(valueX);
                                                valueY = Math.Abs(valueY);
                                                mShowMoveDown = false;
                                                mShowMoveUp = false;
                                                mShowMoveLeft = false;
                                                mShowMoveRight = false;
                                                // The larger gap picks the shown orientation, and
                                                // ties go to the vertical sprite. For a target at
                                                // (-25, 0, -35) seen from (-10, 0, -30), the X gap
                                                // is 15 and the Z gap is 5, so the sprite shows
                                                // Right while the step moves on both axes.
                                                if (valueX > valueY)
                                                {
                                                    if (mMoveRight)
                                                    {
                                                        mShowMoveRight = true;
                                                    }
                                                    else
                                                        if (mMoveLeft)
                                                        {
                                                            mShowMoveLeft = true;
                                                        }
                                                }
                                                else
                                                    if (valueX <= valueY)
                                                    {
                                                        if (mMoveUp)
                                                        {
                                                            mShowMoveUp = true;
                                                        }
                                                        else
                                                            if (mMoveDown)
                                                            {
                                                                mShowMoveDown = true;
                                                            }
                                                    }
                                                // Both axes move at full speed at once, so a
                                                // diagonal approach covers about 1.41 times the walk
                                                // speed per second. Unlike cardinal wandering, shock
                                                // here uses ShockValue alone and ignores
                                                // ShockFactor.
                                                float x = 0;
                                                float z = 0;
                                                // If both vertical flags are set, the MoveUp test
                                                // runs later and overwrites z. The same holds for
                                                // MoveRight over MoveLeft on x.
                                                if (mMoveDown)
                                                {
                                                    z = -elapsedTimeInSec * this.mWalkSpeed * (mShockTimer > 0 ? mShockValue : 1) * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1);
                                                    IsMoving = true;
                                                }
                                                if (mMoveUp)
                                                {
                                                    z = elapsedTimeInSec * this.mWalkSpeed * (mShockTimer > 0 ? mShockValue : 1) * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1);
                                                    IsMoving = true;
                                                }
                                                if (mMoveLeft)
                                                {
                                                    x = elapsedTimeInSec * this.mWalkSpeed * (mShockTimer > 0 ? mShockValue : 1) * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1);
                                                    IsMoving = true;
                                                }
                                                if (mMoveRight)
                                                {
                                                    x = -elapsedTimeInSec * this.mWalkSpeed * (mShockTimer > 0 ? mShockValue : 1) * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1);
                                                    IsMoving = true;
                                                }
                                                // Walking stops within HitATileDistance (6 units).
                                                // In the example above the distance is sqrt(15² +
                                                // 5²), about 15.8, so the step is taken.
                                                if (Vector3.Distance(mAttackTileV3, mDrawPosition) > Enemy.HitATileDistance)
                                                {
                                                    DoMovement(x, 0, z, elapsedTimeInSec, mLevel);
                                                }
                                                else
                                                {
                                                    mIsAttackTileNear = true;
                                                    IsMoving = false;
                                                }
                                                #endregion
                                            }
                                            else
                                                if (mCurrentAction == EnemyAction.GoToHouse)
                                                {
                                                    #region MoveOnly in Direction of house
                                                    // Same per-axis steering as AttackTile, but toward
                                                    // mHousePositionV3 and with no stopping distance.
                                                    // Arrival is handled in DoMovement, which kills the
                                                    // enemy once it walks into the house tiles.
                                                    float valueX = 0;
                                                    float valueY = 0;
                                                    if (mHousePositionV3.Z < mDrawPosition.Z)
                                                    {
                                                        MoveDown = true;
                                                        MoveUp = false;
                                                        valueY = mDrawPosition.Z - mHousePositionV3.Z;
                                                        IsMoving = true;
                                                    }
                                                    if (mHousePositionV3.Z > mDrawPosition.Z)
                                                    {
                                                        MoveUp = true;
                                                        MoveDown = false;
                                                        valueY = mHousePositionV3.Z - mDrawPosition.Z;
                                                        IsMoving = true;
                                                    }
                                                    if (mHousePositionV3.X < mDrawPosition.X)
                                                    {
                                                        MoveRight = true;
                                                        MoveLeft = false;
                                                        valueX = mDrawPosition.X - mHousePositionV3.X;
                                                        IsMoving = true;
                                                    }
                                                    if (mHousePositionV3.X > mDrawPosition.X)
                                                    {
                                                        MoveLeft = true;
                                                        MoveRight = false;
                                                        valueX = mHousePositionV3.X - mDrawPosition.X;
                                                        IsMoving = true;
                                                    }
                                                    valueX = Math.Abs(valueX);
                                                    valueY = Math.Abs(valueY);
                                                    mShowMoveDown = false;
                                                    mShowMoveUp = false;
                                                    mShowMoveLeft = false;
                                                    mShowMoveRight = false;
                                                    if (valueX > valueY)
                                                    {
                                                        if (mMoveRight)
                                                        {
                                                            mShowMoveRight = true;
                                                        }
                                                        else
                                                            if (mMoveLeft)
                                                            {
                                                                mShowMoveLeft = true;
                                                            }
                                                    }
                                                    else
                                                        if (valueX <= valueY)
                                                        {
                                                            if (mMoveUp)
                                                            {
                                                                mShowMoveUp = true;
                                                            }
                                                            else
                                                                if (mMoveDown)
                                                                {
                                                                    mShowMoveDown = true;
                                                                }
                                                        }
                                                    float x = 0;
                                                    float z = 0;
                                                    if (mMoveDown)
                                                    {
                                                        z = -elapsedTimeInSec * this.mWalkSpeed * (mShockTimer > 0 ? mShockValue : 1) * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1);
                                                        IsMoving = true;
                                                    }
                                                    if (mMoveUp)
                                                    {
                                                        z = elapsedTimeInSec * this.mWalkSpeed * (mShockTimer > 0 ? mShockValue : 1) * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1);
                                                        IsMoving = true;
                                                    }
                                                    if (mMoveLeft)
                                                    {
                                                        x = elapsedTimeInSec * this.mWalkSpeed * (mShockTimer > 0 ? mShockValue : 1) * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1);
                                                        IsMoving = true;
                                                    }
                                                    if (mMoveRight)
                                                    {
                                                        x = -elapsedTimeInSec * this.mWalkSpeed * (mShockTimer > 0 ? mShockValue : 1) * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1);
                                                        IsMoving = true;
                                                    }
                                                    DoMovement(x, 0, z, elapsedTimeInSec, mLevel);
                                                    #endregion
                                                }
                                                else
                                                    if (mCurrentAction == EnemyAction.FollowPlayer)
                                                    {
                                                        // A missing target drops the enemy to Stand with a 1
                                                        // s recheck. It also ends this Update early,
                                                        // skipping animation and countdowns for the frame.
                                                        if (mPrimaryTarget == null)
                                                        {
                                                            mCurrentAction = EnemyAction.Stand;
                                                            mCheckActionEveryXTurn = 1;
                                                            return;
                                                        }
                                                        // While IsTargetEnemyNear is true the enemy holds
                                                        // still and does not steer.
                                                        if (!mIsTargetEnemyNear)
                                                        {
                                                            #region MoveOnly in primaryTarget direction
                                                            float valueX = 0;
                                                            float valueY = 0;
                                                            // Steering compares the target player's DrawPosition
                                                            // with mDrawPosition, using the same per-axis rules
                                                            // and sprite choice as AttackTile.
                                                            if (mPrimaryTarget.DrawPosition.Z < mDrawPosition.Z)
                                                            {
                                                                MoveDown = true;
                                                                MoveUp = false;
                                                                valueY = mDrawPosition.Z - mPrimaryTarget.DrawPosition.Z;
                                                                IsMoving = true;
                                                            }
                                                            if (mPrimaryTarget.DrawPosition.Z > mDrawPosition.Z)
                                                            {
                                                                MoveUp = true;
                                                                MoveDown = false;
                                                                valueY = mPrimaryTarget.DrawPosition.Z - mDrawPosition.Z;
                                                                IsMoving = true;
                                                            }
                                                            if (mPrimaryTarget.DrawPosition.X < mDrawPosition.X)
                                                            {
                                                                MoveRight = true;
                                                                MoveLeft = false;
                                                                valueX = mDrawPosition.X - mPrimaryTarget.DrawPosition.X;
                                                                IsMoving = true;
                                                            }
                                                            if (mPrimaryTarget.DrawPosition.X > mDrawPosition.X)
                                                            {
                                                                MoveLeft = true;
                                                                MoveRight = false;
                                                                valueX = mPrimaryTarget.DrawPosition.X - mDrawPosition.X;
                                                                IsMoving = true;
                                                            }
                                                            valueX = Math.Abs(valueX);
                                                            valueY = Math.Abs(valueY);
                                                            mShowMoveDown = false;
                                                            mShowMoveUp = false;
                                                            mShowMoveLeft = false;
                                                            mShowMoveRight = false;
                                                            if (valueX > valueY)
                                                            {
                                                                if (mMoveRight)
                                                                {
                                                                    mShowMoveRight = true;
                                                                }
                                                                else
                                                                    if (mMoveLeft)
                                                                    {
                                                                        mShowMoveLeft = true;
                                                                    }
                                                            }
                                                            else
                                                                if (valueX <= valueY)
                                                                {
                                                                    if (mMoveUp)
                                                                    {
                                                                        mShowMoveUp = true;
                                                                    }
                                                                    else
                                                                        if (mMoveDown)
                                                                        {
                                                                            mShowMoveDown = true;
                                                                        }
                                                                }
                                                            float x = 0;
                                                            float z = 0;
                                                            if (mMoveDown)
                                                            {
                                                                z = -elapsedTimeInSec * this.mWalkSpeed * (mShockTimer > 0 ? mShockValue : 1) * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1);
                                                                IsMoving = true;
                                                            }
                                                            if (mMoveUp)
                                                            {
                                                                z = elapsedTimeInSec * this.mWalkSpeed * (mShockTimer > 0 ? mShockValue : 1) * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1);
                                                                IsMoving = true;
                                                            }
                                                            if (mMoveLeft)
                                                            {
                                                                x = elapsedTimeInSec * this.mWalkSpeed * (mShockTimer > 0 ? mShockValue : 1) * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1);
                                                                IsMoving = true;
                                                            }
                                                            if (mMoveRight)
                                                            {
                                                                x = -elapsedTimeInSec * this.mWalkSpeed * (mShockTimer > 0 ? mShockValue : 1) * (mIsFrozenTime > 0 ? FrozenMovementReductionFactor : 1);
                                                                IsMoving = true;
                                                            }
                                                            DoMovement(x, 0, z, elapsedTimeInSec, mLevel);
                                                            #endregion
                                                        }
                                                    }
                    }
            // Frames advance at AnimSpeed per second, but only while some orientation is shown and
            // the type has more than one up frame. Side and diagonal directions wrap once the
            // counter passes the last index. Up and Down wrap only after passing Length, and
            // GetCurrentTexture resets such values to 0 when it reads them. With 4 frames and
            // AnimSpeed 8, a side cycle lasts about 0.4 s.
            if (mShowMoveDown || mShowMoveUp || mShowMoveLeft || mShowMoveRight)
            {
                if (mEnemyType.SpriteRunUp0.Length > 1)//Have Animation?
                {
                    mCurrentMoveAnimCounter += elapsedTimeInSec * mEnemyType.AnimSpeed;
                    if (mDirection == Direction6.DownLeft)
                    {
                        if (mCurrentMoveAnimCounter > mEnemyType.SpriteRunRight0.Length - 1)
                        {
                            mCurrentMoveAnimCounter = 0;
                        }
                    }
                    else if (mDirection == Direction6.DownRight)
                    {
                        if (mCurrentMoveAnimCounter > mEnemyType.SpriteRunRight0.Length - 1)
                        {
                            mCurrentMoveAnimCounter = 0;
                        }
                    }
                    else if (mDirection == Direction6.UpLeft)
                    {
                        if (mCurrentMoveAnimCounter > mEnemyType.SpriteRunRight0.Length - 1)
                        {
                            mCurrentMoveAnimCounter = 0;
                        }
                    }
                    else if (mDirection == Direction6.UpRight)
                    {
                        if (mCurrentMoveAnimCounter > mEnemyType.SpriteRunRight0.Length - 1)
                        {
                            mCurrentMoveAnimCounter = 0;
                        }
                    }
                    else if (mDirection == Direction6.Right)
                    {
                        if (mCurrentMoveAnimCounter > mEnemyType.SpriteRunRight0.Length - 1)
                        {
                            mCurrentMoveAnimCounter = 0;
                        }
                    }
                    else if (mDirection == Direction6.Down)
                    {
                        if (mCurrentMoveAnimCounter > mEnemyType.SpriteRunDown0.Length)
                        {
                            mCurrentMoveAnimCounter = 0;
                        }
                    }
                    else if (mDirection == Direction6.Up)
                    {
                        if (mCurrentMoveAnimCounter > mEnemyType.SpriteRunUp0.Length)
                        {
                            mCurrentMoveAnimCounter = 0;
                        }
                    }
                    else if (mDirection == Direction6.Left)
                    {
                        if (mCurrentMoveAnimCounter > mEnemyType.SpriteRunRight0.Length - 1)
                        {
                            mCurrentMoveAnimCounter = 0;
                        }
                    }
                }
            }

            if (mAttackCoolDown > 0)
            {
                mAttackCoolDown -= elapsedTimeInSec;
                if (mAttackCoolDown < 0)
                {
                    mAttackCoolDown = 0;
                }
            }
            // Rebuilt after movement so that collision queries see this frame's position.
            UpdateTransformedBoundingBox();
            // Counted down without clamping. Any value at or below zero makes the next Update run
            // the decision block.
            if (mCheckActionEveryXTurn > 0)
            {
                mCheckActionEveryXTurn -= elapsedTimeInSec;
            }
            if (mCheckActionOverrunTimer > 0)
            {
                mCheckActionOverrunTimer -= elapsedTimeInSec;
            }
        }
        /// <summary>
        /// OnDying is raised before mDyingType and mIsDyingTime are set, so handlers see the
        /// previous values of both.
        /// </summary>
        private void DoTriggerDying()
        {
            mIsDying = true;
            if (OnDying != null)
            {
                OnDying(this, null);
            }
            mDyingType = GameUtilities.Rand.Next(0, 3);
            mIsDyingTime = 0;
        }

        /// <summary>
        /// Moves the enemy by (x, z) world units after accounting for knockback, blocking tiles,
        /// the enemy area and crowding. Block values from GetBlockValueAt work as a slowdown: the
        /// step is multiplied by 1 - stopValue, so 0 moves freely, 0.5 halves the step and 1 stops
        /// it. A blocked landing tile either kills the enemy in the house area or becomes an
        /// AttackTile order.
        /// </summary>
        private void DoMovement(float x, float y, float z, float elapsedTimeInSec, Level level)
        {
            // Static enemies never move; only their tile position is refreshed.
            if (mEnemyType.Category == EnemyClass.Static)
            {
                //Can't move
                mCurrentXTilePosition = (int)(-mDrawPosition.X / 10);
                mCurrentYTilePosition = (int)(-mDrawPosition.Z / 10);
                return;
            }


            // Knockback is added to whatever step was requested. Stand does not call DoMovement,
            // so a standing enemy is not pushed until it moves again.
            if (mPositionForce.X != 0 || mPositionForce.Z != 0)
            {
                x += mPositionForce.X * mFactorMoveForce;
                z += mPositionForce.Z * mFactorMoveForce;
            }

            float stopValue = 0;
            // Being outside the map's EnemySafeRectReal counts as fully blocked.
            // Rectangle.Contains takes ints, so the position is truncated toward zero first.
            if (!level.GameMap.EnemySafeRectReal.Contains((int)mPosition.X, (int)mPosition.Z))
            {
                stopValue = 1;//Out of safe area
            }

            // Tile under the current position: with tile size 10, X = -37 gives |-37| / 10 = 3.7,
            // which is tile 3.
            int tileCheckX2 = (int)(Math.Abs(mPosition.X) / mTileSize);
            int tileCheckY2 = (int)(Math.Abs(mPosition.Z) / mTileSize);

            //Do Last Position Correction
            stopValue += mLevel.GameMap.GetBlockValueAt(tileCheckX2, tileCheckY2, IsJumping);

            // When the enemy already stands on a blocked spot, the last two recorded steps are
            // undone to back it out. The stop value is then recomputed from the block value alone,
            // without the enemy-area test. The history is not cleared, so a repeated block undoes
            // the same two steps again.
            if (stopValue >= 1)
            {
                mPosition.X -= mLastMovementX[0];
                mPosition.X -= mLastMovementX[1];
                mPosition.Z -= mLastMovementZ[0];
                mPosition.Z -= mLastMovementZ[1];

                tileCheckX2 = (int)Math.Abs(mPosition.X / mTileSize);
                tileCheckY2 = (int)Math.Abs(mPosition.Z / mTileSize);

                stopValue = mLevel.GameMap.GetBlockValueAt(tileCheckX2, tileCheckY2, IsJumping);

            }
            x = x * (1.0f - stopValue);
            z = z * (1.0f - stopValue);

            // Probes the tile the step would land on. The ref argument also updates mIsHouseNear.
            int tileCheckX = (int)Math.Abs((mPosition.X + x) / mTileSize);
            int tileCheckY = (int)Math.Abs((mPosition.Z + z) / mTileSize);

            float stopValue2 = mLevel.GameMap.GetBlockValueAt(tileCheckX, tileCheckY, IsJumping, ref mIsHouseNear);


            bool boolStopZombies = false;
            // The crowd test places the proposed step at mDrawPosition plus (x, z) and checks each
            // other enemy's DrawPosition, refusing the step if any is within 2 units. It runs only
            // while mCheckActionOverrunTimer is positive.
            if (mCheckActionOverrunTimer > 0)
            {
                Vector3 newPositionToTest = new Vector3(0);
                for (int i = 0; i < mEnemyList.Count; i++)
                {
                    if (mEnemyList[i] != this)
                    {
                        newPositionToTest.X = mDrawPosition.X + x;
                        newPositionToTest.Z = mDrawPosition.Z + z;
                        float dist = (float)Math.Abs(Vector3.Distance(newPositionToTest, mEnemyList[i].DrawPosition));
                        if (dist < 2.0f)
                        {
                            boolStopZombies = true;
                            break;
                        }
                    }
                }
            }
            // Counts consecutive refused steps; Update uses the count to send the enemy off in a
            // random direction.
            if (boolStopZombies)
            {
                mZombieIsNearCounter++;
            }
            else
            {
                mZombieIsNearCounter = 0;
            }


            // The step is applied only when the landing tile is not fully blocked and no enemy is
            // in the way. The history then shifts, so [1] holds this step and [0] the one before
            // it.
            if (stopValue2 < 1 && (!boolStopZombies))
            {
                mPosition.X += x;
                mPosition.Z += z;
                //Do last moment corrrection

                mLastMovementX[0] = mLastMovementX[1];
                mLastMovementZ[0] = mLastMovementZ[1];
                mLastMovementX[1] = x;
                mLastMovementZ[1] = z;
            }
            else if (stopValue2 >= 1 && tileCheckX >= mLevel.GameMap.House00Pos.X && tileCheckX < mLevel.GameMap.House00Pos.X + 3 && tileCheckY < 3)
            {
                mCurrentAction = EnemyAction.GoToHouse;
                DoDamageKill(null);
                return;
            }
            else
            {
                // Any other blocked landing tile inside the map becomes the tile-attack target,
                // unless the house is near.
                if (stopValue2 >= 1 && !mIsHouseNear)
                {
                    if (tileCheckX >= 0 && tileCheckY >= 0 && tileCheckX < mLevel.GameMap.WidthInTiles && tileCheckY < mLevel.GameMap.HeightInTiles)
                    {
                        TileTargetPos = new Point(tileCheckX, tileCheckY);
                        mCurrentAction = EnemyAction.AttackTile;
                    }
                }
            }
            // Checks the attack target on every step. A tile outside the map, or one that is no
            // longer attackable, sends the enemy back to Stand with a 1 to 2 s recheck.
            if (mCurrentAction == EnemyAction.AttackTile)
            {
                if (Vector3.Distance(mAttackTileV3, mDrawPosition) < HitATileDistance)
                {
                    mIsAttackTileNear = true;
                }
                else
                {
                    mIsAttackTileNear = false;
                }
                if (mTileTargetPos.X < 0 || mTileTargetPos.Y < 0 || mTileTargetPos.X >= mLevel.GameMap.WidthInTiles || mTileTargetPos.Y >= mLevel.GameMap.HeightInTiles)
                {
                    mCurrentAction = EnemyAction.Stand;
                    mCheckActionEveryXTurn = GameUtilities.RandomFloat(1, 2);
                }
                else
                    if (!mLevel.GameMap.MapTiles[mTileTargetPos.X, mTileTargetPos.Y].IsAttackable)
                    {
                        mCurrentAction = EnemyAction.Stand;
                        mCheckActionEveryXTurn = GameUtilities.RandomFloat(1, 2);
                    }
            }
            mCurrentXTilePosition = (int)(-mDrawPosition.X / 10);
            mCurrentYTilePosition = (int)(-mDrawPosition.Z / 10);
            // Bobbing advances at 1.2 times the walk speed while moving, and sin * 1.1 keeps
            // mMoveZValue within ±1.1. At walk speed 1 one bob cycle takes 2π / 1.2, about 5.2 s.
            if (mIsMoving)
            {
                mMoveAnimTimer += elapsedTimeInSec * (this.mWalkSpeed * 1.2f);
            }
            mMoveZValue = (float)Math.Sin(mMoveAnimTimer) * 1.1f;
            // Reading DrawPosition here also refreshes mDrawPosition to the position after the
            // move.
            mMapTilePositionX = (int)(-DrawPosition.X / 10);
            mMapTilePositionY = (int)(-DrawPosition.Z / 10);
        }
        /// <summary>
        /// False for Critter and Static enemies, true for every other category.
        /// </summary>
        public bool IsAttacksMapTiles
        {
            get
            {
                if (mEnemyType.Category == EnemyClass.Critter || mEnemyType.Category == EnemyClass.Static)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// External order to attack a tile. Static enemies ignore it, and house-only enemies get
        /// GoToHouse instead. The indices are not range-checked here, and Update's AttackTile
        /// branch indexes MapTiles with them before DoMovement validates them.
        /// </summary>
        public void TriggerAttackTile(int ix, int iy)
        {
            if (IWillAttackOnlyHouse)
            {
                mCurrentAction = EnemyAction.GoToHouse;
                return;
            }
            if (mEnemyType.Category == EnemyClass.Static)
            {
                return;
            }
            TileTargetPos = new Point(ix, iy);
            mCurrentAction = EnemyAction.AttackTile;
        }

        /// <summary>
        /// External order to chase a player, with the same Static and house-only exceptions. A null
        /// player leaves the current action unchanged.
        /// </summary>
        public void TriggerFollowPlayer(Player player)
        {
            if (IWillAttackOnlyHouse)
            {
                mCurrentAction = EnemyAction.GoToHouse;
                return;
            }
            if (mEnemyType.Category == EnemyClass.Static)
            {
                return;
            }
            if (player != null)
            {
                mPrimaryTarget = player;
                mCurrentAction = EnemyAction.FollowPlayer;
            }
        }
        /// <summary>
        /// Offsets the type's local box by mPosition, not DrawPosition. A type box from (-2, 0, -2)
        /// to (2, 8, 2) at position (-30, 0, -40) becomes (-32, 0, -42) to (-28, 8, -38).
        /// </summary>
        public void UpdateTransformedBoundingBox()
        {
            mTransformedBoundingBox.Min.X = mEnemyType.BoundingBox.Min.X + mPosition.X;//Model has offset +5 for X and Z axle
            mTransformedBoundingBox.Min.Y = mEnemyType.BoundingBox.Min.Y + mPosition.Y;
            mTransformedBoundingBox.Min.Z = mEnemyType.BoundingBox.Min.Z + mPosition.Z;
            mTransformedBoundingBox.Max.X = mEnemyType.BoundingBox.Max.X + mPosition.X;
            mTransformedBoundingBox.Max.Y = mEnemyType.BoundingBox.Max.Y + mPosition.Y;
            mTransformedBoundingBox.Max.Z = mEnemyType.BoundingBox.Max.Z + mPosition.Z;
        }
        /// <summary>
        /// Down wins over Up, Up over Left, and Left over Right. With no flag set, the previous
        /// direction is kept.
        /// </summary>
        private void CheckDirection()
        {
            if (mShowMoveDown)
            {
                mDirection = Direction6.Down;
            }
            else if (mShowMoveUp)
            {
                mDirection = Direction6.Up;
            }
            else if (mShowMoveLeft)
            {
                mDirection = Direction6.Left;
            }
            else if (mShowMoveRight)
            {
                mDirection = Direction6.Right;
            }
        }

        /// <summary>
        /// Whenever a horizontal orientation is shown, this returns a SpriteRunRight0 frame, the
        /// same set the body uses for both horizontal directions. Otherwise it matches
        /// GetCurrentTexture().
        /// </summary>
        public Texture2D GetCurrentShadowTexture()
        {
            if (mShowMoveLeft)
            {
                return GetCurrentTexture(Direction6.Right);
            }
            else if (mShowMoveRight)
            {
                return GetCurrentTexture(Direction6.Left);
            }
            return GetCurrentTexture();
        }
        public Texture2D GetCurrentTexture()
        {
            return GetCurrentTexture(mDirection);
        }
        /// <summary>
        /// Left-facing directions have no frames of their own; GetCurrentTexture returns
        /// SpriteRunRight0 frames for them. This reports true for Left, UpLeft and DownLeft, where
        /// those frames need mirroring.
        /// </summary>
        public bool IsNeedMirrorTexture()
        {
            if (mDirection == Direction6.DownLeft || mDirection == Direction6.Left || mDirection == Direction6.UpLeft)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Picks a frame for the direction, using the shared animation counter truncated to an int.
        /// Diagonals, Left and Right all use SpriteRunRight0. An out-of-range counter is reset to 0
        /// here, so reading a texture can change the animation state. Any other direction value
        /// returns the first right-facing frame.
        /// </summary>
        public Texture2D GetCurrentTexture(Direction6 d6)
        {
            float value = this.CurrentHealthPercent;
            if (IsCrap)
            {
                return GetCurrentCrapTexture(d6);
            }
            if (d6 == Direction6.DownRight || d6 == Direction6.DownLeft)//Mirror here
            {
                if ((int)mCurrentMoveAnimCounter > mEnemyType.SpriteRunRight0.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0;
                }
                return mEnemyType.SpriteRunRight0[(int)mCurrentMoveAnimCounter];
            }
            else if (d6 == Direction6.UpRight || d6 == Direction6.UpLeft)
            {
                if ((int)mCurrentMoveAnimCounter > mEnemyType.SpriteRunRight0.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0;
                }
                return mEnemyType.SpriteRunRight0[(int)mCurrentMoveAnimCounter];
            }
            else if (d6 == Direction6.Right || d6 == Direction6.Left)
            {
                if ((int)mCurrentMoveAnimCounter > mEnemyType.SpriteRunRight0.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0;
                }
                return mEnemyType.SpriteRunRight0[(int)mCurrentMoveAnimCounter];
            }
            else if (d6 == Direction6.Down)
            {
                if ((int)mCurrentMoveAnimCounter > mEnemyType.SpriteRunDown0.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0;
                }
                return mEnemyType.SpriteRunDown0[(int)mCurrentMoveAnimCounter];
            }
            else if (d6 == Direction6.Up)
            {
                if ((int)mCurrentMoveAnimCounter > mEnemyType.SpriteRunUp0.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0;
                }
                return mEnemyType.SpriteRunUp0[(int)mCurrentMoveAnimCounter];
            }

            return mEnemyType.SpriteRunRight0[0];
        }
        /// <summary>
        /// Same selection as GetCurrentTexture, but over the SpriteCrap* sets. Update advances the
        /// shared counter against the regular sets' lengths, so the reset here keeps the index
        /// inside the crap set.
        /// </summary>
        public Texture2D GetCurrentCrapTexture(Direction6 d6)
        {
            float value = this.CurrentHealthPercent;
            if (d6 == Direction6.DownRight || d6 == Direction6.DownLeft)
            {
                if ((int)mCurrentMoveAnimCounter > mEnemyType.SpriteCrapRight0.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0;
                }
                return mEnemyType.SpriteCrapRight0[(int)mCurrentMoveAnimCounter];
            }
            else if (d6 == Direction6.UpRight || d6 == Direction6.UpLeft)
            {
                if ((int)mCurrentMoveAnimCounter > mEnemyType.SpriteCrapRight0.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0;
                }
                return mEnemyType.SpriteCrapRight0[(int)mCurrentMoveAnimCounter];
            }
            else if (d6 == Direction6.Right || d6 == Direction6.Left)
            {
                if ((int)mCurrentMoveAnimCounter > mEnemyType.SpriteCrapRight0.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0;
                }
                return mEnemyType.SpriteCrapRight0[(int)mCurrentMoveAnimCounter];
            }
            else if (d6 == Direction6.Down)
            {
                if ((int)mCurrentMoveAnimCounter > mEnemyType.SpriteCrapDown0.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0;
                }
                return mEnemyType.SpriteCrapDown0[(int)mCurrentMoveAnimCounter];
            }
            else if (d6 == Direction6.Up)
            {
                if ((int)mCurrentMoveAnimCounter > mEnemyType.SpriteCrapUp0.Length - 1)
                {
                    mCurrentMoveAnimCounter = 0;
                }
                return mEnemyType.SpriteCrapUp0[(int)mCurrentMoveAnimCounter];
            }

            return mEnemyType.SpriteCrapRight0[0];
        }
        /// <summary>
        /// One value with two uses: the per-axis cap on bullet knockback, and the health fraction
        /// above which GetCurrentDamageTextureId returns -1.
        /// </summary>
        public const float BulletHitForceLimit = 0.9f;
        /// <summary>
        /// Adds a short push away from the source: the direction from 'from' to this enemy, times
        /// valueForce, divided by 60 per axis, capped at ±0.9 per axis, lasting 0.05 s. With a
        /// direction of (1, 0) and force 30, X gains 0.5; a second such hit in the same window
        /// reaches 1.0 and is capped at 0.9. Each hit restarts the timer.
        /// </summary>
        public void ApplyBulletHitForce(Vector3 from, float valueForce)
        {
            if (mIsDiggingOutOfEarthTimer > 0 || mEnemyType.Category == EnemyClass.Static)
            {
                return;//Own calculation!
            }
            Vector2 direction = GameUtilities.DirectionFirstToSecond(new Vector2(from.X, from.Z), new Vector2(DrawPosition.X, DrawPosition.Z));
            direction *= (valueForce);
            mPositionForce.X += direction.X / 60;
            mPositionForce.Z += direction.Y / 60;
            mPositionForceTimer = 0;
            mPositionMaxForceTimer = 0.05f;
            if (Math.Abs(mPositionForce.X) > BulletHitForceLimit)
            {
                if (mPositionForce.X < 0)
                {
                    mPositionForce.X = -0.9f;
                }
                else
                    if (mPositionForce.X > 0)
                    {
                        mPositionForce.X = 0.9f;
                    }
            }
            if (Math.Abs(mPositionForce.Z) > BulletHitForceLimit)
            {
                if (mPositionForce.Z < 0)
                {
                    mPositionForce.Z = -0.9f;
                }
                else
                    if (mPositionForce.Z > 0)
                    {
                        mPositionForce.Z = 0.9f;
                    }
            }
        }
        /// <summary>
        /// Blast damage falls off linearly with distance: ExploDamage * damageFactor * (1 - dist /
        /// ExploDamageRange * rangeFactor), truncated to int and clamped to 0..10000. At half the
        /// range with both factors 1, that is half of ExploDamage. The same falloff, times 20 / 60,
        /// becomes a push capped at ±0.1 per axis for 1 s: falloff 0.5 gives 0.167, capped to 0.1.
        /// Damage comes first, so a killed enemy is still pushed.
        /// </summary>
        public void ApplyPressureForceFrom(Vector3 from, float rangeFactor, float damageFactor, Player player)
        {
            if (mIsDiggingOutOfEarthTimer > 0 || mEnemyType.Category == EnemyClass.Static)
            {
                return;//Own calculation!
            }
            float dist = Math.Abs(Vector3.Distance(DrawPosition, from));
            int value = (int)(GameConstants.ExploDamage * damageFactor * (1.0f - (dist / GameConstants.ExploDamageRange) * rangeFactor));
            if (value < 0)
            {
                value = 0;
            }
            if (value > MaxDamageValue)
            {
                value = MaxDamageValue;
            }

            DoDamage(value, player);
            Vector2 dirBlock = GameUtilities.DirectionFirstToSecond(new Vector2(from.X, from.Z), new Vector2(DrawPosition.X, DrawPosition.Z));
            dirBlock *= (1.0f - (dist / GameConstants.ExploDamageRange) * rangeFactor) * 20;
            mPositionForce.X += dirBlock.X / 60;
            mPositionForce.Z += dirBlock.Y / 60;
            mPositionForceTimer = 0;
            mPositionMaxForceTimer = 1.0f;
            if (Math.Abs(mPositionForce.X) > MaxForceValueDirection)
            {
                if (mPositionForce.X < 0)
                {
                    mPositionForce.X = -0.1f;
                }
                else
                    if (mPositionForce.X > 0)
                    {
                        mPositionForce.X = 0.1f;
                    }
            }
            if (Math.Abs(mPositionForce.Z) > MaxForceValueDirection)
            {
                if (mPositionForce.Z < 0)
                {
                    mPositionForce.Z = -0.1f;
                }
                else
                    if (mPositionForce.Z > 0)
                    {
                        mPositionForce.Z = 0.1f;
                    }
            }
        }

        /// <summary>
        /// Upper bound on a single blast's damage in both ApplyPressureForceFrom overloads.
        /// </summary>
        public const int MaxDamageValue = 10000;
        public const float SplatterMaxTime = 0.5f;

        /// <summary>
        /// Same as the other overload, but with explicit damage and radius. Damage 200, radius 30
        /// and distance 15 give 200 * 0.5 = 100. From the radius outward the damage clamps to 0.
        /// </summary>
        public void ApplyPressureForceFrom(float damage, float damageRadius, Vector3 from, Player player)
        {
            if (mIsDiggingOutOfEarthTimer > 0 || mEnemyType.Category == EnemyClass.Static)
            {
                return;//Own calculation!
            }
            float dist = Math.Abs(Vector3.Distance(DrawPosition, from));
            int value = (int)(damage * (1.0f - (dist / damageRadius)));
            if (value < 0)
            {
                value = 0;
            }
            if (value > MaxDamageValue)
            {
                value = MaxDamageValue;
            }
            DoDamage(value, player);
            Vector2 dirBlock = GameUtilities.DirectionFirstToSecond(new Vector2(from.X, from.Z), new Vector2(DrawPosition.X, DrawPosition.Z));
            dirBlock *= (1.0f - (dist / damageRadius)) * 20;
            mPositionForce.X += dirBlock.X / 60;
            mPositionForce.Z += dirBlock.Y / 60;
            mPositionForceTimer = 0;
            mPositionMaxForceTimer = 1.0f;
            if (Math.Abs(mPositionForce.X) > MaxForceValueDirection)
            {
                if (mPositionForce.X < 0)
                {
                    mPositionForce.X = -0.1f;
                }
                else
                    if (mPositionForce.X > 0)
                    {
                        mPositionForce.X = 0.1f;
                    }
            }
            if (Math.Abs(mPositionForce.Z) > MaxForceValueDirection)
            {
                if (mPositionForce.Z < 0)
                {
                    mPositionForce.Z = -0.1f;
                }
                else
                    if (mPositionForce.Z > 0)
                    {
                        mPositionForce.Z = 0.1f;
                    }
            }
        }

        /// <summary>
        /// Fire damage of 10% to 20% of MaxHealth per second, scaled by the frame time. MaxHealth
        /// 100, a roll of 0.15 and 0.5 s give 7.5. IsCrap enemies take no damage and get a new walk
        /// speed of 0.5 to 1.0 on every call instead.
        /// </summary>
        public void DoFireEndLevelDamage(float elapsedSec)
        {
            if (!this.IsCrap)
            {
                DoDamage((GameUtilities.RandomFloat(0.1f, 0.2f) * MaxHealth) * elapsedSec, null);
            }
            else
            {
                //BurningCrapsAreSlowerEndLevel
                WalkSpeed = GameUtilities.RandomFloat(0.5f, 1.0f);
            }
        }
        /// <summary>
        /// Deals 10% of the unscaled max health per call, using integer arithmetic. A max health of
        /// 100 gives 10, 15 gives 150 / 100 = 1, and anything below 10 gives 0.
        /// </summary>
        public void DoFlameDamage(float elapsedSec)
        {
            DoDamage(mMaxHealth * 10 / 100, null);
        }

        /// <summary>
        /// Facing toward the house from mDrawPosition. The larger axis gap wins, with ties going to
        /// horizontal, and equal coordinates count as moveUp or moveLeft. A house with greater X
        /// yields Left, and greater Z yields Up. For a house at (-25, 0, -5) seen from (-10, 0,
        /// -30), the X gap is 15 and the Z gap is 25; Z is larger and the house Z is greater, so
        /// the result is Up.
        /// </summary>
        public Direction6 CalculateDirectionToHouse()
        {
            bool moveUp = false;
            bool moveDown = false;
            bool moveLeft = false;
            bool moveRight = false;

            float valueX = 0;
            float valueY = 0;
            if (mHousePositionV3.Z < mDrawPosition.Z)
            {
                moveUp = true;
                valueY = mDrawPosition.Z - mHousePositionV3.Z;
            }
            else
                if (mHousePositionV3.Z > mDrawPosition.Z)
                {
                    moveDown = true;
                    valueY = mHousePositionV3.Z - mDrawPosition.Z;
                }
                else
                {
                    moveUp = true;
                }
            if (mHousePositionV3.X < mDrawPosition.X)
            {
                moveLeft = true;
                valueX = mDrawPosition.X - mHousePositionV3.X;
            }
            else
                if (mHousePositionV3.X > mDrawPosition.X)
                {
                    moveRight = true;
                    valueX = mHousePositionV3.X - mDrawPosition.X;
                }
                else
                {
                    moveLeft = true;
                }
            valueX = Math.Abs(valueX);
            valueY = Math.Abs(valueY);
            if (valueX >= valueY)
            {
                if (moveRight)
                {
                    return Direction6.Left;
                }
                else
                    if (moveLeft)
                    {
                        return Direction6.Right;
                    }
            }
            else
                if (valueX < valueY)
                {
                    if (moveUp)
                    {
                        return Direction6.Down;
                    }
                    else
                        if (moveDown)
                        {
                            return Direction6.Up;
                        }
                }
            return Direction6.Down;
        }
    }
}
