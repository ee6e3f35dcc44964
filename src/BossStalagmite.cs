/*
 * Stalagmite boss. It pools 50 stalagmite objects, and when the base cycle enters Attacking it
 * starts an EnemyAction that waits 0.5 s and then raises a diamond-shaped stack of stalagmites
 * centred on the claw. EnemyAction reports back through the handler methods named by strings in
 * OverrideAwake. The stack size grows with intensity, and each spike's start delay grows with its
 * distance from the claw. Each stack carries an id that increments per stack and resets with the
 * boss.
 */
using UnityEngine;

public class BossStalagmite : BossBase
{
	protected enum RaiseStalagmiteState
	{
		Inactive = 0,
		Wait,
		RaiseStalagamite,
		RaiseStalagmiteStates,
		Undefined,
	}

	protected const int StabDamage_ = 10;
	protected const int NumStalagmites_ = 50;
	protected const float StalagmiteSpacing_ = 0.75f;
	protected const float StackXBuffer_ = 0.0f;
	protected const float StackSpacingDelay_ = 0.5f;
	/// <summary>
	/// Seconds per RaiseStalagmiteState: Inactive 0, Wait 0.5, RaiseStalagamite 1.5.
	/// </summary>
	static protected float[] RaiseStalagmiteStateDuration_ = new float[] { 0.0f, 0.5f, 1.5f };
	protected static readonly int[] AttackFrequency_ = new int[] { 0, 40, 30, 20 };
	/// <summary>
	/// Side length of the square grid the diamond is cut from, per intensity; at 7 the diamond
	/// holds 25 cells, within the 50-object pool.
	/// </summary>
	protected static readonly int[] StalagmitesStackBreadth_ = new int[] { 0, 3, 5, 7 };
	public int StalagmitesToRaiseInstance_ = 0;
	protected EnemyAction raiseStalagmiteAction_;
	protected int stalagmiteStackId_ = 0;
	protected Stalagmite[] stalagmite_ = new Stalagmite[ NumStalagmites_ ];

	protected override void OverrideAwake()
	{
		MinWaitUntilNextAttack_ = AttackFrequency_[(int)BossIntensity_];
		MaxWaitUntilNextAttack_ = AttackFrequency_[(int)BossIntensity_];

		CreateStalagmites();

		SetAnimation(AnimationType.Idle);

		// Setup boss state durations.
		raiseStalagmiteAction_ = new EnemyAction();
		raiseStalagmiteAction_.Setup(this, (int)RaiseStalagmiteState.RaiseStalagmiteStates, RaiseStalagmiteStateDuration_, false);
		
		// These strings must match the handler method names below exactly.
		raiseStalagmiteAction_.MasterOnFinishedMethod_ = "RaiseStalagmiteOnFinished";
		raiseStalagmiteAction_.MasterOnUpdateStateMethod_ = "RaiseStalagmiteOnUpdateState";
		raiseStalagmiteAction_.MasterOnAdvanceStateMethod_ = "RaiseStalagmiteOnAdvanceState";
	}
	
	protected override void OverrideUpdate()
	{
		raiseStalagmiteAction_.Update ();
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
		BeginRaiseStalagmite();
		SetAnimation(AnimationType.Attacking);
	}

	protected override void OverrideReturnToIdle()
	{
		SetAnimation(AnimationType.Idle);
	}

	protected override void OverrideReset()
	{
		stalagmiteStackId_ = 0;
	}

	protected void BeginRaiseStalagmite()
	{
		StalagmitesToRaiseInstance_ = 1;
		// Each attack raises a single stack.
		raiseStalagmiteAction_.TimesToLoopAction_ = StalagmitesToRaiseInstance_;
		raiseStalagmiteAction_.Initiate();
	}

	protected void RaiseStalagmiteOnFinished()
	{
	}

	protected void RaiseStalagmiteOnUpdateState()
	{
	}

	protected void RaiseStalagmiteOnAdvanceState()
	{
		switch ((RaiseStalagmiteState)raiseStalagmiteAction_.ActionState_)
		{
		case RaiseStalagmiteState.Wait:
			break;
		case RaiseStalagmiteState.RaiseStalagamite:
			GenerateStalagmiteStack();
			break;
		}
	}

	protected void RaiseStalagmite(Vector3 target, float startDelay)
	{
		Stalagmite stalagmite = GetFreeStalagmite();
		if (null != stalagmite)
		{
			stalagmite.BeginRise(target, startDelay, StabDamage_, stalagmiteStackId_);
		}
	}

	protected void SetAnimation(AnimationType animationType)
	{
		animator_.SetInteger("anim", (int)animationType);
	}

