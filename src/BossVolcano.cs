/*
 * Volcano boss. It pools 50 falling rocks, and Start snaps the rock field to 2.5-unit multiples
 * inside the stage. Each attack runs an EnemyAction that loops a random number of times and throws
 * a line of rocks across the field on each ThrowRock step. The lines alternate between running
 * along x at the claw's z and along z at the claw's x, starting in a random direction.
 * BlockAttackProgression_ keeps the base cycle in Attacking until the action finishes, and each
 * volley gets an incrementing id that resets with the boss.
 */
using UnityEngine;

public class BossVolcano : BossBase
{
	protected enum ThrowRockState
	{
		Inactive = 0,
		Wait,
		ThrowRock,
		ThrowRockStates,
		Undefined,
	}

	/// <summary>
	/// Seconds per ThrowRockState: Inactive 0, Wait 0.5, ThrowRock 1.5.
	/// </summary>
	protected static float[] ThrowRockStateDuration_ = new float[] { 0.0f, 0.5f, 1.5f };
	protected const int NumRocks_ = 50;
	protected const float DistanceBetweenRocks_ = 2.5f;
	protected const int XLineTargetCount_ = 5;
	protected const int ZLineTargetCount_ = 8;
	protected const float StartDelayPerLineRock_ = 0.1f;
	protected static readonly int[] AttackFrequency_ = new int[] { 999999, 40, 30, 20 };
	/// <summary>
	/// Per-intensity tables: rock damage here, and the range for the number of volleys in MinLines_
	/// and MaxLines_ below.
	/// </summary>
	protected static readonly int[] ClawDamage_ = new int[] { 0, 10, 20, 30 };
	public int RockVolliesToFire_ = 3;
	protected static readonly int[] MinLines_ = new int[] { 0, 2, 2, 2 };
	protected static readonly int[] MaxLines_ = new int[] { 0, 2, 4, 5 };
	protected EnemyAction throwRockAction_;
	protected bool fallingHorizontal_;
	protected int rockVolleyId_;
	protected VolcanoRock[] rock_ = new VolcanoRock[NumRocks_];
	/// <summary>
	/// The maxima are always mirrored from the minima in Start; rockMinX_ and rockMinZ_ keep these
	/// values only if not even one 2.5-unit step fits inside the wall.
	/// </summary>
	protected float rockMinX_ = -2.868513f;
	protected float rockMaxX_ = 2.772899f;
	protected float rockMinZ_ = -5.157187f;
	protected float rockMaxZ_ = 5.528389f;

	protected override bool BlockAttackProgression_
	{
		get
		{
			return throwRockAction_.Active_;
		}
	}
	
	protected override void OverrideAwake()
	{
		MinWaitUntilNextAttack_ = AttackFrequency_[(int)BossIntensity_];
		MaxWaitUntilNextAttack_ = AttackFrequency_[(int)BossIntensity_];

		CreateRocks();

		SetAnimation(AnimationType.Idle);
		
		// Setup boss state durations.
		throwRockAction_ = new EnemyAction();
		throwRockAction_.Setup(this, (int)ThrowRockState.ThrowRockStates, ThrowRockStateDuration_, false);

		throwRockAction_.MasterOnFinishedMethod_ = "ThrowRockOnFinished";
		throwRockAction_.MasterOnUpdateStateMethod_ = "ThrowRockOnUpdateState";
		throwRockAction_.MasterOnAdvanceStateMethod_ = "ThrowRockOnAdvanceState";
	}

	void Start()
	{
		QuantiseField();
	}

	protected void QuantiseField()
	{
		// Only the left and top walls are read, and mirroring the maxima from the minima centres
		// the field on the origin. Example: a left wall at -6 stops the loop at -7.5, leaving
		// rockMinX_ = -5 and rockMaxX_ = 5; a top wall at 6 likewise gives rockMinZ_ = -5 and
		// rockMaxZ_ = 5.
		float worldMinX = ClawGameMain.Instance_.FindStageWallLimit(Defines.StageWall.Left);
		float worldMaxZ = ClawGameMain.Instance_.FindStageWallLimit(Defines.StageWall.Top);

		bool findMinX = true;
		int xMultiple = 0;
		while (findMinX)
		{
			++xMultiple;
			if (-xMultiple * DistanceBetweenRocks_ < worldMinX)
			{
				findMinX = false;
			}
			else
			{
				rockMinX_ = -xMultiple * DistanceBetweenRocks_;
			}
		}
		rockMaxX_ = -rockMinX_;

		bool findMinZ = true;
		int zMultiple = 0;
		while (findMinZ)
		{
			++zMultiple;
			if (-zMultiple * DistanceBetweenRocks_ < -worldMaxZ)
			{
				findMinZ = false;
			}
			else
			{
				rockMinZ_ = -zMultiple * DistanceBetweenRocks_;
			}
		}
		rockMaxZ_ = -rockMinZ_;
	}

