/*
 * Holds the game's shared textures, sounds, models, stat tables and typed data lists in static
 * fields. A staged loader fills these fields, and lookup helpers read them for the rest of the
 * game. InitializeBasics must run first: it waits for MainGame.Device, stores the ContentManager,
 * and makes the pink one-pixel texture and the click sound that LoadTexture and LoadSoundEffect
 * hand back when a load keeps failing. LoadNextStage then runs LoadStage with LoadStageIndex and
 * advances the index, so repeated calls walk through stages 0 to 51, each loading one small batch
 * and sometimes raising the progress value guarded by progressLock. The later stages deserialize
 * lists of items, spawn events, guns, objects, enemies, characters and map tiles, index them by Id
 * and attach their textures, which the retrieval methods then pick from; the alias on this line
 * lets other code name the class ItemCatalog.
 */
global using ItemCatalog = GameAssets;
using System;
using System.Collections.Generic;
using System.Linq;
using RendaTro;
using RendaTro.GameModel;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Threading;
using Microsoft.Xna.Framework;
using System.IO;
using System.IO.Compression;



/// <summary>
/// Every member is static, so the process has one shared set of these assets, and no member of this
/// class unloads them.
/// </summary>
public static class GameAssets {
	/// <summary>
	/// Set to false by InitializeBasics and set to true only by stage 51, after the progress value
	/// has been raised to 1.
	/// </summary>
	public static bool LoadComplete = false;
    /// <summary>
    /// LoadTexture and LoadSoundEffect load through this field, while the direct Load calls in
    /// LoadStage use that method's c_m argument instead.
    /// </summary>
    public static ContentManager Content;
    /// <summary>
    /// A 1x1 texture created in InitializeBasics. LoadTexture returns it after three failed
    /// attempts, so a sprite that will not load is drawn pink instead of throwing.
    /// </summary>
    public static Texture2D PinkPixel; // pink square
    public static Texture2D SplashBackground;
    /// <summary>
    /// Stage 12 fills only slots 0, 1, 3, 4, 5, 6 and 24. Every other slot stays null.
    /// </summary>
    public static Texture2D[] MenuIcons=new Texture2D[30];
    /// <summary>
    /// The one separator used to split the comma lists of sprite names in stages 40 to 43.
    /// </summary>
    public static char[] CommaSeparators=new char[]{','};
    /// <summary>
    /// Loaded from "Sounds/BaseClick" in InitializeBasics. LoadSoundEffect returns it when a sound
    /// fails to load three times in a row.
    /// </summary>
    public static SoundEffect FallbackSound;
    /// <summary>
    /// Filled in stage 31 and chosen by GetHealthIcon, which uses slot 3 for the lowest values and
    /// slot 0 for the highest values that still get an icon.
    /// </summary>
    public static Texture2D[] HealthIcons = new Texture2D[4];
    public static Texture2D MenuBackdrop;
    public static Effect BlurEffect;
    public static Effect TintEffect;
    /// <summary>
    /// LoadTexture and LoadSoundEffect write the bare file name of each path here before loading
    /// it; for example, "Sprites/Particles/grass0" is stored as "grass0". The field is volatile, so
    /// a reader on another thread sees the latest write without taking a lock.
    /// </summary>
    public static volatile string LastLoadedFileName=string.Empty;
	public static Texture2D HudFrame;
    /// <summary>
    /// Twelve frames loaded in stage 13. GetHealthBarFrame chooses among them in steps of ten.
    /// </summary>
    public static Texture2D[] HealthBarFrames=new Texture2D[12];
    /// <summary>
    /// This array and the nine Object arrays after it are parallel tables read by the same object
    /// slot. Stage 19 copies 41 values into each one, so slots 41 to 44 keep their default of zero.
    /// </summary>
    public static int[] ObjectHitPoints = new int[45];
    public static int[] ObjectDamageValues = new int[45];
    public static float[] ObjectRanges = new float[45];
    public static float[] ObjectScales = new float[45];
    public static float[] ObjectHitChances = new float[45];
    public static float[] ObjectVisibility = new float[45];
    public static float[] ObjectArmor = new float[45];
    public static float[] ObjectCooldowns = new float[45];
    public static float[] ObjectFrameCounts = new float[45];
    public static float[] ObjectSpawnRates = new float[45];
    public static Texture2D SpareTexture;
    public static Texture2D[] TitleFrames;
    public static Texture2D HudPanel;
    /// <summary>
    /// Stage 20 fills slots 0 to 40 in the order of its name list. GetBulletTexture indexes this
    /// array by BulletType value, and slots 41 to 44 stay null.
    /// </summary>
    public static Texture2D[] BulletTextures=new Texture2D[45];
    public static Texture2D PanelLarge;
    public static Texture2D PanelSmall;
    public static Texture2D PanelFrame;
    /// <summary>
    /// Stage 19 gives each of slots 0 to 40 a sphere centred at the origin with its own radius.
    /// Slots 41 to 44 keep the default sphere.
    /// </summary>
    public static BoundingSphere[] ObjectBoundingSpheres = new BoundingSphere[45];
    public static Texture2D[] BonusIcons=new Texture2D[3];
    /// <summary>
    /// No stage in this class writes these ten slots; GetRandomExplosionSprite reads from them.
    /// </summary>
    public static Texture2D[] ExplosionSprites=new Texture2D[10];
    public static Texture2D[] EffectSprites=new Texture2D[20];
    public static Texture2D[] SmokeSprites=new Texture2D[4];
    public static Texture2D ToolbarTop;
    public static Texture2D ToolbarBottom;
    public static Texture2D[] PlayerRunSprites = new Texture2D[4];
    public static Texture2D[] PlayerIdleSprites=new Texture2D[4];
    public static Texture2D PickupCoin;
    public static Texture2D PickupKey;
    public static Texture2D PickupAmmo;
    public static Texture2D PickupHealth;
    public static Texture2D HudBar;
    public static Texture2D HudIcon;
    public static Texture2D HudMeter;
    public static Texture2D HudBadge;
    public static Texture2D PickupShield;
    public static Texture2D PickupBomb;
    public static Texture2D[] ThrowerSprites = new Texture2D[4];
    public static Texture2D[] CrawlerSprites = new Texture2D[4];
    public static Texture2D[] PortraitFrames=new Texture2D[2];
    public static Texture2D[] IconFrames=new Texture2D[2];
    public static Texture2D[] BadgeFrames=new Texture2D[2];
    public static Texture2D[] RibbonFrames=new Texture2D[2];
    public static Texture2D[] BannerFrames=new Texture2D[2];
    public static Texture2D[] ShieldFrames=new Texture2D[2];
    public static Texture2D[] KeyFrames=new Texture2D[2];
    public static Texture2D[] LockFrames=new Texture2D[2];
    public static Texture2D[] CoinFrames=new Texture2D[2];
    public static Texture2D ButtonIdle;
    public static Texture2D ButtonHover;
    public static Texture2D HeroUpFrame;
    public static Texture2D HeroSideFrame;
    public static Texture2D HeroDownFrame;
    public static Texture2D HeroDiagonalFrame;
    public static Texture2D ZombieUpFrame;
    public static Texture2D ZombieSideFrame;
    public static Texture2D ZombieDownFrame;
    public static Texture2D ZombieDiagonalFrame;
    public static Texture2D ScoutUpFrame;
    public static Texture2D ScoutSideFrame;
    public static Texture2D ScoutDownFrame;
    public static Texture2D ScoutDiagonalFrame;
    public static Texture2D CivilianUpFrame;
    public static Texture2D CivilianSideFrame;
    public static Texture2D CivilianDownFrame;
    public static Texture2D CivilianDiagonalFrame;
    public static Texture2D SoldierUpFrame;
    public static Texture2D SoldierSideFrame;
    public static Texture2D SoldierDownFrame;
    public static Texture2D SoldierDiagonalFrame;
    public static Texture2D GuardUpFrame;
    public static Texture2D GuardSideFrame;
    public static Texture2D GuardDownFrame;
    public static Texture2D GuardDiagonalFrame;
    public static Texture2D BossUpFrame;
    public static Texture2D BossSideFrame;
    public static Texture2D BossDownFrame;
    public static Texture2D BossDiagonalFrame;

    /// <summary>
    /// Neither this array nor RewardLimits is written by any stage here, so both keep their zero
    /// defaults unless other code sets them.
    /// </summary>
    public static int[] RewardAmounts=new int[18];
    public static int[] RewardLimits=new int[18];
    public static Texture2D[] ProgressIcons=new Texture2D[9];
    /// <summary>
    /// Indexed by SfxType value, so every value that gets loaded must be below 150. A slot whose
    /// sound is never loaded stays null, and CreateSoundInstance turns that into a null instance.
    /// </summary>
    private static SoundEffect[] SoundEffects = new SoundEffect[150];
    public static Effect SpriteEffect;
    /// <summary>
    /// Stage 21 creates this array and RunFrames with eight slots each, so both stay null until
    /// that stage has run.
    /// </summary>
    public static Texture2D[] WalkFrames;
    public static Texture2D[] RunFrames;
    public static Texture2D PauseOverlay;
    public static Texture2D GameOverOverlay;

    /// <summary>
    /// Stages 47 and 48 fill only slots 5 to 10, 15 to 18, 20 to 22 and 24. The rest stay null.
    /// </summary>
    public static Texture2D[] TileOverlays=new Texture2D[30];

