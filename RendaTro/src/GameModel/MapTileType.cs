/*
 * Data record for a map tile type, read through the content pipeline as public fields for its id,
 * name, sprite asset names, minimap colour and gameplay values. Fields marked
 * ContentSerializerIgnore are skipped by the serializer, so the sprite arrays, BoundingBox and
 * HasBoundingBox keep their defaults after loading until other code fills them.
 */
using Microsoft.Xna.Framework;
using RendaTro.Engine2D.SpriteEngine;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RendaTro.GameModel;


namespace RendaTro.GameModel
{
    public class MapTileType
    {
        public int Id;
        public string Name;
        public string SpriteAssetName;
        public string SpriteAssetUpName;
        public string SpriteAssetUpMiddleName;
        public string SpriteAssetUpBackName;
        public string SpriteAssetUpLeftName;
        public string SpriteAssetUpRightName;
        public string SpriteAssetRoofName;
        public Color MinimapColor;
        public float BlockValue;
        public float YScale;
        public float Damage;

        public float Width;
        public float Height;
        public float Deep;

        public int Charges;

        public int[] Remainder;

        public float ShadowOffsetFront;
        public float ShadowOffsetMiddle;
        public float ShadowOffsetBack;

        public float GrowTime;
        public bool IsAttackable;
        public bool CanTriggerExplosion;

        public int GrowResultDropItemId;

        public bool IsDummy;

        public float CleanUpTime;

        public bool IsOverJumpable;

        public bool NeedExplosionToOverbuild;

        public float BaitRadius;
        public float ExplosionEffectFactor;

        public int TriggerCounter;

        /// <summary>
        /// Tile ids the game compares Id with by name.
        /// </summary>
        public const int _6020 = 6020;
        public const int _8020 = 8020;
        public const int _8021 = 8021;
        public const int _8022 = 8022;
        public const int _8023 = 8023;
        public const int _8024 = 8024;
        public const int _8025 = 8025;
        public const int _8026 = 8026;

        /// <summary>
        /// Each ignored sprite field is an array, so more than one texture can be stored for it;
        /// all are null until assigned.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D[] Sprite;
        [ContentSerializerIgnore]
        public Texture2D[] SpriteUp;
        [ContentSerializerIgnore]
        public Texture2D[] SpriteUpMiddle;
        [ContentSerializerIgnore]
        public Texture2D[] SpriteUp_Back;
        [ContentSerializerIgnore]
        public Texture2D[] SpriteUpLeft;
        [ContentSerializerIgnore]
        public Texture2D[] SpriteUpRight;
        [ContentSerializerIgnore]
        public Texture2D[] Sprite_Roof;
        [ContentSerializerIgnore]
        public BoundingBox BoundingBox;

        /// <summary>
        /// Kept as a separate flag because BoundingBox is a struct and cannot be null; false after
        /// loading.
        /// </summary>
        [ContentSerializerIgnore]
        public bool HasBoundingBox;

        /// <summary>
        /// The public parameterless constructor lets the content serializer create instances before
        /// filling the fields.
        /// </summary>
        public MapTileType()
        { 
        }

    }
}
