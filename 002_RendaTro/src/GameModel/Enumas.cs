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
        Montana=0,
        Arizona,
        Kansas,
        LA,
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
    }

    /// <summary>
    /// The class of an enemy
    /// </summary>
    public enum EnemyClass
    {
        Normal = 0,             // Normal Zombies
        Elite,                  // Bigger, harder zombies
        Special,                // Zombies with special attacks or behavior
        Critter,                // Critter
        Static,                 // FlyingSkull for example
    }


    /// <summary>
    /// Gamemode x
    /// </summary>
    public enum LevelDifficulty
    {
        /// <summary>
        /// The order sets the indexes into Level's difficulty tables and the score factor, so do
        /// not reorder.
        /// </summary>
        Easy = 0,
        Normal,
        Hard,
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
        Unknown = -1,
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
        /// The explicit 36 leaves 35 unused. Inserting an entry above here shifts every implicit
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
        /// The explicit values skip 68 and 70. Later entries continue from 72, up to why = 117.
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
        /// Count stays fixed at 150 rather than following the last entry, so arrays sized by Count
        /// have spare slots.
        /// </summary>
        why,

        // Upper bound for the sfx values in this enum
        Count = 150,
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
    { West = 0, SouthWest, South, SouthEast, East, Farm, None = -1, Random = -1 }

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
