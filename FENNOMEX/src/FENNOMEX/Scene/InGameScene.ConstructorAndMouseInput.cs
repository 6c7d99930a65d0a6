/*
 * Sets up the in-game scene's starting state and passes mouse, wheel and thumbstick input to the
 * player team. The constructor fills in defaults, difficulty tables and particle systems, and
 * registers the input callbacks with InputManager. It then measures text to center it, and either
 * reads a save file and calls Restart or calls InitLevel. Last, it derives tile bounds from the
 * mansion rectangle and sets IsFinishedConstructor. Each input handler first returns when hudBuilt
 * or arePlayersSuspended is set. Mouse movement then picks a build-menu slot, or projects the
 * cursor onto the ground to place a build, and then turns the cursor's screen offset from the
 * player into an aim direction.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework.Input;
using FENNOMEX.Gfx.ParticleEx;
using FENNOMEX.Gfx.StaticParticleEx;
using System.Collections.Generic;
using StickyParticles = FENNOMEX.Gfx.StaticParticleEx;
using RendaTro;
using RendaTro.GameModel;
using RendaTro.Engine2D.ParticleEngine;

namespace FENNOMEX.Scene
{
    /// <summary>
    /// The game scene. The game logic is implemented here.
    /// </summary>
    public partial class InGameScene : Screen2
    {

        public static int mGroundYPosCounter = 0;
        /// <summary>
        /// Static, so this table and the counter above are shared by every InGameScene instance;
        /// the values never decrease, running from 0.01 up to 0.130.
        /// </summary>
        public static float[] mGroundSlatterYPos = new float[] { 0.01f, 0.015f, 0.02f, 0.025f, 0.030f, 0.035f, 0.040f, 0.045f, 0.050f, 0.055f, 0.060f, 0.065f, 0.070f, 0.075f, 0.080f, 0.085f, 0.090f, 0.095f, 0.100f, 0.115f, 0.120f, 0.125f, 0.130f, 0.130f };
        /// <summary>
        /// TileSize is 10 and TileSizeD2 is 5. Static initializers run in textual order, so
        /// TileSizeD2 must stay below TileSize or it would read 0. Changing TileSize later does not
        /// update TileSizeD2.
        /// </summary>
        public static float TileSize = 5f * 2;
        public static float TileSizeD2 = TileSize / 2.0f;
        private static Vector2 TileRenderSize = new Vector2(32, 32);
		private static readonly Matrix IdentityMatrix = Matrix.Identity;
        /// <summary>
        /// ReferenceResolutionHalf depends on this field being initialized first, which gives (100,
        /// 150).
        /// </summary>
        private static Vector2 ReferenceResolution = new Vector2(200.0f, 300.0f);
        private static Vector2 ReferenceResolutionHalf = new Vector2(ReferenceResolution.X / 2.0f, ReferenceResolution.Y / 2.0f);

        /// <summary>
        /// A non-null loadSaveGame is treated as a save file name, and loadedFromControllerIndex is
        /// only passed on to Restart. team must be stored before InGameHIDSpaceSize is computed
        /// from it.
        /// </summary>
        public InGameScene(MainGame game, Team team, Level level, string loadSaveGame, int loadedFromControllerIndex)
            :base(game)
		{
            //defaults
            HeaderText = LocalizedText.GetString(184333527);
            CullBox = new BoundingBox(new Vector3(-0.5f, 0f, 0f), new Vector3(0.5f, 1f, 1f));
            KilledEnemiesCheckerTimer = 1f;
            ExplosionsCheckerTimer = 2f;
            BulletsInTheAirCheckerTimer = 3f;
            SplatterCheckerTimer = 4f;
            Splashes = new ScreenSplash[MaxSplashes];
            hintText = LocalizedText.GetString(184333488);
            fightIntroTimer = 10f;
            gearSpeed = 2f;
            HeaderLine = 170;
            TitleText = LocalizedText.GetString(184333458);
            DayColor = Color.White;
            NightColor = new Color(0.11f, 0.11f, 0.11f);
            DayNightColorV3 = Vector3.Zero;
            DayColorV3 = Color.White.ToVector3();
            NightColorV3 = new Color(0.15f, 0.15f, 0.15f).ToVector3();
            // List capacities here and below only pre-size storage; every list starts empty and
            // can grow past its capacity.
            SpawnEventList = new List<ActiveSpawn>(Max_EnemyHandSlots);
            mIsShowGameLevel40EndTimer = -1f;
            mIsShowGameLevel40EndTimer_2 = -1f;
            mIsShowGameLevel40EndTimer_3 = -1f;
            DroppedItems = new List<DroppedItem>(200);
            BuildOrders = new List<BuildOrder>(30);
            PlacedUnits = new List<EffectParticle>(Max_EnemyHandSlots);
            deadEnemies = new List<Enemy>(200);
            spawnedSplitEnemies = new List<Enemy>(200);
            footstepToggle = true;
            headerPosition = new Vector2(40f, 40f);
            // OnMouseMove overwrites Width and Height with 64 whenever the build menu is open.
            BarRect = new Rectangle(0, 0, Max_EnemyHandSlots, Max_EnemyHandSlots);
            FaceRect = default(Rectangle);
            counterPosition = new Vector2(40f, 40f);
            CameraHeight = 80f;
            CameraOffset = new Vector3(0f, 0f, 120f);
            iconSize = new Vector2(64f, 64f);
            isCountdownEnding = true;
            lastUsedSpawnEventID = -1;
            // Four entries, the same count as the other per-player arrays (playerActive,
            // playerGunIndex, playerTimers) and PlayerAnchors.
            playerTintColors = new Color[] { new Color(0, 0, 0), new Color(0, 0, 0), new Color(0, 0, 0), new Color(0, 0, 0) };
            shadowColor = new Color(0, 0, 0);
            outlineColor = new Color(0, 0, 0);
            disabledColor = new Color(111, 111, 111, 166);
            fadeInSpeed = 2f;
            fadeOutSpeed = 2f;
            buildRadius = 1f;
            lightRadius = 1f;
            smallScale = Matrix.CreateScale(0.3f);
            mediumScale = Matrix.CreateScale(0.8f);
            splatterScale = Matrix.CreateScale(NewCrapSplatterTime);
            splatterScale2 = Matrix.CreateScale(NewCrapSplatterTime);
            // Both hand-slot arrays hold 12 entries, so a slot index is valid in either.
            handSlotPositions = new Vector3[12];
            handSlotOffsets = new Vector3[]
            {
                new Vector3(8f, 9f, 20f), new Vector3(0f, 7f, 14f), new Vector3(-7f, 8f, 15f), new Vector3(0f, 3f, 5f),
                new Vector3(4f, 2f, 2f), new Vector3(-5f, 1f, 3f), new Vector3(-7f, 4f, 5f), new Vector3(-8f, -1f, 4f),
                new Vector3(8f, -1f, 4f), new Vector3(3f, 9f, 20f), new Vector3(0f, 9f, 20f), new Vector3(-3f, 9f, 20f)
            };
            TopLeftLabel = LocalizedText.GetString(184334205);
            TopRightLabel = LocalizedText.GetString(184334157);
            BottomLeftLabel = LocalizedText.GetString(184334112);
            successMessage = LocalizedText.GetString(184334143);
            failureMessage = LocalizedText.GetString(184334107);
            prepareMessage = LocalizedText.GetString(184334332);
            prepareWarning = LocalizedText.GetString(184334301);
            BottomRightLabel = LocalizedText.GetString(184334259);
            SelectionOrigin = new Vector2(32f, 32f);
            unlockedStuffId = -1;
            bannerText = string.Empty;
            blockedTiles = new List<Point>(MaxSplashes);
            SplashTarget = new Vector3(0f, 0.01f, 0f);
            splashScale = 1f;
            pendingBuildOrders = new List<BuildOrder>(Max_EnemyHandSlots);
            aimDirection = Vector3.Zero;
            popupText = string.Empty;
            mPlayerControlTimes = new float[4];
            //difficulty tables
            normalEventHealthFactors = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1.25f, 1.5f, 1.75f, 2f, 2.25f, 2.5f, 2.75f, 3f, 3.25f, 3.5f, 3.85f, 4.2f, 4.55f, 4.9f, 5.25f, 5.6f, 5.95f, 6.3f, 6.65f, 7.1f, 7.55f, 8f, 8.45f, 8.9f, 9.35f, 9.9f, 10.35f, 10.8f, 11.25f, 11.7f, 12.15f, 12.6f };
            // The first ten entries are 1, so early indices keep base values. After that, normal
            // critter speed rises 0.02 per step: index 10 gives 1.02 and index 15 gives 1.12.
            normalCritterSpeedFactors = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1.02f, 1.04f, 1.06f, 1.08f, 1.1f, 1.12f, 1.14f, 1.16f, 1.18f, 1.2f, 1.22f, 1.24f, 1.26f, 1.28f, 1.3f, 1.32f, 1.34f, 1.36f, 1.38f, 1.4f, 1.42f, 1.44f, 1.46f, 1.48f, 1.5f, 1.52f, 1.54f, 1.56f, 1.58f, 1.6f, 1.62f, 1.64f, 1.66f };
            normalZombieSpeedFactors = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1.15f, 1.3f, 1.45f, 1.6f, 1.75f, 1.9f, 2.05f, 2.2f, 2.35f, 2.5f, 2.7f, 2.9f, 3.1f, 3.3f, 3.5f, 3.7f, 3.9f, 4.1f, 4.3f, 4.5f, 4.75f, 5f, 5.25f, 5.5f, 5.75f, 6f, 6.25f, 6.5f, 6.75f, 7f, 7.25f, 7.5f, 7.75f };
            // The event speed tables stay at 1 for twenty entries instead of ten, so event speed
            // starts rising later than health or the other speeds.
            normalEventSpeedFactors = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1.15f, 1.3f, 1.45f, 1.6f, 1.75f, 1.9f, 2.05f, 2.2f, 2.35f, 2.5f, 2.7f, 2.9f, 3.1f, 3.3f, 3.5f, 3.7f, 3.9f, 4.1f, 4.3f, 4.5f, 4.7f, 4.9f, 5.1f, 5.3f, 5.5f, 5.7f, 5.9f, 6.1f, 6.3f, 6.5f };
            // The easy health table climbs 0.1 per step after index 9, so index 12 gives 1.3,
            // compared with 1.75 on normal.
            easyEventHealthFactors = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2f, 2.1f, 2.2f, 2.3f, 2.4f, 2.5f, 2.6f, 2.7f, 2.8f, 2.9f, 3f, 3.1f, 3.2f, 3.3f, 3.4f, 3.5f, 3.6f, 3.7f, 3.8f, 3.9f, 4f, 4.1f, 4.2f };
            easyCritterSpeedFactors = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1.01f, 1.02f, 1.03f, 1.04f, 1.05f, 1.06f, 1.07f, 1.08f, 1.09f, 1.1f, 1.11f, 1.12f, 1.13f, 1.14f, 1.15f, 1.16f, 1.17f, 1.18f, 1.19f, 1.2f, 1.21f, 1.22f, 1.23f, 1.24f, 1.25f, 1.26f, 1.27f, 1.28f, 1.29f, 1.3f, 1.31f, 1.32f, 1.33f };
            easyZombieSpeedFactors = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2f, 2.1f, 2.2f, 2.3f, 2.4f, 2.5f, 2.6f, 2.7f, 2.8f, 2.9f, 3f, 3.1f, 3.2f, 3.3f, 3.4f, 3.5f, 3.6f, 3.7f, 3.8f, 3.9f, 4f, 4.1f, 4.2f, 4.3f };
            easyEventSpeedFactors = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2f, 2.1f, 2.2f, 2.3f, 2.4f, 2.5f, 2.6f, 2.7f, 2.8f, 2.9f, 3f, 3.1f, 3.2f, 3.3f, 3.4f, 3.5f, 3.6f, 3.7f, 3.8f, 3.9f, 4f, 4.1f, 4.2f, 4.3f };
            // The hard health table climbs 0.45 per step after index 9: index 10 gives 1.45, index
            // 11 gives 1.9 and index 12 gives 2.35.
            hardEventHealthFactors = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1.45f, 1.9f, 2.35f, 2.8f, 3.25f, 3.7f, 4.15f, 4.6f, 5.05f, 5.5f, 5.95f, 6.4f, 6.85f, 7.3f, 7.75f, 8.2f, 8.65f, 9.1f, 9.55f, 10f, 10.45f, 10.9f, 11.35f, 11.8f, 12.25f, 12.7f, 13.15f, 13.6f, 14.05f, 14.5f, 14.95f, 15.4f };
            hardCritterSpeedFactors = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1.04f, 1.08f, 1.12f, 1.16f, 1.2f, 1.24f, 1.28f, 1.32f, 1.36f, 1.4f, 1.44f, 1.48f, 1.52f, 1.56f, 1.6f, 1.64f, 1.68f, 1.72f, 1.76f, 1.8f, 1.84f, 1.88f, 1.92f, 1.96f, 2f, 2.04f, 2.08f, 2.12f, 2.16f, 2.2f, 2.24f, 2.28f };
            // The hard zombie speed table climbs 0.25 per step, so index 13 already doubles the
            // speed.
            hardZombieSpeedFactors = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1.25f, 1.5f, 1.75f, 2f, 2.25f, 2.5f, 2.75f, 3f, 3.25f, 3.5f, 3.75f, 4f, 4.25f, 4.5f, 4.75f, 5f, 5.25f, 5.5f, 5.75f, 6f, 6.25f, 6.5f, 6.75f, 7f, 7.25f, 7.5f, 7.75f, 8f, 8.25f, 8.5f, 8.75f, 9f };
            hardEventSpeedFactors = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1.25f, 1.5f, 1.75f, 2f, 2.25f, 2.5f, 2.75f, 3f, 3.25f, 3.5f, 3.75f, 4f, 4.25f, 4.5f, 4.75f, 5f, 5.25f, 5.5f, 5.75f, 6f, 6.25f, 6.5f, 6.75f, 7f, 7.25f, 7.5f, 7.75f, 8f, 8.25f, 8.5f };
            enemiesToRemove = new List<EffectParticle>(Max_EnemyHandSlots);
            mBulletsToRemove = new List<int>(MaxSplashes);
            pickedUpItems = new List<DroppedItem>(Max_EnemyHandSlots);
            droppedItemScale = Matrix.CreateScale(2f, 1f, 2f);
            playerHitBoxScale = Matrix.CreateScale(9f, 1f, 7f);
            enemyHitBoxScale = Matrix.CreateScale(4f, 1f, 4f);
            landedObjects = new List<InGameObject>();
            enemiesToRemove2 = new List<Enemy>();
            // Five entries each, the same length as CurrentDay_UsedEnemySlots and savedEnemySlots,
            // so one index addresses all three.
            CurrentDay_EnemySlots = new int[] { 1, 1, 1, 1, 1 };
            CurrentDay_UsedEnemySlots = new int[5];
            CurrentDay_EnemyBigFatSlot_SpawnChance = 100f;
            CurrentDay_EnemyFlyingSlot_SpawnChance = 100f;
            DelayedRemoveNewEventList = new List<ActiveSpawn>(Max_EnemyHandSlots);
            scratchRect = Rectangle.Empty;
            vTempPos1 = Vector2.Zero;
            vTempPos2 = Vector2.Zero;
            vTempPos3 = Vector3.Zero;
            vTempPos5 = Vector3.Zero;
            vTempPoint_1 = Point.Zero;
            enemiesInBlast = new List<Enemy>(200);
            spawnPos3D = default(Vector3);
            //base enemy stats
            baseZombieHealth = 450;
            // Each kind (zombie, event, critter, elite) gets the same six fields: health, minimum
            // and maximum damage, speed, aggro range and cooldown. Every kind shares an aggro
            // range of 50.
            baseZombieMinDamage = Max_EnemyHandSlots;
            baseZombieMaxDamage = 15;
            baseZombieSpeed = 2f;
            baseZombieAggroRange = 50f;
            baseZombieCoolDown = 1f;
            baseEventHealth = MaxSplashes;
            baseEventMinDamage = Max_EnemyHandSlots;
            baseEventMaxDamage = 15;
            baseEventSpeed = 4f;
            baseEventAggroRange = 50f;
            baseEventCoolDown = 1f;
            baseCritterHealth = 30;
            baseCritterMinDamage = 2;
            baseCritterMaxDamage = 4;
            baseCritterSpeed = 10f;
            baseCritterAggroRange = 50f;
            baseCritterCoolDown = 0.5f;
            baseEliteHealth = 1200;
            baseEliteMinDamage = 22;
            baseEliteMaxDamage = 44;
            baseEliteSpeed = 3f;
            baseEliteAggroRange = 50f;
            baseEliteCoolDown = 1f;
            // Each of the six unlock arrays below holds seven flags, all false until set.
            savedDay = -1;
            savedEnemySlots = new int[] { 7, 7, 7, 7, 7 };
            savedBaitsUnlocked = new bool[7];
            savedPlantsUnlocked = new bool[7];
            savedExplosivesUnlocked = new bool[7];
            savedLightsUnlocked = new bool[7];
            savedAmmoUnlocked = new bool[7];
            savedHouseUnlocked = new bool[7];
            // Scale comes before translation in the product, so the offset itself is not scaled.
            // The three walls differ only in X, spaced 200 apart at -45, -245 and -445.
            wallWorld = Matrix.CreateScale(1f, 0.5f, 0.5f) * Matrix.CreateTranslation(new Vector3(-45f, 12f, 10f));
            wallWorld2 = Matrix.CreateScale(1f, 0.5f, 0.5f) * Matrix.CreateTranslation(new Vector3(-245f, 12f, 10f));
            wallWorld3 = Matrix.CreateScale(1f, 0.5f, 0.5f) * Matrix.CreateTranslation(new Vector3(-445f, 12f, 10f));
            // The 180 degree Y rotation is applied after scaling and before translation, so the
            // scaled model is flipped in place and then moved to (-270, -0.05, -15).
            armorWorld = Matrix.CreateScale(0.9f, 2f, 1f) * Matrix.CreateRotationY(MathHelper.ToRadians(180f)) * Matrix.CreateTranslation(new Vector3(-270f, -0.05f, -15f));
            labelColor = Color.LightGray;
            labelText = string.Empty;
            fightTextPosition = Vector2.Zero;
            pulseEffect = Palette.CreatePulse();
            IsStartSpawnEventText = string.Empty;
            CurrentLightDistance = 6000f;
            LightDistanceDay = 14000f;
            LightDistanceNight = 8000f;
            SubtitleText = LocalizedText.GetString(184334215);
            playerActive = new bool[4];
            playerGunIndex = new int[4];
            playerTimers = new float[4];
            BannerText = string.Empty;
            FooterText = LocalizedText.GetString(184333931);
            rankTextures = new Texture2D[5];
            // These four arrays of 40 entries run in parallel, one element per tile in each.
            tileIndices = new int[40];
            tileRotations = new float[40];
            tileScales = new float[40];
            tilePositions = new Vector2[40];
            lightPosition = new Vector3(-265f, 20f, -40f);
            // The four message arrays run in parallel; a slot's offset, timer, text and kind share
            // one index.
            messageOffsetsX = new float[4];
            messageTimers = new float[4];
            messages = new string[4];
            messageKinds = new int[4];
            CurrentItemId = -1;
            //result screen timings
            KillBarDelay = 2f;
            KillBarDuration = 3f;
            CashBarDelay = 4f;
            CashBarDuration = 3f;
            BrainsBarDelay = 6f;
            BrainsBarDuration = 3f;
            ResultsDelay = 8f;
            ResultsDuration = 3f;
            KillTint = new Color(190, 220, 230);
            BrainsTint = new Color(175, 205, 215);
            CashTint = new Color(220, 240, 220);
            ResultsTint = new Color(220, 225, MaxSplashes);
            TitleText2 = LocalizedText.GetString(184333900);
            SubtitleText2 = LocalizedText.GetString(184333917);
            DestRect = default(Rectangle);
            flashingUp = true;

            playerTeam = team;
            // Reserves 140 per valid player plus 130; for example, two players give 2 * 140 + 130
            // = 410.
            InGameHIDSpaceSize = playerTeam.ValidPlayerCount * 140 + 130;
            ParticleManager = new ParticleManager2D(50);

            //more particle system
            mSmokeFirePoisonParticleSystem = new FENNOMEX.Gfx.ParticleEx.ShortSmokeFirePosionParticleSystem(game);
            // Each system is set up right after it is constructed, before anything else touches
            // it.
            mSmokeFirePoisonParticleSystem.Setup();
            mGreenExhalationParticleSystem = new FENNOMEX.Gfx.ParticleEx.GreenExhalationParticleSystem(game);
            mGreenExhalationParticleSystem.Setup();
            mFastSplashParticleSystem = new FENNOMEX.Gfx.ParticleEx.FastSplashParticleSystem(game);
            mFastSplashParticleSystem.Setup();
            mQuickStatusParticleSystem = new FENNOMEX.Gfx.ParticleEx.QuickStatusParticleSystem(game);
            mQuickStatusParticleSystem.Setup();
            mSlowSplatterParticleSystem = new FENNOMEX.Gfx.ParticleEx.SlowSplatterParticleSystem(game);
            mSlowSplatterParticleSystem.Setup();
            mExplosionParticleSystem = new FENNOMEX.Gfx.ParticleEx.ExplosionParticleSystem(game);
            mExplosionParticleSystem.Setup();
            mSpecialSplatterParticleSystem = new FENNOMEX.Gfx.ParticleEx.SpecialSplatterParticleSystem(game);
            mSpecialSplatterParticleSystem.Setup();
            mGroundSplatterStaticParticleSystemEx = new FENNOMEX.Gfx.StaticParticleEx.StaticParticleSystemEx(game);
            // The static splatter system uses Initialize instead of Setup. new TimeSpan(0, 0, 0,
            // 15, 0) is 15 seconds.
            mGroundSplatterStaticParticleSystemEx.Initialize(GameAssets.MenuBackdrop, 10.0f, GameAssets.BlurEffect, new TimeSpan(0, 0, 0, 15, 0), 120, 0.125f);
            mComicLetterParticleSystemEx = new FENNOMEX.Gfx.ParticleEx.ComicLettersParticleSystem(game);
            mComicLetterParticleSystemEx.Setup();
            //level
            this.level = level;
            // The countdown total and the night duration both start at 120.
            countdownTotal = 120f;
            nightDuration = 120f;
            //sampler
            SamplerState ss = new SamplerState();
            // Clamp on both axes makes coordinates outside 0 to 1 repeat the edge texel instead of
            // wrapping to the opposite side.
            ss.AddressU = TextureAddressMode.Clamp;
            ss.AddressV = TextureAddressMode.Clamp;
            TextureSampler = ss;
            //timed effects
            fogRenderer = new TimedEffect(2f, 7f, 3f);
            summaryStateResetter = new TimedEffect(0.4f, 3.2f, 0.4f);
            mainStateResetter = new TimedEffect(1f, 3f, 1f);
            //init the viewports
            ScreenViewport = game.GraphicsDevice.Viewport;
            //1. The mouse wheel up and down is used by the player
            //   to change the selected weapon
            InputManager.AddMouseWheelDown(ambientEffect = new KeyPressHandler(GameInput_MouseWheelDown));
            InputManager.AddMouseWheelUp(selectionEffect = new KeyPressHandler(GameInput_MouseWheelUp));
            //2. Used in-game (to aim with the stick)
            InputManager.AddThumbRightMoved(ambientSound = new PositionHandler(UpdateAimDirection));
            InputManager.AddThumbLeftMoved(alarmSound = new PositionHandler(HandleAimReleased));
            //Calculate some messurements
            drawPosition = game.TitleFont.MeasureString(TopLeftLabel);
            // drawPosition is reused as scratch for each measured size. Centering uses (target -
            // size) / 2; for example, width 1280 and text 200 wide gives X = 540.
            fightTextPosition = new Vector2((game.GetTargetWidth() - drawPosition.X) / 2, (game.GetTargetHeight() - drawPosition.Y) / 2);
            drawPosition = game.TitleFont.MeasureString(hintText);
            hintPosition = new Vector2((game.GetTargetWidth() - drawPosition.X) / 2, (game.GetTargetHeight() - drawPosition.Y) / 2);
            drawPosition = game.TitleFont.MeasureString(TitleText2);
            // The cast truncates the difference before the integer division by 2. The title sits
            // 20 above the vertical center, and the subtitle below sits 50 under the title.
            TitlePosition.X = (int)(game.GetTargetWidth() - drawPosition.X) / 2;
            TitlePosition.Y = (int)((game.GetTargetHeight() - drawPosition.Y) / 2) - 20;
            drawPosition = game.TitleFont.MeasureString(SubtitleText2);
            SubtitlePosition.X = (int)(game.GetTargetWidth() - drawPosition.X) / 2;
            SubtitlePosition.Y = TitlePosition.Y + 50;
            //additional inits
            backgroundLayer = new ParticleEmitter(GameAssets.LogoFrames, 1.0f, 5.0f, 2.0f, 7, new Vector2(0.0f, 1.0f), new Vector2(0.0f, 2.0f), new Vector2(0.0f, 3.6f), new Vector2(0.0f, 1.2f), new Rectangle(-200, -200, game.GetTargetWidth() + 400, game.GetTargetHeight() + 400), new Rectangle(-200, -200, game.GetTargetWidth() + 400, game.GetTargetHeight() + 400));
            //Load last save game or go forward
            CannotLoadLevel = false;
            // A null name starts fresh through InitLevel. Any other value is combined with
            // MainGame.TitleText into a path, and File.Open with FileMode.Open throws if that file
            // does not exist. Load runs before the data is read, and Restart only after ReadData
            // has finished.
            if (loadSaveGame != null)
            {
                Load();
                string file = Path.Combine(MainGame.TitleText, loadSaveGame);
                FileStream fileStream = File.Open(file, FileMode.Open, FileAccess.Read);
                BinaryReader r = new BinaryReader(fileStream);
                ReadData(r);
                // Closing the BinaryReader also closes the FileStream it wraps.
                r.Close();
                Restart(loadedFromControllerIndex);
            }
            else
            {
                InitLevel(true);
            }
            //Create the player anchor positions
            PlayerAnchors = new Vector2[]
            {
                new Vector2(220, 410), new Vector2(470, 410), new Vector2(720, 410), new Vector2(970, 410)
            };
            //Create Texture rects for first tile translations
            mXTile1 = level.GameMap.MansionRect.X - 4;
            // The tile bounds widen the mansion rectangle: 4 to the left, 3 past the right edge
            // and 2 past the bottom. For example, X = 10 with width 20 gives mXTile1 = 6 and
            // mXTile2 = 33.
            mXTile2 = level.GameMap.MansionRect.Right + 3;
            mYTile1 = level.GameMap.MansionRect.Y;
            mYTile2 = level.GameMap.MansionRect.Bottom + 2;
            //the scene is now ready also! :)
            IsFinishedConstructor = true;
		} 

        /// <summary>
        /// Right-stick handler. It adds the stick vector to the current unit aim and renormalizes,
        /// so the aim turns gradually toward the stick instead of snapping to it.
        /// </summary>
        private void UpdateAimDirection(Vector2 stick, int controllerId)
        {

            // Every handler in this class starts with the same two guards, so no input acts while
            // the HUD flag or the suspension flag is set.
            if (hudBuilt) return;

            if (arePlayersSuspended) return; //no aiming...

            Player player = playerTeam.GetPlayerForControllerId(controllerId);
            if (player == null) return;

            // While the build menu is open, the stick does not change the aim.
            if (player.IsShowBuildMenu)
            {
                
                return;
            }

            // A sum of exactly zero makes Normalize divide by a zero length and store NaN; these
            // resets clear that before the next addition so the NaN does not spread.
            if(Single.IsNaN(player.PlayerAimDirection.X))
            {
                player.PlayerAimDirection.X = 0;
            }
            if (Single.IsNaN(player.PlayerAimDirection.Y))
            {
                player.PlayerAimDirection.Y = 0;
            }
            if (Single.IsNaN(player.PlayerAimDirection.Z))
            {
                player.PlayerAimDirection.Z = 0;
            }

            // Stick X is negated and stick Y maps to world Z. For example, aim (0,0,1) with stick
            // (1,0) becomes (-1,0,1), which normalizes to about (-0.707,0,0.707). Aim (1,0,0) with
            // the same stick sums to zero, which is the case the NaN resets above recover from.
            player.PlayerAimDirection += new Vector3(-stick.X, 0, stick.Y);
            
            player.PlayerAimDirection.Normalize();
            player.CurrentFreeAimDirection = player.PlayerAimDirection;

            player.CheckDirection();

      	}

        private void HandleAimReleased(Vector2 stick, int controllerId)
        {
        }

        /// <summary>
        /// Always acts on the mouse-keyboard player, whatever controllerId is passed in. The sound
        /// plays only when NextWeapon reports a change, and dead players are ignored.
        /// </summary>
        public void GameInput_MouseWheelUp(InputAction key, int controllerId, bool isGamePad)
        {
            if (hudBuilt) return;

            if (arePlayersSuspended) return; //no action...

            Player player = playerTeam.MouseKeyboardPlayer;
            if (player == null) return;

            if (!player.IsDead)
            {
                if (player.NextWeapon())
                {
                    SoundPlayer.PlaySfx(SfxType.WeaponNextPrev, 0.3f);
                }
            }
        }

        /// <summary>
        /// Mirror of the wheel-up handler: PreviousWeapon instead of NextWeapon, with the same
        /// guards and the same sound rule.
        /// </summary>
        public void GameInput_MouseWheelDown(InputAction key, int controllerId, bool isGamePad)
        {
            if (hudBuilt) return;

            if (arePlayersSuspended) return; //no actions...

            Player player = playerTeam.MouseKeyboardPlayer;
            if (player == null) return;

            if (!player.IsDead)
            {
                if (player.PreviousWeapon())
                {
                    SoundPlayer.PlaySfx(SfxType.WeaponNextPrev, 0.3f);
                }
            }
        }

        /// <summary>
        /// The guards return before base.OnMouseMove, so the base class also sees no movement while
        /// the HUD or suspension flag is set.
        /// </summary>
        public override void OnMouseMove(int x, int y)
        {
            if (hudBuilt) return;

            if (arePlayersSuspended) return; //no actions...

            base.OnMouseMove(x, y);

            Player player = playerTeam.MouseKeyboardPlayer;
            if (player == null) return;

            if (player.IsShowBuildMenu)
            {
                // Build-menu slot positions are in target-resolution space, so the window
                // coordinates are scaled into it first.
                x = (int)(x * game.GetWidthRatio());
                y = (int)(y * game.GetHeightRatio()); 
                BarRect.Width = 64;
                BarRect.Height = 64;
                int i2, x2, y2, dist;
                // Finds the first of eight slots whose center lies within Manhattan distance 32 of
                // the cursor, and selects it. If none match, BuildButSelIndex keeps its previous
                // value.
                for (i2 = 0; i2 < 8; i2++)
                {
                    // In the category menu, slot 0 takes its origin from SlotOrigins[8] instead of
                    // SlotOrigins[0].
                    if (i2 == 0 && player.IsInCategoryBuildMenu)
                    {
                        if (playerTeam.ValidPlayerCount > 1)
                        {
                            // Slot center = anchor + truncated origin - (100, 150) + 32, the 32
                            // being half of the 64 wide button. For example, anchor (220, 410) and
                            // origin (0, 0) give (152, 292), and a cursor at (160, 300) is 16
                            // away, so it is selected.
                            x2 = (int)(-100f + PlayerAnchors[player.Index].X + (int)SlotOrigins[8].X) + 32;
                            y2 = (int)(-150f + PlayerAnchors[player.Index].Y + (int)SlotOrigins[8].Y) + 32;
                        }
                        else
                        {
                            // With only one valid player, the shared AnchorPosition replaces the
                            // per-player anchor.
                            x2 = (int)(-100f + AnchorPosition.X + (int)SlotOrigins[8].X) + 32;
                            y2 = (int)(-150f + AnchorPosition.Y + (int)SlotOrigins[8].Y) + 32;
                        }
                    }
                    else
                    {
                        if (playerTeam.ValidPlayerCount > 1)
                        {
                            x2 = (int)(-100f + PlayerAnchors[player.Index].X + (int)SlotOrigins[i2].X) + 32;
                            y2 = (int)(-150f + PlayerAnchors[player.Index].Y + (int)SlotOrigins[i2].Y) + 32;
                        }
                        else
                        {
                            x2 = (int)(-100f + AnchorPosition.X + (int)SlotOrigins[i2].X) + 32;
                            y2 = (int)(-150f + AnchorPosition.Y + (int)SlotOrigins[i2].Y) + 32;
                        }
                    }
                    dist = Math.Abs(x2 - x) + Math.Abs(y2 - y);

                    if (dist < 32)
                    {
                        player.BuildButSelIndex = i2;
                        break;
                    }
                }
            }
            else if (player.IsPlaceBuild)
            {
                // Placement uses the raw x and y, unscaled, because the ray is built from the
                // device viewport.
                Viewport viewport = game.GraphicsDevice.Viewport;
                Matrix proj = camera.GetProjectionMatrix();
                Matrix view = camera.GetViewMatrix();
                Matrix projectInvert = Matrix.Invert(proj);
                Matrix viewInvert = Matrix.Invert(view);
                Ray p1 = GameUtilities.UnprojectPoint(game.GraphicsDevice.Viewport, projectInvert, viewInvert, camera.GetWorldMatrix(), x, y);
                // Intersects the ray with the ground plane y = 0 by solving P.y + t * D.y = 0. For
                // example, origin (0,100,0) and direction (0,-1,0.5) give t = 100 and a hit at
                // (0,0,50).
                float p1Result = -p1.Position.Y / p1.Direction.Y;
                Vector3 hitPoint = p1.Position + p1.Direction * p1Result;
               
                // The hit is tested in the X-Z plane with truncated coordinates. A hit outside the
                // mansion rectangle leaves the previous tile and hover state as they were.
                if (level.GameMap.MansionRectReal.Contains((int)hitPoint.X, (int)hitPoint.Z) == true)
                {
                    // Index 0 of the Controller arrays is used for the mouse player. The unshifted
                    // hit is stored, then half a tile is subtracted before converting to a tile
                    // coordinate.
                    Controller.ClosestTilePosition[0] = new Vector2(hitPoint.X, hitPoint.Z);
                    hitPoint.X -= TileSizeD2;
                    hitPoint.Z -= TileSizeD2;
                    Controller.ClosestTileVector[0] = ConvertPosToMapTile(hitPoint);
                    if (CanBeBuiledOnTo(Controller.ClosestTileVector[0]))
                    {
                        Controller.CurrentlyHover[0] = true;
                    }
                    else
                    {
                        Controller.CurrentlyHover[0] = false;
                    }
                }
            }
            // This also runs after the placement branch, so the aim follows the cursor while a
            // build is being placed.
            if (player != null && player.IsShowBuildMenu == false)
            {
                Viewport viewport = game.GraphicsDevice.Viewport;
                Matrix proj = camera.GetProjectionMatrix();
                Matrix view = camera.GetViewMatrix();
                Matrix projectInvert = Matrix.Invert(proj);
                Matrix viewInvert = Matrix.Invert(view);

                // Projects the player's draw position to screen space, then aims from it toward
                // InputManager.MousePosition, not the x and y parameters. Screen Y maps to world
                // Z, and both components are negated. For example, player on screen at (400,300)
                // and mouse at (500,300) give (-100,0,0), which normalizes to (-1,0,0).
                Vector3 worldSpace = game.GraphicsDevice.Viewport.Project(player.DrawPositionWithMovementUpDown,
                camera.GetProjectionMatrix(), camera.GetViewMatrix(), Matrix.Identity);
                player.PlayerAimDirection.X = -(InputManager.MousePosition.X - worldSpace.X);
                player.PlayerAimDirection.Y = 0;
                player.PlayerAimDirection.Z = -(InputManager.MousePosition.Y - worldSpace.Y);
                GameUtilities.FastNormalizeVector(ref player.PlayerAimDirection);
                player.CurrentFreeAimDirection = player.PlayerAimDirection;

                player.CheckDirection();
            }
            else
            {
                // Only reached while the build menu is shown.
                game.SetOverlayVisible(true);
            }
        }

        /// <summary>
        /// Key presses reach the base handler only when neither guard flag is set.
        /// </summary>
        public override void OnKeyPressed(InputAction key, int controllerId, bool isGamePad)
        {
            if (hudBuilt) return;

            if (arePlayersSuspended) return; //no actions...

            base.OnKeyPressed(key, controllerId, isGamePad);
        }

    
	} //end of class InGameScene
} //end of namespace FENNOMEX.Scene
