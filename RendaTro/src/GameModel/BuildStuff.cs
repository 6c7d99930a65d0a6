/*
 * Holds data records for buildable items and dropped items. BuildStuffType's settings come through
 * the content pipeline, while CostString and Sprite are skipped by the serializer and keep their
 * defaults after loading. A DroppedItem gets a random horizontal velocity, blend-out times scaled
 * from its item type's ShowTime and a tile cell derived from its world position; its Update only
 * advances DisplayTimer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace RendaTro.GameModel
{
    public class BuildStuffType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string DisplayText { get; set; }
        public string SpriteAssetName { get; set; }

        [ContentSerializerIgnore]
        public string CostString { get; set; }

        public float Cooldown { get; set; }
        public float BuildTime { get; set; }
        public float ShowTime { get; set; }

        public int Cost {get; set;}
        public int CategoryId { get; set; }
        public int CategoryPos { get; set; }
        public bool IsMultiBuild { get; set; }

        public string ToolTipLine1 { get; set; }
        public string ToolTipLine2 { get; set; }
        public string ToolTipLine3 { get; set; }
        public string ToolTipLine4 { get; set; }

        public Color ToolTipColor1 { get; set; }
        public Color ToolTipColor2 { get; set; }
        public Color ToolTipColor3 { get; set; }
        public Color ToolTipColor4 { get; set; }

        [ContentSerializerIgnore]
        public Texture2D Sprite { get; set; }

    }

    public class DroppedItem
    {
        public InGameItemType mItemType;
        public Vector3 Position;
        public Point TilePosition;

        public float DisplayTimer;
        public float ShowBlendOutStartTime;
        public float ShowBlendOutEndTime;

        public float mXVelo;
        public float mZVelo;

        public DroppedItem(InGameItemType itemType, Vector3 position)
        {
            this.mItemType = itemType;
            this.Position = position;
            this.DisplayTimer = 0;

            mXVelo = GameUtilities.RandomFloat(-4f, 4f);
            mZVelo = GameUtilities.RandomFloat(-2f, 2f);
            // With ShowTime 10 these give 9 and 1.
            ShowBlendOutStartTime = mItemType.ShowTime * 0.9f;
            ShowBlendOutEndTime = mItemType.ShowTime * 0.1f;

            // World X and Z map to 10-unit tiles, negated and truncated toward zero: X -25 gives
            // tile 2 and Z -37 gives 3, while X 5 gives -0.5, which truncates to 0.
            this.TilePosition.X = (int)(-this.Position.X / 10f);
            this.TilePosition.Y = (int)(-this.Position.Z / 10f);
        }

        public void Update(float elapsedTimeInSec)
        {
            DisplayTimer += elapsedTimeInSec;
        }
    }
}
