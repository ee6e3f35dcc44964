/// <summary>
/// Holds a fixed catalog of six worlds with seven stages each, and answers queries about them. The
/// enums double as array indexes: each StageType value selects its row in StageTypeData_, and each
/// WorldType value selects its row in WorldTypeData_, so enum order and table order must stay in
/// step. WorldIsUnlocked maps a world to its first stage and asks ClawSaveManager whether that
/// stage is unlocked. GetStageDisplayName builds a label for a given context from the stage's table
/// row and localized strings. The trailing StageTypes and WorldTypes members are counts, and
/// RealStageType and RealWorldType reject them along with Undefined.
/// </summary>
public static class ClawStage
{
	/// <summary>
	/// Number of consecutive StageType entries per world, so world n's first stage sits at index n
	/// * 7: W3 (2) starts at M3_1 (14).
	/// </summary>
	public const int StagesPerWorld_ = 7;
	
	public enum WorldType
	{
		W1,
		W2,
		W3,
		W4,
		W5,
		W6,
		/// <summary>
		/// Count of real worlds (6), not a world itself; RealWorldType rejects it, and
		/// WorldTypeData_ has exactly this many rows.
		/// </summary>
		WorldTypes,
		Undefined,
	}
	
	/// <summary>
	/// Selects how GetStageDisplayName formats a label. For ordinary stages, Map gives the bare
	/// name and Window and SNS add a localized prefix. For order stages, all three use the
	/// localized Order01 text, and only SNS appends the world number.
	/// </summary>
	public enum StageDisplayNameType
	{
		Map,
		Window,
		SNS,
		
	}
	
	/// <summary>
	/// Seven stages per world in world order, so (int)stage / 7 gives the world index and
	/// (int)stage % 7 the slot: M4_2 is 22, which is world 3 (W4), slot 1.
	/// </summary>
	public enum StageType
	{
		M1_1,
		M1_2,
		M1_3,
		M1_4,
		M1_5,
		M1_6,
		M1_7,
		
		M2_1,
		M2_2,
		M2_3,
		M2_4,
		M2_5,
		M2_6,
		M2_7,
		
		M3_1,
		M3_2,
		M3_3,
		M3_4,
		M3_5,
		M3_6,
		M3_7,
		
		M4_1,
		M4_2,
		M4_3,
		M4_4,
		M4_5,
		M4_6,
		M4_7,
		
		M5_1,
		M5_2,
		M5_3,
		M5_4,
		M5_5,
		M5_6,
		M5_7,
		
		M6_1,
		M6_2,
		M6_3,
		M6_4,
		M6_5,
		M6_6,
		M6_7,
		
		/// <summary>
		/// Count of real stages (42), matching the length of StageTypeData_; neither this value nor
		/// Undefined is a valid table index.
		/// </summary>
		StageTypes,
		Undefined,
	}
	
	public struct WorldTypeData
	{
		public string displayName_;
		
		public WorldTypeData(string displayName)
		{
			displayName_ = displayName;
		}
	}
	
	/// <summary>
	/// One row of the stage table; rows are built once in StageTypeData_ and read by stage index.
	/// </summary>
	public struct StageTypeData
	{
		public string displayName_;
		public string sceneName_;
		
		/// <summary>
		/// Owning world; GetStageDisplayName uses it to number order stages in SNS labels.
		/// </summary>
		public WorldType world_;
		public int timeLimit_;
		public int targetScore_;
		
		/// <summary>
		/// Set on the sixth stage of worlds 1 to 5 and false on 6-6, the last world's sixth stage.
		/// </summary>
		public bool clearToUnlockNewWorld_;
		
		public string leaderboardId_;
		
		/// <summary>
		/// Set only on each world's seventh stage; for these rows GetStageDisplayName ignores
		/// displayName_ and uses the localized Order01 text instead.
		/// </summary>
		public bool orderStage_;
		
		/// <summary>
		/// Set on every world's sixth stage, 6-6 included.
		/// </summary>
		public bool worldClearAchievement_;
		