	protected override void OverrideUpdate()
	{
		throwRockAction_.Update();
	}

	protected override void OverrideFixedUpdate()
	{
	}

	protected override void OverrideWarning()
	{
		SetAnimation(AnimationType.Warning);
	}

	protected override void OverrideAttack()
	{
		BeginThrowRock();
		SetAnimation(AnimationType.Attacking);
	}

	protected override void OverrideReturnToIdle()
	{
		SetAnimation(AnimationType.Idle);
	}

	protected override void OverrideReset()
	{
		rockVolleyId_ = 0;
	}

	protected void BeginThrowRock()
	{
		// The int overload of Random.Range excludes its upper bound, hence the + 1: Moderate gives
		// 2 to 4 volleys, and Low always gives 2.
		RockVolliesToFire_ = Random.Range(MinLines_[(int)BossIntensity_], MaxLines_[(int)BossIntensity_] + 1);
		throwRockAction_.TimesToLoopAction_ = RockVolliesToFire_;
		fallingHorizontal_ = (Random.Range(0.0f, 1.0f) > 0.5f);
		throwRockAction_.Initiate();
	}

	protected void ThrowRockOnFinished()
	{
	}

	protected void ThrowRockOnUpdateState()
	{
	}

	protected void ThrowRockOnAdvanceState()
	{
		switch ((ThrowRockState)throwRockAction_.ActionState_)
		{
		case ThrowRockState.Wait:
			break;
		case ThrowRockState.ThrowRock:
			{
				if (fallingHorizontal_)
				{
					AttackXLine();
				}
				else
				{
					AttackZLine();
				}

				// Each volley runs in the other direction from the last.
				fallingHorizontal_ = !fallingHorizontal_;
				++rockVolleyId_;
			}
			break;
		}
	}

	protected void ThrowRock(Vector3 target, float startDelay, bool requestShake)
	{
		VolcanoRock rock = GetFreeRock();
		if (null != rock)
		{
			rock.BeginFall(target, startDelay, requestShake, ClawDamage_[(int)BossIntensity_], rockVolleyId_);
		}
	}

	protected void AttackXLine()
	{
		float clawLocationZ = ClawGameMain.Instance_.ClawController_.transform.position.z;
		float totalDist = rockMaxX_ - rockMinX_;
		// Five targets are spaced evenly from min to max. With a -5 to 5 field they land at x =
		// -5, -2.5, 0, 2.5 and 5, with delays of 0, 0.1 and so on up to 0.4 s, and only the first
		// requests a shake.
		float distBetweenRocks = totalDist / (XLineTargetCount_ - 1);

		for (int i = 0; i < XLineTargetCount_; ++i)
		{
			ThrowRock(new Vector3(rockMinX_ + (i * distBetweenRocks), 0.0f, clawLocationZ), (float)(i) * StartDelayPerLineRock_, (0 == i));
		}
	}

	protected void AttackZLine()
	{
		float clawLocationX = ClawGameMain.Instance_.ClawController_.transform.position.x;
		// totalDist and the spacing are negative, so rockMinZ_ - i * spacing climbs from rockMinZ_
		// at i = 0 to rockMaxZ_ at i = 7; with a -5 to 5 field the step is about 1.43. The i = 0
		// rock has no delay and is the only one requesting a shake, while the i = 7 rock waits 0.7
		// s.
		float totalDist = rockMinZ_ - rockMaxZ_;
		float distBetweenRocks = totalDist / (ZLineTargetCount_ - 1);

		// Go downwards.
		for (int i = ZLineTargetCount_ - 1; i > -1; --i)
		{
			ThrowRock(new Vector3(clawLocationX, 0.0f, rockMinZ_ - (i * distBetweenRocks)), (float)(i) * StartDelayPerLineRock_, (0 == i));
		}
	}
	
	protected void SetAnimation(AnimationType animationType)
	{
		animator_.SetInteger("anim", (int)animationType);
	}

	protected void CreateRocks()
	{
        Object rockObj = Resources.Load("Boss/VolcanoRock");

        for (int i = 0; i < NumRocks_; ++i)
		{
			GameObject go = Utility.InstantiateAsChildOf(rockObj, transform, false);
			rock_[i] = go.GetComponent<VolcanoRock>();
			rock_[i].Setup();
		}
	}

	/// <summary>
	/// Returns the last free rock in the pool, or null when all 50 are busy, in which case
	/// ThrowRock skips that target.
	/// </summary>
	protected VolcanoRock GetFreeRock()
	{
		VolcanoRock volcanoRock = null;

		for (int i = 0; i < NumRocks_; ++i)
		{
			if (!rock_[i].InUse_)
			{
				volcanoRock = rock_[i];
			}
        }

        return volcanoRock;
	}
}
