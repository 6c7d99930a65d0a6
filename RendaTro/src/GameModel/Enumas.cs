using System;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace RendaTro.GameModel
{
    /// <summary>
    /// This enum descriebes all possible types of ammunition.
    /// </summary>
    public enum AmmoType
    {
        Pistol = 0,
        Shotgun,
        Rifle,
        Caliber50,
        Fuel,
        Toxin,
        Grenade,
        /// <summary>
        /// Count is 7, the number of real ammo types, so it can size arrays. None comes after it
        /// but is -1, so it does not shift Count.
        /// </summary>
        Count,
        None = -1,
    }

    public enum AreaType
    {
        // FENNOMEX's names follow each area. Areas 1 to 3 are unlocked on days 4, 13 and 40
        // (Desert, Snow, Halloween) and drawn with markers 0 to 2 (Ruins, Forest, SkyBridge); the
        // save list colours all four areas. Keeping the members in value order lets ToString
        // print the first name.
        Montana=0,
        Suburbs = Montana,
        Arizona,
        Desert = Arizona,
        Ruins = Arizona,
        Wasteland = Arizona,
        Kansas,
        Snow = Kansas,
        Forest = Kansas,
        LA,
        Halloween = LA,
        SkyBridge = LA,
        Downtown = LA,
    }

    /// <summary>
    /// Enumeration for the type of bullet the player is firing.
    /// </summary>
    public enum BulletType
    {
        /// <summary>
        /// Values are explicit, so new entries need a new number and must not reuse one.
        /// </summary>
        None = -1,
        Pistol = 0,     // Small bullet
        Rifle = 1,      // Faster bullet
        Shot = 2,       // two bullets
        RangedRifle = 3,// a little delay between spawns
        Fork = 4,       // three small bullets with angles
        Grenade = 5,    // explodes and produces fire
        Fire1 = 6,      // firepuddle small
        Fire2 = 7,      // firepuddle big
        Fire3 = 8,      // firepuddle huge
        Chainsaw = 9,
        Poison = 10,    // baby zombie
        Molotov = 11,   // firepuddle
        ToxicFart = 12, // toxic long lasting puddle1
        Acid1 = 13,     // toxic long lasting puddle2
        Acid2 = 14,     // toxic long lasting puddle3
        Acid3 = 15,     // toxic long lasting puddle4
        Freeze = 16,
        Shrapnel1 = 17, // Shrapnels 
        Shrapnel2 = 18, // Shrapnels
        Shrapnel3 = 19, // Shrapnels
        HolyAura = 20,  // Special ability
        HandGrenade = 21,
        ExplodingZombiePice1 = 22, // Exploding Zombie head "pieces" anyway
        ExplodingZombiePice2 = 23, // Exploding Zombie left hand
        ExplodingZombiePice3 = 24, // Exploding Zombie right hand
        Knife = 25,                 // Small reusable throwing bullet 
        ToxicGrenade = 26,          // Toxic grenade + special ammo
        Claymore = 27,              // Stacheldranat + speci
        Skull1 = 28,                // FlyingSkull Mid
        Skull2 = 29,                // FlyingSkull Left
        Skull3 = 30,                // FlyingSkull Right
        AtomicNade=31,
        Napalm=32,
        AtomicShrapnel=33,
        ThrowedZombiePiece1 = 34,
        ThrowedZombiePiece2 = 35,
        ThrowedZombiePiece3 = 36,
        BallonRed = 37,
        BallonYellow = 38,
        BallonPurple = 39,
        MiniGun = 40,
        /// <summary>
        /// FENNOMEX's names. Its per-bullet tables hold these 41 values in this order, so each
        /// name is one of them; BulletPool's FireType* methods name the value they launch.
        /// </summary>
        SmartBullet = Pistol,
        Pistols = Pistol,
        Bullet = Rifle,                         // FireFastShotOne
        BmpFrnBullet = Shot,                    // FireTypeTwo
        SawedOffShotgun = Shot,
        BmpFrnBullet1 = RangedRifle,            // FireTypeThree
        BmpBullet = Fork,                       // FireTypeFour
        Homing4 = Fork,                         // guns without muzzle smoke: the two melee guns
        Lightning = Fork,
        Armor = Grenade,                        // FireTypeFive; fuse from ObjectArmor
        Granade = Grenade,
        Star = Grenade,
        ElectricityAmmoAttackSparks = Fire1,    // always named together, never hit enemies
        ElectricityAmmoAttackCircle = Fire2,
        MoneyLaserBlue = Fire3,
        NapalmGrenade = Fire1,
        NapalmGrenadeFlare = Fire2,
        NapalmGrenadeBullet = Fire3,
        BmpFrnBullet3 = Chainsaw,               // FireTypeNine
        Homing2 = Chainsaw,
        FireBullet = Chainsaw,                  // the gun bullet drawn with no muzzle flash
        Sword = Chainsaw,
        SmokeParticleGs = Poison,               // FireTypeTen
        Mist = Poison,
        SpawnHandsBullet = Poison,              // Poison spawns the baby zombie
        BrtsmCas = Molotov,                     // FireTypeEleven
        Tornado = Molotov,
        SmokePuff1 = ToxicFart,
        ToxinCloud = ToxicFart,
        VenomBlob = ToxicFart,
        AcidBlob = Acid1,                       // always named together
        BulletAcid = Acid2,
        Venom = Acid3,
        ToxinGrenade = Acid1,
        ToxinGrenadeFlare = Acid2,
        ToxinGrenadeBullet = Acid3,
        SmokeParticle2 = Freeze,                // FireTypeSixteen
        IceBlast = Freeze,
        Bolt = Freeze,
        LongSword = Shrapnel1,
        LongFlameSword = Shrapnel2,
        LongPoisonSword = Shrapnel3,
        BulletLaser = Shrapnel1,
        BulletLaserFlare = Shrapnel2,
        BulletLaserBullet = Shrapnel3,
        Armor2 = HolyAura,                      // FireRandomDirectionTypeTwenty
        Beam = HolyAura,
        BulletInk = HolyAura,
        M16Cas = HandGrenade,                   // FireTypeTwentyOne
        InkRainBolt = HandGrenade,
        SawBlade = HandGrenade,
        MeatSliver = ExplodingZombiePice1,
        VomitThrowerAmmoFire = ExplodingZombiePice1,
        VomitThrowerAmmoPoison = ExplodingZombiePice2,
        VomitThrowerAmmoVomit = ExplodingZombiePice3,
        Boomerang = ExplodingZombiePice1,
        BoomerangFlare = ExplodingZombiePice2,
        BoomerangBullet = ExplodingZombiePice3,
        SlugCas = Knife,                        // FireTypeTwentyFive
        Shuriken = Knife,
        MechanCas = ToxicGrenade,               // FireTypeTwentySix
        ChemicalBomb = ToxicGrenade,
        Spark = ToxicGrenade,
        IntenseDirtyInk = Claymore,
        Arrow = Claymore,
        SwordImpact = Skull1,
        _357SilverStar = Skull1,
        _357Silver = Skull2,
        _357SilverFlare = Skull3,
        MtrS = AtomicNade,                      // FireTypeThirtyOne
        RocketLauncher = AtomicNade,
        SawBladeFast = AtomicNade,
        ExplTest = Napalm,                      // FireTypeThirtyTwo
        FlameThrower = Napalm,
        InkFlamethrower = Napalm,
        BlowtorchAmmo = Napalm,
        Flame = Napalm,
        Giblet3 = AtomicShrapnel,               // FireTypeThirtyThree
        FlameSword = AtomicShrapnel,
        Explosion = AtomicShrapnel,
        TankProjectile = ThrowedZombiePiece1,   // thrown by enemies at players, one of three at random
        SbfProjectile = ThrowedZombiePiece2,
        BfgBeam = ThrowedZombiePiece3,
        Disc = ThrowedZombiePiece1,
        DiscFlare = ThrowedZombiePiece2,
        DiscBullet = ThrowedZombiePiece3,
        InkBubble = BallonRed,                  // always named together, never hit anything
        InkBucket = BallonYellow,
        InkBlob = BallonPurple,
        Smoke = BallonRed,
        SmokeFlare = BallonYellow,
        SmokeBullet = BallonPurple,
        FleshPiece32 = MiniGun,                 // FireTypeForty
        Spear = MiniGun,
        Random = -2,                            // a random Fire1 to Fire3 texture; never a table index


    }

    /// <summary>
    /// A direction with eight possible values
    /// </summary>
    public enum Direction6
    {
        /// <summary>
        /// Despite the name there are eight directions, Up = 0 through DownRight = 7.
        /// </summary>
        Up = 0,
        Down,
        Left,
        Right,
        UpLeft,
        UpRight,
        DownLeft,
        DownRight,
        /// <summary>
        /// No direction. It follows DownRight as 8, since FlagScene keeps nine texture columns per
        /// frame indexed by direction.
        /// </summary>
        None,

        // FENNOMEX's compass names for the same directions (North is Up).
        North = Up,
        NorthEast = UpRight,
        NorthWest = UpLeft,
        East = Right,
        West = Left,
    }

    /// <summary>
    /// The class of an enemy
    /// </summary>
    public enum EnemyClass
    {
        // FENNOMEX's names follow each class: Enemy's decisions know only these five. The
        // members stay in value order, so ToString prints the first name ("Critter", "Static").
        Normal = 0,             // Normal Zombies
        Undead = Normal,        // melee list, spawned as the normal zombies
        NORMAL_WALKER = Normal,
        WeakEnemy = Normal,
        Elite,                  // Bigger, harder zombies
        Animal = Elite,         // ranged list, spawned with the elite stats
        Big = Elite,
        Looter = Elite,
        Special,                // Zombies with special attacks or behavior
        Boss = Special,         // special list
        Spider = Special,
        Critter,                // Critter
        TankBoss = Critter,     // left out of the kill count and paid least, like the critters from corpses
        Static,                 // FlyingSkull for example
        Deceased = Static,      // never picked as a random enemy
        Event = Static,         // never sent at map tiles, as Static enemies are not
        EventEnemey = Static,
    }


    /// <summary>
    /// Gamemode x
    /// </summary>
    public enum LevelDifficulty
    {
        // FENNOMEX's names follow each level: the menu makes only these three, and the value
        // is saved as an int and indexes Level's tables of four. Value order keeps ToString on
        // the first name.
        /// <summary>
        /// The order sets the indexes into Level's difficulty tables and the score factor, so do
        /// not reorder.
        /// </summary>
        Easy = 0,
        PANSY = Easy,               // x0.35 beside x1.8, as Easy x0.5 beside Hard x1.8 elsewhere
        Normal,
        Medium = Normal,            // the Easy, Medium, Hard damage chain
        Hard,
        NF2N_ING_SOILLED = Hard,
        Dense = Hard,               // reads the hard* tables
        Casual = Hard,              // play past day 40 goes on only where the run is not ended, as for Hard
    }

    /// <summary>
    /// A level type.
    /// </summary>
    public enum LevelType
    {
        Desert = 0,
        Forest,
        Farmland,
    }

    /// <summary>
    /// A gun has an SFX type
    /// </summary>
    public enum SfxType
    {
        None = -1,              // None and Undefined are the placeholders the sound loader skips
        scream = 0,
        Gun_1 = 1,
        yeah = 2,
        Bla = 3,
        Blip1 = 4,
        Click2 = 5,
        Gun_2 = 6,
        Gun_3 = 7,
        Gun_4 = 8,
        beepNoNo = 9,
        beep29 = 10,
        cash = 11,
        drinking = 12,
        dropping = 13,
        countdown=14,
        ready=15,
        /// <summary>
        /// Implicit values continue from ready = 15, as the trailing numbers show.
        /// </summary>
        explosion1, //16
        
        groan1, // 17
        ugh,    // 18
        hit1,   // 19
        
        nohit, // 20
        girlhit1, // 21
        girlhit2, // 22

        pickup, // 23
        doubleshot2,//24
        fart1,//25
        fart2,//26
        fart3,//27
        angry1,//28
        cheer1,//29
        flamer,//30
        fireexplo,//31
        bottle1,
        hammering,
        dogbarks,
        /// <summary>
        /// 36 is explicit and 35 is GameOverDrone. Inserting an entry above here shifts every implicit
        /// value down to Zombie_Death_Dark1 (67).
        /// </summary>
        chickenhen = 36,
        firedmg,
        Ambient_Night_brains1,
        chainsaw_action,
        chainsaw_equiped,
        Burst,
        Crow,
        Rabbit,
        sniper,
        grenadelauncher,
        explosion2,
        gun_5,
        bullethit,
        bullethit2,
        ohyes,
        Ambient_Day_Mystery1,
        Ambient_Day_Mystery2,
        Ambient_Day_Mystery3,
        Ambient_Day_Mystery4,
        Ambient_Day_Monster1,




        Ambient_Night_Monster2,
        Ambient_Night_Monster3,
        Ambient_Night_Monster4,
        Ambient_Bird1,
        Ambient_Bird2,
        Ambient_Bird3,
        Footsteps_grassy,
        Footsteps_grassy2,
        Footsteps_grassy_fast,
        Footsteps_grassy2_fast,
        Zombie_Hit_Dark1,
        Zombie_Death_Dark1,
        /// <summary>
        /// 68 and 70 are skipped here and given below. Later entries continue from 72, up to why = 117.
        /// </summary>
        flamethrower_shot = 69,
        Biothrower_shot = 71,
        baumenu_change_category,
        baumenu_click_builditem,
        baumenu_click_error,
        camera_click,
        Ambient_Night_brains2,
        Zombie_Hit1,
        Zombie_Hit2,
        Zombie_Hit3,
        Zombie_Hit4,
        Boar,
        minigun2,
        malehit1,
        malehit2,
        femaledying,
        maledying,
        flyby,
        haa,
        levelok,
        impact,
        zombieidle1,
        zombieidle2,
        zombieidle3,
        buzz,
        scoreattention,
        scorecount,
        winn,
        crash,
        Lost,
        Jump,
        haa2,
        haa3,
        harmonica1,
        zombieattack1,
        zombieattack2,
        timerbeep,
        metallclick,
        hihihi,
        haa4,
        specialactive,
        pickupblip,
        win3,
        heroscorewin1,
        long_day_ambient,
        long_night_ambient,
        heavyMGun,
        /// <summary>
        /// Undefined stays fixed at 150 rather than following the last entry, so arrays sized by
        /// it have spare slots.
        /// </summary>
        why,
        // FENNOMEX's names. Where a member above is the same sound in the same role the name
        // is an alias of it and shares its sound slot (the loader fills each slot under one of the
        // value's names); the others take the free values 35, 68, 70 and 118 to 149, all below
        // the 150 sound slots.
        Sfx0 = scream,                          // the name is the value: Sfx87 is flyby, played for the overfly
        Sfx87 = flyby,
        sound_effect5 = Click2,                 // the name is the value, as for Sfx0 and Sfx87
        sound_effect15 = ready,
        sound_effect26 = fart2,
        ZombieHit1 = Zombie_Hit1,
        ZombieHit2 = Zombie_Hit2,
        ZombieHit3 = Zombie_Hit3,
        ZombieHit4 = Zombie_Hit4,
        PickUp = pickup,                        // the loader parses names ignoring case, so PickUp must not be a second value
        FlameThrower = flamethrower_shot,
        CountdownBeep = countdown,
        ExplosionFire1 = explosion1,            // played together with ExplosionFire2
        ExplosionFire2 = explosion2,
        FemaleDeath = femaledying,
        MaleDeath = maledying,
        sndHurtGirl1 = girlhit1,                // player voices, two per gender
        sndHurtGirl2 = girlhit2,
        sndHurtBoy1 = malehit1,
        sndHurtBoy2 = malehit2,
        Walking1 = Footsteps_grassy,            // alternating footsteps
        Walking2 = Footsteps_grassy2,
        Running = Footsteps_grassy_fast,
        sndAmbientBreakingGlass = Ambient_Day_Mystery1, // the five day ambience shuffles
        sndAmbientArrows = Ambient_Day_Mystery2,
        sndAmbientGhosts = Ambient_Day_Mystery3,
        sndAmbientChains = Ambient_Day_Mystery4,
        sndAmbientUnholiness = Ambient_Day_Monster1,
        NightAmbience = long_night_ambient,     // the night loop
        MinigunShot = chainsaw_equiped,         // loops while gun id 6 (Player.GunIds.Chainsaw) is held
        MenuMove = Blip1,
        Tick = Blip1,
        MenuSelect = Click2,
        TextEdit = Click2,
        Negative = beepNoNo,
        Error = beepNoNo,
        TextEditMax = beepNoNo,
        MoveError = baumenu_click_error,        // build menu: no building here
        MoveMenu = baumenu_change_category,     // build menu opened
        AmmoOrWeapon = pickupblip,
        AmmoPickup = pickupblip,
        PowerUp = specialactive,
        Gun_change = metallclick,               // weapon switched
        WeaponNextPrev = metallclick,
        Shotgun = doubleshot2,
        Explo_small1 = fireexplo,
        BulletFireFall = firedmg,
        NewHit1 = bullethit,
        ZombieBeeingHit = hit1,
        ZombieHurt = groan1,
        ZombieKill = Zombie_Death_Dark1,
        Taunt = zombieattack1,
        Chomp = zombieattack2,
        CrowdsManiac = cheer1,
        MonsterRage = angry1,
        MansionRepair = hammering,
        Victory = winn,
        GameOverStinger = Lost,
        LevelStart = levelok,
        ResultsJingle = heroscorewin1,
        ScoreTally = scoreattention,
        UIMenu_NumberGoingUp = scorecount,      // the score counts up, then rests
        UIMenu_NumberRest = scoreattention,
        ScoreRollingByMissionStar = scorecount,
        ScoreRollingByStopped = scoreattention,
        Title_AddingRandomNoise = buzz,
        ZombieGame_FireworkBurst_1 = Burst,
        GameOverDrone = 35,
        DayStartGong = 68,
        DayEndBell = 70,
        sndDayDynamic = 118,                    // day and night tracks, kept apart: SoundPlayer finds cooldown groups by name text
        sndNightDynamic = 119,
        sndAmbientWolf = 120,                   // the night ambience shuffles
        sndAmbientRandomOwl = 121,
        Polichinela_45 = 122,                   // the seven day-title sounds picked at random
        Fire5x0 = 123,
        OprichnikShoot = 124,
        SfxDoorLok2 = 125,
        Gasp1 = 126,
        Sabre2 = 127,
        GunClipIn1 = 128,
        SplatWiggle1 = 129,                     // the five splats picked at random
        SplatSoft1 = 130,
        SplatSoft2 = 131,
        SplatMeat1 = 132,
        SplatMeat2 = 133,
        Slime1 = 134,                           // the three slimes picked at random
        Slime2 = 135,
        Slime3 = 136,
        Barrel = 137,
        Bubbling = 138,
        BUILDSTAR = 139,
        Crusher = 140,
        bossSkull = 141,
        AK47_reload = 142,
        Gun_reload = 143,
        GunRaked = 144,
        AkShotSoundAndScratch = 145,            // golden AK-47 shot
        TommySoubi = 146,                       // mini power-up shot
        Tube = 147,
        Fireworks = 148,
        NewContent = 149,

        // Upper bound for the sfx values in this enum
        Undefined = 150,
    }

    /// <summary>
    /// Enumarator for the different spawn bubbles
    /// Used by the zombie spawner
    /// </summary>
    public enum SpawnBubblesType
    {
        None = -1,
        BioHazard = 0, // Green bubbles in case of a toxic explosion or something
        Fire = 1,      // Firy fire
    }

    /// <summary>
    /// Enumerata the spawn direction
    /// </summary>
    public enum SpawnDirection
    { West = 0, SouthWest, South, SouthEast, East, Farm, None = -1, Random = -1,
        /// <summary>
        /// FENNOMEX's names. A dying enemy frees its slot in the five per-direction counters
        /// unless it carries NotAvailable, and enemies start at None, so both are -1. Anywhere is
        /// stored on the enemy it spawns too, so it is -1 as well. Middle only skips the distance
        /// check around the house, which fits the mansion area (Farm).
        /// </summary>
        NotAvailable = -1, Anywhere = -1, Middle = Farm }

    /// <summary>
    /// Level type. Each level has a special ability that changes the gameplay.
    /// It also has a special unlockable item. 
    /// </summary>
    public enum SpecialAbility
    {
        Molotov = 0, 
        ToxicFarts,
        Rage,
        /// <summary>
        /// The explicit 4 leaves 3 unused. Grenade through Balloons run from 5 to 9.
        /// </summary>
        HolyAura=4,
        Grenade,
        KnifeThrowing,
        ToxicGrenade,
        GoldenAk47,
        Balloons,
        // FENNOMEX's names for the same nine abilities (one switch lists all nine, so each
        // keeps its own value).
        Heal = HolyAura,            // calls DoHolyAura
        MassiveFire = ToxicFarts,   // plays fart1..3 and spreads poison
        FireBlast = Molotov,        // aimed fire blast
        PoisonPropaganda = ToxicGrenade, // a spread of poison shots
        ImplosionPoison = Grenade,  // one implosion at the player
        Surround = KnifeThrowing,   // shots all around the player
        TerrorFromAbove = Balloons, // strays coming down around the player
    }

    /// <summary>
    /// Talk bubble enum
    /// </summary>
    public enum TalkBubbleType
    {
        None = -1,
        Yeah = 0,
        ThinkTeacherBrain,
        ThinkSchoollunch,
    }
}