    /// <summary>
    /// Replaced by the deserialized list in stage 37. PickSpawnEventForDay,
    /// PickBossSpawnEventForDay and FindSpawnEventById all scan this list and do not use
    /// SpawnEventsById.
    /// </summary>
    public static List<SpawnEvent> SpawnEvents=new List<SpawnEvent>();
    public static List<Texture2D> LogoFrames=new List<Texture2D>();
    public static List<MapTileType> MapTileTypes=new List<MapTileType>();
	public static List<CharacterType> CharacterTypes=new List<CharacterType>();
    public static List<EnemyType> EnemyTypes=new List<EnemyType>();
    public static List<InGameItemType> ItemTypes=new List<InGameItemType>();
    /// <summary>
    /// Stays null until stage 39 assigns the deserialized list; BuildStuffTypes likewise waits for
    /// stage 38.
    /// </summary>
    public static List<GunType> GunTypes;
    public static List<BuildStuffType> BuildStuffTypes;
    /// <summary>
    /// Stage 41 appends Boss-category enemies to this list without clearing it first, while it
    /// replaces the melee and ranged lists with new ones.
    /// </summary>
    public static List<EnemyType> SpecialEnemyTypes=new List<EnemyType>();
    public static List<EnemyType> MeleeEnemyTypes=new List<EnemyType>();
    public static List<EnemyType> RangedEnemyTypes=new List<EnemyType>();
    /// <summary>
    /// Each ById dictionary is built in the stage that loads its list, using Dictionary.Add. Two
    /// entries with the same Id in one data file therefore throw ArgumentException and end that
    /// stage early.
    /// </summary>
    public static Dictionary<int,SpawnEvent> SpawnEventsById;
    public static Dictionary<int,GunType> GunTypesById;
    public static Dictionary<int,InGameItemType> ItemTypesById;
    public static Dictionary<int,EnemyType> EnemyTypesById;
    public static Dictionary<int,CharacterType> CharacterTypesById;
    public static Dictionary<int,MapTileType> MapTileTypesById;
    public static Dictionary<int,GameMap> GameMapsById;
    public static Dictionary<int,BuildStuffType> BuildStuffTypesById;
    public static Dictionary<int,InGameObjectType> ObjectTypesById;
    public static List<InGameObjectType> ObjectTypes=new List<InGameObjectType>();
    public static Texture2D[] ChargeIcons=new Texture2D[6];
    /// <summary>
    /// These three tile grids are not assigned anywhere in this class.
    /// </summary>
    public static Texture2D[,] GridTilesA;
    public static Texture2D[,] GridTilesB;
    public static Texture2D[,] GridTilesC;
    /// <summary>
    /// Stages 45, 46 and 48 to 50 fill this cache with Add, which throws on a repeated key. Each
    /// key must therefore be unique across those stages, and each of those stages can run only
    /// once.
    /// </summary>
    public static Dictionary<string,Texture2D> TextureCache=new Dictionary<string,Texture2D>(1000);

    
    public static Model TerrainModel;
    public static Model SkyModel;
    public static Model PropModel;
    public static Model[] SignModels;
    public static Texture2D[] CloudSprites;
    public static Texture2D[] ShadowSprites;
    public static Texture2D[] WaterSprites;
    public static Texture2D[] FoliageSprites;
    public static Texture2D[] CursorSprites=new Texture2D[3];
    public static Texture2D[] ItemIcons;
    public static Texture2D[] FontGlyphs=new Texture2D[4];
    public static Texture2D[] ShopBanners=new Texture2D[4];
    public static Texture2D[] CreditsBanners=new Texture2D[4];
    public static Song MenuMusic;
    public static Song BattleMusic;
    /// <summary>
    /// Stage 6 sets this to true right after the sound effects load, long before LoadComplete
    /// becomes true at stage 51.
    /// </summary>
    public static bool AssetsReady = false;


    /// <summary>
    /// Guards loadProgress, which the loader writes through SetLoadProgress and which
    /// GetLoadProgress reads, possibly from another thread.
    /// </summary>
    static object progressLock=new object();
    static float loadProgress = 0f; // used ONLY by increment&retrieve
    /// <summary>
    /// LoadSoundEffects sets this to the index of each sound name divided by 150; the name at index
    /// 30, for example, gives 0.2.
    /// </summary>
    static float soundLoadProgress = 0f;
    /// <summary>
    /// Used by GetBulletTexture and by the tile pickers that draw ids from fixed ranges. The enemy,
    /// spawn and icon pickers use GameUtilities.Rand instead.
    /// </summary>
    static Random random=new Random(); // randomly select tile types

    /// <summary>
    /// The stage that LoadNextStage will run next. It starts at 0 and is past 51 once loading has
    /// finished.
    /// </summary>
    public static int LoadStageIndex=0;
    /// <summary>
    /// Casts the enum value to a slot index. The result is null if that sound was never loaded, and
    /// a value of 150 or more throws IndexOutOfRangeException.
    /// </summary>
    public static SoundEffect GetSoundEffect(SfxType e){ return SoundEffects[(int)e]; }
    /// <summary>
    /// Takes the same lock as SetLoadProgress, so reads and writes of the progress value never
    /// overlap.
    /// </summary>
    public static float GetLoadProgress(){lock(progressLock){ return loadProgress;}}
    public static void SetLoadProgress(float f)
    { lock (progressLock) { loadProgress = f; } }

    /// <summary>
    /// BulletType.Random picks slot 6, 7 or 8, because the upper bound of Random.Next is exclusive.
    /// Any other value is cast straight to a slot, so it must be below 45, and slots 41 to 44
    /// return null because stage 20 never loads them.
    /// </summary>
    public static Texture2D GetBulletTexture(BulletType ats)
    { 
        if(ats==BulletType.Random) {
            int val=random.Next(6, 9);
            return BulletTextures[val];
        }

        return BulletTextures[(int)ats];
    }

	/// <summary>
	/// Loads each SfxType value once, by its first declared name, from "Sounds/&lt;name&gt;", but
	/// only when SoundPlayer.AudioAvailable is set. Otherwise every slot stays null, and
	/// CreateSoundInstance returns null for it.
	/// </summary>
	public static void LoadSoundEffects(ContentManager c_m){
		if(SoundPlayer.AudioAvailable){
			// Each value once, by its first declared name: ToString may give an alias's name instead.
			string[] sfx=SoundPlayer.SfxNames.Values.ToArray();
			// Progress is the index divided by 150 rather than by the number of names, so with
			// fewer names it finishes below 1.
			for(int i=0;i<sfx.Length;i++)
			{
				string s=sfx[i];
				// "None" and "Undefined" are skipped, so the slots for those values stay null.
				if(!s.Equals("None") && !s.Equals("Undefined"))
				{
					// The parse ignores case. Because the name comes from SfxNames, it maps back
					// to a value of the enum.
					SfxType sfx_type= (SfxType)Enum.Parse(typeof(SfxType), s, true);
					// Goes through LoadSoundEffect, so a file that keeps failing leaves
					// FallbackSound in the slot instead of throwing.
					SoundEffects[(int)sfx_type]=LoadSoundEffect("Sounds/"+s);
					soundLoadProgress= i / 150f;
				}
			}
		}
	}
    /// <summary>
    /// Must run before any stage, because LoadTexture and LoadSoundEffect depend on the Content,
    /// PinkPixel and FallbackSound values set here.
    /// </summary>
    public static void InitializeBasics(ContentManager c_m)
    {
        float waited = 0f;
        // wait up to 5000ms for the graphics device to be created
        do
        {
            // The device check sits at the end of the loop, so the method always sleeps at least
            // once, even when the device already exists.
            System.Threading.Thread.Sleep(100);
            waited += 100f;
            // Trace: after the 51st sleep, waited is 5100, which is greater than 5000, so the
            // method returns about 5.1 s in. In that case Content, PinkPixel and FallbackSound
            // keep their earlier values, even if the device appeared during that last sleep.
            if (waited > 5000f)
                return;
        } while (MainGame.Device == null);
        Content = c_m;
        // Creating a texture needs MainGame.Device, which is why the wait above comes first.
        PinkPixel = new Texture2D(MainGame.Device, 1, 1);
        PinkPixel.SetData<Color>(new Color[] { Color.Pink });
        // Loaded straight through the manager rather than through LoadSoundEffect, so a missing
        // file throws here.
        FallbackSound = c_m.Load<SoundEffect>("Sounds/BaseClick");
		// Clears the flag. Only stage 51 sets it again.
		LoadComplete=false;
    }