		public StageTypeData(	string displayName,
								string sceneName,
								WorldType world,
								int timeLimit,
								int targetScore,
								bool clearToUnlockNewWorld,
								string leaderboardId,
								bool orderStage,
								bool worldClearAchievement)
		{
			displayName_ = displayName;
			sceneName_ = sceneName;
			
			world_ = world;
			timeLimit_ = timeLimit;
			targetScore_ = targetScore;
			
			clearToUnlockNewWorld_ = clearToUnlockNewWorld;
			
			leaderboardId_ = leaderboardId;
			
			orderStage_ = orderStage;
			
			worldClearAchievement_ = worldClearAchievement;
		}
	};
	
	/// <summary>
	/// True for M1_1 through M6_7; false for the StageTypes count and Undefined, the two values
	/// that would index past StageTypeData_.
	/// </summary>
	public static bool RealStageType(StageType stageType)
	{
		return (stageType != StageType.StageTypes && StageType.Undefined != stageType);
	}
	
	/// <summary>
	/// True for W1 through W6; false for the WorldTypes count and Undefined.
	/// </summary>
	public static bool RealWorldType(WorldType worldType)
	{
		return (worldType != WorldType.WorldTypes && WorldType.Undefined != worldType);
	}

	/// <summary>
	/// Stage table indexed by (int)StageType, where row i must describe enum value i, so adding or
	/// reordering stages means editing the enum and this table together. Each seventh row is an
	/// order stage with a time limit of 140, while the other rows use 60 to 120.
	/// </summary>
	public static StageTypeData[] StageTypeData_ =
	{
		new StageTypeData(	"1-1",
							"stage1_1",
							WorldType.W1,
							60,
							330,
							false,
							"YOUR_LEADERBOARD_ID_1_1",
							false,
							false),
		
		new StageTypeData(	"1-2",
							"stage1_2",
							WorldType.W1,
							60,
							370,
							false,
							"YOUR_LEADERBOARD_ID_1_2",
							false,
							false),
		
		new StageTypeData(	"1-3",
							"stage1_3",
							WorldType.W1,
							80,
							390,
							false,
							"YOUR_LEADERBOARD_ID_1_3",
							false,
							false),
		
		new StageTypeData(	"1-4",
							"stage1_4",
							WorldType.W1,
							80,
							390,
							false,
							"YOUR_LEADERBOARD_ID_1_4",
							false,
							false),
		
		new StageTypeData(	"1-5",
							"stage1_5",
							WorldType.W1,
							100,
							500,
							false,
							"YOUR_LEADERBOARD_ID_1_5",
							false,
							false),
		
		new StageTypeData(	"1-6",
							"stage1_6",
							WorldType.W1,
							120,
							470,
							true,
							"YOUR_LEADERBOARD_ID_1_6",
							false,
							true),
		
		new StageTypeData(	"Devil's Diner",
							"stage1_7",
							WorldType.W1,
							140,
							680,
							false,
							"YOUR_LEADERBOARD_ID_1_7",
							true,
							false),
		
		new StageTypeData(	"2-1",
							"stage2_1",
							WorldType.W2,
							120,
							580,
							false,
							"YOUR_LEADERBOARD_ID_2_1",
							false,
							false),
		
		new StageTypeData(	"2-2",
							"stage2_2",
							WorldType.W2,
							120,
							690,
							false,
							"YOUR_LEADERBOARD_ID_2_2",
							false,
							false),
		
		new StageTypeData(	"2-3",
							"stage2_3",
							WorldType.W2,
							120,
							720,
							false,
							"YOUR_LEADERBOARD_ID_2_3",
							false,
							false),
		
		new StageTypeData(	"2-4",
							"stage2_4",
							WorldType.W2,
							120,
							630,
							false,
							"YOUR_LEADERBOARD_ID_2_4",
							false,
							false),
		
		new StageTypeData(	"2-5",
							"stage2_5",
							WorldType.W2,
							120,
							580,
							false,
							"YOUR_LEADERBOARD_ID_2_5",
							false,
							false),
		
		new StageTypeData(	"2-6",
							"stage2_6",
							WorldType.W2,
							120,
							640,
							true,
							"YOUR_LEADERBOARD_ID_2_6",
							false,
							true),
		
		new StageTypeData(	"Devil's Diner",
							"stage2_7",
							WorldType.W2,
							140,
							870,
							false,
							"YOUR_LEADERBOARD_ID_2_7",
							true,
							false),
		
		new StageTypeData(	"3-1",
							"stage3_1",
							WorldType.W3,
							120,
							690,
							false,
							"YOUR_LEADERBOARD_ID_3_1",
							false,
							false),
		
		new StageTypeData(	"3-2",
							"stage3_2",
							WorldType.W3,
							120,
							720,
							false,
							"YOUR_LEADERBOARD_ID_3_2",
							false,
							false),
		
		new StageTypeData(	"3-3",
							"stage3_3",
							WorldType.W3,
							120,
							580,
							false,
							"YOUR_LEADERBOARD_ID_3_3",
							false,
							false),
		
		new StageTypeData(	"3-4",
							"stage3_4",
							WorldType.W3,
							120,
							680,
							false,
							"YOUR_LEADERBOARD_ID_3_4",
							false,
							false),
		
		new StageTypeData(	"3-5",
							"stage3_5",
							WorldType.W3,
							120,
							610,
							false,
							"YOUR_LEADERBOARD_ID_3_5",
							false,
							false),
		
		new StageTypeData(	"3-6",
							"stage3_6",
							WorldType.W3,
							120,
							780,
							true,
							"YOUR_LEADERBOARD_ID_3_6",
							false,
							true),
		
		new StageTypeData(	"Devil's Diner",
							"stage3_7",
							WorldType.W3,
							140,
							1130,
							false,
							"YOUR_LEADERBOARD_ID_3_7",
							true,
							false),
		
		new StageTypeData(	"4-1",
							"stage4_1",
							WorldType.W4,
							120,
							630,
							false,
							"YOUR_LEADERBOARD_ID_4_1",
							false,
							false),
		
		new StageTypeData(	"4-2",
							"stage4_2",
							WorldType.W4,
							120,
							870,
							false,
							"YOUR_LEADERBOARD_ID_4_2",
							false,
							false),
		
		new StageTypeData(	"4-3",
							"stage4_3",
							WorldType.W4,
							120,
							660,
							false,
							"YOUR_LEADERBOARD_ID_4_3",
							false,
							false),
		
		new StageTypeData(	"4-4",
							"stage4_4",
							WorldType.W4,
							120,
							780,
							false,
							"YOUR_LEADERBOARD_ID_4_4",
							false,
							false),
		
		new StageTypeData(	"4-5",
							"stage4_5",
							WorldType.W4,
							120,
							580,
							false,
							"YOUR_LEADERBOARD_ID_4_5",
							false,
							false),
		
		new StageTypeData(	"4-6",
							"stage4_6",
							WorldType.W4,
							120,
							630,
							true,
							"YOUR_LEADERBOARD_ID_4_6",
							false,
							true),
		
		new StageTypeData(	"Devil's Diner",
							"stage4_7",
							WorldType.W4,
							140,
							870,
							false,
							"YOUR_LEADERBOARD_ID_4_7",
							true,
							false),
		
		new StageTypeData(	"5-1",
							"stage5_1",
							WorldType.W5,
							120,
							780,
							false,
							"YOUR_LEADERBOARD_ID_5_1",
							false,
							false),
		
		new StageTypeData(	"5-2",
							"stage5_2",
							WorldType.W5,
							120,
							830,
							false,
							"YOUR_LEADERBOARD_ID_5_2",
							false,
							false),
		
		new StageTypeData(	"5-3",
							"stage5_3",
							WorldType.W5,
							120,
							660,
							false,
							"YOUR_LEADERBOARD_ID_5_3",
							false,
							false),
		
		new StageTypeData(	"5-4",
							"stage5_4",
							WorldType.W5,
							120,
							800,
							false,
							"YOUR_LEADERBOARD_ID_5_4",
							false,
							false),
		
		new StageTypeData(	"5-5",
							"stage5_5",
							WorldType.W5,
							120,
							660,
							false,
							"YOUR_LEADERBOARD_ID_5_5",
							false,
							false),
		
		new StageTypeData(	"5-6",
							"stage5_6",
							WorldType.W5,
							120,
							660,
							true,
							"YOUR_LEADERBOARD_ID_5_6",
							false,
							true),
		
		new StageTypeData(	"Devil's Diner",
							"stage5_7",
							WorldType.W5,
							140,
							920,
							false,
							"YOUR_LEADERBOARD_ID_5_7",
							true,
							false),
		
		new StageTypeData(	"6-1",
							"stage6_1",
							WorldType.W6,
							120,
							860,
							false,
							"YOUR_LEADERBOARD_ID_6_1",
							false,
							false),
		
		new StageTypeData(	"6-2",
							"stage6_2",
							WorldType.W6,
							120,
							750,
							false,
							"YOUR_LEADERBOARD_ID_6_2",
							false,
							false),
		
		new StageTypeData(	"6-3",
							"stage6_3",
							WorldType.W6,
							120,
							610,
							false,
							"YOUR_LEADERBOARD_ID_6_3",
							false,
							false),
		
		new StageTypeData(	"6-4",
							"stage6_4",
							WorldType.W6,
							120,
							690,
							false,
							"YOUR_LEADERBOARD_ID_6_4",
							false,
							false),
		
		new StageTypeData(	"6-5",
							"stage6_5",
							WorldType.W6,
							120,
							830,
							false,
							"YOUR_LEADERBOARD_ID_6_5",
							false,
							false),
		
		new StageTypeData(	"6-6",
							"stage6_6",
							WorldType.W6,
							120,
							920,
							false,
							"YOUR_LEADERBOARD_ID_6_6",
							false,
							true),
		
		new StageTypeData(	"Devil's Diner",
							"stage6_7",
							WorldType.W6,
							140,
							970,
							false,
							"YOUR_LEADERBOARD_ID_6_7",
							true,
							false),
	};
	
