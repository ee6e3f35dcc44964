/*
 * Compile-time balance constants: a repair-kit bonus count, the stage used for the boss tutorial
 * display, and tick counts and seconds for a mimic explosion countdown.
 */
using UnityEngine;

public static class BalanceDefines {

	public const int RepairKitBonusCountForReachingTopRank_ = 2;
	
	public const ClawStage.StageType BossTutorialDisplayStage_ = ClawStage.StageType.M1_4;

	public const int MimicExplosionCountdownSlowTickCount_ = 7;
	public const int MimicExplosionCountdownFastTickCount_ = 7;
	
	public const float MimicExplosionCountdownSlowTickDuration_ = 0.5f;
	public const float MimicExplosionCountdownFastTickDuration_ = 0.2f;
}