	protected void CreateStalagmites()
	{
		Object stalagmiteObj = Resources.Load("Boss/Stalagmite");
		for (int i = 0; i < NumStalagmites_; ++i)
		{
			GameObject go = Utility.InstantiateAsChildOf(stalagmiteObj, transform, false);
			stalagmite_[i] = go.GetComponent<Stalagmite>();
		}
	}

	/// <summary>
	/// Scans the whole pool and keeps the last free entry, returning null when every stalagmite is
	/// busy, in which case RaiseStalagmite skips that spot.
	/// </summary>
	protected Stalagmite GetFreeStalagmite()
	{
		Stalagmite stalagmite = null;

		for (int i = 0; i < NumStalagmites_; ++i)
		{
			if (!stalagmite_[i].InUse_)
			{
				stalagmite = stalagmite_[i];
			}
		}

		return stalagmite;
	}

	protected void GenerateStalagmiteStack()
	{
		int bound = StalagmitesStackBreadth_[(int)BossIntensity_];
		float median = (float)bound / 2.0f;
		int centre = Mathf.FloorToInt(median);
		// Marks which cells of a bound-by-bound grid spawn a spike. It starts with the centre row
		// and column, and the two passes below then widen the rows above and below the centre. The
		// result is every cell whose row distance plus column distance from the middle is at most
		// centre. Example: with bound 5 and centre 2, the rows hold 1, 3, 5, 3 and 1 cells, 13 in
		// all.
		bool[,] spawnConditions = new bool[bound, bound];

		for (int i = 0; i < bound; ++i)
		{
			for (int j = 0; j < bound; ++j)
			{
				if (centre == i || centre == j)
				{
					spawnConditions[i, j] = true;
				}
				else
				{
					spawnConditions[i, j] = false;
				}
			}
		}

		// Walking up from the centre row, each marked cell left of the centre column marks the
		// cell one row up and one column right, and each marked cell right of it marks one row up
		// and one column left.
		for (int i = centre; i > -1; --i)
		{
			for (int j = 0; j < bound; ++j)
			{
				if (j < centre)
				{
					if (spawnConditions[i, j] == true)
					{
						spawnConditions[i - 1, j + 1] = true;
					}
				}
				else if (j > centre)
				{
					if (spawnConditions[i, j] == true)
					{
						spawnConditions[i - 1, j - 1] = true;
					}
				}
			}
		}

		// This mirror pass walks down from the centre row and fills the lower half the same way.
		for (int i = centre; i < bound; ++i)
		{
			for (int j = 0; j < bound; ++j)
			{
				if (j < centre)
				{
					if (spawnConditions[i, j] == true)
					{
						spawnConditions[i + 1, j + 1] = true;
					}
				}
				else if (j > centre)
				{
					if (spawnConditions[i, j] == true)
					{
						spawnConditions[i + 1, j - 1] = true;
					}
				}
			}
		}

		float stageMinX = ClawGameMain.Instance_.FindStageWallLimit(Defines.StageWall.Left);
		float stageMaxX = ClawGameMain.Instance_.FindStageWallLimit(Defines.StageWall.Right);
		float stageMinZ = ClawGameMain.Instance_.FindStageWallLimit(Defines.StageWall.Bottom);
		float stageMaxZ = ClawGameMain.Instance_.FindStageWallLimit(Defines.StageWall.Top);

		// Row i maps to z and column j maps to x, both starting centre spacings before the claw;
		// with centre 2 and 0.75 spacing, the grid spans the claw position ±1.5.
		float minOffset = -centre * StalagmiteSpacing_;
		Vector3 clawPos = ClawGameMain.Instance_.ClawController_.transform.position;
		float initialX = clawPos.x + minOffset;
		float positionX = initialX;
		float positionZ = clawPos.z + minOffset;

		// Spawn stalagmites!
		for (int i = 0; i < bound; ++i)
		{
			for (int j = 0; j < bound; ++j)
			{
				if (spawnConditions[i, j] == true)
				{
					// Cells on or beyond a stage wall get no stalagmite.
					if (positionX > stageMinX && positionX < stageMaxX && positionZ > stageMinZ && positionZ < stageMaxZ)
					{
						Vector3 stalagmitePos = new Vector3(positionX, 0.0f, positionZ);
						float distToClaw = Vector2.Distance(new Vector2(positionX, positionZ), new Vector2(clawPos.x, clawPos.z));
						// The centre cell starts rising at once, while a cell 1.5 units away
						// starts 0.75 s later, so the stack spreads outward.
						float startDelay = StackSpacingDelay_ * distToClaw;
						RaiseStalagmite(stalagmitePos, startDelay);
					}
				}

				positionX += StalagmiteSpacing_;
			}

			positionZ += StalagmiteSpacing_;
			positionX = initialX;
		}

		// The next stack gets a new id, and OverrideReset sets it back to 0.
		++stalagmiteStackId_;
	}
}