	/// <summary>
	/// World table indexed by (int)WorldType, with one row per world in enum order.
	/// </summary>
	public static WorldTypeData[] WorldTypeData_ =
	{
		new WorldTypeData("World 1"),
		new WorldTypeData("World 2"),
		new WorldTypeData("World 3"),
		new WorldTypeData("World 4"),
		new WorldTypeData("World 5"),
		new WorldTypeData("World 6")
	};
	
	/// <summary>
	/// A world counts as unlocked exactly when its first stage is marked unlocked in the save data.
	/// Count and Undefined values return false before the save manager is consulted.
	/// </summary>
	public static bool WorldIsUnlocked(WorldType worldType)
	{
		if(!RealWorldType(worldType))
		{
			return false;
		}
		
		StageType unlockStageType = StageType.Undefined;
		
		// Maps each world to stage index world * 7, for example W2 (1) to M2_1 (7). The
		// RealWorldType check above keeps the Undefined fallback from ever reaching the save
		// lookup.
		switch(worldType)
		{
			case WorldType.W1: unlockStageType = StageType.M1_1; break;
			case WorldType.W2: unlockStageType = StageType.M2_1; break;
			case WorldType.W3: unlockStageType = StageType.M3_1; break;
			case WorldType.W4: unlockStageType = StageType.M4_1; break;
			case WorldType.W5: unlockStageType = StageType.M5_1; break;
			case WorldType.W6: unlockStageType = StageType.M6_1; break;
		}
		
		// The first stage's int value selects the UnlockedStage entry, and the result is cast to
		// bool.
		return (bool)ClawSaveManager.GetSaveableType(ClawSaveManager.SaveableType.UnlockedStage, (int)unlockStageType);
	}
	
