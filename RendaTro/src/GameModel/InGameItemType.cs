namespace RendaTro.GameModel
{
    /// <summary>
    /// Data for one kind of droppable item. The public fields hold what is serialized.
    /// </summary>
    public class InGameItemType
    {
        private int mId;                                                                // Identifier of this card
        private string mName;                                                           // Get the name of the item type
        private string mSprite_AssetName;
        private string mDropSound_AssetName;
        private Microsoft.Xna.Framework.Graphics.Texture2D mSprite;
        private Microsoft.Xna.Framework.Audio.SoundEffect mDropSound;
        private Microsoft.Xna.Framework.Vector3 mScale;
        private float mShowTime;
        private bool mIsMagnetic;

        public int Id;                                                                // Identifier of this card
        public string Name;                                                           // Get the name of the item type
        public string SpriteAssetName;
        public string DropSoundAssetName;
        public Microsoft.Xna.Framework.Vector3 Scale;
        public float ShowTime;
        public bool IsMagnetic;

        public bool IsPowerUp;

        #region Transient Data Members

        // Transient member variables designed for easy access and efficient run-time performance.
        // These members will NEVER be serialized!
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Audio.SoundEffect DropSound;
        /// <summary>
        /// Runtime-only assets are kept out of serialization. They must be loaded from
        /// SpriteAssetName and DropSoundAssetName before use.
        /// </summary>
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public Microsoft.Xna.Framework.Graphics.Texture2D Sprite;

        #endregion

        /// <summary>
        /// The parameterless constructor lets the content serializer create instances before it
        /// fills the fields.
        /// </summary>
        public InGameItemType() { }
    }
}
