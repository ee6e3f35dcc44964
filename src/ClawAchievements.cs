/// <summary>
/// Unlocks a Play Games achievement through PlayGameServices, picking its ID from a six-entry table
/// by the world type's integer value, so that value must lie from 0 to 5; the flag decides whether
/// the completion notification is shown.
/// </summary>
public static class ClawAchievements
{
	private struct AchievementTypeData
	{
		public string id_;

		public AchievementTypeData(string id)
		{
			id_ = id;
		}
	}
	
	private static readonly AchievementTypeData[] AchievementTypeData_ = new AchievementTypeData[]{ new AchievementTypeData("YOUR_ACHIEVEMENT_ID_1"),
																									new AchievementTypeData("YOUR_ACHIEVEMENT_ID_2"),
																									new AchievementTypeData("YOUR_ACHIEVEMENT_ID_3"),
																									new AchievementTypeData("YOUR_ACHIEVEMENT_ID_4"),
																									new AchievementTypeData("YOUR_ACHIEVEMENT_ID_5"),
																									new AchievementTypeData("YOUR_ACHIEVEMENT_ID_6") };
	
	public static void UnlockAchievement(ClawStage.WorldType worldType, bool showCompletionNotification = true)
	{
		PlayGameServices.unlockAchievement(AchievementTypeData_[(int)worldType].id_, showCompletionNotification);
	}
}
