using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using RendaTro.Engine2D;

namespace RendaTro.GameModel
{
    /// <summary>
    /// A level has all the information about the enemies, map, level type and so on. 
    /// This is the base data for a level in the world.
    /// Since this is the world of information dead, it contains no methods to build a level. 
    /// If missions were built for this gameplay, this class would also have information
    /// about missions in this level. 
    /// </summary>
    public class Level
    {
        #region Member

        private Guid mThisGamesGuid; // On new game or load game, this guid is updated
                                    // It is used to check if we should log or append game information

        private int mId;                    // Identifier of this level
        private string mName;               // Get the name of the level
        private string mImg64x64_AssetName; // The visible small picture for the level
        private int mGameMapId;             // The id to the map

        private GameMap mGameMap;            // Simple map instance that includes the game logic
        private int mPolution = 0;          // The level of polution in this world
        private int mPopulation = 0;        // % Population level 

        // Level Fog
        private Microsoft.Xna.Framework.Color mFogColor;        // The fog color (ascolor, omit alpha value)
        private Microsoft.Xna.Framework.Color mClearColor;      // The background color

        private float mFogStart;           // The fog start distance in the level
        private float mFogEnd;             // The farthest Z plane we see
        private LevelDifficulty mDifficulty;

        public int MansionExtensionWindWheel;
        public int MansionExtensionBrainExtractor;
        public int MansionExtensionGrandPa;
        public int MansionExtensionGrandMa;
        public int MansionExtensionArmor;
        public int MansionExtensionSniper;
        public int MansionExtensionFertilizer;

        #endregion

        #region Properties

        // BasicZombieHealthScaleFactor is overwritten by the difficulty level factor,
        // thats why we can not make it public
        // These params are constants, defined by the Level desigen process
        private float BasicZombieHealthScaleFactor = 1.0f;
        private float BasicCritterHealthScaleFactor = 1.0f;
        private float BasicEliteHealthScaleFactor = 1.0f;
        private float BasicEventHealthScaleFactor = 1.0f;
        private float BasicSpecialHealthScaleFactor = 1.0f;

        private float BasicZombieDamageScaleFactor = 1.0f;
        private float BasicCritterDamageScaleFactor = 1.0f;
        private float BasicEliteDamageScaleFactor = 1.0f;
        private float BasicEventDamageScaleFactor = 1.0f;
        private float BasicSpecialDamageScaleFactor = 1.0f;

        private float BasicZombieSpeedScaleFactor = 1.0f;
        private float BasicCritterSpeedScaleFactor = 1.0f;
        private float BasicEliteSpeedScaleFactor = 1.0f;
        private float BasicEventSpeedScaleFactor = 1.0f;
        private float BasicSpecialSpeedScaleFactor = 1.0f;
        
        /// Which Won goods are available on this level 
        public int[] PlantsUnLockLogic_FirstPossiblyDay = new int[] {0,21,24,13,16,2,5 };
        public int[] TurretsUnLockLogic_FirstPossiblyDay = new int[] {2,13,9,19,9,16,24 };
        public int[] LightsUnLockLogic_FirstPossiblyDay = new int[] {5,9,21,5,0,16,21 };
        public int[] BaitsUnLockLogic_FirstPossiblyDay = new int[] { 2, 5, 13, 9, 19, 21, 24 };

        /// <summary>
        /// Starting unlock state: plant slot 0 and light slot 4 are open, all ammo and house slots
        /// are open, and baits and explosives start fully locked.
        /// </summary>
        public bool[] BaitsUnLocked = new bool[7];
        public bool[] PlantsUnLocked = new bool[7] { true, false, false, false, false, false, false };
        public bool[] ExplosivesUnLocked = new bool[7];
        public bool[] LightsUnLocked = new bool[7] { false, false, false, false, true, false, false };
        public bool[] AmmoUnLocked = new bool[7] { true, true, true, true, true, true, true };
        public bool[] HouseUnLocked = new bool[7] { true, true, true, true, true, true, true };

