/*
 * Turns an achieved score into a rank from 0 to 5 against a stage's target score, and picks a
 * localized remark for that rank. Each rank's threshold is the target times a per-rank multiplier,
 * rounded to the nearest ten, and rank 3 or higher is needed to clear a stage.
 */
using UnityEngine;

public static class ClawRank {
	#region //Number definitions
	public const int RankCount_ = 5; //Excluding unranked: ranks are 1-5
	private const int RemarksPerRank_ = 10;
	private const int RankRequiredToClearStage_ = 3;
	#endregion //Number definitions

	#region //Score definitions
	private static readonly float[] RankTargetScoreBaseMultiplier_ = {
		1.0f, 1.8f, 2.5f, 3.3f, 3.6f,
	};
	#endregion //Score definitions

	#region //Localization definitions
	private static readonly string[] ClearRemarksKeyName_ = {
		"DevilAnger", "DevilUnhappy", "DevilAverage", "DevilHappy", "DevilSquee",
	};
	private static readonly string RemarksIndexStringFormat_ = "D2";
	#endregion //Localization definitions

	/// <summary>
	/// Only an exact zero score is unranked; any other score, even one below rank 1's threshold,
	/// gets at least rank 1.
	/// </summary>
	public static int DetermineRankFromAchievedScoreAndTargetScore(int achievedScore, int targetScore, bool clearedStage) {
		if (achievedScore == 0) {
			//0 = Unranked - unranked if no score was achieved.
			return 0;
		}
		return DetermineRankFromAchievedScoreAndTargetScoreClearSafe(achievedScore, targetScore);
	}
	public static bool DetermineIfScoreSufficientToClearStage(int achievedScore, int targetScore) {
		var rank = DetermineRankFromAchievedScoreAndTargetScoreClearSafe(achievedScore, targetScore);
		return DetermineIfRankIsSufficientToClearStage(rank);
	}
	public static bool DetermineIfRankIsSufficientToClearStage(int rank) {
		return rank >= RankRequiredToClearStage_;
	}

	public static string ChooseClearRemark(int rank) {
		if (rank == 0) {
			return string.Empty;
		}

		// Gives 1 to 10, formatted as two digits, and rank must be 0 to 5; for example rank 3 with
		// index 7 gives the key DevilAverage07.
		var remarkIndex = Random.Range(0, RemarksPerRank_) + 1;
		var remarkLocId = string.Concat(ClearRemarksKeyName_[rank - 1], remarkIndex.ToString(RemarksIndexStringFormat_));

		return Localization.Get(remarkLocId);
	}

	private static int DetermineRankFromAchievedScoreAndTargetScoreClearSafe(int achievedScore, int targetScore) {
		var rank = 1;
		// Checks from the highest rank down and stops at the first threshold met. With a target of
		// 1000 the thresholds are 1000, 1800, 2500, 3300 and 3600, so a score of 2600 gives rank
		// 3. With a target of 1234, rank 2 needs 2221.2, rounded to 2220.
		for (var currentRank = RankCount_ - 1; currentRank >= 0; --currentRank) {
			var fScoreRequiredForCurrentRank = targetScore * RankTargetScoreBaseMultiplier_[currentRank];

			fScoreRequiredForCurrentRank /= 10.0f;
			fScoreRequiredForCurrentRank = Mathf.Round(fScoreRequiredForCurrentRank);
			fScoreRequiredForCurrentRank *= 10.0f;
			var scoreRequiredForCurrentRank = Mathf.RoundToInt(fScoreRequiredForCurrentRank);

			if (achievedScore >= scoreRequiredForCurrentRank) {
				rank = currentRank + 1;
				break;
			}
		}
		return rank;
	}
}