	/// <summary>
	/// Only real stages may be passed: StageTypes (42) or Undefined (43) index past the 42-row
	/// table and throw IndexOutOfRangeException.
	/// </summary>
	public static string GetStageDisplayName(StageType stageType, StageDisplayNameType stageDisplayNameType)
	{
		int stageTypeInt = (int)stageType;
		
		string stageDisplayName = StageTypeData_[stageTypeInt].displayName_;
		
		// Order stages replace the stored name entirely, so the Devil's Diner text in those rows
		// never reaches the label.
		if(StageTypeData_[stageTypeInt].orderStage_)
		{
			stageDisplayName = Localization.Get("Order01");
			
			if(StageDisplayNameType.SNS == stageDisplayNameType)
			{
				WorldType worldType = StageTypeData_[stageTypeInt].world_;
				// Enum arithmetic turns the zero-based world into a one-based number, so a W3 (2)
				// stage gets 3 appended.
				stageDisplayName = stageDisplayName + (int)(worldType + 1);
			}
		}
		else
		{
			// Map shows the bare stored name, such as 1-4; Window and SNS get the localized
			// StageInfo06 text placed before it.
			if(StageDisplayNameType.Map != stageDisplayNameType)
			{
				stageDisplayName = Localization.Get("StageInfo06") + stageDisplayName;
			}
		}
		
		return stageDisplayName;
	}
};
