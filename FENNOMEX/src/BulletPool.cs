/*
 * Keeps one growing list of Bullet objects and launches them by reusing slots. The fire methods
 * that launch directly ask FindFreeIndex for the lowest entry whose IsActive is false and append a
 * new Bullet when none is free. They then move the launch point to a fixed or given height, jitter
 * the X and Z of the direction, and call Launch with a velocity, a BulletType, and a scale and
 * range read from GameAssets by type id. Several other methods only add jitter or draw a speed
 * before delegating to one of these, and the short Add and Update members at the end forward to
 * them. UpdateAll calls Update on every entry, and ResetAll clears IsActive on all of them without
 * removing any.
 */
using RendaTro;
using RendaTro.GameModel;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds every object it launches in one list. No method here removes an entry, so Count starts at
/// 100 and only rises from there.
/// </summary>
public sealed class BulletPool
{
	/// <summary>
	/// Raised once per FindFreeIndex call, so once per launch through any method that searches for
	/// a slot. Nothing here lowers it; it is a running total until something writes it through the
	/// BulletInTheAirCount setter.
	/// </summary>
	public int SearchCount;
	/// <summary>
	/// The initial capacity of 100 matches the 100 entries the constructor adds, so the first
	/// growth past that reallocates the backing array.
	/// </summary>
	public List<Bullet> Bullets = new List<Bullet>(100);
	/// <summary>
	/// Adds exactly 100 fresh Bullet objects. Whether each one starts out free depends on the
	/// IsActive value a new Bullet has.
	/// </summary>
	public BulletPool(int e)
	{
		for (int x = 0; x < 100; x++)
		{
			this.Bullets.Add(new Bullet());
		}
	}
	public void CountInactive()
	{
		int index = 0;
		for (int i = 0; i < this.Bullets.Count; i++)
		{
			if (!(this.Bullets[i].IsActive))
			{
				index++;
			}
		}
	}
	/// <summary>
	/// Scans from index 0 and returns the lowest index whose bullet has IsActive false, or -1 only
	/// when every entry is active. The cost grows with the list, and the list never shrinks, so
	/// after a burst pushes it to 300 entries every later search may walk all 300.
	/// </summary>
	public int FindFreeIndex()
	{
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
	public void FireSpread(Vector3 position, Vector3 direction, float spread, Player owner)
	{
		// Slot acquisition shared by the launch methods: reuse the first free entry, otherwise
		// append one. The appended bullet is the last element, and IndexOf scans from the start to
		// locate it; with 100 entries all active, the new one sits at position 100.
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		// Vector3 is a struct passed by value, so setting Y here and the jitter below change only
		// local copies, never the caller's vectors. Y is pinned at 0.5, the launch height most
		// methods use.
		position.Y = 0.5f;
		// Spread adds a random offset in [-spread, spread] to X and Z of the direction before
		// scaling. For example, spread = 0.1 and direction = (1,0,0) give X in [0.9, 1.1]. After
		// the 0.5 speed factor that becomes [0.45, 0.55].
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		// Only this method and FireTypeTwo clear direction.Y. The other Vector3-direction launches
		// keep whatever vertical part the caller passed.
		direction.Y = 0f;
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// ObjectScales and ObjectRanges are indexed by the enum's integer value, as most launches
		// here do, so both arrays need an entry for each type fired.
		this.Bullets[index].Launch(direction * 0.5f, position, BulletType.SmokePuff1, GameAssets.ObjectScales[(int)BulletType.SmokePuff1], GameAssets.ObjectRanges[(int)BulletType.SmokePuff1]);
		this.Bullets[index].PlayerOwner = owner;
		// A random facing from 0 to 360 is drawn for each shot; the casing-style launches further
		// down use 0 to 30 instead.
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	public void FireScaled(Vector3 position, Vector3 direction, float spread, Player owner, float deltaRand, float speed)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		// Height is jittered upward to between 0.5 and 0.6, and direction.Y is left as passed.
		position.Y = 0.5f + GameUtilities.RandomFloat(0, 0.1f);
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// deltaRand is the whole speed multiplier here. The scale is the base scale times speed
		// times a factor from 0.5 to 1.5, so a base of 1 with speed 2 gives a scale between 1 and
		// 3.
		this.Bullets[index].Launch(direction * (deltaRand), position, BulletType.SmokeParticle2, GameAssets.ObjectScales[(int)BulletType.SmokeParticle2] * (speed * GameUtilities.RandomFloat(0.5f, 1.5f)), GameAssets.ObjectRanges[(int)BulletType.SmokeParticle2]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	public Bullet FireAimed(Vector3 position, Vector3 direction, float spread, Player owner, float deltaRand, float speed)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f + GameUtilities.RandomFloat(0, 0.1f);
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// Same shape as FireScaled but with a fixed speed factor of 1.8 and a different type. The
		// bullet is returned so the caller can adjust it after launch.
		this.Bullets[index].Launch(direction * (1.8f), position, BulletType.SmokeParticleGs, GameAssets.ObjectScales[(int)BulletType.SmokeParticleGs] * (speed * GameUtilities.RandomFloat(0.5f, 1.5f)), GameAssets.ObjectRanges[(int)BulletType.SmokeParticleGs]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);

		return this.Bullets[index];
	}
	/// <summary>
	/// Matches FireSpread apart from the type and keeping direction.Y.
	/// </summary>
	public void FireTypeTen(Vector3 position, Vector3 direction, float spread, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		this.Bullets[index].Launch(direction * 0.5f, position, BulletType.SmokeParticleGs, GameAssets.ObjectScales[(int)BulletType.SmokeParticleGs], GameAssets.ObjectRanges[(int)BulletType.SmokeParticleGs]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	/// <summary>
	/// Up to the launch this follows FireTypeTen step for step; the difference is the tile stored
	/// afterwards.
	/// </summary>
	public void FireTagged(Vector3 position, Vector3 direction, float spread, Player owner, int tileX, int tileY)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		this.Bullets[index].Launch(direction * 0.5f, position, BulletType.SmokeParticleGs, GameAssets.ObjectScales[(int)BulletType.SmokeParticleGs], GameAssets.ObjectRanges[(int)BulletType.SmokeParticleGs]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
		// Tagged shots set ActivateAttackTileEnable and store tileX and tileY. Only the Tagged,
		// Typed and Playerless paths set these three fields.
		this.Bullets[index].ActivateAttackTileEnable = true;
		this.Bullets[index].ActivateAttackTileX = tileX;
		this.Bullets[index].ActivateAttackTileY = tileY;
	}
	/// <summary>
	/// FireTypeTen with SmokeParticle2 as the type.
	/// </summary>
	public void FireTypeSixteen(Vector3 position, Vector3 direction, float spread, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		this.Bullets[index].Launch(direction * 0.5f, position, BulletType.SmokeParticle2, GameAssets.ObjectScales[(int)BulletType.SmokeParticle2], GameAssets.ObjectRanges[(int)BulletType.SmokeParticle2]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	/// <summary>
	/// Tagged counterpart of FireTypeSixteen: the same launch, plus the three tile fields.
	/// </summary>
	public void FireTaggedSixteen(Vector3 position, Vector3 direction, float spread, Player owner, int tileX, int tileY)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		this.Bullets[index].Launch(direction * 0.5f, position, BulletType.SmokeParticle2, GameAssets.ObjectScales[(int)BulletType.SmokeParticle2], GameAssets.ObjectRanges[(int)BulletType.SmokeParticle2]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
		this.Bullets[index].ActivateAttackTileEnable = true;
		this.Bullets[index].ActivateAttackTileX = tileX;
		this.Bullets[index].ActivateAttackTileY = tileY;
	}
	public Bullet FireFastShot(Vector3 position, Vector3 direction, float spread, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// Multiplier 5 after spread: with spread = 0 and a unit direction, the launch speed is exactly
		// 5.
		this.Bullets[index].Launch(direction * 5f, position, BulletType.SmartBullet, GameAssets.ObjectScales[(int)BulletType.SmartBullet], GameAssets.ObjectRanges[(int)BulletType.SmartBullet]);
		// Unlike the particle launches above, no RotationAngle is written here.
		this.Bullets[index].PlayerOwner = owner;
		return this.Bullets[index];
	}
	public Bullet FireFastShotOne(Vector3 position, Vector3 direction, float spread, Player owner)
	{
		int index = this.FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// A factor of 6 gives a unit, unspread direction a speed of 6, second only to the 6.5 in
		// FireTypeThree among the fixed factors in this class.
		this.Bullets[index].Launch(direction * 6f, position, BulletType.Bullet, GameAssets.ObjectScales[(int)BulletType.Bullet], GameAssets.ObjectRanges[(int)BulletType.Bullet]);
		this.Bullets[index].PlayerOwner = owner;
		return this.Bullets[index];
	}
	/// <summary>
	/// FireFastShotOne plus the attack-tile fields. The bullet is returned so the caller keeps a
	/// handle on it.
	/// </summary>
	public Bullet FireTaggedOne(Vector3 position, Vector3 direction, float spread, Player owner, int tileX, int tileY)
	{
		int index = this.FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		this.Bullets[index].Launch(direction * 6f, position, BulletType.Bullet, GameAssets.ObjectScales[(int)BulletType.Bullet], GameAssets.ObjectRanges[(int)BulletType.Bullet]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].ActivateAttackTileEnable = true;
		this.Bullets[index].ActivateAttackTileX = tileX;
		this.Bullets[index].ActivateAttackTileY = tileY;
		return this.Bullets[index];
	}
	public Bullet FireTypeThree(Vector3 position, Vector3 direction, float spread, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// Speed factor 6.5 after spread. A unit direction with spread = 0 moves at 6.5.
		this.Bullets[index].Launch(direction * 6.5f, position, BulletType.BmpFrnBullet1, GameAssets.ObjectScales[(int)BulletType.BmpFrnBullet1], GameAssets.ObjectRanges[(int)BulletType.BmpFrnBullet1]);
		this.Bullets[index].PlayerOwner = owner;
		return this.Bullets[index];
	}
	public Bullet FireTypeThirtyOne(Vector3 position, Vector3 direction, float spread, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// Factor 2.9 after spread, the same factor FireTypeThirtyThree uses for Giblet3.
		this.Bullets[index].Launch(direction * 2.9f, position, BulletType.MtrS, GameAssets.ObjectScales[(int)BulletType.MtrS], GameAssets.ObjectRanges[(int)BulletType.MtrS]);
		this.Bullets[index].PlayerOwner = owner;
		return this.Bullets[index];
	}
	public Bullet FireTypeFour(Vector3 position, Vector3 direction, float spread, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// FireTypeFour and FireTypeNine share the 0.9 factor and differ only in type.
		this.Bullets[index].Launch(direction * 0.9f, position, BulletType.BmpBullet, GameAssets.ObjectScales[(int)BulletType.BmpBullet], GameAssets.ObjectRanges[(int)BulletType.BmpBullet]);
		this.Bullets[index].PlayerOwner = owner;
		return this.Bullets[index];
	}
	public Bullet FireTypeNine(Vector3 position, Vector3 direction, float spread, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		this.Bullets[index].Launch(direction * 0.9f, position, BulletType.BmpFrnBullet3, GameAssets.ObjectScales[(int)BulletType.BmpFrnBullet3], GameAssets.ObjectRanges[(int)BulletType.BmpFrnBullet3]);
		this.Bullets[index].PlayerOwner = owner;
		return this.Bullets[index];
	}
	public Bullet FireTypeTwo(Vector3 position, Vector3 direction, float spread, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Y = 0f;
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// 4.5 after spread, with Y already cleared, so the velocity stays flat. A unit direction
		// with spread 0 moves at 4.5.
		this.Bullets[index].Launch(direction * 4.5f, position, BulletType.BmpFrnBullet, GameAssets.ObjectScales[(int)BulletType.BmpFrnBullet], GameAssets.ObjectRanges[(int)BulletType.BmpFrnBullet]);
		this.Bullets[index].PlayerOwner = owner;
		return this.Bullets[index];
	}
	public Bullet FireFromPoint(Vector3 position, Vector2 direction, float spread, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		// The Vector2 maps its X to world X and its Y to world Z; world Y starts at 0.
		Vector3 vector = new Vector3(direction.X, 0f, direction.Y);
		vector.X += GameUtilities.RandomFloat(-spread, spread);
		vector.Z += GameUtilities.RandomFloat(-spread, spread);
		// The speed factor is 4.5 plus a value from -1 to 1, applied after spread, so a unit
		// direction with no spread moves between 3.5 and 5.5.
		this.Bullets[index].Launch(vector * (GameUtilities.RandomFloat(-1f, 1f) + 4.5f), position, BulletType.BmpFrnBullet, GameAssets.ObjectScales[(int)BulletType.BmpFrnBullet], GameAssets.ObjectRanges[(int)BulletType.BmpFrnBullet]);
		this.Bullets[index].PlayerOwner = owner;
		return this.Bullets[index];
	}
	public Bullet FireRandomTypeSeventeenToNineteen(Vector3 position, Vector2 direction, float spread, Player owner)
	{
		int index = this.FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		// The drawn id is cast to BulletType and also used raw to index ObjectScales and
		// ObjectRanges, so every id Next(17, 20) can return needs an entry in both arrays.
		BulletType bulletType = (BulletType)GameUtilities.Rand.Next(17, 20);
		Vector3 vector = new Vector3(direction.X, 0f, direction.Y);
		vector.X += GameUtilities.RandomFloat(-spread, spread);
		vector.Z += GameUtilities.RandomFloat(-spread, spread);
		// The speed factor 0.5 plus a draw from 0 to 2 gives 0.5 to 2.5 times the jittered
		// direction.
		this.Bullets[index].Launch(vector * (GameUtilities.RandomFloat(0f, 2f) + 0.5f), position, bulletType, GameAssets.ObjectScales[(int)bulletType], GameAssets.ObjectRanges[(int)bulletType]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
		return this.Bullets[index];
	}
	public Bullet FireTypeThirtyThree(Vector3 position, Vector2 direction, float spread, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		// Fixed type Giblet3 with a 2.9 factor; the Vector2 maps to X and Z as in FireFromPoint.
		BulletType bulletType = BulletType.Giblet3;
		Vector3 vector = new Vector3(direction.X, 0f, direction.Y);
		vector.X += GameUtilities.RandomFloat(-spread, spread);
		vector.Z += GameUtilities.RandomFloat(-spread, spread);
		this.Bullets[index].Launch(vector * (2.9f), position, bulletType, GameAssets.ObjectScales[(int)bulletType], GameAssets.ObjectRanges[(int)bulletType]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
		return this.Bullets[index];
	}
	public void FireRandomTypeTwentyTwoToTwentyFour(Vector3 position, Vector2 direction, float spread, Player owner)
	{
		int index = this.FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		// Same flow as the 17-to-19 method, but with ids from Next(22, 25), and it returns
		// nothing.
		BulletType bulletType = (BulletType)GameUtilities.Rand.Next(22, 25);
		Vector3 vector = new Vector3(direction.X, 0f, direction.Y);
		vector.X += GameUtilities.RandomFloat(-spread, spread);
		vector.Z += GameUtilities.RandomFloat(-spread, spread);
		this.Bullets[index].Launch(vector * (GameUtilities.RandomFloat(0f, 2f) + 0.5f), position, bulletType, GameAssets.ObjectScales[(int)bulletType], GameAssets.ObjectRanges[(int)bulletType]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	public Bullet FireTypeFive(Vector3 position, Vector3 direction, float spread, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// Factor 1.1; FireTaggedFive launches the same Armor type at 2.5 and adds the tile.
		this.Bullets[index].Launch(direction * 1.1f, position, BulletType.Armor, GameAssets.ObjectScales[(int)BulletType.Armor], GameAssets.ObjectRanges[(int)BulletType.Armor]);
		this.Bullets[index].PlayerOwner = owner;
		return this.Bullets[index];
	}
	public Bullet FireTaggedFive(Vector3 position, Vector3 direction, float spread, Player owner, int tileX, int tileY)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		this.Bullets[index].Launch(direction * 2.5f, position, BulletType.Armor, GameAssets.ObjectScales[(int)BulletType.Armor], GameAssets.ObjectRanges[(int)BulletType.Armor]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].ActivateAttackTileEnable = true;
		this.Bullets[index].ActivateAttackTileX = tileX;
		this.Bullets[index].ActivateAttackTileY = tileY;
		return this.Bullets[index];
	}
	/// <summary>
	/// Calls Update on every entry in order, free ones included, with the same elapsed value. Any
	/// skipping of inactive bullets can only happen inside Bullet.Update. Count is reread on each
	/// pass, so entries appended during the loop are reached too.
	/// </summary>
	public void UpdateAll(float elapsed)
	{
		for (int i = 0; i < this.Bullets.Count; i++)
		{
			this.Bullets[i].Update(elapsed);
		}
	}
	public Bullet FireRandomRangeTagged(Vector3 position, Vector3 direction, float spread, Player owner, float bDir, float wayDir, int tileX, int tileY)
	{
		// Jitter is added here and again in FireRandomTyped, so X and Z each move by up to 2 ×
		// spread. Spread 0.1 on (1,0,0) leaves X between 0.8 and 1.2 before the speed factor,
		// which is drawn here between bDir and wayDir.
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		return this.FireRandomTyped(position, direction, spread, owner, GameUtilities.RandomFloat(bDir, wayDir), tileX, tileY);
	}
	public Bullet FireFromPointScaled(Vector3 position, Vector2 direction, float spread, Player owner, float bDir)
	{
		// Converts the Vector2 to X and Z and jitters once; FireScaledSingle jitters again with
		// the same spread. bDir passes straight through as the speed multiplier.
		Vector3 vector = new Vector3(direction.X, 0f, direction.Y);
		vector.X += GameUtilities.RandomFloat(-spread, spread);
		vector.Z += GameUtilities.RandomFloat(-spread, spread);
		return this.FireScaledSingle(position, vector, spread, owner, bDir);
	}
	public Bullet FireFromPointRange(Vector3 position, Vector2 direction, float spread, Player owner, float bDir, float wayDir)
	{
		Vector3 vector = new Vector3(direction.X, 0f, direction.Y);
		vector.X += GameUtilities.RandomFloat(-spread, spread);
		vector.Z += GameUtilities.RandomFloat(-spread, spread);
		// Like FireFromPointScaled, but the speed is drawn between bDir and wayDir.
		return this.FireScaledSingle(position, vector, spread, owner, GameUtilities.RandomFloat(bDir, wayDir));
	}
	public Bullet FireHomingRange(Vector3 position, Vector3 direction, float spread, Player owner, float bDir, float wayDir)
	{
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// Order matters: the first jitter is scaled by 1.8 along with the direction, the second
		// one inside FireScaledSingle is not, and then the whole is multiplied by a speed from
		// bDir to wayDir. A unit direction with spread 0 and a range of 1 to 2 gives a speed of
		// 1.8 to 3.6.
		return this.FireScaledSingle(position, direction * 1.8f, spread, owner, GameUtilities.RandomFloat(bDir, wayDir));
	}
	public Bullet FireScaledSingle(Vector3 position, Vector3 direction, float spread, Player owner, float bDir)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		// The type id from Next(6, 9) is cast to BulletType and also used raw as the index into
		// both asset arrays.
		int typeId = GameUtilities.Rand.Next(6, 9);
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// bDir is the only speed factor; with bDir 0 the velocity is zero whatever the direction.
		this.Bullets[index].Launch(direction * bDir, position, (BulletType)typeId, GameAssets.ObjectScales[typeId], GameAssets.ObjectRanges[typeId]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
		return this.Bullets[index];
	}
	public Bullet FireRandomPlayerless(Vector3 position, Vector3 direction, float spread, float v0, float b, int tileX, int tileY)
	{
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// Same as FireRandomRangeTagged, but the owner is forced to null and the speed bounds are
		// named v0 and b.
		return this.FireRandomTyped(position, direction, spread, null, GameUtilities.RandomFloat(v0, b), tileX, tileY);
	}
	public Bullet FireRandomTyped(Vector3 position, Vector3 direction, float spread, Player owner, float bDir, int tileX, int tileY)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		int typeId = GameUtilities.Rand.Next(6, 9);
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// Same launch as FireScaledSingle. The tile fields that follow are written on every call.
		this.Bullets[index].Launch(direction * bDir, position, (BulletType)typeId, GameAssets.ObjectScales[typeId], GameAssets.ObjectRanges[typeId]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
		this.Bullets[index].ActivateAttackTileX = tileX;
		this.Bullets[index].ActivateAttackTileY = tileY;
		this.Bullets[index].ActivateAttackTileEnable = true;
		return this.Bullets[index];
	}
	public Bullet FireRangedType(Vector3 position, Vector3 direction, float spread, Player owner, float bDir, float wayDir)
	{
		// The speed is drawn between bDir and wayDir, and ObjectScales[13] goes in as
		// FireRandomRange's wayDir, which that method uses as the scale. So whichever id
		// FireRandomRange draws, the scale comes from entry 13.
		return this.FireRandomRange(position, direction, spread, owner, GameUtilities.RandomFloat(bDir, wayDir), GameAssets.ObjectScales[13]);
	}
	public Bullet FireWithSpeed(Vector3 position, Vector3 direction, float spread, Player owner, float bDir, float wayDir, float height)
	{
		// Same as FireRangedType, but the caller's height becomes Launch's scale argument, not a Y
		// position; FireRandomRange still sets Y to 0.5.
		return this.FireRandomRange(position, direction, spread, owner, GameUtilities.RandomFloat(bDir, wayDir), height);
	}
	public Bullet FireRandomRange(Vector3 position, Vector3 direction, float spread, Player owner, float bDir, float wayDir)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		int typeId = GameUtilities.Rand.Next(13, 16);
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// Here wayDir fills Launch's fourth argument, the slot other methods fill from
		// ObjectScales, while the range still comes from ObjectRanges for the drawn id.
		this.Bullets[index].Launch(direction * bDir, position, (BulletType)typeId, wayDir, GameAssets.ObjectRanges[typeId]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
		return this.Bullets[index];
	}
	public void FireDirectionalNormalized(Vector3 position, Vector3 direction, Player owner)
	{
		Vector3 vel = direction;

		// The type id is drawn before the slot search and indexes the asset arrays directly.
		int casingType = GameUtilities.Rand.Next(37, 40);
		float max = 0.6f;
		// The horizontal direction is reversed and jittered by up to 0.6 per axis, and direction.Y
		// is kept. Normalize then makes the length 1: direction (1, 0, 0) with draws 0.2 and 0.6
		// gives (-0.8, 0, 0.6), already of length 1.
		vel.X = (-vel.X) + GameUtilities.RandomFloat(-max, max);
		vel.Z = (-vel.Z) + GameUtilities.RandomFloat(-max, max);
		vel.Normalize();
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		// A speed from 0.07 to 0.12 is slow next to the shot launches above.
		this.Bullets[index].Launch(vel * GameUtilities.RandomFloat(0.07f, 0.12f), position, (BulletType)casingType, GameAssets.ObjectScales[casingType], GameAssets.ObjectRanges[casingType]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	public void FireNormalized(Vector3 position, Vector3 direction, Player owner)
	{
		// Normalizing keeps only the direction, so the speed is a fixed 0.15. A zero direction has
		// no length to divide by and must not be passed.
		Vector3 vector = Vector3.Normalize(direction);
		int meatSliver = (int)BulletType.MeatSliver;
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		this.Bullets[index].Launch(vector * 0.15f, position, (BulletType)meatSliver, GameAssets.ObjectScales[meatSliver], GameAssets.ObjectRanges[meatSliver]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	public void FireNormalizedJitter(Vector3 position, Vector3 direction, Player owner, float wayDir, float mult)
	{
		Vector3 vector = Vector3.Normalize(direction);
		int meatSliver = (int)BulletType.MeatSliver;
		// max evaluates to 1, and the jitter is drawn from 0 to 1, not symmetrically, so the
		// reversed direction is pushed toward +X and +Z. Direction (0, 0, 1) reverses to (0, 0,
		// -1); draws of 0.5 and 0.5 give (0.5, 0, -0.5), about (0.71, 0, -0.71) after Normalize.
		float max = 0.5f * 2;
		vector.X = (-vector.X) + GameUtilities.RandomFloat(0f, max);
		vector.Z = (-vector.Z) + GameUtilities.RandomFloat(0f, max);
		vector.Normalize();
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		// The speed factor is drawn from -0.01 to 0.01 and then multiplied by wayDir, so the
		// sliver can go either way along the vector; with wayDir 10 the speed lies between -0.1
		// and 0.1. mult scales only the asset scale.
		this.Bullets[index].Launch(vector * GameUtilities.RandomFloat(-0.01f, 0.01f) * wayDir, position, (BulletType)meatSliver, GameAssets.ObjectScales[meatSliver] * mult, GameAssets.ObjectRanges[meatSliver]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 360f);
	}
	public void FireTypeEleven(Vector3 position, Vector3 direction, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		int beretsimCas = (int)BulletType.BrtsmCas;
		// These casing-style methods take no spread. The jitter is fixed at 0.1 per axis, the
		// speed factor is 1.1, and the facing is limited to 0 to 30.
		direction.X = direction.X + GameUtilities.RandomFloat(-0.1f, 0.1f);
		direction.Z = direction.Z + GameUtilities.RandomFloat(-0.1f, 0.1f);
		this.Bullets[index].Launch(direction * 1.1f, position, (BulletType)beretsimCas, GameAssets.ObjectScales[beretsimCas], GameAssets.ObjectRanges[beretsimCas]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 30f);
	}
	public void FireTypeTwentySix(Vector3 position, Vector3 direction, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		// FireTypeEleven with MechanCas as the type; every other step matches.
		int mechanCas = (int)BulletType.MechanCas;
		direction.X = direction.X + GameUtilities.RandomFloat(-0.1f, 0.1f);
		direction.Z = direction.Z + GameUtilities.RandomFloat(-0.1f, 0.1f);
		this.Bullets[index].Launch(direction * 1.1f, position, (BulletType)mechanCas, GameAssets.ObjectScales[mechanCas], GameAssets.ObjectRanges[mechanCas]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 30f);
	}
	public void FireTypeTwentyOne(Vector3 position, Vector3 direction, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		// FireTypeEleven with M16Cas as the type.
		int m16Cas = (int)BulletType.M16Cas;
		direction.X = direction.X + GameUtilities.RandomFloat(-0.1f, 0.1f);
		direction.Z = direction.Z + GameUtilities.RandomFloat(-0.1f, 0.1f);
		this.Bullets[index].Launch(direction * 1.1f, position, (BulletType)m16Cas, GameAssets.ObjectScales[m16Cas], GameAssets.ObjectRanges[m16Cas]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 30f);
	}
	public void FireTypeTwentyFive(Vector3 position, Vector3 direction, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		int slugCas = (int)BulletType.SlugCas;
		direction.X = direction.X + GameUtilities.RandomFloat(-0.1f, 0.1f);
		direction.Z = direction.Z + GameUtilities.RandomFloat(-0.1f, 0.1f);
		// The slug casing uses 0.95 where its siblings use 1.1.
		this.Bullets[index].Launch(direction * 0.95f, position, (BulletType)slugCas, GameAssets.ObjectScales[slugCas], GameAssets.ObjectRanges[slugCas]);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 30f);
	}
	public void FireJitteredEleven(Vector3 position, Vector3 direction, Player owner, float ejectSpeed, float MaxAngle, float height)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		int beretsimCas = (int)BulletType.BrtsmCas;
		// The parameter named height is the jitter bound, not a position; Y stays at 0.5.
		direction.X = direction.X + GameUtilities.RandomFloat(-height, height);
		direction.Z = direction.Z + GameUtilities.RandomFloat(-height, height);
		// ejectSpeed and MaxAngle go into Launch's fourth and fifth arguments, the places other
		// methods fill with the asset scale and range. The direction is scaled by 0.7.
		this.Bullets[index].Launch(direction * 0.7f, position, (BulletType)beretsimCas, ejectSpeed, MaxAngle);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 30f);
	}
	public void FireJitteredElevenWithHeight(Vector3 position, Vector3 direction, Player owner, float ejectSpeed, float MaxAngle, float height, float humanHeight)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		// FireJitteredEleven with Y taken from humanHeight instead of 0.5; every later step
		// matches.
		position.Y = humanHeight;
		int beretsimCas = (int)BulletType.BrtsmCas;
		direction.X = direction.X + GameUtilities.RandomFloat(-height, height);
		direction.Z = direction.Z + GameUtilities.RandomFloat(-height, height);
		this.Bullets[index].Launch(direction * 0.7f, position, (BulletType)beretsimCas, ejectSpeed, MaxAngle);
		this.Bullets[index].PlayerOwner = owner;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 30f);
	}
	public Bullet FireTypeTwoWithRadius(Vector3 position, Vector3 direction, float spread, Player owner, float bDir, float height)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		// height sets the launch Y. direction.Y is kept, unlike in FireTypeTwo, and bDir replaces
		// the asset range in Launch's fifth argument.
		position.Y = height;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		this.Bullets[index].Launch(direction * 4.5f, position, BulletType.BmpFrnBullet, GameAssets.ObjectScales[(int)BulletType.BmpFrnBullet], bDir);
		this.Bullets[index].PlayerOwner = owner;
		return this.Bullets[index];
	}
	public void FireRandomDirectionTypeTwenty(Vector3 position, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		// The direction is drawn from the square -1 to 1 on X and Z and then normalized, so the
		// speed is 0.75 for any draw except exactly (0, 0), which leaves nothing to normalize.
		Vector3 value = new Vector3(GameUtilities.RandomFloat(-1f, 1f), 0f, GameUtilities.RandomFloat(-1f, 1f));
		value.Normalize();
		// This Launch call passes no range argument, and no RotationAngle is written.
		this.Bullets[index].Launch(value * 0.75f, position, BulletType.Armor2, GameAssets.ObjectScales[(int)BulletType.Armor2]);
		this.Bullets[index].PlayerOwner = owner;
	}
	public void FireRandomTypeTwentyEight(Vector3 position, Vector3 direction, float spread)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// The type comes from Next(28, 31), but the scale and range always come from entry 28,
		// whichever type is chosen. There is no owner parameter, and PlayerOwner is set to null.
		this.Bullets[index].Launch(direction * 0.5f, position, (BulletType)GameUtilities.Rand.Next(28, 31), GameAssets.ObjectScales[28], GameAssets.ObjectRanges[28]);
		this.Bullets[index].PlayerOwner = null;
		this.Bullets[index].RotationAngle = GameUtilities.RandomFloat(0f, 30f);
	}
	public Bullet FireTypeThirtyTwo(Vector3 position, Vector3 direction, float spread, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// The speed is a random factor from 0.2 to 0.35, applied after spread.
		this.Bullets[index].Launch(direction * GameUtilities.RandomFloat(0.2f, 0.35f), position, BulletType.ExplTest, GameAssets.ObjectScales[(int)BulletType.ExplTest], GameAssets.ObjectRanges[(int)BulletType.ExplTest]);
		this.Bullets[index].PlayerOwner = owner;
		return this.Bullets[index];
	}
	/// <summary>
	/// Marks every entry free without removing any, so the list keeps its size and later launches
	/// reuse slots from index 0 upward. Other fields, such as the tile values, are not touched
	/// here.
	/// </summary>
	public void ResetAll()
	{
		for (int i = 0; i < this.Bullets.Count; i++)
		{
			this.Bullets[i].IsActive = false;
		}
	}
	/// <summary>
	/// General launch for any BulletType with a fixed 0.15 factor. The type's integer value must
	/// index both asset arrays.
	/// </summary>
	public Bullet FireOfType(Vector3 position, Vector3 direction, float spread, Player owner, BulletType type)
	{
		int index = this.FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// Y is not zeroed, so any vertical component in direction survives into the velocity.
		this.Bullets[index].Launch(direction * 0.15f, position, type, GameAssets.ObjectScales[(int)type], GameAssets.ObjectRanges[(int)type]);
		this.Bullets[index].PlayerOwner = owner;
		return this.Bullets[index];
	}
	public Bullet FireOfTypeAtHeight(Vector3 position, Vector3 direction, float spread, Player owner, BulletType type, float height)
	{
		int index = this.FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		// FireOfType with the launch height taken from the caller instead of 0.5.
		position.Y = height;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		this.Bullets[index].Launch(direction * 0.15f, position, type, GameAssets.ObjectScales[(int)type], GameAssets.ObjectRanges[(int)type]);
		this.Bullets[index].PlayerOwner = owner;
		return this.Bullets[index];
	}
	public Bullet FireAtEnemy(Enemy enemy, Player target, int bulletType)
	{
		
		// Aims from the enemy to the target on the ground plane: the Y difference is dropped, then
		// normalized. If both stand at the same X and Z, the vector has zero length before
		// Normalize.
		Vector3 vector = Vector3.Normalize(new Vector3(target.DrawPosition.X - enemy.DrawPosition.X, 0f, target.DrawPosition.Z - enemy.DrawPosition.Z));
		float spread = 0.1f;
		// bulletType is cast to BulletType. Values other than the three listed return null, so
		// callers must check the result.
		switch ((BulletType)bulletType)
		{
		case BulletType.TankProjectile:
			// Enemy shots carry no Player owner. enemy.DrawPosition is passed whole, but
			// FireOfType pins Y to 0.5.
			return this.FireOfType(enemy.DrawPosition, vector, spread, null, BulletType.TankProjectile);
		case BulletType.SbfProjectile:
			return this.FireOfType(enemy.DrawPosition, vector, spread, null, BulletType.SbfProjectile);
		case BulletType.BfgBeam:
			return this.FireOfType(enemy.DrawPosition, vector, spread, null, BulletType.BfgBeam);
		default:
			return null;
		}
	}
	public void FireRandomSpreadAt(Vector3 position)
	{
		// The base vector points mostly down: with both draws at 0 it is (0, -0.3, 0), which
		// normalizes to (0, -1, 0), and X and Z draws of up to 0.2 tilt it.
		Vector3 item = Vector3.Normalize(new Vector3(GameUtilities.RandomFloat(-0.2f, 0.2f), -0.3f, GameUtilities.RandomFloat(-0.2f, 0.2f)));
		// Each value from 0 to 2 has a case below; any other value launches nothing.
		int bloodDrop = GameUtilities.Rand.Next(0, 3);
		switch (bloodDrop)
		{

		case 0:
			// Passing position.Y as the height keeps the caller's Y, unlike most launches. Spread
			// 0.2 then jitters X and Z again inside FireOfTypeAtHeight.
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
	public Bullet FireTypeForty(Vector3 position, Vector3 direction, float spread, Player owner)
	{
		int index = FindFreeIndex();
		if (index == -1)
		{
			Bullet item;
			this.Bullets.Add(item = new Bullet());
			index = this.Bullets.IndexOf(item);
		}
		position.Y = 0.5f;
		direction.X += GameUtilities.RandomFloat(-spread, spread);
		direction.Z += GameUtilities.RandomFloat(-spread, spread);
		// Factor 5.5 after spread, and no RotationAngle is written.
		this.Bullets[index].Launch(direction * 5.5f, position, BulletType.FleshPiece32, GameAssets.ObjectScales[(int)BulletType.FleshPiece32], GameAssets.ObjectRanges[(int)BulletType.FleshPiece32]);
		this.Bullets[index].PlayerOwner = owner;
		return this.Bullets[index];
	}

	// The names the scene fires and counts with, each joined to the launch above that fires the
	// same bullet type.
	public int BulletInTheAirCount { get { return this.SearchCount; } set { this.SearchCount = value; } }
	/// <summary>
	/// These forwarding members add no logic. Each keeps the behaviour of the method it calls,
	/// including growth of the list and the SearchCount increment.
	/// </summary>
	public void Update(float elapsed) { this.UpdateAll(elapsed); }
	/// <summary>
	/// Returns null for any type other than the three FireAtEnemy handles.
	/// </summary>
	public Bullet FireEnemyBullet(Enemy enemy, Player target, int bulletType) { return this.FireAtEnemy(enemy, target, bulletType); }
	public Bullet AddRifleBullet(Vector3 position, Vector3 direction, float spread, Player owner) { return this.FireFastShotOne(position, direction, spread, owner); }
	public Bullet AddShotgunBullet(Vector3 position, Vector3 direction, float spread, Player owner) { return this.FireTypeTwo(position, direction, spread, owner); }
	public Bullet AddAk47Bullet(Vector3 position, Vector3 direction, float spread, Player owner) { return this.FireFastShot(position, direction, spread, owner); }
	public Bullet AddShotgun2Bullet(Vector3 position, Vector3 direction, float spread, Player owner) { return this.FireTypeFour(position, direction, spread, owner); }
	public Bullet AddLaserGunBullet(Vector3 position, Vector3 direction, float spread, Player owner) { return this.FireTypeNine(position, direction, spread, owner); }
	public Bullet AddHeavyBullet(Vector3 position, Vector3 direction, float spread, Player owner) { return this.FireTypeThree(position, direction, spread, owner); }
	public Bullet AddTommyBullet(Vector3 position, Vector3 direction, float spread, Player owner) { return this.FireTypeForty(position, direction, spread, owner); }
	public Bullet AddAtomicBullet(Vector3 position, Vector3 direction, float spread, Player owner) { return this.FireTypeThirtyOne(position, direction, spread, owner); }
	/// <summary>
	/// Takes a Vector2 because FireTypeThirtyThree does; its X and Y become world X and Z.
	/// </summary>
	public Bullet AddGowlZwarmBullet(Vector3 position, Vector2 direction, float spread, Player owner) { return this.FireTypeThirtyThree(position, direction, spread, owner); }
	public Bullet AddIceCreamBullet(Vector3 position, Vector3 direction, float spread, Player owner) { return this.FireTypeThirtyTwo(position, direction, spread, owner); }
	/// <summary>
	/// Routes to FireHomingRange, so its 1.8 factor and its double jitter apply.
	/// </summary>
	public Bullet AddFireBullet(Vector3 position, Vector3 direction, float spread, Player owner, float bDir, float wayDir) { return this.FireHomingRange(position, direction, spread, owner, bDir, wayDir); }
	/// <summary>
	/// Routes to FireRangedType, so the scale always comes from ObjectScales[13].
	/// </summary>
	public Bullet AddPoisonBullet(Vector3 position, Vector3 direction, float spread, Player owner, float bDir, float wayDir) { return this.FireRangedType(position, direction, spread, owner, bDir, wayDir); }
	public void AddNewFireBlast(Vector3 position, Vector3 direction, Player owner) { this.FireTypeEleven(position, direction, owner); }
	public void AddNewFireSurround(Vector3 position, Vector3 direction, Player owner) { this.FireTypeTwentyFive(position, direction, owner); }
	public void AddNewPoisonSurround(Vector3 position, Vector3 direction, Player owner) { this.FireTypeTwentySix(position, direction, owner); }
	public void AddNewImplosionSurround(Vector3 position, Vector3 direction, Player owner) { this.FireTypeTwentyOne(position, direction, owner); }
	/// <summary>
	/// Routes to FireNormalized, so the direction must be non-zero and the speed is fixed at 0.15.
	/// </summary>
	public void AddNewBoomStickStray(Vector3 position, Vector3 direction, Player owner) { this.FireNormalized(position, direction, owner); }
	/// <summary>
	/// Routes to FireDirectionalNormalized, which reverses the direction before jittering it.
	/// </summary>
	public void AddNewBoomStickStrayUnSoundComplete(Vector3 position, Vector3 direction, Player owner) { this.FireDirectionalNormalized(position, direction, owner); }
}
