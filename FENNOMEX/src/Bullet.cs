using RendaTro;
using RendaTro.GameModel;
using Microsoft.Xna.Framework;

/// <summary>
/// One pooled projectile. Shots, casings, smoke, gore, shards and puddles all fly as Bullets:
/// BulletPool launches one with Launch(velocity, position, type, power, range), the scene moves
/// it with Update(elapsed) every frame, tests its hits and deactivates it, and FlagScene draws it.
/// </summary>
public sealed class Bullet
{
	/// <summary>
	/// Launch velocities are given per step of a 60 Hz frame, as BulletPool's factors show: a
	/// pistol shot at speed 5 covers its 65-unit range in 13 steps.
	/// </summary>
	const float StepsPerSecond = 60f;

	public bool IsActive;
	public Vector3 Position;
	/// <summary>
	/// The velocity, per 60 Hz step.
	/// </summary>
	public Vector3 Direction;
	public BulletType BulletType;
	public Player PlayerOwner;
	/// <summary>
	/// Spin in degrees.
	/// </summary>
	public float RotationAngle;
	/// <summary>
	/// The damage multiplier: the launch scale, GameAssets.ObjectScales for most types.
	/// </summary>
	public float Power;
	public float Damage;
	/// <summary>
	/// Seconds since launch.
	/// </summary>
	public float Life;
	/// <summary>
	/// Seconds it takes to cover its range at launch speed; it ends there.
	/// </summary>
	public float MaxLife;
	/// <summary>
	/// Distance covered since launch; explosives arm once it reaches GameAssets.ObjectArmor.
	/// </summary>
	public float Age;
	/// <summary>
	/// Frames since launch; FlagScene draws it from GameAssets.ObjectFrameCounts on.
	/// </summary>
	public int Frame;
	/// <summary>
	/// Hits so far; the scene counts them against each type's limit.
	/// </summary>
	public int Range;
	/// <summary>
	/// Bounces left off the ground.
	/// </summary>
	public int Ricochets;
	/// <summary>
	/// Seconds left before it may hit again.
	/// </summary>
	public float GenerationProgress;
	public bool IsAffectedByGravity;
	/// <summary>
	/// Set at launch; once the bullet is inactive the scene plays its impact effects and clears it.
	/// </summary>
	public bool IsInputtedInEnemyAdd;
	public bool ActivateAttackTileEnable;
	public int ActivateAttackTileX;
	public int ActivateAttackTileY;

	bool isYeti;
	bool isDragon;
	bool isCobra;
	StatusHandler onSplash;

	/// <summary>
	/// Launches it from position at velocity as type; power multiplies its damage and range is
	/// the distance it flies. Everything else starts afresh.
	/// </summary>
	public void Launch(Vector3 velocity, Vector3 position, BulletType type, float power, float range)
	{
		this.IsActive = true;
		this.Direction = velocity;
		this.Position = position;
		this.BulletType = type;
		this.Power = power;
		float speed = velocity.Length() * StepsPerSecond;
		this.MaxLife = speed > 0f ? range / speed : range;
		this.Life = 0f;
		this.Age = 0f;
		this.Frame = 0;
		this.Range = 0;
		this.Ricochets = 0;
		this.GenerationProgress = 0f;
		this.Damage = 0f;
		this.RotationAngle = 0f;
		this.IsAffectedByGravity = false;
		this.IsInputtedInEnemyAdd = true;
		this.ActivateAttackTileEnable = false;
		this.isYeti = false;
		this.isDragon = false;
		this.isCobra = false;
	}

	/// <summary>
	/// Launches it with its type's own range.
	/// </summary>
	public void Launch(Vector3 velocity, Vector3 position, BulletType type, float power)
	{
		this.Launch(velocity, position, type, power, GameAssets.ObjectRanges[(int)type]);
	}

	/// <summary>
	/// Moves it by elapsed seconds (falling if IsAffectedByGravity, bouncing off the ground while
	/// ricochets are left), runs the splash trigger and ends it once its range is flown.
	/// </summary>
	public void Update(float elapsed)
	{
		if (!this.IsActive)
		{
			return;
		}
		this.Life += elapsed;
		this.Frame++;
		this.GenerationProgress -= elapsed;
		if (this.IsAffectedByGravity)
		{
			this.Direction.Y += GameUtilities.EarthGravity * elapsed / StepsPerSecond;
		}
		Vector3 step = this.Direction * (elapsed * StepsPerSecond);
		this.Position += step;
		this.Age += step.Length();
		if (this.Position.Y < 0f && this.Ricochets > 0)
		{
			this.Position.Y = -this.Position.Y;
			this.Direction.Y = -this.Direction.Y;
			this.Ricochets--;
		}
		if (this.onSplash != null)
		{
			this.onSplash(this);
		}
		if (this.Life >= this.MaxLife)
		{
			this.IsActive = false;
		}
	}

	/// <summary>
	/// Records who fired it and the bullet power-ups that player has at that moment.
	/// </summary>
	public void SetBulletCreator(Player creator)
	{
		this.PlayerOwner = creator;
		this.isYeti = creator.HasYetiBullets > 0f;
		this.isDragon = creator.HasDragonBullets > 0f;
		this.isCobra = creator.HasCobraBullets > 0f;
	}

	/// <summary>
	/// Called with this bullet every frame it flies (the scene's splash trails).
	/// </summary>
	public void SetOnSplashTrigger(StatusHandler handler)
	{
		this.onSplash = handler;
	}

	public bool IsYeti()
	{
		return this.isYeti;
	}

	public bool IsDragon()
	{
		return this.isDragon;
	}

	public bool IsCobra()
	{
		return this.isCobra;
	}

	/// <summary>
	/// Yeti shots freeze what they hit.
	/// </summary>
	public bool IsFreezeBullet()
	{
		return this.isYeti;
	}

	/// <summary>
	/// Dragon shots set fire to what they hit.
	/// </summary>
	public bool IsBurnBullet()
	{
		return this.isDragon;
	}

	/// <summary>
	/// Cobra shots poison what they hit.
	/// </summary>
	public bool IsInfectionBullet()
	{
		return this.isCobra;
	}

	/// <summary>
	/// It may hit the owner's teammates (and, without an owner, any player) once it shows, from
	/// its type's GameAssets.ObjectFrameCounts frame on.
	/// </summary>
	public bool IsReadyTeamAttackBullet
	{
		get { return this.Frame >= GameAssets.ObjectFrameCounts[(int)this.BulletType]; }
	}

	// The same members under the names BulletPool, FlagScene and the scene use.
	public BulletType Type { get { return this.BulletType; } set { this.BulletType = value; } }
	public Vector3 Pos { get { return this.Position; } set { this.Position = value; } }
}
