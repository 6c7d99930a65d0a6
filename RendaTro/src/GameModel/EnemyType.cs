/*
 * Describes one enemy type as data for the content serializer: size, shadow, animation, behaviour
 * chances, explosion and drop multipliers, and spawning and shooting settings. Some properties
 * wrap private fields and others are auto-properties. Every public get/set property not marked
 * ContentSerializerIgnore is read from content in the same way. The run and crap asset names come
 * from content, while the matching Texture2D arrays and the bounding box are skipped by the
 * serializer and must be set in code after loading.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RendaTro.GameModel
{
    public class EnemyType
    {
        #region Variablen
        private int mId = 0;
        private string mName;
        private float mWidth;
        private float mHeight;
        private float mDeep;
        /// <summary>
        /// Vector3 is a struct, so both shadow vectors start as zero vectors until content or a
        /// setter supplies values.
        /// </summary>
        private Vector3 mShadowOffset = new Vector3();
        private Vector3 mShadowScale = new Vector3();
        private string mImgAssetRunRight0;
        private string mImgAssetRunDown0;
        private string mImgAssetRunUp0;
        private string mImgAssetCrapRight0;
        private string mImgAssetCrapDown0;
        private string mImgAssetCrapUp0;
        private Texture2D[] mSpriteRunDown0 = null;
        private Texture2D[] mSpriteRunRight0 = null;
        private Texture2D[] mSpriteRunUp0 = null;
        private Texture2D[] mSpriteCrapDown0 = null;
        private Texture2D[] mSpriteCrapRight0 = null;
        private Texture2D[] mSpriteCrapUp0 = null;
        private Texture2D mSpecialSplatter1T2D;
        private Texture2D mSpecialSplatter2T2D;
        private BoundingBox mBoundingBox; 
        private float mAnimSpeed;
        private int mJumpChance = 0;
        #endregion
        #region Properties

        /// <summary>
        /// Properties like this one only forward to their private field with no checks, so any
        /// value, including a negative size, is stored as given.
        /// </summary>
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
        public float Width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }
        public float Height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }
        public float Deep
        {
            get { return mDeep; }
            set { mDeep = value; }
        }

        public float AnimSpeed
        {
            get { return mAnimSpeed; }
            set { mAnimSpeed = value; }
        }

        /// <summary>
        /// JumpChance is held as an int and never clamped here, so out-of-range values from content
        /// are kept as given.
        /// </summary>
        public int JumpChance
        {
            get { return mJumpChance; }
            set { mJumpChance = value; }
        }

        /// <summary>
        /// Auto-properties without initializers start at their type defaults: false for bools, 0
        /// for numbers, null for arrays and the zero vector for Scale.
        /// </summary>
        public bool CanBeCrap
        {
            get;
            set;
        }

        public Vector3 Scale
        {
            get;
            set;
        }

        public Vector3 ShadowOffset
        {
            get { return mShadowOffset; }
            set { mShadowOffset = value; }
        }
        public Vector3 ShadowScale
        {
            get { return mShadowScale; }
            set { mShadowScale = value; }
        }
        public bool LetBulletsThrough
        {
            get;
            set;
        }

        /// <summary>
        /// Category and IdleSound are enum-typed, so content must name members of EnemyClass and
        /// SfxType, and an unset value is the enum's zero value.
        /// </summary>
        public EnemyClass Category
        {
            get;
            set;
        }

        public float DiggingOutOfEarthTime
        {
            get;
            set;
        }

        public SfxType IdleSound
        {
            get;
            set;
        }

        public int IdleSoundChance
        {
            get;
            set;
        }
        public float IdleSoundNextChanceTime
        {
            get;
            set;
        }

        /// <summary>
        /// These floats are stored as given, and nothing here ties the two explode ranges or the
        /// three exploding factors to each other.
        /// </summary>
        public float ExplodeNearBuildingRange
        {
            get;
            set;
        }

        public float ExplodeNearPlayerRange
        {
            get;
            set;
        }

        public float ExplodingForceDamageFactor
        {
            get;
            set;
        }

        public float ExplodingForceRadiusFactor
        {
            get;
            set;
        }

        public float ExplodingParticleCountFactor
        {
            get;
            set;
        }

        /// <summary>
        /// Each run asset name pairs with the SpriteRun array of the same direction below. The
        /// names come from content, but the arrays do not.
        /// </summary>
        public string ImgAssetRunDown0
        {
            get { return mImgAssetRunDown0; }
            set { mImgAssetRunDown0 = value; }
        }
        
        public string ImgAssetRunRight0
        {
            get { return mImgAssetRunRight0; }
            set { mImgAssetRunRight0 = value; }
        }

        public string ImgAssetRunUp0
        {
            get { return mImgAssetRunUp0; }
            set { mImgAssetRunUp0 = value; }
        }
        /// <summary>
        /// Crap asset names likewise pair with the SpriteCrap arrays of the same direction.
        /// </summary>
        public string ImgAssetCrapDown0
        {
            get { return mImgAssetCrapDown0; }
            set { mImgAssetCrapDown0 = value; }
        }

        public string ImgAssetCrapRight0
        {
            get { return mImgAssetCrapRight0; }
            set { mImgAssetCrapRight0 = value; }
        }

        public string ImgAssetCrapUp0
        {
            get { return mImgAssetCrapUp0; }
            set { mImgAssetCrapUp0 = value; }
        }

        /// <summary>
        /// HasSpecialSplatter and the particle id are independent properties, so the id keeps its
        /// value even when the flag is false.
        /// </summary>
        public bool HasSpecialSplatter
        {
            get;
            set;
        }

        public int ImgAssetSpecialSplatterParticleId
        {
            get;
            set;
        }

        public float ForceFactor
        {
            get;
            set;
        }

        public float ShockFactor
        {
            get;
            set;
        }

        public float ExplosionFactor
        {
            get;
            set;
        }

        public bool ExplodesIfDead
        {
            get;
            set;
        }

        public bool CanRunFastOnAggro
        {
            get;
            set;
        }

        public float WalkSpeedFactor
        {
            get;
            set;
        }

        /// <summary>
        /// A factor left unset stays 0f. A base value of 10 multiplied by it gives 0, while a
        /// factor of 1 leaves the 10 unchanged.
        /// </summary>
        public float HitpointsFactor
        {
            get;
            set;
        }

        public float AttackDamageFactor
        {
            get;
            set;
        }

        /// <summary>
        /// Min and max factors are separate values, and nothing in this class checks that the min
        /// is not larger than the max.
        /// </summary>
        public float MinBrainsFactor
        {
            get;
            set;
        }

        public float MaxBrainsFactor
        {
            get;
            set;
        }

        public float MinFliesFactor
        {
            get;
            set;
        }

        public float MaxFliesFactor
        {
            get;
            set;
        }

        public float MinMaggotFactor
        {
            get;
            set;
        }

        public float MaxMaggotFactor
        {
            get;
            set;
        }

        public float DropChancePowerUpFactor
        {
            get;
            set;
        }

        public float DropChanceNewGunFactor
        {
            get;
            set;
        }

        public float DropChanceMoneyFactor
        {
            get;
            set;
        }

        public float DropChanceHealthFactor
        {
            get;
            set;
        }


        public float DropChanceAmmoFactor
        {
            get;
            set;
        }

        public float AggroRangeFactor
        {
            get;
            set;
        }

        public bool AtomicImunity
        {
            get;
            set;
        }

        /// <summary>
        /// Arrays are returned by reference, so changing an element through one caller changes it
        /// for every user of this EnemyType. The array stays null until it is set.
        /// </summary>
        public int[] SpawnOtherEnemy
        {
            get;
            set;
        }

        public float SpawnChancePerSec
        {
            get;
            set;
        }

        public bool CanFireShots
        {
            get;
            set;
        }
        
        /// <summary>
        /// The cool-down is independent of CanFireShots, and nothing here enforces a positive
        /// value.
        /// </summary>
        public float FireShotCoolDown
        {
            get;
            set;
        }

        /// <summary>
        /// BulletTypes is returned by reference in the same way as SpawnOtherEnemy, so edits to its
        /// elements are seen by every holder.
        /// </summary>
        public int[] BulletTypes
        {
            get;
            set; 
        }


        /// <summary>
        /// The bounding box is skipped by the serializer. As a struct it starts all zero, so bounds
        /// read before code sets them cover only the origin.
        /// </summary>
        [ContentSerializerIgnore]
        public BoundingBox BoundingBox
        {
            get { return mBoundingBox; }
            set { mBoundingBox = value; }
        }
        /// <summary>
        /// These texture arrays stay null after loading until code assigns them, so indexing one
        /// before then throws NullReferenceException.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D[] SpriteRunDown0
        {
            get { return mSpriteRunDown0; }
            set { mSpriteRunDown0 = value; }
        }
        [ContentSerializerIgnore]
        public Texture2D[] SpriteRunRight0
        {
            get { return mSpriteRunRight0; }
            set { mSpriteRunRight0 = value; }
        }

        [ContentSerializerIgnore]
        public Texture2D[] SpriteRunUp0
        {
            get { return mSpriteRunUp0; }
            set { mSpriteRunUp0 = value; }
        }

        [ContentSerializerIgnore]
        public Texture2D[] SpriteCrapDown0
        {
            get { return mSpriteCrapDown0; }
            set { mSpriteCrapDown0 = value; }
        }

        [ContentSerializerIgnore]
        public Texture2D[] SpriteCrapRight0
        {
            get { return mSpriteCrapRight0; }
            set { mSpriteCrapRight0 = value; }
        }

        [ContentSerializerIgnore]
        public Texture2D[] SpriteCrapUp0
        {
            get { return mSpriteCrapUp0; }
            set { mSpriteCrapUp0 = value; }
        }
        #endregion
    }
}
