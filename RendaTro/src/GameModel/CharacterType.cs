/*
 * Holds the settings of one character type as a plain data object for the content serializer:
 * identity, size, health, speed, ability and animation values, plus an asset name for each image.
 * Fields marked ContentSerializerIgnore are left out of the content file. They hold textures,
 * bounds and scale matrices that code must assign after loading.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RendaTro.GameModel
{
    public class CharacterType 
    {
        #region Variablen
        private String mImgAssetStandRight;
        private String mImgAssetStandDown;
        private String mImgAssetStandUp;
        private String mImgAssetStandDownRight;
        private String mImgAssetStandUpRight;
        private String mImgAssetDie1;
        private String mImgAssetDie2;
        private String mImgAssetDie3;
        private String mImgAssetIDCard;
        private String mImgAssetFacePix;
        private String mSpecialAbilityIconAssetName;
        private Texture2D mSpriteFacePix = null;
        private Texture2D[] mSpriteStandDownRight = null;
        private Texture2D[] mSpriteStandDown = null;
        private Texture2D[] mSpriteStandUpRight = null;
        private Texture2D[] mSpriteStandRight = null;
        private Texture2D[] mSpriteStandUp = null;
        private Texture2D mSpriteDie1 = null;
        private Texture2D mSpriteDie2 = null;
        private Texture2D mSpriteDie3 = null;
        private int mId = 0;
        private String mName;
        private int mMaxHealth;
        private float mMovementSpeed;

        #endregion

        #region Properties


        public int Id;
        public string Name;
        public string Description;
        public bool IsFemale = false;

        public float Width;
        public float Height;
        public float Deep;
        /// <summary>
        /// Vector3 is a struct, so new Vector3() is the zero vector, and these start at (0,0,0)
        /// until content supplies values.
        /// </summary>
        public Vector3 ModelScale = new Vector3();
        public int MaxHealth;
        public float MovementSpeed;
        public float SpecialAbilityCoolDown;
        public SpecialAbility SpecialAbility;
        public Vector3 ShadowOffset = new Vector3();
        public Vector3 ShadowScale = new Vector3();
        public float AnimSpeed;

        /// <summary>
        /// Asset names are stored as strings in content, and each has a matching Texture2D field
        /// further down that the serializer does not fill.
        /// </summary>
        public string ImgAssetIdCard;
        public string ImgAssetFace;
        public string ImgAssetStandRight;
        public string ImgAssetStandUp;
        public string ImgAssetStandDown;
        public string ImgAssetStandUpRight;
        public string ImgAssetStandDownRight;
        public string ImgAssetDie1;
        public string ImgAssetDie2;
        public string ImgAssetDie3;
        public string SpecialAbilityIconAssetName;

        /// <summary>
        /// Every field from here on is skipped when content is read or written. Each stays null or
        /// zero until code assigns it after the type is loaded.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D SpriteIdCardPix;
        [ContentSerializerIgnore]
        public Texture2D SpriteFacePix;
        [ContentSerializerIgnore]
        public Texture2D SpecialAbilityIconTexture;
        /// <summary>
        /// Standing images are held as one array per direction, five directions in all, while each
        /// die image is a single texture.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D[] SpriteStandDown;
        [ContentSerializerIgnore]
        public Texture2D[] SpriteStandUp;
        [ContentSerializerIgnore]
        public Texture2D[] SpriteStandRight;
        [ContentSerializerIgnore]
        public Texture2D[] SpriteStandDownRight;
        [ContentSerializerIgnore]
        public Texture2D[] SpriteStandUpRight;
        [ContentSerializerIgnore]
        public Texture2D SpriteDie1;
        [ContentSerializerIgnore]
        public Texture2D SpriteDie2;
        [ContentSerializerIgnore]
        public Texture2D SpriteDie3;
        /// <summary>
        /// BoundingBox and Matrix are structs, so these start as all-zero values rather than null.
        /// A zero ScaleMatrix maps any vertex it transforms to the origin.
        /// </summary>
        [ContentSerializerIgnore]
        public BoundingBox BoundingBox;
        [ContentSerializerIgnore]
        public Matrix ScaleMatrix;
        [ContentSerializerIgnore]
        public Matrix ScaleMatrixBig;
        

        #endregion


    }
}
