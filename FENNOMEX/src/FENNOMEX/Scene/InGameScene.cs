/*
 * Holds the constants and the whole per-scene state of InGameScene, a partial class deriving from
 * GameSceneBase, and runs no code of its own. The state covers frame timers, textures, particle
 * systems, camera and HUD layout values, difficulty factor tables, per-kind base enemy stats, and
 * a set of saved* values. Every field is an instance member visible to the whole class, and the
 * public ones can be read or changed by any code holding the scene. Fields without an initializer
 * start as null, zero or false, so reference fields must be assigned before use.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using RendaTro.GameModel;
using RendaTro.Engine2D.ParticleEngine;

namespace FENNOMEX.Scene
{
    public partial class InGameScene : GameSceneBase
    {
        #region ####> Constants & declarations <#################################################
        /// <summary>
        /// Public const values are copied into each caller when it compiles. Another assembly
        /// reading one of these keeps the old number until it is rebuilt, so changing a value here
        /// reaches only code compiled again.
        /// </summary>
        public const int MaxSplashes = 100;
        public const float NewCrapSplatterTime = 0.7f;
        public const float PrepareStatusTimeInSec = 5f;
        public const float SummaryStatusTimeInSec = 4f;
        public const float SummaryStatusShowVictoryTimeInSec = 1f;
        public const float StartVictoryBlendInTime = 1f;
        public const float NightDayCyclusTime = 4f;
        public const float DefaultBuildTime = 120f;
        public const float DefaultNightTime = 120f;
        public const float GrandMaPaGunTime = 2f;
        public const float SniperGunTime = 1.5f;
        public const float BlendScoreAllTime = 10f;
        public const int Max_EnemyHandSlots = 10;
        public const float DefaultEventSpawnRadius = 10f;

        private string HeaderText;
        /// <summary>
        /// BoundingBox is a struct, so this field is never null. Until assigned, its Min and Max
        /// are both Vector3.Zero, a box that holds only the origin.
        /// </summary>
        private BoundingBox CullBox;

        public int KilledEnemiesChecker;
        public float KilledEnemiesCheckerTimer;

        public int ExplosionsChecker;
        public float ExplosionsCheckerTimer;

        public float BulletsInTheAirCheckerTimer;

        public int SplatterChecker;
        public float SplatterCheckerTimer;
        /// <summary>
        /// The array is null until one is assigned. Nothing in these declarations ties its length
        /// to MaxSplashes, so code indexing it relies on whatever length it was created with.
        /// </summary>
        public ScreenSplash[] Splashes;
        private string hintText;
        private Vector2 hintPosition;
        private Point screenSize;
        private bool isPaused;
        private bool isIntroPlaying;
        private bool hudBuilt;
        private float fightIntroTimer;
        private Texture2D BackgroundTexture;
        private Texture2D PanelTexture;
        private Texture2D IconTexture;
        private Texture2D AmmoLockTexture;
        private Texture2D BannerTexture;
        private Texture2D FrameTexture;
        private Texture2D SlotTexture;
        private Texture2D SlotHighlightTexture;
        private Texture2D MarkerTexture;
        private Texture2D MarkerShadowTexture;
        public Texture2D[] mExploparticlesT2D;
        public Texture2D[] mABombExploparticlesT2D;
        private Texture2D PortraitTexture;
        private Texture2D PortraitFrameTexture;
        private Texture2D ExtensionOverlayTexture;
        private Texture2D EnemyHandTexture;
        private Texture2D DropTexture;
        private Texture2D WaveTexture;
        private Texture2D FrameTexture2;
        private Texture2D PauseTexture;
        private Texture2D SelectionTexture;
        private Texture2D ScoreTexture;
        private float gearAngle;
        private float gearSpeed;
        private Vector3 playerPosition;
        private float playerAngle;
        private float playerSpeed;
        private int HeaderLine;
        private string TitleText;
        private Vector2 BannerOffset;
        private Vector3 effectPosition;
        private Vector3 AnchorPosition;
        /// <summary>
        /// C# is case-sensitive, so playerTeam here and PlayerTeam further down are two separate
        /// fields of the same type. Writing one does not change the other.
        /// </summary>
        private RendaTro.GameModel.Team playerTeam;
        private int InGameHIDSpaceSize;
        public Color DayColor;
        public Color NightColor;
        public Vector3 DayNightColorV3;

        public Vector3 DayColorV3;

        public Vector3 NightColorV3;
        private Level level;
        private List<Enemy> enemies;
        private List<InGameObject> GameObjects;
        private BulletPool bulletPool;
        private List<ActiveSpawn> SpawnEventList;
        /// <summary>
        /// Three separate public floats declared on one line, each starting at 0.
        /// </summary>
        public float mIsShowGameLevel40EndTimer, mIsShowGameLevel40EndTimer_2, mIsShowGameLevel40EndTimer_3;
        private FlagScene Controller;
        private Rectangle WorldBounds;
        private ParticleManager2D ParticleManager;
        private float smokeTimer;
        private List<DroppedItem> DroppedItems;
        private List<BuildOrder> BuildOrders;
        private float animationTimer;

        private List<EffectParticle> PlacedUnits;
        private List<Enemy> deadEnemies;
        private List<Enemy> spawnedSplitEnemies;
        private bool footstepToggle;

        /// <summary>
        /// Four independent SoundEffectInstance fields, each null until an instance is created for
        /// it.
        /// </summary>
        private SoundEffectInstance SoundInstance1, SoundInstance2, SoundInstance3, SoundInstance4;
        /// <summary>
        /// Vector2, Vector3 and Rectangle fields are value types: assigning one copies it, and
        /// changing a copy leaves the field as it was.
        /// </summary>
        private Vector3 tempPosition, SplashOffset;
        private Vector2 headerPosition, drawPosition, MessageTextSize, TooltipPosition;
        private Vector2 LabelPosition, iconPos;
        private Vector2 HudOffset, headerPosition2;
        private Rectangle BarRect, FaceRect;
        private Vector2 counterPosition;
        private Texture2D BuildIconTexture, MenuFrameTexture;
        private int dayElapsedCounter;
        /// <summary>
        /// Four separate float timers on one line, each starting at 0.
        /// </summary>
        private float dayTimer, splatterTimer, hintTimer, fightTickTimer;
        private SceneCamera camera;
        private float CameraHeight;
        private Vector3 CameraOffset;
        public Texture2D mBuildSelTexture, mBuildSelTexture2, mBuildCoolDownTexture;
        public Texture2D mCloudParticleT2D, mIIconT2D, mGunInfoBackT2D, mSep541x30, mHomeBarT2D, mCashBarT2D, mBrainsBarT2D;
        private Texture2D[] CardTextures;
        Vector2 iconSize;
        float cardScale;
        /// <summary>
        /// These flags start false until they are set.
        /// </summary>
        private bool arePlayersSuspended;
        private bool isEndingLevel;
        private float FadeAmount;
        private bool mFadeOut;
        private bool isCountdownEnding;
        private float sfxTimer;
        public bool mIsPaused;
        public int lastUsedSpawnEventID;
        private float countdownTotal;
        private float nightDuration;
        public float mPowerUpParticleSpawnTimer;
        private int frameCounter;
        public float mGrandMaGunTimer, mGrandPaGunTimer, mSniperGunTimer;
        private Color[] playerTintColors;

        private Color shadowColor;

        private Color outlineColor;

        private Color disabledColor;
        private float fadeInSpeed;
        private float fadeOutSpeed;
        private float buildRadius;
        private float lightRadius;

        /// <summary>
        /// An unassigned Matrix field is all zeros, not Matrix.Identity. Transforming by it before
        /// assignment collapses every point to the origin, so each of these needs a real value
        /// before it is used in drawing.
        /// </summary>
        private Matrix smallScale;
        private Matrix mediumScale;
        private Matrix splatterScale;
        private Matrix splatterScale2;
        private float zoomLevel;
        /// <summary>
        /// An enum field starts as the value 0 of InGameStatus until assigned.
        /// </summary>
        private InGameStatus gameStatus;
        private float fadeTimer;
        private Vector3 houseCenter;
        private Vector3[] handSlotPositions;
        private Vector3[] handSlotOffsets;
        private Vector3 flagPosition;
        private float wobblePhase;
        private Vector2 TopLeftPosition;
        private Vector2 BasePosition;
        private Vector2 BottomLeftPosition;

        private string TopLeftLabel;
        private string TopRightLabel;
        private string BottomLeftLabel;
        private string successMessage;
        private string failureMessage;
        private string prepareMessage;
        private string prepareWarning;
        private string BottomRightLabel;

        private Vector2 BottomRightPosition;
        private float messageTimer;
        private bool isWarningPhase;
        private float elapsedTime;

        private Texture2D GroundTexture;
        private Texture2D BackdropTexture;
        private Texture2D GateTexture;
        private Texture2D[] BlastFrames;
        private Texture2D[] SmokeFrames;
        private Texture2D MenuBackground;
        private Texture2D MenuOverlay;
        private Texture2D ShadowTexture;
        private Texture2D LaneTexture;
        private Texture2D HudTexture;
        private Texture2D CashIconTexture;
        private Effect ParticleEffect;
        /// <summary>
        /// A rectangular array: both sizes come from GetLength(0) and GetLength(1), and each index
        /// must stay below its own dimension.
        /// </summary>
        private int[,] BuildButtonIndices;
        /// <summary>
        /// Four parallel tooltip line arrays, each null until assigned.
        /// </summary>
        private string[] CategoryTooltipLines1;
        private string[] CategoryTooltipLines2;
        private string[] CategoryTooltipLines3;
        private string[] CategoryTooltipLines4;
        private Vector2[] SlotOrigins;
        private Vector2 HeaderCenter;
        private float SelectionRotation;
        private Vector2 SelectionOrigin;
        private Texture2D EmptySlotTexture;
        private Texture2D BlockedSlotTexture;
        private float slotPulse;
        private int aliveType25Count;
        private int aliveType24Count;
        private float lightTimer;
        private float lightFlicker;
        /// <summary>
        /// A two-dimensional float array, null until allocated. A read with either index outside
        /// its dimension throws IndexOutOfRangeException.
        /// </summary>
        private float[,] tileBrightness;
        /// <summary>
        /// ResultsTimer and resultsTimer are distinct fields that differ only in the case of the
        /// first letter, so a change to one must not be assumed to reach the other.
        /// </summary>
        private float ResultsTimer;
        private int unlockedStuffId;
        /// <summary>
        /// bannerText and bannerIcon are separate from BannerText and BannerIcon declared further
        /// down. Each pair differs only by case.
        /// </summary>
        private string bannerText;
        private Texture2D bannerIcon;
        private TimedEffect mainStateResetter;
        private TimedEffect fogRenderer;
        private TimedEffect summaryStateResetter;
        private EffectSource SoldierEffect;
        private EffectSource VehicleEffect;
        private EffectSource AircraftEffect;
        private EffectSource HeavyEffect;
        private KeyPressHandler ambientEffect;
        private KeyPressHandler selectionEffect;
        private PositionHandler ambientSound;
        private PositionHandler alarmSound;
        private ParticleEmitter backgroundLayer;
        private SamplerState TextureSampler;
        #endregion ####< Constants & declarations >#############################################################

        /// <summary>
        /// Four public ints on one line, all starting at 0.
        /// </summary>
        public int mXTile1, mXTile2, mYTile1, mYTile2;

        /// <summary>
        /// The particle system fields are public and null until each is assigned. Any caller
        /// reaching them through the scene sees whichever instance was stored last.
        /// </summary>
        public FENNOMEX.Gfx.ParticleEx.ShortSmokeFirePosionParticleSystem mSmokeFirePoisonParticleSystem;

        public FENNOMEX.Gfx.ParticleEx.GreenExhalationParticleSystem mGreenExhalationParticleSystem;

        public FENNOMEX.Gfx.ParticleEx.FastSplashParticleSystem mFastSplashParticleSystem;

        public FENNOMEX.Gfx.ParticleEx.QuickStatusParticleSystem mQuickStatusParticleSystem;

        public FENNOMEX.Gfx.ParticleEx.SlowSplatterParticleSystem mSlowSplatterParticleSystem;

        public FENNOMEX.Gfx.ParticleEx.ExplosionParticleSystem mExplosionParticleSystem;

        public FENNOMEX.Gfx.ParticleEx.SpecialSplatterParticleSystem mSpecialSplatterParticleSystem;

        public FENNOMEX.Gfx.StaticParticleEx.StaticParticleSystemEx mGroundSplatterStaticParticleSystemEx;

        public FENNOMEX.Gfx.ParticleEx.ComicLettersParticleSystem mComicLetterParticleSystemEx;

        /// <summary>
        /// Both public flags start false, as every bool field does.
        /// </summary>
        public bool CannotLoadLevel;

        public bool IsFinishedConstructor;


        #region ####> Variable declarations #####################################################
        private List<Point> blockedTiles;
        private Vector3 SplashTarget;
        private float splashScale;
        private List<BuildOrder> pendingBuildOrders;
        private float defaultZoomSpeed;
        private float screenShakeTimer;
        private bool isTimerSet;
        private bool setOnce;
        private Vector3 aimDirection;
        private int screenShakeCounter;
        private float screenShakeZoomOffset;
        private string popupText;
        private float explosionTimer;
        /// <summary>
        /// Declared but not created: the array stays null until assigned.
        /// </summary>
        private float[] mPlayerControlTimes;
        /// <summary>
        /// Twelve factor tables, four for each of the normal, easy and hard sets: event health,
        /// critter speed, zombie speed and event speed. All are null until assigned.
        /// </summary>
        private float[] normalEventHealthFactors;
        private float[] normalCritterSpeedFactors;
        private float[] normalZombieSpeedFactors;
        private float[] normalEventSpeedFactors;
        private float[] easyEventHealthFactors;
        private float[] easyCritterSpeedFactors;
        private float[] easyZombieSpeedFactors;
        private float[] easyEventSpeedFactors;
        private float[] hardEventHealthFactors;
        private float[] hardCritterSpeedFactors;
        private float[] hardZombieSpeedFactors;
        private float[] hardEventSpeedFactors;
        private List<EffectParticle> enemiesToRemove;
        private float sfxCooldown;
        private List<int> mBulletsToRemove;
        /// <summary>
        /// A BoundingSphere struct starts with its centre at the origin and a radius of 0. Until
        /// both are set it intersects only volumes touching the origin.
        /// </summary>
        private BoundingSphere mBulletBoundingSphere;
        private List<DroppedItem> pickedUpItems;
        /// <summary>
        /// Three more Matrix fields that start all zeros until assigned.
        /// </summary>
        private Matrix droppedItemScale;
        private Matrix playerHitBoxScale;
        private Matrix enemyHitBoxScale;
        private List<InGameObject> landedObjects;
        private List<Enemy> enemiesToRemove2;
        /// <summary>
        /// Public per-day arrays, null until assigned. Each index of CurrentDay_EnemySlots and
        /// CurrentDay_UsedEnemySlots is only meaningful if both arrays cover it.
        /// </summary>
        public int[] CurrentDay_EnemySlots;
        public int[] CurrentDay_UsedEnemySlots;
        /// <summary>
        /// Two public floats for the current day, starting at 0.
        /// </summary>
        public float CurrentDay_EnemyBigFatSlot_SpawnChance;
        public float CurrentDay_EnemyFlyingSlot_SpawnChance;
        public int abc;
        public int abc2;
        public int CurrentDayBossSpawnCounter;
        public int mCrazyGeneralOverfly;
        public int mCurrentlyUsedEnemyHand;
        /// <summary>
        /// A separate list from SpawnEventList, with its own null-until-created state.
        /// </summary>
        private List<ActiveSpawn> DelayedRemoveNewEventList;
        /// <summary>
        /// More scratch value-type fields; each write replaces the whole struct value.
        /// </summary>
        private Rectangle scratchRect;
        private Vector2 vTempPos1;
        private Vector2 vTempPos2;
        private Vector3 vTempPos3;
        private Vector3 vTempPos5;
        private Point vTempPoint_1;
        /// <summary>
        /// Viewport is a struct, so until a real viewport is stored here its width and height are
        /// 0.
        /// </summary>
        private Viewport ScreenViewport;
        private Vector3 vTempPos4;
        private List<Enemy> enemiesInBlast;
        private Vector2 spawnPos2D;
        private Vector3 randomPos;
        private Vector3 spawnPos3D;
        private Rectangle spawnRect;
        /// <summary>
        /// Base stats for four enemy kinds, in the same six-field layout for each: zombie, event,
        /// critter and elite. Each kind has health, minimum and maximum damage as ints, and speed,
        /// aggro range and cooldown as floats, for 24 fields in all.
        /// </summary>
        private int baseZombieHealth;
        private int baseZombieMinDamage;
        private int baseZombieMaxDamage;
        private float baseZombieSpeed;
        private float baseZombieAggroRange;
        private float baseZombieCoolDown;
        private int baseEventHealth;
        private int baseEventMinDamage;
        private int baseEventMaxDamage;
        private float baseEventSpeed;
        private float baseEventAggroRange;
        private float baseEventCoolDown;
        private int baseCritterHealth;
        private int baseCritterMinDamage;
        private int baseCritterMaxDamage;
        private float baseCritterSpeed;
        private float baseCritterAggroRange;
        private float baseCritterCoolDown;
        private int baseEliteHealth;
        private int baseEliteMinDamage;
        private int baseEliteMaxDamage;
        private float baseEliteSpeed;
        private float baseEliteAggroRange;
        private float baseEliteCoolDown;
        private GameMap CurrentMap;
        private RendaTro.GameModel.Team PlayerTeam;
        /// <summary>
        /// The saved* fields form one set of values kept side by side with the live ones. Each
        /// group lines up with a live counterpart by name, such as savedEnemySlots with
        /// CurrentDay_EnemySlots.
        /// </summary>
        private int savedDay;
        private int[] savedEnemySlots;
        private float savedBigFatSpawnChance;
        /// <summary>
        /// Six saved unlock tables, one bool array each for baits, plants, explosives, lights, ammo
        /// and house, all null until assigned.
        /// </summary>
        private bool[] savedBaitsUnlocked;
        private bool[] savedPlantsUnlocked;
        private bool[] savedExplosivesUnlocked;
        private bool[] savedLightsUnlocked;
        private bool[] savedAmmoUnlocked;
        private bool[] savedHouseUnlocked;
        private int savedKilledEnemies;
        private int savedBrainsCollected;
        private int savedCashCollected;
        /// <summary>
        /// The saved house hit points come as a maximum and a current value, both floats starting
        /// at 0.
        /// </summary>
        private float savedMaxHouseHitPoints;
        private float savedHouseHitPoints;
        private Guid LevelGuid;
        private DateTime LevelStartTime;
        private LevelDifficulty Difficulty;
        /// <summary>
        /// Seven saved int counters, one per named item, all starting at 0.
        /// </summary>
        private int savedBrainExtractor;
        private int savedSniper;
        private int savedGrandMa;
        private int savedFertilizer;
        private int savedGrandPa;
        private int savedArmor;
        private int savedWindWheel;
        private Vector2[] PlayerAnchors;
        /// <summary>
        /// Four world matrices, each all zeros until assigned, as with the Matrix fields above.
        /// </summary>
        private Matrix wallWorld;
        private Matrix wallWorld2;
        private Matrix wallWorld3;
        private Matrix armorWorld;
        private Color labelColor;
        private string labelText;
        private Vector2 labelSize;
        private Vector2 fightTextPosition;
        private float sceneTimer;
        private float resultsTimer;
        private ButtonStyle pulseEffect;

        /// <summary>
        /// Two public spawn timers and a text field, with the timers starting at 0 and the text
        /// null.
        /// </summary>
        public float IsStartSpawnEventTimer;
        public float IsStartSpawnCritterEventTimer;
        public string IsStartSpawnEventText;
        /// <summary>
        /// Three public light distances, all 0 until assigned: a current one and separate day and
        /// night values.
        /// </summary>
        public float CurrentLightDistance;
        public float LightDistanceDay;
        public float LightDistanceNight;
        private string SubtitleText;
        private Vector2 SubtitleSize;
        /// <summary>
        /// Three per-player arrays, each null until allocated.
        /// </summary>
        private bool[] playerActive;
        private int[] playerGunIndex;
        private float[] playerTimers;

        /// <summary>
        /// Separate from bannerText and bannerIcon above. The two pairs differ only in the case of
        /// their first letter.
        /// </summary>
        private string BannerText;
        private float BannerTimer;
        private Texture2D BannerIcon;

        private string FooterText;
        private Vector2 FooterSize;

        private bool isDayEnded;
        private float characterTimer;
        private float areaTimer;
        private AreaType Area;
        private CharacterType CharacterKind;
        private Texture2D[] MarkerFrames;
        private Texture2D[] rankTextures;
        private Texture2D ScorePanelTexture;
        private int[] tileIndices;
        private float[] tileRotations;
        private float[] tileScales;
        private Vector2[] tilePositions;
        private Vector3 lightPosition;
        private float lightAngle;
        private float[] messageOffsetsX;
        private float[] messageTimers;
        private string[] messages;
        private int[] messageKinds;
        private int CurrentItemId;
        private float PulseTimer;
        private Vector2 ScreenOrigin;
        /// <summary>
        /// Delay and duration pairs for the kill, cash and brains bars and the results display,
        /// eight floats all starting at 0.
        /// </summary>
        private float KillBarDelay;
        private float KillBarDuration;
        private float CashBarDelay;
        private float CashBarDuration;
        private float BrainsBarDelay;
        private float BrainsBarDuration;
        private float ResultsDelay;
        private float ResultsDuration;
        /// <summary>
        /// ElapsedTime and elapsedTime, declared earlier, are two fields that differ only by case.
        /// </summary>
        private float ElapsedTime;
        private Color KillTint;
        private Color BrainsTint;
        private Color CashTint;
        private Color ResultsTint;
        private float ResultsAlpha;
        private bool isRoundEnding;
        private bool ResultsStarted;
        private bool IsBonusPhase;
        private bool showButtons;
        /// <summary>
        /// DisplayedKills, DisplayedCash and DisplayedBrains are distinct from displayedKills,
        /// displayedCash and displayedBrains declared a few lines below, because C# tells the names
        /// apart by case.
        /// </summary>
        private float DisplayedKills;
        private float DisplayedCash;
        private float DisplayedBrains;
        private float KillTickTimer;
        private float CashTickTimer;
        private float BrainsTickTimer;
        private bool ShowContinueButton;
        private Vector2 TitlePosition;
        private Vector2 SubtitlePosition;
        /// <summary>
        /// TitleText2 and SubtitleText2 are fields separate from TitleText and SubtitleText, each
        /// starting null.
        /// </summary>
        private string TitleText2;
        private string SubtitleText2;
        /// <summary>
        /// Five displayed totals as floats, all starting at 0.
        /// </summary>
        private float displayedDays;
        private float displayedKills;
        private float displayedCash;
        private float displayedBrains;
        private float displayedScore;
        private Rectangle DestRect;
        /// <summary>
        /// A phase value paired with a direction flag, both starting at 0 and false.
        /// </summary>
        private float flashPhase;
        private bool flashingUp;

        /// <summary>
        /// Scratch tile and splash positions for the bullet collisions.
        /// </summary>
        private Point m_TilePosCalc;
        private Vector3 mSplashPos;
        /// <summary>
        /// Day fog, one colour per AreaType (suburbs, desert, snow, Halloween), and the night fog
        /// pair, dark as NightColor and NightColorV3. Update blends Level.FogColor and FogColor2
        /// between them at dusk and dawn.
        /// </summary>
        private Color[] areaFogColors = new Color[] { new Color(190, 210, 230), new Color(230, 205, 165), new Color(215, 225, 235), new Color(200, 180, 170) };
        /// <summary>
        /// Color built from floats scales each channel from 0–1 to 0–255 with full alpha. For
        /// example, 0.11 × 255 ≈ 28.05, so each channel here is 28.
        /// </summary>
        private Color nightFogColor = new Color(0.11f, 0.11f, 0.11f);
        /// <summary>
        /// Likewise 0.15 × 255 ≈ 38.25, so each channel is 38, a little lighter than nightFogColor.
        /// </summary>
        private Color nightFogColor2 = new Color(0.15f, 0.15f, 0.15f);
        /// <summary>
        /// The light radius in tiles around each player (buildRadius): wide by day, one tile by
        /// night, blended at dusk and dawn.
        /// </summary>
        private float dayBuildRadius = 3f;
        /// <summary>
        /// The night value is a third of the day value: one tile against three.
        /// </summary>
        private float nightBuildRadius = 1f;
        /// <summary>
        /// Frame timers of Update, in seconds. The pulse flags are true for the one frame in which
        /// their timer runs out.
        /// </summary>
        private float mFlyStarterTimer;
        /// <summary>
        /// These timers start at 0, as float fields do, until Update first changes them.
        /// </summary>
        private float tileEffectTimer;
        private float playerTileEffectTimer;
        private float resultsShownTimer;
        private float ambientTimer;
        private float mGunAttackTimer;
        private float mForceInventorHoleSmokeParticleTimer;
        private float mGlobalPulseTimer;
        private bool mGlobalPulse;
        private float mGlobalFastPulseTimer;
        private bool mGlobalFastPulse;
        /// <summary>
        /// A float kept from one frame to the next, starting at 0.
        /// </summary>
        private float mLastElapsed;
        /// <summary>
        /// An int counter starting at 0.
        /// </summary>
        private int mSnowWalkersCounter;
        /// <summary>
        /// Starts false, like every bool field.
        /// </summary>
        private bool isDayStarting;
        #endregion ####< Variable declarations >#############################################
    }
}