    /// <summary>
    /// Loads one batch per stage number. A number with no matching case loads nothing, and stage 51
    /// is handled after the switch. Effects, models, data lists and item drop sounds use c_m.Load
    /// directly, so their failures throw out of this method, while textures go through LoadTexture
    /// and fall back to PinkPixel.
    /// </summary>
    public static void LoadStage(ContentManager c_m,int stage)
    {
        switch (stage)
        {
            case 0:
                SpriteEffect=c_m.Load<Effect>("Shaders/Enemy");
                for (int i = 0; i < 4; i++)
                {
                    // Both four-slot arrays are filled here from paths ending in the digits 0 to
                    // 3, matching the slot numbers.
                    PlayerRunSprites[i]=LoadTexture("Sprites/TileTrunk" + i);
                    PlayerIdleSprites[i]=LoadTexture("Sprites/Particles/grass" + i);
                }
                break;
            case 1:
                // A new array is created each time this stage runs, replacing any earlier one.
                TitleFrames=new Texture2D[4];
                // Each path is the string that LocalizedText.byx returns for the given number. The
                // same call supplies many paths and cache keys further down.
                TitleFrames[0]=LoadTexture(LocalizedText.byx(184322932));
                TitleFrames[1]=LoadTexture(LocalizedText.byx(184331495));
                TitleFrames[2]=LoadTexture(LocalizedText.byx(184331467));
                TitleFrames[3]=LoadTexture(LocalizedText.byx(184331487));
                SetLoadProgress(0.05f);
                break;
            case 2:
                for (int i = 0; i < 4; i++)
                {
                    ThrowerSprites[i]=LoadTexture("Sprites/TileCanopy" + i);
                }
                break;
			case 3:
                for (int i = 0; i < 4; i++)
                {
                    CrawlerSprites[i] = LoadTexture("Sprites/TileGridBottle" + i);
                }
                break;
            case 4:
                // Runs for i = 0 and i = 1, filling both slots of each two-slot frame array.
                for (int i = 0; i < 2; i++)
                {
                    PortraitFrames[i] = LoadTexture(LocalizedText.byx(184322816) + i);
                    IconFrames[i] = LoadTexture(LocalizedText.byx(184323043) + i);
                    BadgeFrames[i] = LoadTexture(LocalizedText.byx(184323009));
                    RibbonFrames[i] = LoadTexture(LocalizedText.byx(184322991) + i);
                    BannerFrames[i] = LoadTexture(LocalizedText.byx(184322946) + i);
                    ShieldFrames[i] = LoadTexture(LocalizedText.byx(184322656));
                    KeyFrames[i] = LoadTexture(LocalizedText.byx(184322638) + i);
                    LockFrames[i] = LoadTexture(LocalizedText.byx(184322592) + i);
                    CoinFrames[i] = LoadTexture(LocalizedText.byx(184322573) + i);
                }
                break;
            case 5:
                SetLoadProgress(0.1f);
                // Six icons, with path suffixes 0 to 5 matching the slots.
                for (int i = 0; i < 6; i++)
                {
                    ChargeIcons[i]=LoadTexture("Sprites/Name/nameLetter" + i);
                }
                break;
            case 6:
                // Sounds load before AssetsReady is set, so a true AssetsReady means the sound
                // slots have been filled, or left null when there is no audio.
                LoadSoundEffects(c_m);
                AssetsReady = true;
                break;
            case 7:
                SetLoadProgress(0.14f);
                ToolbarTop = LoadTexture(LocalizedText.byx(184322815));
                ToolbarBottom = LoadTexture(LocalizedText.byx(184322776));
                HudPanel=LoadTexture("Sprites/grid0");
                // Stage 7 fills EffectSprites slots 0 to 5, and stage 8 fills slots 10 to 13. No
                // stage here sets slots 6 to 9 or 14 to 19.
                EffectSprites[0] = LoadTexture("Sprites/button0");
                EffectSprites[1] = LoadTexture("Sprites/button1");
                EffectSprites[2] = LoadTexture("Sprites/button2");
                EffectSprites[3] = LoadTexture("Sprites/button3");
                EffectSprites[4] = LoadTexture("Sprites/button4");
                EffectSprites[5] = LoadTexture("Sprites/button5");
                break;
            case 8:
                EffectSprites[10] = LoadTexture(LocalizedText.byx(184323569));
                EffectSprites[11] = LoadTexture(LocalizedText.byx(184323548));
                EffectSprites[12] = LoadTexture(LocalizedText.byx(184323495));
                EffectSprites[13] = LoadTexture(LocalizedText.byx(184323458));
                // Slots 0 to 2 are filled here, which are the slots GetRandomBonusIcon draws from.
                BonusIcons[0] = LoadTexture(LocalizedText.byx(184323181));
                BonusIcons[1] = LoadTexture(LocalizedText.byx(184323187));
                BonusIcons[2] = LoadTexture(LocalizedText.byx(184323161));
                break;
            case 9:
                HudFrame=LoadTexture(LocalizedText.byx(184323119));
                HudBar = LoadTexture("Sprites/ZombieForsaken/face0");
                HudIcon = LoadTexture("Sprites/ZombieForsaken/face1");
                HudMeter = LoadTexture("Sprites/ZombieForsaken/face2");
                HudBadge = LoadTexture("Sprites/ZombieForsaken/face3");
                break;
            case 10:
                for (int i = 0; i < 4; i++)
                {
                    // Path suffixes use i + 1, so the files numbered 1 to 4 go into slots 0 to 3.
                    SmokeSprites[i] = LoadTexture("Sprites/rubble" + (i + 1));
                }
                break;
            case 11:
                // The array is created in this stage, so GetRandomItemIcon fails with a null array
                // if it is called before stage 11 has run.
                ItemIcons = new Texture2D[3];
                ItemIcons[0] = LoadTexture(LocalizedText.byx(184323238));
                ItemIcons[1] = LoadTexture(LocalizedText.byx(184323204));
                ItemIcons[2] = LoadTexture(LocalizedText.byx(184323938));
                break;
            case 12:
                MenuIcons[3] = LoadTexture("Sprites/TileChairDown");
                MenuIcons[4] = LoadTexture("Sprites/TileChairRight");
                MenuIcons[6] = LoadTexture("Sprites/TileChairLeft");
                MenuIcons[0] = LoadTexture("Sprites/TileChairUp");
                MenuIcons[1] = LoadTexture("Sprites/TileChairUpRight");
                MenuIcons[5] = LoadTexture("Sprites/TileChairUpLeft");
                MenuIcons[24] = LoadTexture("Sprites/WallBack");
                break;
            case 13:
                // The order of these twelve numbers sets the order of HealthBarFrames.
                // GetHealthBarFrame reads slot 0 for zero or less and slot 11 for 100 and above.
                int[] healthBarNames = new int[] {
                    184324088, 184324034, 184324011, 184324021, 184323999, 184323705,
                    184323651, 184323629, 184323639, 184323601, 184323835, 184323781
                };
                for (int i = 0; i < healthBarNames.Length; i++)
                {
                    HealthBarFrames[i] = LoadTexture(LocalizedText.byx(healthBarNames[i]));
                }
                break;
            case 14:
                FontGlyphs[0] = LoadTexture(LocalizedText.byx(184323744));
                FontGlyphs[1] = LoadTexture(LocalizedText.byx(184323760));
                FontGlyphs[2] = LoadTexture(LocalizedText.byx(184323712));
                FontGlyphs[3] = LoadTexture(LocalizedText.byx(184323728));
                break;
            case 15:
                ShopBanners[0] = LoadTexture(LocalizedText.byx(184320352));
                ShopBanners[1] = LoadTexture(LocalizedText.byx(184320370));
                ShopBanners[2] = LoadTexture(LocalizedText.byx(184320324));
                ShopBanners[3] = LoadTexture(LocalizedText.byx(184320342));
                break;
            case 16:
                CreditsBanners[0] = LoadTexture(LocalizedText.byx(184320312));
                CreditsBanners[1] = LoadTexture(LocalizedText.byx(184320266));
                CreditsBanners[2] = LoadTexture(LocalizedText.byx(184320284));
                CreditsBanners[3] = LoadTexture(LocalizedText.byx(184320494));
                break;
            case 17:
                // Stage 17 loads the hero, zombie and scout frames, and stage 18 loads the
                // civilian, soldier, guard and boss frames. The matching Get...Frame methods
                // return these by direction.
                HeroUpFrame = LoadTexture(LocalizedText.byx(184320496));
                HeroSideFrame = LoadTexture(LocalizedText.byx(184320467));
                HeroDownFrame = LoadTexture(LocalizedText.byx(184320436));
                HeroDiagonalFrame = LoadTexture(LocalizedText.byx(184320403));
                ZombieUpFrame = LoadTexture(LocalizedText.byx(184320113));
                ZombieSideFrame = LoadTexture(LocalizedText.byx(184320087));
                ZombieDownFrame = LoadTexture(LocalizedText.byx(184320011));
                ZombieDiagonalFrame = LoadTexture(LocalizedText.byx(184320237));
                ScoutUpFrame = LoadTexture(LocalizedText.byx(184320206));
                ScoutSideFrame = LoadTexture(LocalizedText.byx(184320175));
                ScoutDownFrame = LoadTexture(LocalizedText.byx(184320142));
                ScoutDiagonalFrame = LoadTexture(LocalizedText.byx(184320875));
                break;
            case 18:
                CivilianUpFrame = LoadTexture(LocalizedText.byx(184320887));
                CivilianSideFrame = LoadTexture(LocalizedText.byx(184320808));
                CivilianDownFrame = LoadTexture(LocalizedText.byx(184320823));
                CivilianDiagonalFrame = LoadTexture(LocalizedText.byx(184320788));
                SoldierUpFrame = LoadTexture(LocalizedText.byx(184321008));
                SoldierSideFrame = LoadTexture(LocalizedText.byx(184320980));
                SoldierDownFrame = LoadTexture(LocalizedText.byx(184320950));
                SoldierDiagonalFrame = LoadTexture(LocalizedText.byx(184320918));
                GuardUpFrame = LoadTexture(LocalizedText.byx(184320629));
                GuardSideFrame = LoadTexture(LocalizedText.byx(184320598));
                GuardDownFrame = LoadTexture(LocalizedText.byx(184320565));
                GuardDiagonalFrame = LoadTexture(LocalizedText.byx(184320530));
                BossUpFrame = LoadTexture(LocalizedText.byx(184320766));
                BossSideFrame = LoadTexture(LocalizedText.byx(184320720));
                BossDownFrame = LoadTexture(LocalizedText.byx(184320688));
                BossDiagonalFrame = LoadTexture(LocalizedText.byx(184320670));
                break;
            case 19:
                // Array.Copy with a count of 41 copies the first 41 values into slots 0 to 40.
                // Each source table holds exactly 41 values: a longer table would need the count
                // raised, and a shorter one would throw ArgumentException.
                Array.Copy(new int[] {
                    35, 85, 75, 125, 15, 555, 95, 95, 95, 90,
                    155, 85, 90, 20, 20, 20, 0, 151, 155, 160,
                    65, 700, 250, 250, 250, 400, 258, 8, 333, 333,
                    333, 350, 75, 365, 45, 45, 45, 35, 35, 35,
                    210 }, ObjectHitPoints, 41);
                Array.Copy(new int[] {
                    8, 12, 30, 15, 10, 100, 3, 3, 3, 33,
                    5, 5, 15, 3, 3, 3, 0, 25, 25, 25,
                    10, 100, 100, 110, 115, 100, 13, 3, 22, 22,
                    22, 11, 15, 5, 11, 11, 11, 3, 3, 3,
                    20 }, ObjectDamageValues, 41);
                Array.Copy(new float[] {
                    65f, 70f, 55f, 75f, 15f, 60f, 55f, 55f, 55f, 15f,
                    55f, 60f, 55f, 25f, 25f, 25f, 45f, 20f, 22f, 24f,
                    5f, 50f, 16f, 17f, 18f, 70f, 50f, 40f, 42f, 42f,
                    42f, 65f, 75f, 45f, 40f, 40f, 40f, 50f, 50f, 50f,
                    80f }, ObjectRanges, 41);
                Array.Copy(new float[] {
                    1f, 1f, 2f, 1f, 0.6f, 1f, 2f, 2f, 2f, 0.6f,
                    2f, 1.3f, 12f, 20f, 20f, 20f, 5f, 2f, 2f, 2f,
                    1f, 1.3f, 4f, 4f, 4f, 4f, 2f, 2f, 2f, 2f,
                    2f, 1.3f, 1.8f, 2f, 3f, 3f, 3f, 12f, 12f, 12f,
                    1.5f }, ObjectScales, 41);
                Array.Copy(new float[] {
                    0.9f, 0.6f, 0.3f, 0.4f, 0.3f, 0.1f, 0.2f, 0.2f, 0.2f, 0.2f,
                    0.2f, 0.1f, 0.5f, 0.8f, 0.8f, 0.8f, 0.92f, 0.5f, 0.5f, 0.5f,
                    0.3f, 0.2f, 0.4f, 0.4f, 0.4f, 0.9f, 0.6f, 0.2f, 0.75f, 0.75f,
                    0.75f, 0.1f, 0.5f, 0.5f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f,
                    0.5f }, ObjectHitChances, 41);
                Array.Copy(new float[] {
                    0.4f, 0.7f, 1f, 0.7f, 1f, 1f, 0f, 0f, 0f, 1f,
                    0f, 1f, 0.1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f,
                    0f, 1f, 1f, 1f, 1f, 1f, 0.5f, 1f, 1f, 1f,
                    1f, 1f, 0.1f, 1f, 1f, 1f, 1f, 0.2f, 0.2f, 0.2f,
                    0.5f }, ObjectVisibility, 41);
                Array.Copy(new float[] {
                    0f, 0f, 0f, 0f, 0f, 3f, 0f, 0f, 0f, 0f,
                    0f, 35f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f,
                    0f, 35f, 0f, 0f, 0f, 0f, 3f, 10f, 0f, 0f,
                    0f, 30f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f,
                    0f }, ObjectArmor, 41);
                Array.Copy(new float[] {
                    0.4f, 0.5f, 0.5f, 0.6f, 0.6f, -1f, -1f, -1f, -1f, 0.6f,
                    -1f, -1f, -1f, -1f, -1f, -1f, -1f, 0.45f, 0.45f, 0.45f,
                    -1f, -1f, -1f, -1f, -1f, 0.3f, 0.5f, 0.1f, 0.75f, 0.75f,
                    0.75f, -1f, 0.3f, 0.45f, 0.3f, 0.3f, 0.3f, -1f, -1f, -1f,
                    0.5f }, ObjectCooldowns, 41);
                Array.Copy(new float[] {
                    6f, 6f, 6f, 6f, 6f, 9f, 9f, 9f, 9f, 6f,
                    0f, 6f, 0f, 0f, 0f, 0f, 0f, 3f, 3f, 3f,
                    0f, 3f, 3f, 3f, 3f, 6f, 3f, 3f, 3f, 3f,
                    3f, 3f, 6f, 3f, 4f, 4f, 4f, 1f, 1f, 1f,
                    5f }, ObjectFrameCounts, 41);
                Array.Copy(new float[] {
                    0.03f, 0.03f, 0.03f, 0.03f, 0.01f, 0.03f, 0.03f, 0.03f, 0.03f, 0.01f,
                    0.03f, 0.03f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.03f, 0.03f, 0.03f,
                    0.1f, 0.03f, 0.1f, 0.1f, 0.1f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f,
                    0.03f, 0.03f, 0.03f, 0.03f, 0.3f, 0.3f, 0.3f, 0.1f, 0.1f, 0.1f,
                    0.03f }, ObjectSpawnRates, 41);
                // One radius per object slot, 41 in all. The loop below runs for the length of
                // this list.
                float[] sphereRadii = new float[] {
                    1f, 1f, 1f, 1f, 2f, 1.5f, 2f, 2f, 2f, 2f,
                    2f, 1.5f, 2f, 2f, 2f, 2f, 2f, 1.5f, 1.5f, 1.5f,
                    1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 2f, 2f,
                    2f, 1.5f, 1.5f, 1.5f, 2f, 2f, 2f, 2f, 2f, 2f,
                    2f };
                for (int i = 0; i < sphereRadii.Length; i++)
                {
                    ObjectBoundingSpheres[i] = new BoundingSphere(Vector3.Zero, sphereRadii[i]);
                }
                break;
            case 20:
                // The position in this list is the BulletTextures slot, so reordering it changes
                // which texture each BulletType value gets.
                int[] bulletNames = new int[] {
                    184321403, 184321351, 184321314, 184321351, 184321292, 184321302, 184321523,
                    184321502, 184321465, 184321412, 184321122, 184321102, 184321109, 184321078,
                    184321040, 184321275, 184321222, 184321186, 184321153, 184321888, 184321871,
                    184321833, 184321802, 184322030, 184321986, 184321958, 184321921, 184321632,
                    184321614, 184321578, 184321590, 184321554, 184321781, 184321745, 184321716,
                    184321687, 184351050, 184351021, 184351030, 184350994, 184351230
                };
                for (int i = 0; i < bulletNames.Length; i++)
                {
                    BulletTextures[i] = LoadTexture(LocalizedText.byx(bulletNames[i]));
                }
                break;
            case 21:
                // Both arrays are created here with eight slots. Their paths carry suffixes 1 to
                // 8, while the slots run from 0 to 7.
                WalkFrames = new Texture2D[8];
                RunFrames = new Texture2D[8];
                for (int i = 0; i < 8; i++)
                {
                    WalkFrames[i] = LoadTexture(LocalizedText.byx(184351192) + (i + 1));
                    RunFrames[i] = LoadTexture(LocalizedText.byx(184351149) + (i + 1));
                }
                SetLoadProgress(0.17f);
                break;
            case 22:
                TerrainModel=c_m.Load<Model>("Models/chair_modelJUNGLE");
                SkyModel=c_m.Load<Model>("Models/paltree_modelJUNGLE");
                // The effect must be loaded before ApplyToModel uses it below.
                Effect modelEffect=c_m.Load<Effect>("Shaders/ModelShaderDefault");
                // The sky, prop and terrain models each get their own EffectSource built from
                // modelEffect. The two sign models share a single EffectSource built from
                // litEffect.
                EffectSource.ApplyToModel(SkyModel,new EffectSource(modelEffect));
				
                PropModel=c_m.Load<Model>("Models/barrel_modelJUNGLE");
                SignModels=new Model[2];
                for (int i=0; i<2; i++)
                {
                    SignModels[i] = c_m.Load<Model>("Models/3dTileCrate" + (i+1));
                }
                EffectSource.ApplyToModel(PropModel,new EffectSource(modelEffect));
                EffectSource.ApplyToModel(TerrainModel,new EffectSource(modelEffect));

                Effect litEffect=c_m.Load<Effect>("Shaders/LitDefault");
                EffectSource litSource=new EffectSource(litEffect);
                for (int i=0; i<2; i++)
                {
                    EffectSource.ApplyToModel(SignModels[i],litSource);
                }
                SetLoadProgress(0.18f);
                break;
            case 24:
                    // A new four-texture array is built each time this stage runs.
                    WaterSprites=new Texture2D[]{LoadTexture("Sprites/Smoke0"),LoadTexture("Sprites/Smoke1"),LoadTexture("Sprites/Smoke2"),LoadTexture("Sprites/Smoke3")};
                    break;
            case 25:
                FoliageSprites=new Texture2D[]{LoadTexture("Sprites/Explosion0"),LoadTexture("Sprites/Explosion1"),LoadTexture("Sprites/Explosion2"),LoadTexture("Sprites/Explosion3")};
            	break;
            case 26:
                // ShadowSprites is created here but filled in stage 27, so stage 26 must run first
                // or stage 27 throws NullReferenceException.
                CloudSprites=new Texture2D[4];
                ShadowSprites=new Texture2D[4];
                CloudSprites[0]=LoadTexture(LocalizedText.byx(184351534));
                CloudSprites[1]=LoadTexture(LocalizedText.byx(184351496));
                CloudSprites[2]=LoadTexture(LocalizedText.byx(184351504));
                CloudSprites[3]=LoadTexture(LocalizedText.byx(184351736));
                break;
            case 27:
                ShadowSprites[0]=LoadTexture(LocalizedText.byx(184351680));
                ShadowSprites[1]=LoadTexture(LocalizedText.byx(184351696));
                ShadowSprites[2]=LoadTexture(LocalizedText.byx(184351673));
                ShadowSprites[3]=LoadTexture(LocalizedText.byx(184351618));
                break;
            case 28:
                CursorSprites[0]=LoadTexture(LocalizedText.byx(184351339));
                CursorSprites[1]=LoadTexture(LocalizedText.byx(184351350));
                CursorSprites[2]=LoadTexture(LocalizedText.byx(184351313));
                SetLoadProgress(0.19f);
                break;
            case 29:
                SplashBackground=LoadTexture(LocalizedText.byx(184351292));
                SetLoadProgress(0.2f);
                break;
            case 30:
                // Add appends to the list, so running this stage again would grow LogoFrames to
                // eight entries.
                LogoFrames.Add(LoadTexture("Sprites/markertree"));
                LogoFrames.Add(LoadTexture("Sprites/Blueone1"));
                LogoFrames.Add(LoadTexture("Sprites/Bluetheother1"));
                LogoFrames.Add(LoadTexture("Sprites/GpsWhite"));
                break;
            case 31:
                HealthIcons[0]=LoadTexture("Sprites/w2badmanjungleSIICON");
                HealthIcons[1]=LoadTexture("Sprites/w2badmanjungleSISH1");
                HealthIcons[2]=LoadTexture("Sprites/w2badmanjungleSISH2");
                HealthIcons[3]=LoadTexture("Sprites/w2badmanjungleSISH3");
                break;
            case 32:
                PickupShield=LoadTexture("Sprites/Talk0");
                PickupBomb=LoadTexture("Sprites/Talk1");
                PickupHealth=LoadTexture("Sprites/Talk2");
                PickupCoin=LoadTexture("Sprites/TalkOrange");
                PickupKey=LoadTexture("Sprites/TalkNoise");
                PickupAmmo=LoadTexture("Sprites/TalkHearing");
                break;
            case 33:
                MenuBackdrop=LoadTexture(LocalizedText.byx(184351849));
                BlurEffect=c_m.Load<Effect>(LocalizedText.byx(184351859));
                TintEffect=c_m.Load<Effect>(LocalizedText.byx(184351785));
                SetLoadProgress(0.24f);
                break;
            case 34:
                // Unlike most stages, this one sets the progress value before its work rather than
                // after.
                SetLoadProgress(0.27f);
                SaveStorage.LoadTextures();
                break;
            case 35:
                // Replaces the field's nine-slot array with a new one. The paths take suffixes 1
                // to 9.
                ProgressIcons=new Texture2D[9];
                for (int i = 0; i < 9; i++)
                {
                    ProgressIcons[i]=LoadTexture(LocalizedText.byx(184351754) + (i + 1));
                }
                break;
            case 36:
                // Replaces ItemTypes with the deserialized list and indexes it by Id. Each item's
                // sprite path is "Sprites/" followed by its asset name.
                ItemTypes = c_m.Load<List<InGameItemType>>("Enemies/CAQInGameItemType");
                ItemTypesById=new Dictionary<int,InGameItemType>(ItemTypes.Count);
                foreach(InGameItemType item in ItemTypes)
                {
                    ItemTypesById.Add(item.Id,item);
                    item.Sprite=LoadTexture("Sprites/"+item.SpriteAssetName);
                    // The drop sound is loaded only when audio is available, and otherwise keeps
                    // whatever value it had. It is loaded directly, so a missing file throws
                    // instead of falling back.
                    if(SoundPlayer.AudioAvailable)
                        item.DropSound=c_m.Load<SoundEffect>("Sounds/"+item.DropSoundAssetName);
                }
                SetLoadProgress(0.3f);
                break;
            case 37:
                // The list is indexed by Id here, but the spawn lookups below still scan the list
                // itself.
                SpawnEvents=c_m.Load<List<SpawnEvent>>("Enemies/CAQSpawnEvent");
                SpawnEventsById=new Dictionary<int,SpawnEvent>(SpawnEvents.Count);
                foreach(SpawnEvent spawnEvent in SpawnEvents)
                { SpawnEventsById.Add(spawnEvent.Id,spawnEvent); }
                SetLoadProgress(0.31f);
                break;
            case 38:
                SetLoadProgress(0.3f);
                BuildStuffTypes=c_m.Load<List<BuildStuffType>>("Enemies/CAQBuildStuffType");
                BuildStuffTypesById=new Dictionary<int,BuildStuffType>(ItemTypes.Count);
                foreach(BuildStuffType buildStuff in BuildStuffTypes)
                {
                    BuildStuffTypesById.Add(buildStuff.Id,buildStuff);
                    // For example, a Cost of 150 gives the text "Cost: 150".
                    buildStuff.CostString="Cost: "+buildStuff.Cost;
                    buildStuff.Sprite=LoadTexture("Sprites/"+buildStuff.SpriteAssetName);
                    // Empty tooltip lines become null, so callers need only test for null. Each
                    // line must be non-null at this point, because Equals is called on it.
                    if(buildStuff.ToolTipLine1.Equals(string.Empty)) buildStuff.ToolTipLine1=null;
                    if(buildStuff.ToolTipLine2.Equals(string.Empty)) buildStuff.ToolTipLine2=null;
                    if(buildStuff.ToolTipLine3.Equals(string.Empty)) buildStuff.ToolTipLine3=null;
                }
                SetLoadProgress(0.32f);
				break;
			case 39:
                GunTypes=c_m.Load<List<GunType>>("Enemies/CAQGunType");
                GunTypesById=new Dictionary<int,GunType>(GunTypes.Count);
                foreach(GunType gun in GunTypes)
                {
                    GunTypesById.Add(gun.Id,gun);
					// Every direction and muzzle sprite is loaded from its asset name without a
					// check, so an empty name fails to load and becomes PinkPixel.
					gun.IconSprite=LoadTexture("Sprites/"+gun.IconSpriteAssetName);
					gun.SpriteStandDown=LoadTexture("Sprites/"+gun.ImgAssetStandDown);
					gun.SpriteStandUp=LoadTexture("Sprites/"+gun.ImgAssetStandUp);
					gun.SpriteStandRight=LoadTexture("Sprites/"+gun.ImgAssetStandRight);
					gun.SpriteStandDownRight=LoadTexture("Sprites/"+gun.ImgAssetStandDownRight);
					gun.SpriteStandUpRight=LoadTexture("Sprites/"+gun.ImgAssetStandUpRight);
					gun.SpriteMuzzleRight=LoadTexture("Sprites/"+gun.ImgAssetMuzzleFlashRight);
					gun.SpriteMuzzleLeft=LoadTexture("Sprites/"+gun.ImgAssetMuzzleFlashLeft);
					gun.SpriteMuzzleUp=LoadTexture("Sprites/"+gun.ImgAssetMuzzleFlashUp);
					gun.SpriteMuzzleDown=LoadTexture("Sprites/"+gun.ImgAssetMuzzleFlashDown);
					gun.SpriteMuzzleUpLeft=LoadTexture("Sprites/"+gun.ImgAssetMuzzleFlashUpLeft);
					gun.SpriteMuzzleDownLeft=LoadTexture("Sprites/"+gun.ImgAssetMuzzleFlashDownLeft);
					gun.SpriteMuzzleUpRight=LoadTexture("Sprites/"+gun.ImgAssetMuzzleFlashUpRight);
					gun.SpriteMuzzleDownRight=LoadTexture("Sprites/"+gun.ImgAssetMuzzleFlashDownRight);
					// The cartridge sprite is optional: a null or empty name leaves
					// CartridgeSprite null rather than pink.
					if(gun.ImgAssetCartridge!=null && !gun.ImgAssetCartridge.Equals(string.Empty))
						gun.CartridgeSprite=LoadTexture("Sprites/"+gun.ImgAssetCartridge);
					else
						gun.CartridgeSprite=null;
                }
                SetLoadProgress(0.35f);
                break;
            case 40:
                ObjectTypes=c_m.Load<List<InGameObjectType>>("Enemies/CAQInGameObjectType");
                // Twenty is only the starting capacity, and the dictionary grows as objects are
                // added.
                ObjectTypesById=new Dictionary<int,InGameObjectType>(20);
                    
                foreach(InGameObjectType objectType in ObjectTypes)
                {
					ObjectTypesById.Add(objectType.Id,objectType);
                    // The box runs from the origin to (Width, Height, Deep).
                    objectType.BoundingBox=new BoundingBox(new Vector3(0f,0f,0f),
                        new Vector3(objectType.Width,objectType.Height,objectType.Deep));
                    
                    string imgAssets=objectType.ImgAssets;
                    // For example, "a,b,c" gives three textures. An empty ImgAssets gives one
                    // empty entry whose path, "Sprites/", fails and becomes PinkPixel, and a null
                    // ImgAssets throws. The names are not trimmed, so spaces after commas stay in
                    // the paths.
                    string[] sprites=imgAssets.Split(CommaSeparators);
                    objectType.Sprites=new Texture2D[sprites.Length];
                    for (int i=0; i<sprites.Length; i++)
                    {
                        objectType.Sprites[i] = LoadTexture("Sprites/" + sprites[i]);
                    }
                }
                SetLoadProgress(0.36f);
                break;
            case 41:
                EnemyTypes=c_m.Load<List<EnemyType>>("Enemies/CAQEnemyType");
                // These two lists are replaced by new ones on each run of this stage.
                MeleeEnemyTypes=new List<EnemyType>(20);
                RangedEnemyTypes=new List<EnemyType>(20);
                EnemyTypesById=new Dictionary<int,EnemyType>(EnemyTypes.Count);
                foreach(EnemyType enemy in EnemyTypes)
                {
                    EnemyTypesById.Add(enemy.Id,enemy);
                    enemy.BoundingBox=new BoundingBox(new Vector3(0f,0f,0f),
                        new Vector3(enemy.Width,enemy.Height,enemy.Deep));
                    
                    // Each of the three run directions is a comma list split the same way: one
                    // texture per entry, with no trimming.
                    string imgAssets=enemy.ImgAssetRunDown0;
                    string[] sprites=imgAssets.Split(CommaSeparators);
                    enemy.SpriteRunDown0=new Texture2D[sprites.Length];
                    for (int j=0; j<sprites.Length; j++)
                    {
                        enemy.SpriteRunDown0[j] = LoadTexture("Sprites/" + sprites[j]);
                    }
                    imgAssets=enemy.ImgAssetRunRight0;
                    sprites=imgAssets.Split(CommaSeparators);
                    enemy.SpriteRunRight0=new Texture2D[sprites.Length];
                    for (int j=0; j<sprites.Length; j++)
                    {
                        enemy.SpriteRunRight0[j] = LoadTexture("Sprites/" + sprites[j]);
                    }
                    imgAssets=enemy.ImgAssetRunUp0;
                    sprites=imgAssets.Split(CommaSeparators);
                    enemy.SpriteRunUp0=new Texture2D[sprites.Length];
                    for (int j=0; j<sprites.Length; j++)
                    {
                        enemy.SpriteRunUp0[j] = LoadTexture("Sprites/" + sprites[j]);
                    }
                    // The three extra direction sets are loaded only for enemies with CanBeCrap
                    // set. For the others, these sprite fields keep whatever value they had.
                    if (enemy.CanBeCrap)
                    {
                        imgAssets=enemy.ImgAssetCrapDown0;
                        sprites=imgAssets.Split(CommaSeparators);
                        enemy.SpriteCrapDown0=new Texture2D[sprites.Length];
                        for (int j=0; j<sprites.Length; j++)
                        {
                            enemy.SpriteCrapDown0[j] = LoadTexture("Sprites/" + sprites[j]);
                        }
                        imgAssets=enemy.ImgAssetCrapRight0;
                        sprites=imgAssets.Split(CommaSeparators);
                        enemy.SpriteCrapRight0=new Texture2D[sprites.Length];
                        for (int j=0; j<sprites.Length; j++)
                        {
                            enemy.SpriteCrapRight0[j] = LoadTexture("Sprites/" + sprites[j]);
                        }
                        imgAssets=enemy.ImgAssetCrapUp0;
                        sprites=imgAssets.Split(CommaSeparators);
                        enemy.SpriteCrapUp0=new Texture2D[sprites.Length];
                        for (int j=0; j<sprites.Length; j++)
                        {
                            enemy.SpriteCrapUp0[j] = LoadTexture("Sprites/" + sprites[j]);
                        }
                    }
                    // Undead enemies go to MeleeEnemyTypes, Animal to RangedEnemyTypes and Boss to
                    // SpecialEnemyTypes. Any other category goes to none of the three lists, but
                    // it is still in EnemyTypes and EnemyTypesById.
                    if (enemy.Category==EnemyClass.Undead)
                    {
                        MeleeEnemyTypes.Add(enemy);
                    }
                    else if (enemy.Category==EnemyClass.Animal)
                    {
                        RangedEnemyTypes.Add(enemy);
                    }
                    else if (enemy.Category==EnemyClass.Boss) 
                    {
                        SpecialEnemyTypes.Add(enemy);
                    }
                }
                SetLoadProgress(0.48f);
                break;
            case 42:
                CharacterTypes=c_m.Load<List<CharacterType>>("Enemies/CAQCharacterType");
                
                CharacterTypesById=new Dictionary<int,CharacterType>(CharacterTypes.Count);
                foreach(CharacterType character in CharacterTypes)
                {
                    CharacterTypesById.Add(character.Id,character);
                    
                    character.BoundingBox=new BoundingBox(new Vector3(0f,0f,0f),
                        new Vector3(character.Width,character.Height,character.Deep));
                    // The single-texture fields load without an emptiness check, so an empty name
                    // becomes PinkPixel.
                    character.SpriteIdCardPix=LoadTexture("Sprites/"+character.ImgAssetIdCard);
                    character.SpriteFacePix=LoadTexture("Sprites/"+character.ImgAssetFace);
                    character.SpecialAbilityIconTexture=LoadTexture("Sprites/"+character.SpecialAbilityIconAssetName);
                    
                    string imgAssets=character.ImgAssetStandUp;
                    string[] sprites=imgAssets.Split(CommaSeparators);
                    character.SpriteStandUp=new Texture2D[sprites.Length];
                    for (int j=0; j<sprites.Length; j++)
                    {
                        character.SpriteStandUp[j] = LoadTexture("Sprites/" + sprites[j]);
                    }
                    imgAssets=character.ImgAssetStandRight;
                    sprites=imgAssets.Split(CommaSeparators);
                    character.SpriteStandRight=new Texture2D[sprites.Length];
                    for (int j=0; j<sprites.Length; j++)
                    {
                        character.SpriteStandRight[j] = LoadTexture("Sprites/" + sprites[j]);
                    }
                    imgAssets=character.ImgAssetStandDown;
                    sprites=imgAssets.Split(CommaSeparators);
                    character.SpriteStandDown=new Texture2D[sprites.Length];
                    for (int j=0; j<sprites.Length; j++)
                    {
                        character.SpriteStandDown[j] = LoadTexture("Sprites/" + sprites[j]);
                    }
                    imgAssets=character.ImgAssetStandUpRight;
                    // Only this direction drops empty entries. An empty name gives a zero-length
                    // array here, while the other directions get one PinkPixel texture from the
                    // "Sprites/" path.
                    sprites=imgAssets.Split(
                        CommaSeparators,StringSplitOptions.RemoveEmptyEntries);
                    character.SpriteStandUpRight=new Texture2D[sprites.Length];
                    for (int j=0; j<sprites.Length; j++)
                    {
                        character.SpriteStandUpRight[j] = LoadTexture("Sprites/" + sprites[j]);
                    }
                    imgAssets=character.ImgAssetStandDownRight;
                    sprites=imgAssets.Split(CommaSeparators);
                    character.SpriteStandDownRight=new Texture2D[sprites.Length];
                    for (int j=0; j<sprites.Length; j++)
                    {
                        character.SpriteStandDownRight[j] = LoadTexture("Sprites/" + sprites[j]);
                    }
                    character.SpriteDie1=LoadTexture("Sprites/"+character.ImgAssetDie1);
                    character.SpriteDie2=LoadTexture("Sprites/"+character.ImgAssetDie2);
                    character.SpriteDie3=LoadTexture("Sprites/"+character.ImgAssetDie3);
                    character.ScaleMatrix=Matrix.CreateScale(character.ModelScale);
                    // For example, a ModelScale of 2 gives a uniform scale of 2 in ScaleMatrix and
                    // 3 in ScaleMatrixBig.
                    character.ScaleMatrixBig=Matrix.CreateScale(character.ModelScale*1.5f);
                }
                SetLoadProgress(0.7f);
                break;
            case 43:
                MapTileTypes=c_m.Load<List<MapTileType>>("Enemies/CAQMapTileType");
                
                MapTileTypesById=new Dictionary<int,MapTileType>(MapTileTypes.Count);
                foreach(MapTileType tile in MapTileTypes)
                {
                    MapTileTypesById.Add(tile.Id,tile);
                    // A tile gets a bounding box when Width or Deep is positive; Height alone does
                    // not count. The box starts at y = -1, one unit below the origin.
                    if(tile.Width>0||tile.Deep>0)
                    {
                        tile.BoundingBox=new BoundingBox(new Vector3(0f,-1f,0f),new
								Vector3(tile.Width,tile.Height,tile.Deep));
                        tile.HasBoundingBox=true;
                    }
                    else
                    {
                        tile.BoundingBox=new BoundingBox();
                        tile.HasBoundingBox=false;
                    }
                    // A comma list must have at least four parts: the first four are trimmed and
                    // loaded into slots 0 to 3, any extra parts are ignored, and fewer than four
                    // throw IndexOutOfRangeException. A single name is loaded once and fills all
                    // four slots. A null or empty name leaves the field untouched.
                    if(tile.SpriteAssetName!=null && !string.Empty.Equals(tile.SpriteAssetName))
                    {
                        tile.Sprite=new Texture2D[4];
                        if(tile.SpriteAssetName.Contains(','))
                        {
                            string[] parts=tile.SpriteAssetName.Split(CommaSeparators);
                            tile.Sprite[0]=LoadTexture("Sprites/"+parts[0].Trim());
                            tile.Sprite[1]=LoadTexture("Sprites/"+parts[1].Trim());
                            tile.Sprite[2]=LoadTexture("Sprites/"+parts[2].Trim());
                            tile.Sprite[3]=LoadTexture("Sprites/"+parts[3].Trim());
                        }
                        else
                        {
                            tile.Sprite[0]=tile.Sprite[1]=tile.Sprite[2]=tile.Sprite[3]=LoadTexture("Sprites/"+tile.SpriteAssetName);
                        }
                    }
                    // The same four-slot rule applies to the up, up-middle, up-back, up-right,
                    // up-left and roof sprite sets below.
                    if(tile.SpriteAssetUpName!=null && !string.Empty.Equals(tile.SpriteAssetUpName))
                    {
                        tile.SpriteUp=new Texture2D[4];
                        if(tile.SpriteAssetUpName.Contains(','))
                        {
                            string[] parts=tile.SpriteAssetUpName.Split(CommaSeparators);
                            tile.SpriteUp[0]=LoadTexture("Sprites/"+parts[0].Trim());
                            tile.SpriteUp[1]=LoadTexture("Sprites/"+parts[1].Trim());
                            tile.SpriteUp[2]=LoadTexture("Sprites/"+parts[2].Trim());
                            tile.SpriteUp[3]=LoadTexture("Sprites/"+parts[3].Trim());
                        }
                        else
                        {
                            tile.SpriteUp[0]=tile.SpriteUp[1]=tile.SpriteUp[2]=tile.SpriteUp[3]=LoadTexture("Sprites/"+tile.SpriteAssetUpName);
                        }
                    }
                    if(tile.SpriteAssetUpMiddleName!=null && !string.Empty.Equals(tile.SpriteAssetUpMiddleName))
                    {
                        tile.SpriteUpMiddle=new Texture2D[4];
                        if(tile.SpriteAssetUpMiddleName.Contains(','))
                        {
                            string[] parts=tile.SpriteAssetUpMiddleName.Split(CommaSeparators);
                            tile.SpriteUpMiddle[0]=LoadTexture("Sprites/"+parts[0].Trim());
                            tile.SpriteUpMiddle[1]=LoadTexture("Sprites/"+parts[1].Trim());
                            tile.SpriteUpMiddle[2]=LoadTexture("Sprites/"+parts[2].Trim());
                            tile.SpriteUpMiddle[3]=LoadTexture("Sprites/"+parts[3].Trim());
                        }
                        else
                        {
                            tile.SpriteUpMiddle[0]=tile.SpriteUpMiddle[1]=tile.SpriteUpMiddle[2]=tile.SpriteUpMiddle[3]=LoadTexture("Sprites/"+tile.SpriteAssetUpMiddleName);
                        }
                    }
                    if(tile.SpriteAssetUpBackName!=null && !string.Empty.Equals(tile.SpriteAssetUpBackName))
                    {
                        tile.SpriteUp_Back=new Texture2D[4];
                        if(tile.SpriteAssetUpBackName.Contains(','))
                        {
                            string[] parts=tile.SpriteAssetUpBackName.Split(CommaSeparators);
                            tile.SpriteUp_Back[0]=LoadTexture("Sprites/"+parts[0].Trim());
                            tile.SpriteUp_Back[1]=LoadTexture("Sprites/"+parts[1].Trim());
                            tile.SpriteUp_Back[2]=LoadTexture("Sprites/"+parts[2].Trim());
                            tile.SpriteUp_Back[3]=LoadTexture("Sprites/"+parts[3].Trim());
                        }
                        else
                        {
                            tile.SpriteUp_Back[0]=tile.SpriteUp_Back[1]=tile.SpriteUp_Back[2]=tile.SpriteUp_Back[3]=LoadTexture("Sprites/"+tile.SpriteAssetUpBackName);
                        }
                    }
                    if(tile.SpriteAssetUpRightName!=null && !string.Empty.Equals(tile.SpriteAssetUpRightName))
                    {
                        tile.SpriteUpRight=new Texture2D[4];
                        if(tile.SpriteAssetUpRightName.Contains(','))
                        {
                            string[] parts=tile.SpriteAssetUpRightName.Split(CommaSeparators);
                            tile.SpriteUpRight[0]=LoadTexture("Sprites/"+parts[0].Trim());
                            tile.SpriteUpRight[1]=LoadTexture("Sprites/"+parts[1].Trim());
                            tile.SpriteUpRight[2]=LoadTexture("Sprites/"+parts[2].Trim());
                            tile.SpriteUpRight[3]=LoadTexture("Sprites/"+parts[3].Trim());
                        }
                        else
                        {
                            tile.SpriteUpRight[0]=tile.SpriteUpRight[1]=tile.SpriteUpRight[2]=tile.SpriteUpRight[3]=LoadTexture("Sprites/"+tile.SpriteAssetUpRightName);
                        }
                    }
                    if(tile.SpriteAssetUpLeftName!=null && !string.Empty.Equals(tile.SpriteAssetUpLeftName))
                    {
                        tile.SpriteUpLeft=new Texture2D[4];
                        if(tile.SpriteAssetUpLeftName.Contains(','))
                        {
                            string[] parts=tile.SpriteAssetUpLeftName.Split(CommaSeparators);
                            tile.SpriteUpLeft[0]=LoadTexture("Sprites/"+parts[0].Trim());
                            tile.SpriteUpLeft[1]=LoadTexture("Sprites/"+parts[1].Trim());
                            tile.SpriteUpLeft[2]=LoadTexture("Sprites/"+parts[2].Trim());
                            tile.SpriteUpLeft[3]=LoadTexture("Sprites/"+parts[3].Trim());
                        }
                        else
                        {
                            tile.SpriteUpLeft[0]=tile.SpriteUpLeft[1]=tile.SpriteUpLeft[2]=tile.SpriteUpLeft[3]=LoadTexture("Sprites/"+tile.SpriteAssetUpLeftName);
                        }
                    }
                    if(tile.SpriteAssetRoofName!=null && !string.Empty.Equals(tile.SpriteAssetRoofName))
                    {
                        tile.Sprite_Roof=new Texture2D[4];
                        if(tile.SpriteAssetRoofName.Contains(','))
                        {
                            string[] parts=tile.SpriteAssetRoofName.Split(CommaSeparators);
                            tile.Sprite_Roof[0]=LoadTexture("Sprites/"+parts[0].Trim());
                            tile.Sprite_Roof[1]=LoadTexture("Sprites/"+parts[1].Trim());
                            tile.Sprite_Roof[2]=LoadTexture("Sprites/"+parts[2].Trim());
                            tile.Sprite_Roof[3]=LoadTexture("Sprites/"+parts[3].Trim());
                        }
                        else
                        {
                            tile.Sprite_Roof[0]=tile.Sprite_Roof[1]=tile.Sprite_Roof[2]=tile.Sprite_Roof[3]=LoadTexture("Sprites/"+tile.SpriteAssetRoofName);
                        }
                    }
                }
                SetLoadProgress(0.9f);
                break;
            case 44:
                ButtonIdle=LoadTexture("Sprites/MagBase0");
                ButtonHover=LoadTexture("Sprites/MagBase1");
                PanelLarge=LoadTexture("Sprites/MagMouth");
                PanelSmall=LoadTexture("Sprites/MagTooth0");
                PanelFrame=LoadTexture("Sprites/MagTooth1");
                SetLoadProgress(0.91f);
                break;
            case 45:
                // Each cache key differs from the path actually loaded, so a lookup by key returns
                // the texture from the path on the right.
                TextureCache.Add("Sprites/w2infected",LoadTexture("Sprites/FireL0"));
                TextureCache.Add("Sprites/w2badmanSICON",LoadTexture("Sprites/FaceBaby0"));
                TextureCache.Add("Sprites/w2bthighrightSI",LoadTexture("Sprites/w2safezone"));
                TextureCache.Add("Sprites/part3safezone",LoadTexture("Sprites/ShelterWall"));
                TextureCache.Add("Sprites/part3task29",LoadTexture("Sprites/ShelterRoof"));
                TextureCache.Add("Sprites/part3task31",LoadTexture("Sprites/ShelterWallH"));
                TextureCache.Add("Sprites/w2deceasedbludgitalmetalPAL",LoadTexture("Sprites/ShelterWallRubble"));
                TextureCache.Add("Sprites/w2androidmalePAL",LoadTexture("Sprites/ShelterAccel"));
                TextureCache.Add("Sprites/part4drydead",LoadTexture("Sprites/ScreenOld"));
                TextureCache.Add("Sprites/part4rotstage3",LoadTexture("Sprites/ScreenNew"));
                TextureCache.Add("Sprites/part4tribesmanrb",LoadTexture("Sprites/ScreenCrt"));
                TextureCache.Add("Sprites/part4empire",LoadTexture("Sprites/ScreenNewLogo"));
                TextureCache.Add("Sprites/part4industrial",LoadTexture("Sprites/ScreenOldLogo"));
                TextureCache.Add("Sprites/part4empirestatebuilding",LoadTexture("Sprites/ShelterTable"));
                // Keys that start with "NOTPRECACHED" are also loaded and stored here.
                TextureCache.Add("NOTPRECACHED/pipbig",LoadTexture("Sprites/TilePip"));
                SetLoadProgress(0.92f);
                break;
            case 46:
                TextureCache.Add("NOTPRECACHED/robobuyerbig",LoadTexture("Sprites/TileRoboBuyer"));
                TextureCache.Add("Sprites/wired",LoadTexture("Sprites/TileWire"));
                TextureCache.Add("NOTPRECACHED/w2steel",LoadTexture("Sprites/TilePole"));
                TextureCache.Add("NOTPRECACHED/w2dirt",LoadTexture("Sprites/TileCellUtility"));
                TextureCache.Add("Sprites/TileCellLight",LoadTexture("Sprites/TileCellLight"));
                SetLoadProgress(0.93f);
                break;
            case 47:
                PauseOverlay=LoadTexture(LocalizedText.byx(184349085));
                GameOverOverlay=LoadTexture(LocalizedText.byx(184348780));
                TileOverlays[5]=LoadTexture(LocalizedText.byx(184348796));
                TileOverlays[8]=LoadTexture(LocalizedText.byx(184348738));
                TileOverlays[6]=LoadTexture(LocalizedText.byx(184348712));
                TileOverlays[7]=LoadTexture(LocalizedText.byx(184348734));
                TileOverlays[10]=LoadTexture(LocalizedText.byx(184348676));
                TileOverlays[9]=LoadTexture(LocalizedText.byx(184348910));
                TileOverlays[17]=LoadTexture(LocalizedText.byx(184348919));
                TileOverlays[18]=LoadTexture(LocalizedText.byx(184348894));
                TileOverlays[15]=LoadTexture(LocalizedText.byx(184348837));
                TileOverlays[16]=LoadTexture(LocalizedText.byx(184348812));
                SetLoadProgress(0.94f);
                break;
            case 48:
                TileOverlays[20]=LoadTexture(LocalizedText.byx(184348819));
                TileOverlays[21]=LoadTexture(LocalizedText.byx(184349563));
                TileOverlays[22]=LoadTexture(LocalizedText.byx(184349510));
                TileOverlays[24]=LoadTexture(LocalizedText.byx(184349474));
                // Both the cache keys and the texture paths in these stages come from
                // LocalizedText.byx.
                TextureCache.Add(LocalizedText.byx(184335679),LoadTexture(LocalizedText.byx(184349450)));
                TextureCache.Add(LocalizedText.byx(184335661),LoadTexture(LocalizedText.byx(184349457)));
                SetLoadProgress(0.95f);
                break;
            case 49:
                TextureCache.Add(LocalizedText.byx(184335001),LoadTexture(LocalizedText.byx(184349692)));
                TextureCache.Add(LocalizedText.byx(184334999),LoadTexture(LocalizedText.byx(184349637)));
                TextureCache.Add(LocalizedText.byx(184335717),LoadTexture(LocalizedText.byx(184349614)));
                TextureCache.Add(LocalizedText.byx(184335731),LoadTexture(LocalizedText.byx(184349623)));
                TextureCache.Add(LocalizedText.byx(184335681),LoadTexture(LocalizedText.byx(184349584)));
                TextureCache.Add(LocalizedText.byx(184335711),LoadTexture(LocalizedText.byx(184349305)));
                TextureCache.Add(LocalizedText.byx(184349250),LoadTexture(LocalizedText.byx(184349266)));
                TextureCache.Add(LocalizedText.byx(184331229),LoadTexture(LocalizedText.byx(184349243)));
                TextureCache.Add(LocalizedText.byx(184335035),LoadTexture(LocalizedText.byx(184349185)));
                SetLoadProgress(0.96f);
                break;
            case 50:
                TextureCache.Add(LocalizedText.byx(184331602),LoadTexture(LocalizedText.byx(184349417)));
                TextureCache.Add(LocalizedText.byx(184349425),LoadTexture(LocalizedText.byx(184331442)));
                TextureCache.Add(LocalizedText.byx(184332261),LoadTexture(LocalizedText.byx(184349378)));
                TextureCache.Add(LocalizedText.byx(184334986),LoadTexture(LocalizedText.byx(184349354)));
                TextureCache.Add(LocalizedText.byx(184331147),LoadTexture(LocalizedText.byx(184349364)));
                TextureCache.Add(LocalizedText.byx(184331427),LoadTexture(LocalizedText.byx(184349343)));
                TextureCache.Add(LocalizedText.byx(184350053),LoadTexture(LocalizedText.byx(184350025)));
                TextureCache.Add(LocalizedText.byx(184332274),LoadTexture(LocalizedText.byx(184350033)));
                SetLoadProgress(0.97f);
                break;
        }
        // Stage 51 is checked after the switch. It forces a full garbage collection, sets progress
        // to 1 and marks loading as complete.
        if (stage == 51)
        {
            System.GC.Collect();
            SetLoadProgress(1F);
            LoadComplete = true;
        }
    }


