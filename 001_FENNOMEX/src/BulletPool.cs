using RendaTro;
using RendaTro.GameModel;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

public sealed class BulletPool
{
	public int SearchCount;
	public List<Bullet> Bullets = new List<Bullet>(100);
	/// <summary>
	/// Starts with 100 idle entries so early shots reuse them instead of allocating. More are added
	/// only when all of these are busy.
	/// </summary>
	public BulletPool(int e)
	{
		for (int x = 0; x < 100; x++)
		{
			this.Bullets.Add(new Bullet());
		}
	}
	/// <summary>
	/// Scans every entry and counts idle ones. The count is not stored or returned.
	/// </summary>
	public void CountInactive()
	{
		int num = 0;
		for (int i = 0; i < this.Bullets.Count; i++)
		{
			if (!(this.Bullets[i].IsActive))
			{
				num++;
			}
		}
	}
	/// <summary>
	/// Returns the first entry whose air flag is false, meaning it is idle. Returns -1 when every
	/// entry is busy, and each caller then appends a new Bullet. The cost is a linear scan, so a
	/// full pool costs one pass over all entries per shot.
	/// </summary>
	public int FindFreeIndex()
	{
		// Counts calls, not hits: it rises by one per lookup, whether or not a free entry is
		// found.
		this.SearchCount++;
		for (int i = 0; i < this.Bullets.Count; i++)
		{
			if (!(this.Bullets[i].IsActive))
			{
				return i;
			}
		}
		return -1;
	}
	/// <summary>
	/// Smoke launch at speed factor 0.5 with a random start rotation.
	/// </summary>
	public void FireSpread(Vector3 e, Vector3 x, float y, Player z)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			// The fresh entry is the last item in the list, so this yields Count - 1. The pool
			// only grows, and entries are never removed.
			num = this.Bullets.IndexOf(item);
		}
		// Vector3 is a struct, so these writes change only the local copies. The caller's position
		// and direction stay untouched. Every spawn starts at height 0.5 unless a method takes a
		// height argument.
		e.Y = 0.5f;
		// Spread adds a random offset in [-y, y] to X and Z of the direction before scaling. For
		// example, y = 0.1 and x = (1,0,0) give X in [0.9, 1.1]. After the 0.5 speed factor that
		// becomes [0.45, 0.55].
		x.X += GameUtilities.RandomFloat(-y, y);
		// Flattens the shot onto the ground plane. Most other methods keep whatever Y the caller
		// passed in.
		x.Y = 0f;
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * 0.5f, e, BulletType.SmokePuff1, GameAssets.ObjectScales[(int)BulletType.SmokePuff1], GameAssets.ObjectRanges[(int)BulletType.SmokePuff1]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	public void FireScaled(Vector3 e, Vector3 x, float y, Player z, float deltaRand, float speed)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		// Launch height varies between 0.5 and 0.6, so overlapping smoke does not sit at one
		// depth.
		e.Y = 0.5f + GameUtilities.RandomFloat(0, 0.1f);
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		// Scale is the asset scale times speed times a random 0.5 to 1.5. With speed = 2, each
		// puff ends up 1 to 3 times the base size.
		this.Bullets[num].Launch(x * (deltaRand), e, BulletType.SmokeParticle2, GameAssets.ObjectScales[(int)BulletType.SmokeParticle2] * (speed * GameUtilities.RandomFloat(0.5f, 1.5f)), GameAssets.ObjectRanges[(int)BulletType.SmokeParticle2]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	public Bullet FireAimed(Vector3 e, Vector3 x, float y, Player z, float deltaRand, float speed)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f + GameUtilities.RandomFloat(0, 0.1f);
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * (1.8f), e, BulletType.SmokeParticleGs, GameAssets.ObjectScales[(int)BulletType.SmokeParticleGs] * (speed * GameUtilities.RandomFloat(0.5f, 1.5f)), GameAssets.ObjectRanges[(int)BulletType.SmokeParticleGs]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);

		// Returns the launched entry so the caller can change it further. The same object is
		// reused after it becomes idle.
		return this.Bullets[num];
	}
	public void FireTypeTen(Vector3 e, Vector3 x, float y, Player z)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * 0.5f, e, BulletType.SmokeParticleGs, GameAssets.ObjectScales[(int)BulletType.SmokeParticleGs], GameAssets.ObjectRanges[(int)BulletType.SmokeParticleGs]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	public void FireTagged(Vector3 e, Vector3 x, float y, Player z, int room, int row)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * 0.5f, e, BulletType.SmokeParticleGs, GameAssets.ObjectScales[(int)BulletType.SmokeParticleGs], GameAssets.ObjectRanges[(int)BulletType.SmokeParticleGs]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
		// Tagged shots set ajh and store room and row. Only the Tagged, Typed and Playerless paths
		// set these three fields.
		this.Bullets[num].ActivateAttackTileEnable = true;
		this.Bullets[num].ActivateAttackTileX = room;
		this.Bullets[num].ActivateAttackTileY = row;
	}
	public void FireTypeSixteen(Vector3 e, Vector3 x, float y, Player z)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * 0.5f, e, BulletType.SmokeParticle2, GameAssets.ObjectScales[(int)BulletType.SmokeParticle2], GameAssets.ObjectRanges[(int)BulletType.SmokeParticle2]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	public void FireTaggedSixteen(Vector3 e, Vector3 x, float y, Player z, int room, int row)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * 0.5f, e, BulletType.SmokeParticle2, GameAssets.ObjectScales[(int)BulletType.SmokeParticle2], GameAssets.ObjectRanges[(int)BulletType.SmokeParticle2]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
		this.Bullets[num].ActivateAttackTileEnable = true;
		this.Bullets[num].ActivateAttackTileX = room;
		this.Bullets[num].ActivateAttackTileY = row;
	}
	public Bullet FireFastShot(Vector3 e, Vector3 x, float y, Player z)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		// Multiplier 5 after spread: with y = 0 and a unit direction, the launch speed is exactly
		// 5.
		this.Bullets[num].Launch(x * 5f, e, BulletType.SmartBullet, GameAssets.ObjectScales[(int)BulletType.SmartBullet], GameAssets.ObjectRanges[(int)BulletType.SmartBullet]);
		this.Bullets[num].PlayerOwner = z;
		return this.Bullets[num];
	}
	public Bullet FireFastShotOne(Vector3 e, Vector3 x, float y, Player z)
	{
		int num = this.FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * 6f, e, BulletType.Bullet, GameAssets.ObjectScales[(int)BulletType.Bullet], GameAssets.ObjectRanges[(int)BulletType.Bullet]);
		this.Bullets[num].PlayerOwner = z;
		return this.Bullets[num];
	}
	public Bullet FireTaggedOne(Vector3 e, Vector3 x, float y, Player z, int room, int row)
	{
		int num = this.FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * 6f, e, BulletType.Bullet, GameAssets.ObjectScales[(int)BulletType.Bullet], GameAssets.ObjectRanges[(int)BulletType.Bullet]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].ActivateAttackTileEnable = true;
		this.Bullets[num].ActivateAttackTileX = room;
		this.Bullets[num].ActivateAttackTileY = row;
		return this.Bullets[num];
	}
	public Bullet FireTypeThree(Vector3 e, Vector3 x, float y, Player z)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		// Speed factor 6.5 after spread. A unit direction with y = 0 moves at 6.5.
		this.Bullets[num].Launch(x * 6.5f, e, BulletType.BmpFrnBullet1, GameAssets.ObjectScales[(int)BulletType.BmpFrnBullet1], GameAssets.ObjectRanges[(int)BulletType.BmpFrnBullet1]);
		this.Bullets[num].PlayerOwner = z;
		return this.Bullets[num];
	}
	public Bullet FireTypeThirtyOne(Vector3 e, Vector3 x, float y, Player z)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		// Speed factor 2.9 after spread.
		this.Bullets[num].Launch(x * 2.9f, e, BulletType.MtrS, GameAssets.ObjectScales[(int)BulletType.MtrS], GameAssets.ObjectRanges[(int)BulletType.MtrS]);
		this.Bullets[num].PlayerOwner = z;
		return this.Bullets[num];
	}
	public Bullet FireTypeFour(Vector3 e, Vector3 x, float y, Player z)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		// Speed factor 0.9 after spread.
		this.Bullets[num].Launch(x * 0.9f, e, BulletType.BmpBullet, GameAssets.ObjectScales[(int)BulletType.BmpBullet], GameAssets.ObjectRanges[(int)BulletType.BmpBullet]);
		this.Bullets[num].PlayerOwner = z;
		return this.Bullets[num];
	}
	public Bullet FireTypeNine(Vector3 e, Vector3 x, float y, Player z)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * 0.9f, e, BulletType.BmpFrnBullet3, GameAssets.ObjectScales[(int)BulletType.BmpFrnBullet3], GameAssets.ObjectRanges[(int)BulletType.BmpFrnBullet3]);
		this.Bullets[num].PlayerOwner = z;
		return this.Bullets[num];
	}
	public Bullet FireTypeTwo(Vector3 e, Vector3 x, float y, Player z)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Y = 0f;
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * 4.5f, e, BulletType.BmpFrnBullet, GameAssets.ObjectScales[(int)BulletType.BmpFrnBullet], GameAssets.ObjectRanges[(int)BulletType.BmpFrnBullet]);
		this.Bullets[num].PlayerOwner = z;
		return this.Bullets[num];
	}
	public Bullet FireFromPoint(Vector3 e, Vector2 x, float y, Player z)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		// The 2D direction maps X to X and Y to Z, with no vertical component.
		Vector3 vector = new Vector3(x.X, 0f, x.Y);
		vector.X += GameUtilities.RandomFloat(-y, y);
		vector.Z += GameUtilities.RandomFloat(-y, y);
		// The speed factor is 4.5 plus a random value in [-1, 1], so it varies from 3.5 to 5.5 per
		// shot.
		this.Bullets[num].Launch(vector * (GameUtilities.RandomFloat(-1f, 1f) + 4.5f), e, BulletType.BmpFrnBullet, GameAssets.ObjectScales[(int)BulletType.BmpFrnBullet], GameAssets.ObjectRanges[(int)BulletType.BmpFrnBullet]);
		this.Bullets[num].PlayerOwner = z;
		return this.Bullets[num];
	}
	public Bullet FireRandomTypeSeventeenToNineteen(Vector3 e, Vector2 x, float y, Player z)
	{
		int num = this.FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		// Random.Next excludes its upper bound, so this picks type 17, 18 or 19.
		BulletType bulletType = (BulletType)GameUtilities.Rand.Next(17, 20);
		Vector3 vector = new Vector3(x.X, 0f, x.Y);
		vector.X += GameUtilities.RandomFloat(-y, y);
		vector.Z += GameUtilities.RandomFloat(-y, y);
		// The speed factor spans 0.5 to 2.5, so gore pieces scatter at different distances.
		this.Bullets[num].Launch(vector * (GameUtilities.RandomFloat(0f, 2f) + 0.5f), e, bulletType, GameAssets.ObjectScales[(int)bulletType], GameAssets.ObjectRanges[(int)bulletType]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
		return this.Bullets[num];
	}
	public Bullet FireTypeThirtyThree(Vector3 e, Vector2 x, float y, Player z)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		BulletType bulletType = BulletType.Giblet3;
		Vector3 vector = new Vector3(x.X, 0f, x.Y);
		vector.X += GameUtilities.RandomFloat(-y, y);
		vector.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(vector * (2.9f), e, bulletType, GameAssets.ObjectScales[(int)bulletType], GameAssets.ObjectRanges[(int)bulletType]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
		return this.Bullets[num];
	}
	public void FireRandomTypeTwentyTwoToTwentyFour(Vector3 e, Vector2 x, float y, Player z)
	{
		int num = this.FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		// Upper bound exclusive: the type is 22, 23 or 24.
		BulletType bulletType = (BulletType)GameUtilities.Rand.Next(22, 25);
		Vector3 vector = new Vector3(x.X, 0f, x.Y);
		vector.X += GameUtilities.RandomFloat(-y, y);
		vector.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(vector * (GameUtilities.RandomFloat(0f, 2f) + 0.5f), e, bulletType, GameAssets.ObjectScales[(int)bulletType], GameAssets.ObjectRanges[(int)bulletType]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	public Bullet FireTypeFive(Vector3 e, Vector3 x, float y, Player z)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		// Speed factor 1.1 for the untagged launch and 2.5 for the tagged one, with the same asset
		// scale.
		this.Bullets[num].Launch(x * 1.1f, e, BulletType.Armor, GameAssets.ObjectScales[(int)BulletType.Armor], GameAssets.ObjectRanges[(int)BulletType.Armor]);
		this.Bullets[num].PlayerOwner = z;
		return this.Bullets[num];
	}
	public Bullet FireTaggedFive(Vector3 e, Vector3 x, float y, Player z, int room, int row)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * 2.5f, e, BulletType.Armor, GameAssets.ObjectScales[(int)BulletType.Armor], GameAssets.ObjectRanges[(int)BulletType.Armor]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].ActivateAttackTileEnable = true;
		this.Bullets[num].ActivateAttackTileX = room;
		this.Bullets[num].ActivateAttackTileY = row;
		return this.Bullets[num];
	}
	/// <summary>
	/// Visits every entry, idle or busy, each frame.
	/// </summary>
	public void UpdateAll(float e)
	{
		for (int i = 0; i < this.Bullets.Count; i++)
		{
			this.Bullets[i].Update(e);
		}
	}
	public Bullet FireRandomRangeTagged(Vector3 e, Vector3 x, float y, Player z, float bDir, float wayDir, int room, int row)
	{
		// Spread is applied here and again inside FireRandomTyped. The offset per axis can
		// therefore reach 2y before scaling.
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		// The speed multiplier is drawn uniformly between bDir and wayDir.
		return this.FireRandomTyped(e, x, y, z, GameUtilities.RandomFloat(bDir, wayDir), room, row);
	}
	public Bullet FireFromPointScaled(Vector3 e, Vector2 x, float y, Player z, float bDir)
	{
		Vector3 vector = new Vector3(x.X, 0f, x.Y);
		vector.X += GameUtilities.RandomFloat(-y, y);
		vector.Z += GameUtilities.RandomFloat(-y, y);
		return this.FireScaledSingle(e, vector, y, z, bDir);
	}
	public Bullet FireFromPointRange(Vector3 e, Vector2 x, float y, Player z, float bDir, float wayDir)
	{
		Vector3 vector = new Vector3(x.X, 0f, x.Y);
		vector.X += GameUtilities.RandomFloat(-y, y);
		vector.Z += GameUtilities.RandomFloat(-y, y);
		// The offset is added here and again in FireScaledSingle, so each axis gets two spread
		// draws.
		return this.FireScaledSingle(e, vector, y, z, GameUtilities.RandomFloat(bDir, wayDir));
	}
	public Bullet FireHomingRange(Vector3 e, Vector3 x, float y, Player z, float bDir, float wayDir)
	{
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		// The 1.8 factor is applied before FireScaledSingle adds its own spread and multiplies by
		// the random speed. The spread there is therefore not scaled by 1.8.
		return this.FireScaledSingle(e, x * 1.8f, y, z, GameUtilities.RandomFloat(bDir, wayDir));
	}
	public Bullet FireScaledSingle(Vector3 e, Vector3 x, float y, Player z, float bDir)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		// The type is 6, 7 or 8. The scale and range are looked up for the same drawn index.
		int num2 = GameUtilities.Rand.Next(6, 9);
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		// Here bDir is the speed multiplier. It is not an angle.
		this.Bullets[num].Launch(x * bDir, e, (BulletType)num2, GameAssets.ObjectScales[num2], GameAssets.ObjectRanges[num2]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
		return this.Bullets[num];
	}
	public Bullet FireRandomPlayerless(Vector3 e, Vector3 x, float y, float v0, float b, int room, int row)
	{
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		// Passes a null owner, so the resulting entry has no Player attached.
		return this.FireRandomTyped(e, x, y, null, GameUtilities.RandomFloat(v0, b), room, row);
	}
	public Bullet FireRandomTyped(Vector3 e, Vector3 x, float y, Player z, float bDir, int room, int row)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		int num2 = GameUtilities.Rand.Next(6, 9);
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * bDir, e, (BulletType)num2, GameAssets.ObjectScales[num2], GameAssets.ObjectRanges[num2]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
		this.Bullets[num].ActivateAttackTileX = room;
		this.Bullets[num].ActivateAttackTileY = row;
		this.Bullets[num].ActivateAttackTileEnable = true;
		return this.Bullets[num];
	}
	public Bullet FireRangedType(Vector3 e, Vector3 x, float y, Player z, float bDir, float wayDir)
	{
		// All three possible types from FireRandomRange get the scale of type 13. They do not get
		// their own scale.
		return this.FireRandomRange(e, x, y, z, GameUtilities.RandomFloat(bDir, wayDir), GameAssets.ObjectScales[13]);
	}
	public Bullet FireWithSpeed(Vector3 e, Vector3 x, float y, Player z, float bDir, float wayDir, float height)
	{
		// The height argument lands in FireRandomRange's scale slot.
		return this.FireRandomRange(e, x, y, z, GameUtilities.RandomFloat(bDir, wayDir), height);
	}
	public Bullet FireRandomRange(Vector3 e, Vector3 x, float y, Player z, float bDir, float wayDir)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		// Upper bound exclusive: the type is 13, 14 or 15.
		int num2 = GameUtilities.Rand.Next(13, 16);
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		// wayDir is passed where other calls pass the asset scale. The range still comes from the
		// drawn type.
		this.Bullets[num].Launch(x * bDir, e, (BulletType)num2, wayDir, GameAssets.ObjectRanges[num2]);
		this.Bullets[num].PlayerOwner = z;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
		return this.Bullets[num];
	}
	public void FireDirectionalNormalized(Vector3 position, Vector3 direction, Player owner)
	{
		Vector3 vel = direction;

		// The type is 37, 38 or 39.
		int casingType = GameUtilities.Rand.Next(37, 40);
		float max = 0.6f;
		// The direction is reversed, so the piece flies back from the firing direction. Each axis
		// gets up to ±0.6 jitter before normalizing.
		vel.X = (-vel.X) + GameUtilities.RandomFloat(-max, max);
		vel.Z = (-vel.Z) + GameUtilities.RandomFloat(-max, max);
		// XNA Normalize yields NaN components for a zero vector. A direction exactly cancelled by
		// the jitter would produce a NaN velocity.
		vel.Normalize();
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		// After normalizing, the speed is 0.07 to 0.12, independent of the input direction's
		// length.
		this.Bullets[num].Launch(vel * GameUtilities.RandomFloat(0.07f, 0.12f), position, (BulletType)casingType, GameAssets.ObjectScales[casingType], GameAssets.ObjectRanges[casingType]);
		this.Bullets[num].PlayerOwner = owner;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	public void FireNormalized(Vector3 position, Vector3 direction, Player owner)
	{
		// A zero direction normalizes to NaN in XNA, which would give the sliver a NaN velocity.
		Vector3 vector = Vector3.Normalize(direction);
		int meatSliver = (int)BulletType.MeatSliver;
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		this.Bullets[num].Launch(vector * 0.15f, position, (BulletType)meatSliver, GameAssets.ObjectScales[meatSliver], GameAssets.ObjectRanges[meatSliver]);
		this.Bullets[num].PlayerOwner = owner;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	public void FireNormalizedJitter(Vector3 position, Vector3 direction, Player owner, float wayDir, float mult)
	{
		Vector3 vector = Vector3.Normalize(direction);
		int meatSliver = (int)BulletType.MeatSliver;
		float max = 0.5f * 2;
		// The jitter here is 0 to 1 and only positive, so the reversed direction is biased toward
		// +X and +Z.
		vector.X = (-vector.X) + GameUtilities.RandomFloat(0f, max);
		vector.Z = (-vector.Z) + GameUtilities.RandomFloat(0f, max);
		vector.Normalize();
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		// The random factor may be negative, which sends the sliver forward instead of back. The
		// magnitude is at most 0.01 times wayDir, and the scale is multiplied by mult.
		this.Bullets[num].Launch(vector * GameUtilities.RandomFloat(-0.01f, 0.01f) * wayDir, position, (BulletType)meatSliver, GameAssets.ObjectScales[meatSliver] * mult, GameAssets.ObjectRanges[meatSliver]);
		this.Bullets[num].PlayerOwner = owner;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	public void FireTypeEleven(Vector3 position, Vector3 direction, Player owner)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		int beretsimCas = (int)BulletType.BrtsmCas;
		// Casings get ±0.1 jitter on X and Z. The direction is not normalized, so its length
		// carries straight into the speed.
		direction.X = direction.X + GameUtilities.RandomFloat(-0.1f, 0.1f);
		direction.Z = direction.Z + GameUtilities.RandomFloat(-0.1f, 0.1f);
		this.Bullets[num].Launch(direction * 1.1f, position, (BulletType)beretsimCas, GameAssets.ObjectScales[beretsimCas], GameAssets.ObjectRanges[beretsimCas]);
		this.Bullets[num].PlayerOwner = owner;
		// Casing spin starts in [0, 30]. Smoke and gore start anywhere in [0, 360].
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 30f);
	}
	public void FireTypeTwentySix(Vector3 position, Vector3 direction, Player owner)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		int mechanCas = (int)BulletType.MechanCas;
		direction.X = direction.X + GameUtilities.RandomFloat(-0.1f, 0.1f);
		direction.Z = direction.Z + GameUtilities.RandomFloat(-0.1f, 0.1f);
		this.Bullets[num].Launch(direction * 1.1f, position, (BulletType)mechanCas, GameAssets.ObjectScales[mechanCas], GameAssets.ObjectRanges[mechanCas]);
		this.Bullets[num].PlayerOwner = owner;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 30f);
	}
	public void FireTypeTwentyOne(Vector3 position, Vector3 direction, Player owner)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		int m16Cas = (int)BulletType.M16Cas;
		direction.X = direction.X + GameUtilities.RandomFloat(-0.1f, 0.1f);
		direction.Z = direction.Z + GameUtilities.RandomFloat(-0.1f, 0.1f);
		this.Bullets[num].Launch(direction * 1.1f, position, (BulletType)m16Cas, GameAssets.ObjectScales[m16Cas], GameAssets.ObjectRanges[m16Cas]);
		this.Bullets[num].PlayerOwner = owner;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 30f);
	}
	public void FireTypeTwentyFive(Vector3 position, Vector3 direction, Player owner)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		int slugCas = (int)BulletType.SlugCas;
		direction.X = direction.X + GameUtilities.RandomFloat(-0.1f, 0.1f);
		direction.Z = direction.Z + GameUtilities.RandomFloat(-0.1f, 0.1f);
		// The speed factor is 0.95 here, while the other casing types use 1.1.
		this.Bullets[num].Launch(direction * 0.95f, position, (BulletType)slugCas, GameAssets.ObjectScales[slugCas], GameAssets.ObjectRanges[slugCas]);
		this.Bullets[num].PlayerOwner = owner;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 30f);
	}
	public void FireJitteredEleven(Vector3 position, Vector3 direction, Player owner, float ejectSpeed, float MaxAngle, float height)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		int beretsimCas = (int)BulletType.BrtsmCas;
		// The parameter named height sets the jitter amplitude here. It does not set the spawn
		// height.
		direction.X = direction.X + GameUtilities.RandomFloat(-height, height);
		direction.Z = direction.Z + GameUtilities.RandomFloat(-height, height);
		// ejectSpeed and MaxAngle fill the scale and range slots in place of the asset values.
		this.Bullets[num].Launch(direction * 0.7f, position, (BulletType)beretsimCas, ejectSpeed, MaxAngle);
		this.Bullets[num].PlayerOwner = owner;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 30f);
	}
	public void FireJitteredElevenWithHeight(Vector3 position, Vector3 direction, Player owner, float ejectSpeed, float MaxAngle, float height, float humanHeight)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		// The spawn height comes from humanHeight instead of the usual 0.5.
		position.Y = humanHeight;
		int beretsimCas = (int)BulletType.BrtsmCas;
		direction.X = direction.X + GameUtilities.RandomFloat(-height, height);
		direction.Z = direction.Z + GameUtilities.RandomFloat(-height, height);
		this.Bullets[num].Launch(direction * 0.7f, position, (BulletType)beretsimCas, ejectSpeed, MaxAngle);
		this.Bullets[num].PlayerOwner = owner;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 30f);
	}
	public Bullet FireTypeTwoWithRadius(Vector3 e, Vector3 x, float y, Player z, float bDir, float height)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		// The spawn height comes from the caller. bDir replaces the asset range in the launch
		// call.
		e.Y = height;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * 4.5f, e, BulletType.BmpFrnBullet, GameAssets.ObjectScales[(int)BulletType.BmpFrnBullet], bDir);
		this.Bullets[num].PlayerOwner = z;
		return this.Bullets[num];
	}
	public void FireRandomDirectionTypeTwenty(Vector3 e, Player x)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		// The direction is drawn from a square and then normalized, so diagonals are more likely
		// than the axes. If both draws are exactly 0, Normalize gives NaN.
		Vector3 value = new Vector3(GameUtilities.RandomFloat(-1f, 1f), 0f, GameUtilities.RandomFloat(-1f, 1f));
		value.Normalize();
		// This four-argument launch passes no range value.
		this.Bullets[num].Launch(value * 0.75f, e, BulletType.Armor2, GameAssets.ObjectScales[(int)BulletType.Armor2]);
		this.Bullets[num].PlayerOwner = x;
	}
	public void FireRandomTypeTwentyEight(Vector3 e, Vector3 x, float y)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		// The type is 28, 29 or 30, but all three use the scale and range of type 28.
		this.Bullets[num].Launch(x * 0.5f, e, (BulletType)GameUtilities.Rand.Next(28, 31), GameAssets.ObjectScales[28], GameAssets.ObjectRanges[28]);
		// The owner is always cleared, so a reused entry cannot keep a previous Player.
		this.Bullets[num].PlayerOwner = null;
		this.Bullets[num].RotationAngle = GameUtilities.RandomFloat(0f, 30f);
	}
	public Bullet FireTypeThirtyTwo(Vector3 e, Vector3 x, float y, Player z)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * GameUtilities.RandomFloat(0.2f, 0.35f), e, BulletType.ExplTest, GameAssets.ObjectScales[(int)BulletType.ExplTest], GameAssets.ObjectRanges[(int)BulletType.ExplTest]);
		this.Bullets[num].PlayerOwner = z;
		return this.Bullets[num];
	}
	/// <summary>
	/// Only clears the air flag. The list keeps its grown size and every entry keeps its other
	/// fields until it is relaunched.
	/// </summary>
	public void ResetAll()
	{
		for (int i = 0; i < this.Bullets.Count; i++)
		{
			this.Bullets[i].IsActive = false;
		}
	}
	public Bullet FireOfType(Vector3 e, Vector3 x, float y, Player z, BulletType typ)
	{
		int num = this.FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		// Y is not zeroed, so any vertical component in x survives into the velocity.
		this.Bullets[num].Launch(x * 0.15f, e, typ, GameAssets.ObjectScales[(int)typ], GameAssets.ObjectRanges[(int)typ]);
		this.Bullets[num].PlayerOwner = z;
		return this.Bullets[num];
	}
	public Bullet FireOfTypeAtHeight(Vector3 e, Vector3 x, float y, Player z, BulletType typ, float height)
	{
		int num = this.FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		// The caller's height replaces the fixed 0.5.
		e.Y = height;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		this.Bullets[num].Launch(x * 0.15f, e, typ, GameAssets.ObjectScales[(int)typ], GameAssets.ObjectRanges[(int)typ]);
		this.Bullets[num].PlayerOwner = z;
		return this.Bullets[num];
	}
	public Bullet FireAtEnemy(Enemy e, Player x, int y)
	{
		
		// This is the direction from the enemy to the player in the ground plane. When both stand
		// at the same X and Z, the vector is zero and Normalize yields NaN.
		Vector3 vector = Vector3.Normalize(new Vector3(x.DrawPosition.X - e.DrawPosition.X, 0f, x.DrawPosition.Z - e.DrawPosition.Z));
		float num = 0.1f;
		// y is cast to BulletType. Values other than the three listed return null, so callers must
		// check the result.
		switch ((BulletType)y)
		{
		case BulletType.TankProjectile:
			// The shot has no Player owner. Spread 0.1 goes to FireOfType, which applies its fixed
			// 0.15 speed factor.
			return this.FireOfType(e.DrawPosition, vector, num, null, BulletType.TankProjectile);
		case BulletType.SbfProjectile:
			return this.FireOfType(e.DrawPosition, vector, num, null, BulletType.SbfProjectile);
		case BulletType.BfgBeam:
			return this.FireOfType(e.DrawPosition, vector, num, null, BulletType.BfgBeam);
		default:
			return null;
		}
	}
	public void FireRandomSpreadAt(Vector3 position)
	{
		// The vector points downward, because Y = -0.3 is larger in magnitude than the ±0.2
		// sideways jitter. After normalizing, most of the motion is vertical.
		Vector3 item = Vector3.Normalize(new Vector3(GameUtilities.RandomFloat(-0.2f, 0.2f), -0.3f, GameUtilities.RandomFloat(-0.2f, 0.2f)));
		// Upper bound exclusive: the result is 0, 1 or 2, and every value has a case.
		int bloodDrop = GameUtilities.Rand.Next(0, 3);
		switch (bloodDrop)
		{

		case 0:
			// The height is kept at position.Y, so these spawn where the caller is instead of at
			// 0.5.
			this.FireOfTypeAtHeight(position, item, 0.2f, null, BulletType.TankProjectile, position.Y);
			break;
		case 1:
			this.FireOfTypeAtHeight(position, item, 0.2f, null, BulletType.SbfProjectile, position.Y);
			break;
		case 2:
			this.FireOfTypeAtHeight(position, item, 0.2f, null, BulletType.BfgBeam, position.Y);
			break;
		}
	}
	public Bullet FireTypeForty(Vector3 e, Vector3 x, float y, Player z)
	{
		int num = FindFreeIndex();
		if (num == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			num = this.Bullets.IndexOf(item);
		}
		e.Y = 0.5f;
		x.X += GameUtilities.RandomFloat(-y, y);
		x.Z += GameUtilities.RandomFloat(-y, y);
		// Speed factor 5.5 after spread.
		this.Bullets[num].Launch(x * 5.5f, e, BulletType.FleshPiece32, GameAssets.ObjectScales[(int)BulletType.FleshPiece32], GameAssets.ObjectRanges[(int)BulletType.FleshPiece32]);
		this.Bullets[num].PlayerOwner = z;
		return this.Bullets[num];
	}

	// The names the scene fires and counts with, each joined to the launch above that fires the
	// same bullet type.
	public int BulletInTheAirCount { get { return this.SearchCount; } set { this.SearchCount = value; } }
	public void Update(float e) { this.UpdateAll(e); }
	public Bullet FireEnemyBullet(Enemy e, Player x, int y) { return this.FireAtEnemy(e, x, y); }
	public Bullet AddRifleBullet(Vector3 e, Vector3 x, float y, Player z) { return this.FireFastShotOne(e, x, y, z); }
	public Bullet AddShotgunBullet(Vector3 e, Vector3 x, float y, Player z) { return this.FireTypeTwo(e, x, y, z); }
	public Bullet AddAk47Bullet(Vector3 e, Vector3 x, float y, Player z) { return this.FireFastShot(e, x, y, z); }
	public Bullet AddShotgun2Bullet(Vector3 e, Vector3 x, float y, Player z) { return this.FireTypeFour(e, x, y, z); }
	public Bullet AddLaserGunBullet(Vector3 e, Vector3 x, float y, Player z) { return this.FireTypeNine(e, x, y, z); }
	public Bullet AddHeavyBullet(Vector3 e, Vector3 x, float y, Player z) { return this.FireTypeThree(e, x, y, z); }
	public Bullet AddTommyBullet(Vector3 e, Vector3 x, float y, Player z) { return this.FireTypeForty(e, x, y, z); }
	public Bullet AddAtomicBullet(Vector3 e, Vector3 x, float y, Player z) { return this.FireTypeThirtyOne(e, x, y, z); }
	public Bullet AddGowlZwarmBullet(Vector3 e, Vector2 x, float y, Player z) { return this.FireTypeThirtyThree(e, x, y, z); }
	public Bullet AddIceCreamBullet(Vector3 e, Vector3 x, float y, Player z) { return this.FireTypeThirtyTwo(e, x, y, z); }
	public Bullet AddFireBullet(Vector3 e, Vector3 x, float y, Player z, float bDir, float wayDir) { return this.FireHomingRange(e, x, y, z, bDir, wayDir); }
	public Bullet AddPoisonBullet(Vector3 e, Vector3 x, float y, Player z, float bDir, float wayDir) { return this.FireRangedType(e, x, y, z, bDir, wayDir); }
	public void AddNewFireBlast(Vector3 position, Vector3 direction, Player owner) { this.FireTypeEleven(position, direction, owner); }
	public void AddNewFireSurround(Vector3 position, Vector3 direction, Player owner) { this.FireTypeTwentyFive(position, direction, owner); }
	public void AddNewPoisonSurround(Vector3 position, Vector3 direction, Player owner) { this.FireTypeTwentySix(position, direction, owner); }
	public void AddNewImplosionSurround(Vector3 position, Vector3 direction, Player owner) { this.FireTypeTwentyOne(position, direction, owner); }
	public void AddNewBoomStickStray(Vector3 position, Vector3 direction, Player owner) { this.FireNormalized(position, direction, owner); }
	public void AddNewBoomStickStrayUnSoundComplete(Vector3 position, Vector3 direction, Player owner) { this.FireDirectionalNormalized(position, direction, owner); }
}