        /// <summary>
        /// HouseHitpoints is clamped to this value, so set it before HouseHitpoints when restoring
        /// a game.
        /// </summary>
        private float mMaxHouseHitPoints = 1000.0f;                     // Hitpoints of the mansion, wile LevelDifficulty is applied
        private float mHouseHitpoints = 1000.0f;                        // Hitpoints of the mansion, wile LevelDifficulty is applied

        // Difficulty Factors ( easy, normal, hard, impossible )
        private float[] DifficultyHealthFactor = new float[4] { 0.75f, 1.0f, 1.5f, 2.0f };       // Health = Health +(Health/100)*DifficultyHealthFactor[(int)HardnessLevel]
        private float[] DifficultyDamageFactor = new float[4] { 0.75f, 1.0f, 1.5f, 2.0f };      // Damage = Damage +(Damage/100)*DifficultyHealthFactor[(int)HardnessLevel]
        /// <summary>
        /// The two time tables run in opposite directions: harder settings add time here and remove
        /// it from the day table. Normal adds nothing to either.
        /// </summary>
        private int[] DifficultyDamageTimeAdd =  new int[4] { -30, 0, 30, 60 };      // adding time in seconds is the unit
        private int[] DifficultyDamageDayTimeAdd = new int[4] { 30, 0, -30, -60 };   // adding time in seconds is the unit

        public Microsoft.Xna.Framework.Color FogColor
        {
            get { return mFogColor; }
            set { mFogColor = value; }
        }
        public Microsoft.Xna.Framework.Color FogColor2 { get; set; }

        public Microsoft.Xna.Framework.Color ClearColor
        {
            get { return mClearColor; }
            set { mClearColor = value; }
        }

        public float FogStart
        {
            get { return mFogStart; }
            set { mFogStart = value; }
        }

        public float FogEnd
        {
            get { return mFogEnd; }
            set { mFogEnd = value; }
        }

        int LevelCashBonus = 0; // Special cash level for this level
        public int LevelCashBoni
        {
            get { return LevelCashBonus; }
            set { LevelCashBonus = value; }
        }


        float mLevelPowerUpRate = 50.0f;       // Powerup 
        public float LevelPowerUpRate
        {
            get { return mLevelPowerUpRate; }
            set { mLevelPowerUpRate = value; }
        }

        public float LevelBasicZombieHealthFactor
        {
            get { return BasicZombieHealthScaleFactor; }
            set { BasicZombieHealthScaleFactor = value; }
        }
        
        public float LevelBasicCritterHealthFactor
        {
            get { return BasicCritterHealthScaleFactor; }
            set { BasicCritterHealthScaleFactor = value; }
        }

        public float LevelBasicEliteHealthFactor
        {
            get { return BasicEliteHealthScaleFactor; }
            set { BasicEliteHealthScaleFactor = value; }
        }
        
        public float LevelBasicEventHealthFactor
        {
            get { return BasicEventHealthScaleFactor; }
            set { BasicEventHealthScaleFactor = value; }
        }
        
        public float LevelSpecialZombieHealthFactor
        {
            get { return BasicSpecialHealthScaleFactor; }
            set { BasicSpecialHealthScaleFactor = value; }
        }

        




        public float LevelBasicZombieDamageFactor
        {
            get { return BasicZombieDamageScaleFactor; }
            set { BasicZombieDamageScaleFactor = value; }
        }

        public float LevelBasicCritterDamageFactor
        {
            get { return BasicCritterDamageScaleFactor; }
            set { BasicCritterDamageScaleFactor = value; }
        }

        public float LevelBasicEliteDamageFactor
        {
            get { return BasicEliteDamageScaleFactor; }
            set { BasicEliteDamageScaleFactor = value; }
        }