    #region retrieve content
	
    	/// <summary>
    	/// The stage runs before the index increments, so if the stage throws, the index stays put
    	/// and the next call repeats the same stage.
    	/// </summary>
    	public static void LoadNextStage(ContentManager c_m){
		LoadStage(c_m, LoadStageIndex);
		LoadStageIndex++;
	}
    /// <summary>
    /// Draws an id from 0 to 4, because the upper bound is exclusive. Every one of those ids must
    /// exist in MapTileTypesById, or KeyNotFoundException is thrown.
    /// </summary>
    public static MapTileType GetRandomTile()
    {
        int r = random.Next(0, 5);
        return MapTileTypesById[r];
    }
    /// <summary>
    /// Draws an id from 10 to 12.
    /// </summary>
    public static MapTileType GetRandomRoadTile()
    {
        int r = random.Next(10, 13);
        return MapTileTypesById[r];
    }
    /// <summary>
    /// Id 100 must exist among the loaded map tiles, or this lookup throws.
    /// </summary>
    public static MapTileType GetDefaultTile()
    {
        return MapTileTypesById[100];
    }
    /// <summary>
    /// True for ids 10 to 19. For example, 15 gives true and 20 gives false.
    /// </summary>
    public static bool IsHazardTile(MapTileType e)
    {
        if (e.Id >= 10 && e.Id < 20)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// True for ids 20 to 29.
    /// </summary>
    public static bool IsWaterTile(MapTileType e)
    {
        if (e.Id >= 20 && e.Id < 30)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Draws an id from 1003 to 1006.
    /// </summary>
    public static MapTileType GetRandomFloorTile()
    {
        return MapTileTypesById[random.Next(1003,1007)];
    }
    /// <summary>
    /// Draws id 50 or 51.
    /// </summary>
    public static MapTileType GetRandomDecorTile()
    {
        return MapTileTypesById[random.Next(50,52)];
    }
    /// <summary>
    /// With an empty list, Rand.Next(0, 0) returns 0 and indexing the list throws
    /// ArgumentOutOfRangeException. The same holds for the ranged picker below.
    /// </summary>
    public static int GetRandomMeleeEnemyId()
    {
        return MeleeEnemyTypes[GameUtilities.Rand.Next(0, MeleeEnemyTypes.Count)].Id;
    }
    public static int GetRandomRangedEnemyId()
    {
        return RangedEnemyTypes[GameUtilities.Rand.Next(0, RangedEnemyTypes.Count)].Id;
    }

    /// <summary>
    /// ItemIcons is created in stage 11, so calling this earlier throws on the null array.
    /// </summary>
    public static Texture2D GetRandomItemIcon()
    {
        return ItemIcons[GameUtilities.Rand.Next(0, ItemIcons.Length)];
    }

    /// <summary>
    /// Rejection sampling: the loop draws uniformly and redraws Boss and Deceased types and ids 20,
    /// 24 to 27 and 32. All remaining types are equally likely. If no type passes, the loop never
    /// ends, and an empty list throws.
    /// </summary>
    public static EnemyType GetRandomEnemyType()
    {
        EnemyType enemyType = null;
        do
        {
            enemyType = EnemyTypes[GameUtilities.Rand.Next(0, EnemyTypes.Count)];
        } while (enemyType.Category == EnemyClass.Boss ||
                 enemyType.Category == EnemyClass.Deceased ||
                 enemyType.Id == 24 ||
                 enemyType.Id == 25 ||
                 enemyType.Id == 26 ||
                 enemyType.Id == 27 ||
                 enemyType.Id == 20 ||
                 enemyType.Id == 32);

        return enemyType;
    }
    /// <summary>
    /// Collects the events with StartAtDay &lt;= day &lt; EndAtDay, skipping the excluded id and
    /// ids of 200 or more, then picks one at random. For example, an event starting on day 3 and
    /// ending on day 7 qualifies for days 3 to 6. The result is null when nothing qualifies.
    /// </summary>
    public static SpawnEvent PickSpawnEventForDay(int dayX, int exclude)
    {
        List<SpawnEvent> keys = new List<SpawnEvent>(20);
        foreach (SpawnEvent se in SpawnEvents)
        {
            if (se.StartAtDay <= dayX && se.EndAtDay > dayX && se.Id != exclude && se.Id < 200)
            {
                keys.Add(se);
            }
        }
        if (keys.Count > 0)
            return keys[GameUtilities.Rand.Next(0, keys.Count)];
        return null;
    }
    /// <summary>
    /// Linear scan that returns the first event with a matching id, or null. SpawnEventsById gives
    /// the same lookup by key.
    /// </summary>
    public static SpawnEvent FindSpawnEventById(int id)
    {
        foreach (SpawnEvent spawnEvent in SpawnEvents)
        {
            if (spawnEvent.Id == id)
            {
                return spawnEvent;
            }
        }
        return null;
    }
    /// <summary>
    /// Same day window as PickSpawnEventForDay but only for ids of 200 or more, with no excluded
    /// id. The result is null when nothing qualifies.
    /// </summary>
    public static SpawnEvent PickBossSpawnEventForDay(int dayX)
    {
        List<SpawnEvent> keys = new List<SpawnEvent>(20);
        foreach (SpawnEvent se in SpawnEvents)
        {
            if (se.StartAtDay <= dayX && se.EndAtDay > dayX && se.Id >= 200)
            {
                keys.Add(se);
            }
        }
        if (keys.Count > 0)
            return keys[GameUtilities.Rand.Next(0, keys.Count)];
        return null;
    }

    /// <summary>
    /// Up and UpLeft give the up frame, Left and Right give the side frame, Down and DownLeft give
    /// the down frame, DownRight gives the diagonal frame and None gives null. Any other value
    /// falls through to the down frame.
    /// </summary>
    public static Texture2D GetHeroFrame(Direction6 e)
    {
        switch (e)
        {
            case Direction6.Up:
            case Direction6.UpLeft:
                return HeroUpFrame;
            case Direction6.Right:
            case Direction6.Left:
                return HeroSideFrame;
            case Direction6.DownLeft:
                return HeroDownFrame;
            case Direction6.DownRight:
                return HeroDiagonalFrame;
            case Direction6.None:
                return null;
            case Direction6.Down:
                return HeroDownFrame;
        }
        return HeroDownFrame;
    }
    /// <summary>
    /// Same direction mapping as GetHeroFrame, over the zombie frames from stage 17.
    /// </summary>
    public static Texture2D GetZombieFrame(Direction6 e)
    {
        switch (e)
        {
            case Direction6.Up:
            case Direction6.UpLeft:
                return ZombieUpFrame;
            case Direction6.Right:
            case Direction6.Left:
                return ZombieSideFrame;
            case Direction6.DownLeft:
                return ZombieDownFrame;
            case Direction6.DownRight:
                return ZombieDiagonalFrame;
            case Direction6.None:
                return null;
            case Direction6.Down:
                return ZombieDownFrame;
        }
        return ZombieDownFrame;
    }
    /// <summary>
    /// Same direction mapping as GetHeroFrame, over the soldier frames from stage 18.
    /// </summary>
    public static Texture2D GetSoldierFrame(Direction6 e)
    {
        switch (e)
        {
            case Direction6.Up:
            case Direction6.UpLeft:
                return SoldierUpFrame;
            case Direction6.Right:
            case Direction6.Left:
                return SoldierSideFrame;
            case Direction6.DownLeft:
                return SoldierDownFrame;
            case Direction6.DownRight:
                return SoldierDiagonalFrame;
            case Direction6.None:
                return null;
            case Direction6.Down:
                return SoldierDownFrame;
        }
        return SoldierDownFrame;
    }
    /// <summary>
    /// Same direction mapping as GetHeroFrame, over the boss frames from stage 18.
    /// </summary>
    public static Texture2D GetBossFrame(Direction6 e)
    {
        switch (e)
        {
            case Direction6.Up:
            case Direction6.UpLeft:
                return BossUpFrame;
            case Direction6.Right:
            case Direction6.Left:
                return BossSideFrame;
            case Direction6.DownLeft:
                return BossDownFrame;
            case Direction6.DownRight:
                return BossDiagonalFrame;
            case Direction6.None:
                return null;
            case Direction6.Down:
                return BossDownFrame;
        }
        return BossDownFrame;
    }
    /// <summary>
    /// Same direction mapping as GetHeroFrame, over the guard frames from stage 18.
    /// </summary>
    public static Texture2D GetGuardFrame(Direction6 e)
    {
        switch (e)
        {
            case Direction6.Up:
            case Direction6.UpLeft:
                return GuardUpFrame;
            case Direction6.Right:
            case Direction6.Left:
                return GuardSideFrame;
            case Direction6.DownLeft:
                return GuardDownFrame;
            case Direction6.DownRight:
                return GuardDiagonalFrame;
            case Direction6.None:
                return null;
            case Direction6.Down:
                return GuardDownFrame;
        }
        return GuardDownFrame;
    }
    /// <summary>
    /// Same direction mapping as GetHeroFrame, over the civilian frames from stage 18.
    /// </summary>
    public static Texture2D GetCivilianFrame(Direction6 e)
    {
        switch (e)
        {
            case Direction6.Up:
            case Direction6.UpLeft:
                return CivilianUpFrame;
            case Direction6.Right:
            case Direction6.Left:
                return CivilianSideFrame;
            case Direction6.DownLeft:
                return CivilianDownFrame;
            case Direction6.DownRight:
                return CivilianDiagonalFrame;
            case Direction6.None:
                return null;
            case Direction6.Down:
                return CivilianDownFrame;
        }
        return CivilianDownFrame;
    }
    /// <summary>
    /// Same direction mapping as GetHeroFrame, over the scout frames from stage 17.
    /// </summary>
    public static Texture2D GetScoutFrame(Direction6 e)
    {
        switch (e)
        {
            case Direction6.Up:
            case Direction6.UpLeft:
                return ScoutUpFrame;
            case Direction6.Right:
            case Direction6.Left:
                return ScoutSideFrame;
            case Direction6.DownLeft:
                return ScoutDownFrame;
            case Direction6.DownRight:
                return ScoutDiagonalFrame;
            case Direction6.None:
                return null;
            case Direction6.Down:
                return ScoutDownFrame;
        }
        return ScoutDownFrame;
    }

    /// <summary>
    /// A one-element list of { -1 } means no tile and gives null. Any other list is picked from
    /// uniformly, so { 3, 3, 7 } gives tile 3 two times in three. A -1 inside a longer list is
    /// looked up like any other id, and an empty list throws IndexOutOfRangeException.
    /// </summary>
    public static MapTileType PickMapTileFromIds(int[] list)
    {
        if (list.Length == 1)
        {
            if (list[0] == -1)
            {
                return null;
            }
            return MapTileTypesById[list[0]];
        }
        else
        {
            int index = 0;
            index = GameUtilities.Rand.Next(0, list.Length);
            return MapTileTypesById[list[index]];
        }

    }
    /// <summary>
    /// Uniform pick from the list. An empty list throws IndexOutOfRangeException.
    /// </summary>
    public static int PickRandomInt(int[] list)
    {
        return list[GameUtilities.Rand.Next(0, list.Length)];
    }

    /// <summary>
    /// Draws from the Boss-category enemies gathered in stage 41. The list must not be empty.
    /// </summary>
    public static EnemyType GetRandomSpecialEnemyType()
    {
        return SpecialEnemyTypes[GameUtilities.Rand.Next(0,SpecialEnemyTypes.Count)];
    }

	/// <summary>
	/// Draws slot 0, 1 or 2, which are the slots stage 8 fills.
	/// </summary>
	public static Texture2D GetRandomBonusIcon(){
        return BonusIcons[GameUtilities.Rand.Next(0, 3)];
	}

    /// <summary>
    /// Draws a slot from 0 to 9, covering the whole array.
    /// </summary>
    public static Texture2D GetRandomExplosionSprite()
    {
        return ExplosionSprites[GameUtilities.Rand.Next(0, 10)];
    }

    /// <summary>
    /// One frame per band of ten. For example, 45 gives slot 5, 9 gives slot 1, 100 or more gives
    /// slot 11, and 0 or less gives slot 0.
    /// </summary>
    public static Texture2D GetHealthBarFrame(int num)
    {
        if (num >= 100)
            return HealthBarFrames[11];
        if (num >= 90)
            return HealthBarFrames[10];
        if (num >= 80)
            return HealthBarFrames[9];
        if (num >= 70)
            return HealthBarFrames[8];
        if (num >= 60)
            return HealthBarFrames[7];
        if (num >= 50)
            return HealthBarFrames[6];
        if (num >= 40)
            return HealthBarFrames[5];
        if (num >= 30)
            return HealthBarFrames[4];
        if (num >= 20)
            return HealthBarFrames[3];
        if (num >= 10)
            return HealthBarFrames[2];
        if (num > 0)
            return HealthBarFrames[1];
        if (num <= 0)
            return HealthBarFrames[0];
        return HealthBarFrames[0];
    }

    /// <summary>
    /// Values below 20 give slot 3, 20 to 49 slot 2, 50 to 64 slot 1 and 65 to 79 slot 0. Values of
    /// 80 or more give null, so callers must handle a missing icon.
    /// </summary>
    public static Texture2D GetHealthIcon(int num)
    {
        if (num < 20)
            return HealthIcons[3];
        if (num < 50)
            return HealthIcons[2];
        if (num < 65)
            return HealthIcons[1];
        if (num < 80)
            return HealthIcons[0];

        return null;

    }

    /// <summary>
    /// Maps groups of codes to build-stuff ids: 4010 and 4011 to 32, 2000 to 2002 to 30, 4000 to
    /// 4002 to 31, 4012 to 4014 to 33, and 6027 to 20. Any other code gives null.
    /// </summary>
    public static BuildStuffType GetBuildStuffByCode(int code)
    {
        if (code == 4010 || code == 4011)
            return BuildStuffTypesById[32];
        if (code == 2000 || code == 2001 || code == 2002)
            return BuildStuffTypesById[30];
        if (code == 4000 || code == 4001 || code == 4002)
            return BuildStuffTypesById[31];
        if (code == 4012 || code == 4013 || code == 4014)
            return BuildStuffTypesById[33];
        if (code == 6027)
            return BuildStuffTypesById[20];

        return null;
    }

    /// <summary>
    /// Covers the same ids, 0 to 4, as GetRandomTile, but draws them with GameUtilities.Rand.
    /// </summary>
    public static MapTileType GetRandomSmallTile()
    {

        return MapTileTypesById[GameUtilities.Rand.Next(0, 5)];
    }

    /// <summary>
    /// Inclusive on both ends, so ids 1333, 1334 and 1335 give true.
    /// </summary>
    public static bool IsSpecialTile(MapTileType td)
    {
        if (td.Id >= 1333 && td.Id <= 1335)
            return true;

        return false;
    }

    /// <summary>
    /// Inclusive range 0 to 14. This overlaps IsHazardTile for ids 10 to 14, so both can be true
    /// for one tile.
    /// </summary>
    public static bool IsBasicTile(MapTileType td)
    {
        if (td.Id >= 0 && td.Id <= 14)
            return true;

        return false;
    }

    /// <summary>
    /// Loads through Content with up to three attempts. It returns the first texture that loads, or
    /// PinkPixel, so callers never see a load exception.
    /// </summary>
    public static Texture2D LoadTexture(string path)
    {
        int tries = 0;
        LastLoadedFileName = Path.GetFileName(path);
        bool flag = true;
        // Trace: when every attempt throws, tries rises to 1, 2 and then 3, and the loop stops
        // after the third failure. Any exception type counts, and the exception itself is
        // discarded.
        do
        {
            try
            {
                return Content.Load<Texture2D>(path);
            }
            catch (Exception)
            {
                flag = false;
                ++tries;
            }
        } while (!flag && tries < 3);
        return PinkPixel;
    }

	/// <summary>
	/// Works the same way as LoadTexture, with up to three attempts, but falls back to
	/// FallbackSound.
	/// </summary>
	public static SoundEffect LoadSoundEffect(string path) {
        int tries = 0;
        LastLoadedFileName=Path.GetFileName(path);
        bool flag=true;
        do
        {
            try
            {
                return Content.Load<SoundEffect>(path);
            }
            catch(Exception)
            {
                flag=false;
                ++tries;
            }
        } while(!flag && tries<3);
        return FallbackSound;
	}

    /// <summary>
    /// A slot left null, because there is no audio or the sound was never loaded, gives null here,
    /// so callers must check the result before playing it.
    /// </summary>
    public static SoundEffectInstance CreateSoundInstance(SfxType sound)
    {
        SoundEffect snd = GetSoundEffect(sound);
        if (snd != null)
            return snd.CreateInstance();
        return null;
    }
    #endregion
}
