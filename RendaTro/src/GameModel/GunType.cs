using System.Xml.Serialization;

namespace RendaTro.GameModel
{
    /// <summary>
    /// Data record for one gun model, filled from content data. The public fields define the
    /// serialized shape, so renaming or retyping one changes the content format this class reads.
    /// </summary>
    public class GunType
    {
        public int Id;                                          // Number of the gun
        public string Name;                                     // Get the name of the gun type
        public string DisplayName;                              // Get the display name of the gun type
        public string DisplayHelp;                              // Get the display Help of the gun type
        public string IconSpriteAssetName;                      // Get the Icon sprite name of the gun type
        public SfxType GunSfx;                                  // Get the gun sounds name of the gun type
        public float Unprecision;                               // Get the gun precision level
        public int StartAmmo;                                   // Start Ammo Count
        public AmmoType AmmoType;                               // Ammunition name
        public float CoolDown;                                  // Cooldown time
        public float KickBackGun;                               // Kickback
        /// <summary>
        /// Id of the item this gun drops, kept apart from this gun's own Id.
        /// </summary>
        public int InGameItemId;                                // Which gun will be dropped
        public BulletType BulletType;                          // What kind of bullets does this gun use
        public float SpawnBulletsTime;
        /// <summary>
        /// LevelStartDropDay and LevelEndDropDay together set the range of days in which this gun
        /// drops as loot.
        /// </summary>
        public int LevelStartDropDay;                           // Witch day this gun will appear as loot
        public int LevelEndDropDay;                             // until this level it will be a good drop 

        /// <summary>
        /// Id of the sniper gun. Player.AddNewGun stores a gun at mGuns[Id], so ids follow
        /// Player.GunIds.
        /// </summary>
        public const int Sniper = (int)Player.GunIds.Sniper;

        /// <summary>
        /// Stand images exist for five facings only, while the muzzle flash data below covers all
        /// eight Direction6 values.
        /// </summary>
        public string ImgAssetStandRight;
        public string ImgAssetStandUp;
        public string ImgAssetStandDown;
        public string ImgAssetStandUpRight;
        public string ImgAssetStandDownRight;
        public string ImgAssetCartridge;

        /// <summary>
        /// One muzzle flash offset per facing, set apart from the flash images so positions can be
        /// tuned in data without touching the art.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 MuzzleFlashRightOffset;
        public Microsoft.Xna.Framework.Vector3 MuzzleFlashDownOffset;
        public Microsoft.Xna.Framework.Vector3 MuzzleFlashUpOffset;
        public Microsoft.Xna.Framework.Vector3 MuzzleFlashLeftOffset;
        public Microsoft.Xna.Framework.Vector3 MuzzleFlashUpRightOffset;
        public Microsoft.Xna.Framework.Vector3 MuzzleFlashDownRightOffset;
        public Microsoft.Xna.Framework.Vector3 MuzzleFlashUpLeftOffset;
        public Microsoft.Xna.Framework.Vector3 MuzzleFlashDownLeftOffset;

        /// <summary>
        /// Asset names for the eight muzzle flash textures. The Sprite* fields below are loaded
        /// from these and are never serialized.
        /// </summary>
        public string ImgAssetMuzzleFlashRight;
        public string ImgAssetMuzzleFlashDown;
        public string ImgAssetMuzzleFlashUp;
        public string ImgAssetMuzzleFlashLeft;
        public string ImgAssetMuzzleFlashUpRight;
        public string ImgAssetMuzzleFlashUpLeft;
        public string ImgAssetMuzzleFlashDownRight;
        public string ImgAssetMuzzleFlashDownLeft;

        /// <summary>
        /// Kept out of serialization, so this is null after loading until runtime code loads
        /// IconSpriteAssetName into it.
        /// </summary>
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D IconSprite;

        #region Transient Data Members

        // Transient member variables designed for easy access and efficient run-time performance.
        // These members will NEVER be serialized!
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D SpriteStandUp;

        /// <summary>
        /// Like SpriteStandUp, this is runtime-only and stays null until the matching ImgAsset*
        /// name is loaded.
        /// </summary>
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D SpriteStandDown;

        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D SpriteStandRight;

        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D SpriteStandUpRight;

        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D SpriteStandDownRight;

        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D SpriteMuzzleUp;
        
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D SpriteMuzzleDown;
        
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D SpriteMuzzleRight;
        
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D SpriteMuzzleLeft;
       
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D SpriteMuzzleUpLeft;
       
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D SpriteMuzzleDownLeft;
      
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D SpriteMuzzleUpRight;
      
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D SpriteMuzzleDownRight;

        /// <summary>
        /// Runtime texture for ImgAssetCartridge; not serialized.
        /// </summary>
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D CartridgeSprite;

        #endregion
    }
}