        public float LevelBasicEventDamageFactor
        {
            get { return BasicEventDamageScaleFactor; }
            set { BasicEventDamageScaleFactor = value; }
        }

        public float LevelBasicSpecialDamageFactor
        {
            get { return BasicSpecialDamageScaleFactor; }
            set { BasicSpecialDamageScaleFactor = value; }
        }



        public float LevelBasicZombieSpeedFactor
        {
            get { return BasicZombieSpeedScaleFactor; }
            set { BasicZombieSpeedScaleFactor = value; }
        }

        public float LevelBasicCritterSpeedFactor
        {
            get { return BasicCritterSpeedScaleFactor; }
            set { BasicCritterSpeedScaleFactor = value; }
        }

        public float LevelBasicEliteSpeedFactor
        {
            get { return BasicEliteSpeedScaleFactor; }
            set { BasicEliteSpeedScaleFactor = value; }
        }

        public float LevelBasicEventSpeedFactor
        {
            get { return BasicEventSpeedScaleFactor; }
            set { BasicEventSpeedScaleFactor = value; }
        }

        public float LevelBasicSpecialSpeedFactor
        {
            get { return BasicSpecialSpeedScaleFactor; }
            set { BasicSpecialSpeedScaleFactor = value; }
        }

        public LevelDifficulty LevelDifficulty
        {
            get { return mDifficulty; }
            set { mDifficulty = value; }
        }
        /// <summary>
        /// Return a health factor that we apply to the health sale factor
        /// to get a valiable difficulty level 
        /// </summary>
        public float LevelDifficultyHealthFactor
        {
            // The index comes straight from the enum value, so a difficulty outside the array
            // length throws.
            get { return DifficultyHealthFactor[(int)mDifficulty]; }
        }
        public float LevelDifficultyDamageFactor
        {
            get { return DifficultyDamageFactor[(int)mDifficulty]; }
        }
        public int LevelDifficultyTimeAdd
        {
            get { return DifficultyDamageTimeAdd[(int)mDifficulty]; }
        }
        public int LevelDifficultyDayTimeAdd
        {
            get { return DifficultyDamageDayTimeAdd[(int)mDifficulty]; }
        }

        public Guid ThisGamesGuid
        {
            get { return mThisGamesGuid; }
            set { mThisGamesGuid = value; }
        }

