/*
 * GameMap holds one tile-based level: a grid of MapTileType references plus many parallel per-tile
 * arrays (light, spawn counters, timers, marks, hit boxes, render matrices), and rectangles in
 * both tile and "Real" coordinates for spawn zones, safe zones, the house and the mansion. The
 * lookup methods bounds-check tile coordinates and return fixed fallbacks off the map (1.0 for
 * blocking, 0.0 for damage and light), so callers can probe neighbours without their own checks.
 * MakeClone, WriteToBinaryStream and ReadFromBinaryStream each rebuild every per-tile array at
 * WidthInTiles by HeightInTiles. The write and read methods must stay in the same field order, and
 * both rebuild the translation and scale matrices from tile positions instead of storing them.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace RendaTro.GameModel
{
	/// <summary>
	/// A GameMap contains the world information about a level and accompanying density (3D) maps to the map. Each MapTile in
	/// MapTiles[,] objects contain the reference to the MapTileType, which is passed by reference, and can be changed either temporarily
	/// or permanently. Each bit of 'standing in place' information is kept within the below data structures.
	/// </summary>
	public class GameMap
	{
		// Pixel length on side of a tile.
		// Invariant across all instances
		public const float TileSize = 10.0f;
		/// <summary>
		/// Half of TileSize (10 / 2 = 5), kept as its own constant.
		/// </summary>
		public const float TileSizeD2 = 5.0f;

		/// <summary>
		/// Size of the tile grid; every per-tile array is allocated with these two dimensions.
		/// </summary>
		int mWidthInTiles;
		int mHeightInTiles;

		/// <summary>
		/// Width and height minus one, kept in step by the WidthInTiles and HeightInTiles setters;
		/// MakeClone and ReadFromBinaryStream assign them directly instead.
		/// </summary>
		int mWidthInTilesM1;
		int mHeightInTilesM1;

		/// <summary>
		/// Tile positions for the start point and the flag, exposed through StartPos and FlagPos.
		/// </summary>
		Point mStartPos;
		Point mFlagPos;

		/// <summary>
		/// Spawn areas in tile coordinates; each one is cloned and serialized together with its
		/// "Real" counterpart below.
		/// </summary>
		Rectangle mNorthSpawnRectTile;
		Rectangle mSouthSpawnRectTile;
		Rectangle mWestSpawnRectTile;
		Rectangle mEastSpawnRectTile;
		Rectangle mSouthEastSpawnRectTile;
		Rectangle mSouthWestSpawnRectTile;

		/// <summary>
		/// Critter spawn areas in tile coordinates; they have no property here and are only cloned
		/// and serialized.
		/// </summary>
		Rectangle mNorthSpawnRectCritterTile;
		Rectangle mSouthSpawnRectCritterTile;
		Rectangle mWestSpawnRectCritterTile;
		Rectangle mEastSpawnRectCritterTile;

		/// <summary>
		/// Spawn areas in the same units as the float x/z positions that IsValidEnemyPosition
		/// truncates and tests against them.
		/// </summary>
		Rectangle mNorthSpawnRectReal;
		Rectangle mSouthSpawnRectReal;
		Rectangle mWestSpawnRectReal;
		Rectangle mEastSpawnRectReal;
		Rectangle mSouthEastSpawnRectReal;
		Rectangle mSouthWestSpawnRectReal;

		/// <summary>
		/// Safe areas; IsValidEnemyPosition accepts any point inside mPlayerSafeRectReal.
		/// </summary>
		Rectangle mPlayerSafeRectReal;
		Rectangle mPlayerSafeRectTile;

		Rectangle mEnemySafeRectTile;
		Rectangle mEnemySafeRectReal;

		/// <summary>
		/// Public and not marked ContentSerializerIgnore, unlike the members below;
		/// WriteToBinaryStream also stores it first, cast to int.
		/// </summary>
		public AreaType AreaType;

		// Non-Serialized objects

		/// <summary>
		/// [0.0, 1.0] light value for each tile, current only used for decent snowfield lighting
		/// </summary>
		[ContentSerializerIgnore]
		public float[,] LightValues;

		/// <summary>
		/// Is non-zero on spawn tiles only
		/// </summary>
		[ContentSerializerIgnore]
		public int[,] SpawnCount;

		/// <summary>
		/// Is non-zero on spawn tiles only
		/// </summary>
		[ContentSerializerIgnore]
		public float[,] SpawnTimer;

		/// <summary>
		/// Per-tile ids that are written and read with each tile record.
		/// </summary>
		[ContentSerializerIgnore]
		public int[,] ReplaceMapTileIds;

		/// <summary>
		/// Per-tile timer that is not written to the binary stream, so a map read back starts it at
		/// zero.
		/// </summary>
		[ContentSerializerIgnore]
		public float[,] TurretMuzzleFlashTimer;

		/// <summary>
		/// Per-tile direction, stored in the binary stream as an int and cast back to Direction6 on
		/// read.
		/// </summary>
		[ContentSerializerIgnore]
		public Direction6[,] MapTileDirection;

		/// <summary>
		/// Not written to the binary stream; a read map starts every entry at zero.
		/// </summary>
		[ContentSerializerIgnore]
		public float[,] IsBurningTime;

		// Applies to bullet hit squares
		[ContentSerializerIgnore]
		public BoundingBox[,] BulletHitBox;

		/// <summary>
		/// Per-tile counter that is serialized as the last int of each tile record.
		/// </summary>
		[ContentSerializerIgnore]
		public int[,] MapTilesTriggerCounter;

		/// <summary>
		/// The top left tile whose position, when this house explodes, gets replaced by a normal (0,1) landscape tile.
		/// </summary>
		[ContentSerializerIgnore]
		public Point House00Pos;

		/// <summary>
		/// This is the object holding each tiles TileType.  This could obviously be changed to a 1D array for
		/// faster load, but this allows greater permformance when saving.
		/// </summary>
		[ContentSerializerIgnore]
		public MapTileType[,] MapTiles;

		/// <summary>
		/// Per-tile float charge value; it is the second value of each serialized tile record,
		/// after the tile Id.
		/// </summary>
		[ContentSerializerIgnore]
		public float[,] MapTilesCharges;

		/// <summary>
		/// Per-tile cash amount, serialized with each tile.
		/// </summary>
		[ContentSerializerIgnore]
		public int[,] MapTilesCash;

		/// <summary>
		/// Useful for things that need a cooldown
		/// </summary>
		[ContentSerializerIgnore]
		public float[,] MapTileTriggerCooldownTimer;

		/// <summary>
		/// House area in tile units; HouseRectReal holds the counterpart that IsValidEnemyPosition
		/// tests.
		/// </summary>
		[ContentSerializerIgnore]
		public Rectangle HouseRect;

		/// <summary>
		/// Flag position as a Vector3, serialized separately from the tile-coordinate FlagPos.
		/// </summary>
		[ContentSerializerIgnore]
		public Vector3 FlagRealPos;

		/// <summary>
		/// Per-tile player index, serialized with each tile.
		/// </summary>
		[ContentSerializerIgnore]
		public int[,] BuildByPlayerIndex;

		/// <summary>
		/// Not written to the binary stream; a read map starts every entry at zero.
		/// </summary>
		[ContentSerializerIgnore]
		public float[,] CurrentCleanUpTime;

		// The marks wear off over time
		[ContentSerializerIgnore]
		public int[,] Marks;

		/// <summary>
		/// Per-tile timer paired with Marks; both are serialized.
		/// </summary>
		[ContentSerializerIgnore]
		public float[,] MarksTimer;

		/// <summary>
		/// Per-tile translation to (-x * TileSize, 0, -y * TileSize); MakeClone and
		/// ReadFromBinaryStream rebuild it rather than copy or read it.
		/// </summary>
		[ContentSerializerIgnore]
		public Matrix[,] TranslationMat;

		/// <summary>
		/// Per-tile scale that stretches only Y by the tile's YScale; it is rebuilt, never
		/// serialized.
		/// </summary>
		[ContentSerializerIgnore]
		public Matrix[,] ScaleMats;

		/// <summary>
		/// Setting the width also refreshes WidthInTilesM1, e.g. 64 gives 63.
		/// </summary>
		public int WidthInTiles
		{
			get 
			{
				return mWidthInTiles;
			}

			set
			{
				mWidthInTiles = value;
				mWidthInTilesM1 = mWidthInTiles - 1;
			}
		}
		
		/// <summary>
		/// Setting the height also refreshes HeightInTilesM1.
		/// </summary>
		public int HeightInTiles
		{
			get 
			{
				return mHeightInTiles;
			}

			set
			{
				mHeightInTiles = value;
				mHeightInTilesM1 = mHeightInTiles - 1;
			}
		}

		/// <summary>
		/// Has its own setter, so assigning it directly can leave it out of step with WidthInTiles
		/// until the width is set again.
		/// </summary>
		[ContentSerializerIgnoreAttribute]
		public int WidthInTilesM1
		{
			get 
			{
				return mWidthInTilesM1;
			}

			set
			{
				mWidthInTilesM1 = value;
			}
		}

		/// <summary>
		/// Like WidthInTilesM1, this can be set independently of HeightInTiles.
		/// </summary>
		[ContentSerializerIgnoreAttribute]
		public int HeightInTilesM1
		{
			get 
			{
				return mHeightInTilesM1;
			}

			set
			{
				mHeightInTilesM1 = value;
			}
		}

		/// <summary>
		/// Mansion area in tile units; GetSpawnRectRealForSpawnDir returns MansionRectReal for the
		/// Farm direction.
		/// </summary>
		[ContentSerializerIgnoreAttribute]
		public Rectangle MansionRect
		{
			get;
			set;
		}

		[ContentSerializerIgnoreAttribute]
		public Rectangle MansionRectReal
		{
			get;
			set;
		}

		/// <summary>
		/// House area in the same units as IsValidEnemyPosition's inputs; points inside it are
		/// always rejected there.
		/// </summary>
		[ContentSerializerIgnoreAttribute]
		public Rectangle HouseRectReal
		{
			get;
			set;
		}

		/// <summary>
		/// Also the fallback result of GetSpawnRectRealForSpawnDir for any direction it does not
		/// list.
		/// </summary>
		[ContentSerializerIgnoreAttribute]
		public Rectangle SouthSpawnRectReal
		{
			get 
			{
				return mSouthSpawnRectReal;
			}

			set
			{
				mSouthSpawnRectReal = value;
			}
		}

		[ContentSerializerIgnoreAttribute]
		public Rectangle WestSpawnRectReal
		{
			get 
			{
				return mWestSpawnRectReal;
			}

			set
			{
				mWestSpawnRectReal = value;
			}
		}

		[ContentSerializerIgnoreAttribute]
		public Rectangle EastSpawnRectReal
		{
			get 
			{
				return mEastSpawnRectReal;
			}

			set
			{
				mEastSpawnRectReal = value;
			}
		}

		[ContentSerializerIgnoreAttribute]
		public Rectangle SouthEastSpawnRectReal
		{
			get 
			{
				return mSouthEastSpawnRectReal;
			}

			set
			{
				mSouthEastSpawnRectReal = value;
			}
		}

		[ContentSerializerIgnoreAttribute]
		public Rectangle SouthWestSpawnRectReal
		{
			get 
			{
				return mSouthWestSpawnRectReal;
			}

			set
			{
				mSouthWestSpawnRectReal = value;
			}
		}

		// Remember that SE, SW are counterintuitive in tile coordinates

		[ContentSerializerIgnoreAttribute]
		public Rectangle SouthSpawnRectTile
		{
			get 
			{
				return mSouthSpawnRectTile;
			}

			set
			{
				mSouthSpawnRectTile = value;
			}
		}

		[ContentSerializerIgnoreAttribute]
		public Rectangle WestSpawnRectTile
		{
			get 
			{
				return mWestSpawnRectTile;
			}

			set
			{
				mWestSpawnRectTile = value;
			}
		}

		[ContentSerializerIgnoreAttribute]
		public Rectangle EastSpawnRectTile
		{
			get 
			{
				return mEastSpawnRectTile;
			}

			set
			{
				mEastSpawnRectTile = value;
			}
		}

		[ContentSerializerIgnoreAttribute]
		public Rectangle SouthEastSpawnRectTile
		{
			get 
			{
				return mSouthEastSpawnRectTile;
			}

			set
			{
				mSouthEastSpawnRectTile = value;
			}
		}

		[ContentSerializerIgnoreAttribute]
		public Rectangle SouthWestSpawnRectTile
		{
			get 
			{
				return mSouthWestSpawnRectTile;
			}

			set
			{
				mSouthWestSpawnRectTile = value;
			}
		}

		/// <summary>
		/// Tile-coordinate player safe area; only its Real counterpart is tested in
		/// IsValidEnemyPosition.
		/// </summary>
		[ContentSerializerIgnoreAttribute]
		public Rectangle PlayerSafeRectTile
		{
			get 
			{
				return mPlayerSafeRectTile;
			}

			set
			{
				mPlayerSafeRectTile = value;
			}
		}

		[ContentSerializerIgnoreAttribute]
		public Rectangle PlayerSafeRectReal
		{
			get 
			{
				return mPlayerSafeRectReal;
			}

			set
			{
				mPlayerSafeRectReal = value;
			}
		}

		[ContentSerializerIgnoreAttribute]
		public Rectangle EnemySafeRectTile
		{
			get 
			{
				return mEnemySafeRectTile;
			}

			set
			{
				mEnemySafeRectTile = value;
			}
		}

		[ContentSerializerIgnoreAttribute]
		public Rectangle EnemySafeRectReal
		{
			get 
			{
				return mEnemySafeRectReal;
			}

			set
			{
				mEnemySafeRectReal = value;
			}
		}

		// Flag 

		[ContentSerializerIgnoreAttribute]
		public Point FlagPos
		{
			get 
			{
				return mFlagPos;
			}

			set
			{
				mFlagPos = value;
			}
		}

		// Start Point

		[ContentSerializerIgnoreAttribute]
		public Point StartPos
		{
			get 
			{
				return mStartPos;
			}

			set
			{
				mStartPos = value;
			}
		}

		/// <summary>
		/// Leaves every per-tile array null, so the lookup methods need the arrays filled in by
		/// other code, MakeClone or ReadFromBinaryStream before use.
		/// </summary>
		public GameMap()
		{
			
		}

		/// <summary>
		/// This checks if the place where the player will enter the stage from is a good starting point for the player.
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public Point CheckChangePlayerSafePosition( Point p )
		{
			// Clamps p onto the grid first, e.g. (-3, 5) becomes (0, 5) and an X equal to
			// WidthInTiles becomes WidthInTiles - 1.
			if( p.X < 0 )
				p.X = 0;
			if( p.Y < 0 )
				p.Y = 0;

			if( p.X >= WidthInTiles )
				p.X = WidthInTiles - 1;

			if( p.Y >= HeightInTiles )
				p.Y = HeightInTiles - 1;

			MapTileType mt = MapTiles[p.X, p.Y];
			
			// Only a fully blocking tile (BlockValue of at least 1.0) triggers the search; any
			// lower value is accepted as it is.
			if( mt.BlockValue >= 1.0f)
			{
				// Scans a 20 by 20 window from p - 10 up to p + 9, column by column, and returns
				// the first tile with BlockValue below 1.0; if none qualifies, the clamped, still
				// blocked p is returned.
				for( int xlp = p.X - 10; xlp < p.X + 10; xlp++)
				{
					for( int ylp = p.Y - 10; ylp < p.Y + 10; ylp++)
					{
						// Keeps the neighbour index inside the MapTiles array before reading it.
						if( xlp > 0 && ylp > 0 && xlp < WidthInTiles && ylp < HeightInTiles)
						{
							mt = MapTiles[xlp, ylp];

							if( mt.BlockValue < 1.0f )
							{
								p.X = xlp;
								p.Y = ylp;
								return p;
							}
						}
					}
				}
			}
			
			return p;
		}

		/// <summary>
		/// Reads the raw tile BlockValue without the jump rule; off-map coordinates count as fully
		/// blocked (1.0).
		/// </summary>
		public float GetBlockValueWithoutVegetationAt(int x, int y )
		{
			// make sure you are getting valid coordinates for accessing a point (even offset by 1)
			if( !IsInsideMapBounds(x, y) )
				return 1.0f;

			return MapTiles[x, y].BlockValue;
		}

		/// <summary>
		/// Like the three-argument overload, but also reports through isBlockedByHouse whether the
		/// tile is a house tile; off the map it returns 1.0 before touching the flag, so the
		/// caller's value is kept.
		/// </summary>
		public float GetBlockValueAt(int x, int y, bool isJumping, ref bool isBlockedByHouse )
		{
			// make sure you are getting valid coordinates for accessing a point (even offset by 1)
			if( !IsInsideMapBounds(x, y) )
				return 1.0f;

			// House tiles are ids 3000 through 3010 inclusive; any other id clears the flag.
			if( MapTiles[x, y].Id >= 3000 && MapTiles[x, y].Id <= 3010 ) // house tiles
			{
				isBlockedByHouse = true;
			}
			else
			{
				isBlockedByHouse = false;
			}

			float maptileblockvalue = MapTiles[x, y].BlockValue;

			// While jumping, a tile marked IsOverJumpable blocks nothing, so e.g. a 1.0 tile
			// returns 0.0.
			if( isJumping && MapTiles[x, y].IsOverJumpable )
				maptileblockvalue = 0.0f;

			return maptileblockvalue;
		}

		// If one enters this fucntion, then they want the absolute BlockValue, which means returning 1.0f if the index is off the array because then
		// the index is out of bounds. 
		public float GetBlockValueAt(int x, int y, bool isJumping )
		{
			// make sure you are getting valid coordinates for accessing a point (even offset by 1)
			if( !IsInsideMapBounds(x, y) )
				return 1.0f;

			// Off-map returns 1.0, so map edges act as walls; otherwise the tile's BlockValue,
			// zeroed for a jumpable tile while jumping.
			float maptileblockvalue = MapTiles[x, y].BlockValue;
			
			if( isJumping && MapTiles[x, y].IsOverJumpable )
				maptileblockvalue = 0.0f;

			return maptileblockvalue;
		}

		public float GetDamageValueAt(int x, int y, bool isJumping )
		{
			// make sure you are getting valid coordinates for accessing a point (even offset by 1)
			if( !IsInsideMapBounds(x, y) )
				return 0.0f;

			// Adds a random share of the tile's Damage; e.g. Damage 2.0 and a draw of 0.05 give
			// 2.0 + 0.05 * 2.0 = 2.1. A zero-damage tile stays 0, and off-map tiles give 0.
			float maptiledamageValue = MapTiles[x, y].Damage + GameUtilities.RandomFloat( -0.1f, 0.1f ) * MapTiles[x, y].Damage;
			
			// Jumping over a jumpable tile cancels damage, just as it cancels blocking.
			if( isJumping && MapTiles[x, y].IsOverJumpable )
				maptiledamageValue = 0.0f;
			
			return maptiledamageValue;
		}

		/// <summary>
		/// Returns 0.0 off the map instead of indexing LightValues; GetSafeLightValueAt gives the
		/// same results through IsInsideMapBounds.
		/// </summary>
		public float GetLightValuesAt(int x, int y )
		{
			if( (x >= 0) && (y >= 0) && (x < WidthInTiles) && (y < HeightInTiles) )
				return LightValues[x, y];

			return 0.0f;
		}

		/// <summary>
		/// Builds an independent copy: scalars and rectangles are assigned, every per-tile array is
		/// newly allocated and copied element by element, and the matrices are recomputed from tile
		/// positions. The MapTileType objects themselves are shared with the source.
		/// </summary>
		public GameMap MakeClone()
		{
			GameMap gm = new GameMap();

			// Assigns the backing fields directly, so the M1 values are copied as they are rather
			// than derived again.
			gm.mWidthInTiles = mWidthInTiles;
			gm.mHeightInTiles = mHeightInTiles;

			gm.mWidthInTilesM1 = mWidthInTilesM1;
			gm.mHeightInTilesM1 = mHeightInTilesM1;

			gm.mStartPos = new Point( mStartPos.X, mStartPos.Y );
			gm.mFlagPos = new Point( mFlagPos.X, mFlagPos.Y );

			gm.mNorthSpawnRectTile = GameUtilities.CloneRectangle(mNorthSpawnRectTile);
			gm.mSouthSpawnRectTile = GameUtilities.CloneRectangle(mSouthSpawnRectTile);
			gm.mWestSpawnRectTile = GameUtilities.CloneRectangle(mWestSpawnRectTile);
			gm.mEastSpawnRectTile = GameUtilities.CloneRectangle(mEastSpawnRectTile);
			gm.mSouthEastSpawnRectTile = GameUtilities.CloneRectangle(mSouthEastSpawnRectTile);
			gm.mSouthWestSpawnRectTile = GameUtilities.CloneRectangle(mSouthWestSpawnRectTile);
			gm.mNorthSpawnRectCritterTile = GameUtilities.CloneRectangle(mNorthSpawnRectCritterTile);
			gm.mSouthSpawnRectCritterTile = GameUtilities.CloneRectangle(mSouthSpawnRectCritterTile);
			gm.mWestSpawnRectCritterTile = GameUtilities.CloneRectangle(mWestSpawnRectCritterTile);
			gm.mEastSpawnRectCritterTile = GameUtilities.CloneRectangle(mEastSpawnRectCritterTile);
			gm.mNorthSpawnRectReal = GameUtilities.CloneRectangle(mNorthSpawnRectReal);
			gm.mSouthSpawnRectReal = GameUtilities.CloneRectangle(mSouthSpawnRectReal);
			gm.mWestSpawnRectReal = GameUtilities.CloneRectangle(mWestSpawnRectReal);
			gm.mEastSpawnRectReal = GameUtilities.CloneRectangle(mEastSpawnRectReal);
			gm.mSouthEastSpawnRectReal = GameUtilities.CloneRectangle(mSouthEastSpawnRectReal);
			gm.mSouthWestSpawnRectReal = GameUtilities.CloneRectangle(mSouthWestSpawnRectReal);
			gm.mPlayerSafeRectReal = GameUtilities.CloneRectangle(mPlayerSafeRectReal);
			gm.mPlayerSafeRectTile = GameUtilities.CloneRectangle(mPlayerSafeRectTile);
			gm.mEnemySafeRectTile = GameUtilities.CloneRectangle(mEnemySafeRectTile);
			gm.mEnemySafeRectReal = GameUtilities.CloneRectangle(mEnemySafeRectReal);

			// Marks is allocated here with MapTiles, before the second loop copies its contents.
			gm.MapTiles = new MapTileType[mWidthInTiles, mHeightInTiles];
			gm.Marks = new int[mWidthInTiles, mHeightInTiles];

			for( int x = 0; x < mWidthInTiles; x++)
			{
				for( int y = 0; y < mHeightInTiles; y++)
				{
					gm.MapTiles[x, y] = MapTiles[x, y]; // probably should make a clone of each maptiletype, but they are probably never going to be edited
				}
			}

			gm.AreaType = this.AreaType;
			gm.LightValues = new float[mWidthInTiles, mHeightInTiles];
			gm.SpawnCount = new int[mWidthInTiles, mHeightInTiles];
			gm.SpawnTimer = new float[mWidthInTiles, mHeightInTiles];
			gm.ReplaceMapTileIds = new int[mWidthInTiles, mHeightInTiles];
			gm.TurretMuzzleFlashTimer = new float[mWidthInTiles, mHeightInTiles];
			gm.MapTileDirection = new Direction6[mWidthInTiles, mHeightInTiles];
			gm.IsBurningTime = new float[mWidthInTiles, mHeightInTiles];
			gm.BuildByPlayerIndex = new int[mWidthInTiles, mHeightInTiles];
			gm.MapTilesCharges = new float[mWidthInTiles, mHeightInTiles];
			gm.MapTilesCash = new int[mWidthInTiles, mHeightInTiles];
			gm.MapTileTriggerCooldownTimer = new float[mWidthInTiles, mHeightInTiles];
			gm.MapTilesTriggerCounter = new int[mWidthInTiles, mHeightInTiles];
			gm.CurrentCleanUpTime = new float[mWidthInTiles, mHeightInTiles];
			gm.MarksTimer = new float[mWidthInTiles, mHeightInTiles];
			gm.TranslationMat = new Matrix[mWidthInTiles, mHeightInTiles];
			gm.ScaleMats = new Matrix[mWidthInTiles, mHeightInTiles];
			gm.BulletHitBox = new BoundingBox[mWidthInTiles, mHeightInTiles];
			

			// Used to reconstruct Matrices
			Vector3 vectorXYZ = Vector3.Zero;

			// Copies every per-tile array and rebuilds each tile's matrices in the same pass.
			for( int x = 0; x < mWidthInTiles; x++)
			{
				for( int y = 0; y < mHeightInTiles; y++)
				{
					gm.LightValues[x, y] = LightValues[x, y];
					gm.SpawnCount[x, y] = SpawnCount[x, y];
					gm.SpawnTimer[x, y] = SpawnTimer[x, y];
					gm.ReplaceMapTileIds[x, y] = ReplaceMapTileIds[x, y];
					gm.TurretMuzzleFlashTimer[x, y] = TurretMuzzleFlashTimer[x, y];
					gm.MapTileDirection[x, y] = MapTileDirection[x, y];
					gm.IsBurningTime[x, y] = IsBurningTime[x, y];
					gm.MapTilesCharges[x, y] = MapTilesCharges[x, y];
					gm.MapTilesCash[x, y] = MapTilesCash[x, y];
					gm.MapTileTriggerCooldownTimer[x, y] = MapTileTriggerCooldownTimer[x, y];
					gm.MapTilesTriggerCounter[x, y] = MapTilesTriggerCounter[x, y];
					gm.BuildByPlayerIndex[x, y] = BuildByPlayerIndex[x, y];
					gm.CurrentCleanUpTime[x, y] = CurrentCleanUpTime[x, y];
					gm.Marks[x, y] = Marks[x, y];
					gm.MarksTimer[x, y] = MarksTimer[x, y];
					gm.BulletHitBox[x, y] = BulletHitBox[x, y];

					// construct Matricies
					vectorXYZ.X = -x * TileSize;
					vectorXYZ.Y = 0.0f;
					vectorXYZ.Z = -y * TileSize;
					// For tile (3, 2) this gives a translation of (-30, 0, -20) with TileSize 10.
					gm.TranslationMat [x,y] = Matrix.CreateTranslation( vectorXYZ );
					
					// Uses the clone's tile, which is the same object as the source tile, so the
					// scale matches the source's YScale.
					gm.ScaleMats[x, y] = Matrix.CreateScale (1.0f , gm.MapTiles[x, y].YScale, 1.0f);
				}
			}

			// House, flag and mansion values are copied after the grid; they do not depend on it.
			gm.House00Pos = new Point( House00Pos.X, House00Pos.Y );
			gm.HouseRect = GameUtilities.CloneRectangle(HouseRect);
			gm.HouseRectReal = GameUtilities.CloneRectangle(HouseRectReal);

			gm.FlagRealPos = new Vector3( FlagRealPos.X, FlagRealPos.Y, FlagRealPos.Z );
			gm.MansionRect = GameUtilities.CloneRectangle(MansionRect);
			gm.MansionRectReal = GameUtilities.CloneRectangle(MansionRectReal);

			return gm;
		}

		/// <summary>
		/// Writes the map in a fixed order that ReadFromBinaryStream must mirror exactly: AreaType,
		/// the four size ints, the two points, twenty rectangles, one record per tile, then the
		/// house, flag and mansion data. Reordering, adding or removing a value here without the
		/// same change in the reader shifts every later field.
		/// </summary>
		public void WriteToBinaryStream( BinaryWriter bw )
		{
			bw.Write( (int)AreaType );
			bw.Write( mWidthInTiles );
			bw.Write( mHeightInTiles );

			// The M1 values are stored explicitly, so a reader gets whatever they held, even if
			// out of step with the size.
			bw.Write( mWidthInTilesM1 );
			bw.Write( mHeightInTilesM1 );

			GameUtilities.WritePointToBinaryStream( bw, mStartPos );
			GameUtilities.WritePointToBinaryStream( bw, mFlagPos );

			GameUtilities.WriteRectangleToBinaryStream( bw, mNorthSpawnRectTile );
			GameUtilities.WriteRectangleToBinaryStream( bw, mSouthSpawnRectTile );
			GameUtilities.WriteRectangleToBinaryStream( bw, mWestSpawnRectTile );
			GameUtilities.WriteRectangleToBinaryStream( bw, mEastSpawnRectTile );
			GameUtilities.WriteRectangleToBinaryStream( bw, mSouthEastSpawnRectTile );
			GameUtilities.WriteRectangleToBinaryStream( bw, mSouthWestSpawnRectTile );
			GameUtilities.WriteRectangleToBinaryStream( bw, mNorthSpawnRectCritterTile );
			GameUtilities.WriteRectangleToBinaryStream( bw, mSouthSpawnRectCritterTile );
			GameUtilities.WriteRectangleToBinaryStream( bw, mWestSpawnRectCritterTile );
			GameUtilities.WriteRectangleToBinaryStream( bw, mEastSpawnRectCritterTile );
			GameUtilities.WriteRectangleToBinaryStream( bw, mNorthSpawnRectReal );
			GameUtilities.WriteRectangleToBinaryStream( bw, mSouthSpawnRectReal );
			GameUtilities.WriteRectangleToBinaryStream( bw, mWestSpawnRectReal );
			GameUtilities.WriteRectangleToBinaryStream( bw, mEastSpawnRectReal );
			GameUtilities.WriteRectangleToBinaryStream( bw, mSouthEastSpawnRectReal );
			GameUtilities.WriteRectangleToBinaryStream( bw, mSouthWestSpawnRectReal );
			GameUtilities.WriteRectangleToBinaryStream( bw, mPlayerSafeRectReal );
			GameUtilities.WriteRectangleToBinaryStream( bw, mPlayerSafeRectTile );
			GameUtilities.WriteRectangleToBinaryStream( bw, mEnemySafeRectTile );
			GameUtilities.WriteRectangleToBinaryStream( bw, mEnemySafeRectReal );

			// Tile records go column by column (x outer, y inner). After the Id, each holds seven
			// ints and eight floats, 60 bytes, so a 100 by 80 map adds 8000 such records.
			for( int x = 0; x < mWidthInTiles; x++)
			{
				for( int y = 0; y < mHeightInTiles; y++)
				{
					// Only the tile Id is stored, not the MapTileType's other properties.
					bw.Write( MapTiles[x, y].Id );
					bw.Write(MapTilesCharges[x, y]);
					bw.Write( MapTilesCash[x, y] );
					bw.Write( BuildByPlayerIndex[x, y] );
					bw.Write( (int)MapTileDirection[x, y] );
					bw.Write( ReplaceMapTileIds[x, y] );
					bw.Write( SpawnCount[x, y] );
					bw.Write( Marks[x, y] );
					bw.Write(MarksTimer[x, y]);
					// The hit box goes out as Min X, Y, Z and then Max X, Y, Z.
					bw.Write(BulletHitBox[x, y].Min.X);
					bw.Write(BulletHitBox[x, y].Min.Y);
					bw.Write(BulletHitBox[x, y].Min.Z);
					bw.Write(BulletHitBox[x, y].Max.X);
					bw.Write(BulletHitBox[x, y].Max.Y);
					bw.Write(BulletHitBox[x, y].Max.Z);
					bw.Write( MapTilesTriggerCounter[x, y] );
				}
			}

			// Trailing values follow the last tile record; the reader expects them in exactly this
			// order.
			GameUtilities.WritePointToBinaryStream( bw, House00Pos );
			GameUtilities.WriteRectangleToBinaryStream( bw, HouseRect );
			GameUtilities.WriteRectangleToBinaryStream( bw, HouseRectReal );
			GameUtilities.WriteVector3ToBinaryStream( bw, FlagRealPos );
			GameUtilities.WriteRectangleToBinaryStream( bw, MansionRect );
			GameUtilities.WriteRectangleToBinaryStream( bw, MansionRectReal );
		}

		/// <summary>
		/// Rebuilds a GameMap from the layout written by WriteToBinaryStream, allocating every
		/// per-tile array at the read size. Arrays that are not serialized come back zeroed.
		/// </summary>
		public static GameMap ReadFromBinaryStream( BinaryReader br )
		{
			GameMap gm = new GameMap();

			gm.AreaType = (AreaType)br.ReadInt32();
			// Backing fields are set directly, so the stored M1 values are used instead of being
			// derived from the size.
			gm.mWidthInTiles = br.ReadInt32();
			gm.mHeightInTiles = br.ReadInt32();

			gm.mWidthInTilesM1 = br.ReadInt32();
			gm.mHeightInTilesM1 = br.ReadInt32();

			gm.mStartPos = GameUtilities.ReadPointFromBinaryStream( br );
			gm.mFlagPos = GameUtilities.ReadPointFromBinaryStream( br );

			gm.mNorthSpawnRectTile = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mSouthSpawnRectTile = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mWestSpawnRectTile = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mEastSpawnRectTile = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mSouthEastSpawnRectTile = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mSouthWestSpawnRectTile = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mNorthSpawnRectCritterTile = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mSouthSpawnRectCritterTile = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mWestSpawnRectCritterTile = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mEastSpawnRectCritterTile = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mNorthSpawnRectReal = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mSouthSpawnRectReal = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mWestSpawnRectReal = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mEastSpawnRectReal = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mSouthEastSpawnRectReal = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mSouthWestSpawnRectReal = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mPlayerSafeRectReal = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mPlayerSafeRectTile = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mEnemySafeRectTile = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.mEnemySafeRectReal = GameUtilities.ReadRectangleFromBinaryStream( br );

			// All arrays must be allocated before the tile loop, which fills them from the stream.
			gm.MapTiles = new MapTileType[gm.WidthInTiles, gm.HeightInTiles];
			gm.MapTilesCharges = new float[gm.WidthInTiles, gm.HeightInTiles];
			gm.MapTilesCash = new int[gm.WidthInTiles, gm.HeightInTiles];
			gm.MapTileTriggerCooldownTimer = new float[gm.WidthInTiles, gm.HeightInTiles];
			gm.MapTilesTriggerCounter = new int[gm.WidthInTiles, gm.HeightInTiles];

			gm.LightValues = new float[gm.WidthInTiles, gm.HeightInTiles];
			gm.IsBurningTime = new float[gm.WidthInTiles, gm.HeightInTiles];
			gm.SpawnCount = new int[gm.WidthInTiles, gm.HeightInTiles];
			gm.SpawnTimer = new float[gm.WidthInTiles, gm.HeightInTiles];
			gm.MapTileDirection = new Direction6[gm.WidthInTiles, gm.HeightInTiles];
			gm.ReplaceMapTileIds = new int[gm.WidthInTiles, gm.HeightInTiles];
			gm.BuildByPlayerIndex = new int[gm.WidthInTiles, gm.HeightInTiles];
			gm.CurrentCleanUpTime = new float[gm.WidthInTiles, gm.HeightInTiles];
			gm.TurretMuzzleFlashTimer = new float[gm.WidthInTiles, gm.HeightInTiles];
			
			gm.Marks = new int[gm.WidthInTiles, gm.HeightInTiles];
			gm.MarksTimer = new float[gm.WidthInTiles, gm.HeightInTiles];
			gm.BulletHitBox = new BoundingBox[gm.WidthInTiles, gm.HeightInTiles];

			gm.TranslationMat = new Matrix[gm.WidthInTiles, gm.HeightInTiles];
			gm.ScaleMats = new Matrix[gm.WidthInTiles, gm.HeightInTiles];

			// Used to reconstruct Matrices
			Vector3 vectorXYZ = Vector3.Zero;

			// Must walk x outer and y inner, the same order as WriteToBinaryStream, or records
			// land on the wrong tiles.
			for( int x = 0; x < gm.mWidthInTiles; x++)
			{
				for( int y = 0; y < gm.mHeightInTiles; y++)
				{
					// Each tile gets a fresh MapTileType with only its Id read from the stream;
					// other tile properties such as YScale keep that new object's defaults.
					gm.MapTiles[x, y] = new MapTileType();
					gm.MapTiles[x, y].Id = br.ReadInt32();
					gm.MapTilesCharges[x, y] = br.ReadSingle();
					gm.MapTilesCash[x, y] = br.ReadInt32();
					gm.BuildByPlayerIndex[x, y] = br.ReadInt32();
					gm.MapTileDirection[x, y] = (Direction6)br.ReadInt32();
					gm.ReplaceMapTileIds[x, y] = br.ReadInt32();
					gm.SpawnCount[x, y] = br.ReadInt32();
					gm.Marks[x, y] = br.ReadInt32();
					gm.MarksTimer[x, y] = br.ReadSingle();
					// C# evaluates the arguments left to right, so the six floats are consumed as
					// Min X, Y, Z and then Max X, Y, Z, matching the write order.
					gm.BulletHitBox[x, y] = new BoundingBox( new Vector3( br.ReadSingle(), br.ReadSingle(), br.ReadSingle() ),
						new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle()) );
					gm.MapTilesTriggerCounter[x, y] = br.ReadInt32();

					// construct Matricies
					vectorXYZ.X = -x * TileSize;
					vectorXYZ.Y = 0.0f;
					vectorXYZ.Z = -y * TileSize;
					// Rebuilt from tile position, e.g. tile (0, 4) gives (0, 0, -40).
					gm.TranslationMat [x,y] = Matrix.CreateTranslation( vectorXYZ );

					// Uses the YScale of the MapTileType created just above for this tile.
					gm.ScaleMats[x, y] = Matrix.CreateScale (1.0f, gm.MapTiles[x,y].YScale , 1.0f);
				}
			}

			// Trailing values are read in the same order WriteToBinaryStream wrote them.
			gm.House00Pos = GameUtilities.ReadPointFromBinaryStream( br );
			gm.HouseRect = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.HouseRectReal = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.FlagRealPos = GameUtilities.ReadVector3FromBinaryStream( br );
			gm.MansionRect = GameUtilities.ReadRectangleFromBinaryStream( br );
			gm.MansionRectReal = GameUtilities.ReadRectangleFromBinaryStream( br );
			
			return gm;
		}

		/// <summary>
		/// Maps a spawn direction to its Real rectangle; Farm uses the mansion area, and South or
		/// any unlisted value falls through to SouthSpawnRectReal.
		/// </summary>
		public Rectangle GetSpawnRectRealForSpawnDir( SpawnDirection sdir )
		{
			switch( sdir )
			{
				case SpawnDirection.East:
					return EastSpawnRectReal;
				case SpawnDirection.West:
					return WestSpawnRectReal;
				case SpawnDirection.SouthEast:
					return SouthEastSpawnRectReal;
				case SpawnDirection.SouthWest:
					return SouthWestSpawnRectReal;
				case SpawnDirection.Farm:
					return MansionRectReal;
			}
			
			return SouthSpawnRectReal;
		}

		/// <summary>
		/// Accepts X in [0, width) and Y in [0, height), so WidthInTiles itself is already off the
		/// map.
		/// </summary>
		public bool IsInsideMapBounds(Point pos)
		{
			if( (pos.X < 0) || (pos.Y < 0) || (pos.X >= mWidthInTiles) || (pos.Y >= HeightInTiles))
				return false;

			return true;
		}

		/// <summary>
		/// Same half-open test as the Point overload, used by the lookup methods before they index
		/// the arrays.
		/// </summary>
		public bool IsInsideMapBounds(int x, int y)
		{
			if( (x < 0) || (y < 0) || (x >= mWidthInTiles) || (y >= HeightInTiles))
				return false;

			return true;
		}

		/// <summary>
		/// Truncates the float position toward zero, e.g. 12.9 becomes 12 and -0.5 becomes 0, then
		/// tests integer rectangles whose right and bottom edges are exclusive.
		/// </summary>
		public bool IsValidEnemyPosition(float x, float z )
		{
			int ix = (int)x;
			int iz = (int)z;

			// The house is tested first, so a point inside both the house and a spawn or safe area
			// is rejected.
			Rectangle housepossize = HouseRectReal;
			if( housepossize.Contains( ix, iz ) )
				return false;

			// Beyond the house, a point is valid only inside the player safe area or one of the
			// South, SouthEast, SouthWest, West or East spawn areas.
			if( mPlayerSafeRectReal.Contains( ix, iz ) )
				return true;

			Rectangle se = SouthEastSpawnRectReal;

			if( se.Contains(ix, iz ) )
				return true;

			Rectangle sw = SouthWestSpawnRectReal;
			if( sw.Contains(ix, iz ) )
				return true;

			Rectangle s = SouthSpawnRectReal;
			if( s.Contains(ix, iz ) )
				return true;

			Rectangle w = WestSpawnRectReal;
			if( w.Contains(ix, iz ) )
				return true;

			if( EastSpawnRectReal.Contains(ix, iz ) )
				return true;
			
			// Any point outside every accepted area is rejected.
			return false;
		}

		/// <summary>
		/// Returns the tile's light value, or 0.0 for coordinates off the map.
		/// </summary>
		public float GetSafeLightValueAt(int x, int y)
		{
			if( this.IsInsideMapBounds(x, y) )
			{
				return LightValues[x, y];
			}

			return 0.0f;

		}
	}
}