        public int Id
        {
            get { return mId; }
            set { mId = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public string ImgAssetName
        {
            get { return mImg64x64_AssetName; }
            set { mImg64x64_AssetName = value; }
        }

        public int GameMapId
        {
            get { return mGameMapId; }
            set { mGameMapId = value; }
        }

        public int Population
        {
            get { return mPopulation; }
            set { mPopulation = value; }
        }

        public int Polution
        {
            get { return mPolution; }
            set { mPolution = value; }
        }

        public float MaxHouseHitPoints
        {
            get { return mMaxHouseHitPoints; }
            set { mMaxHouseHitPoints = value; }
        }
        
        public float HouseHitpoints
        {
            get { return mHouseHitpoints; }
            set
            {  mHouseHitpoints = value;
            // Keeps hit points within 0 to MaxHouseHitPoints. Lowering MaxHouseHitPoints later
            // does not clamp the current value again.
            if (mHouseHitpoints < 0.0f) mHouseHitpoints = 0.0f;
            if (mHouseHitpoints > mMaxHouseHitPoints) mHouseHitpoints = mMaxHouseHitPoints;            }
        }
        /// <summary>
        /// Informations about the player
        /// </summary>
        public int CurrentDay { get; set; }
        public int BrainsNextPowerUp
        {
            // Rises linearly with the day. Day 1 gives 500 + 20 = 520, and day 10 gives 700.
            get { return StartBrainsNextPowerUp + (CurrentDay * BrainsNextPowerUpDayIncrease); }
        }

        /// <summary>
        /// Also used as the per-day score bonus in the score calculations.
        /// </summary>
        public const int MaxLandmines = 100;
        public const float StartHouseHitPoints = 1000.0f;
        public const int StartBrainsNextPowerUp = 500;
        public const int BrainsNextPowerUpDayIncrease = 20 ;

        /// Counter 
        /// complete game
        public DateTime StartTimestamp;                             // Timestamp at loading a level (like the player entering the level)
        public int mKilledEnemiesTotal = 0;                         // All zombies killed
        public int mCashCollectedTotal = 0;                         // How much cash did we collected 
        public int mBrainsCollectedTotal = 0;                        // How much brains did we collected

        /// <summary>
        /// Load and save this information per day and let the use start of the current day
        /// </summary>
        /// <returns></returns>
        public int mKilledEnemiesThisDay = 0;                     // KIlled zombies since the start of the current day
        public int mCashCollectedThisDay = 0;                       // Cash collected since the start of the current day
        public int mBrainsCollectedThisDay = 0;                     // Brains collected since the start of the current day
        public int KilledEnemiesTotal { get { return mKilledEnemiesTotal; } }
        public int CashCollectedTotal { get { return mCashCollectedTotal; } }
        public int BrainsCollectedTotal { get { return mBrainsCollectedTotal; } }

        public int KilledEnemies_ThisDay { get { return mKilledEnemiesThisDay; } set { mKilledEnemiesThisDay = value; } }
        public int BrainsCollected_ThisDay { get { return mBrainsCollectedThisDay; } set { mBrainsCollectedThisDay = value; } }
        public int CashCollected_ThisDay { get { return mCashCollectedThisDay; } set { mCashCollectedThisDay = value; } }


        /// <summary>
        /// All in one function to change multiple informations
        /// </summary>
        /// <returns></returns>
        public void AddKilledEnemies(int count, Player p)
        {
            // Level and player counters change together. With a null player only the level
            // counters change. There is no overflow or negative-count check.
            mKilledEnemiesTotal += count;
            mKilledEnemiesThisDay += count;
            if (p != null) { p.KilledEnemies_ThisDay += count; p.KilledEnemies_Total += count; }
        }
        public void AddCashCollectedTotal(int count, Player p) { mCashCollectedTotal += count; mCashCollectedThisDay += count;
        if (p != null) { p.Cash_ThisDay += count; p.Cash_Total += count; } }
        public void AddBrainsCollectedTotal(int count, Player p) { mBrainsCollectedTotal += count; mBrainsCollectedThisDay += count;
        if (p != null) { p.Brains_ThisDay += count; p.Brains_Total += count; } }

        /// <summary>
        /// Set the values directly in case of loading a game
        /// </summary>
        /// <returns></returns>
        public void SetKilledEnemiesTotal(int count) { mKilledEnemiesTotal = count; }
        public void SetBrainsCollectedTotal(int count) { mBrainsCollectedTotal = count; }
        public void SetCashCollectedTotal(int count) { mCashCollectedTotal = count; }


        /// <summary>
        /// Call this after the level runs out 
        /// How much score does the player gets for this level
        /// On top of those it adds the days played * MaxLandmines
        /// </summary>
        /// <param name="playercount"></param>
        /// <returns></returns>
        public float LevelDifficultyScoreFactor
        {
            // Easy gives 0.5, Normal 1.0 and Hard 1.5.
            get { return (0.5f * ((int)LevelDifficulty + 1)); }
        }
        public int CalculateTotalScore(int playercount)
        {
            // For example, 100 brains + 200 cash + 300 kills + day 3 * 100 = 900; on Normal the
            // score is 900, on Hard 1350. The cast to int truncates the result.
            return (int)((BrainsCollectedTotal + CashCollectedTotal + KilledEnemiesTotal + ((CurrentDay) * Level.MaxLandmines)) * LevelDifficultyScoreFactor);
        }
        public int CalculateTotalScoreLastDay(int playercount)
        {
            // Same as above but counts one day fewer, so on day 1 no day bonus is added.
            return (int)((BrainsCollectedTotal + CashCollectedTotal + KilledEnemiesTotal + ((CurrentDay - 1) * Level.MaxLandmines)) * LevelDifficultyScoreFactor);
        }
        public GameMap GameMap
        {
            get { return mGameMap; }
            set { mGameMap = value; }
        }

        #endregion
        /// <summary>
        /// Other methods
        /// </summary>
        public Level()
        {
            // A new level starts on day 1, stamped with local time.
            StartTimestamp = DateTime.Now;
            CurrentDay = 1;
        }

        /// <summary>
        /// Random.Next(0, 5) gives 0 to 4, so house slots are never picked here. The loop keeps
        /// drawing until it hits a still-locked category in the first locked slot.
        /// </summary>
        public void UnlockNextBuild()
        {
            // Returns early when everything is unlocked, so the retry loop is not entered with
            // nothing left.
            if (IsAllBuildUnlocked()) return;

            int firstLocked = GetFirstLockedLevel();

            bool tryagain = true;

            do
            {
                switch (GameUtilities.Rand.Next(0, 5))
                {
                    case 0: if (!PlantsUnLocked[firstLocked]) { PlantsUnLocked[firstLocked] = true; tryagain = false; } break;
                    case 1: if (!ExplosivesUnLocked[firstLocked]) { ExplosivesUnLocked[firstLocked] = true; tryagain = false; } break;
                    case 2: if (!LightsUnLocked[firstLocked]) { LightsUnLocked[firstLocked] = true; tryagain = false; } break;
                    case 3: if (!AmmoUnLocked[firstLocked]) { AmmoUnLocked[firstLocked] = true; tryagain = false; } break;
                    case 4: if (!BaitsUnLocked[firstLocked]) { BaitsUnLocked[firstLocked] = true; tryagain = false; } break;
                }
            } while (tryagain);
        }

        /// <summary>
        /// Returns the lowest slot where any of plants, explosives, lights, ammo or baits is
        /// locked, or 0 if none is. House slots are not checked here.
        /// </summary>
        private int GetFirstLockedLevel()
        {
            int firstLocked = 0;

            for (int i = 0; i < 7; i++)
            {
                if (!PlantsUnLocked[i])
                { firstLocked = i; break; }
                if (!ExplosivesUnLocked[i])
                { firstLocked = i; break; }
                if (!LightsUnLocked[i])
                { firstLocked = i; break; }
                if (!AmmoUnLocked[i])
                { firstLocked = i; break; }
                if (!BaitsUnLocked[i])
                { firstLocked = i; break; }
            }

            return firstLocked;
        }

        /// <summary>
        /// Unlike GetFirstLockedLevel, this also requires every house slot to be unlocked.
        /// </summary>
        public bool IsAllBuildUnlocked()
        {
            for (int i = 0; i < 7; i++)
            {
                if (!PlantsUnLocked[i]) return false;
                if (!ExplosivesUnLocked[i]) return false;
                if (!LightsUnLocked[i]) return false;
                if (!AmmoUnLocked[i]) return false;
                if (!BaitsUnLocked[i]) return false;
                if (!HouseUnLocked[i]) return false;
            }

            // All is unlcoked
            return true;
        }

        /// <summary>
        /// Check if the point is on a tile
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool IsMapTilePointValid(Microsoft.Xna.Framework.Point p)
        {
            return IsMapTilePointValid(p.X, p.Y);
        }

        public bool IsMapTilePointValid(int x, int y)
        {
            // Needs GameMap to be set. Valid tiles run from 0 up to, but not including, the width
            // and height.
            if (x < 0 || y < 0 || x >= mGameMap.WidthInTiles || y >= mGameMap.HeightInTiles) 
                return false;

            return true;
        }
    }
}
