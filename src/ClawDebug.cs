/*
 * Draws an IMGUI debug menu whose buttons run static actions that unlock every stage, add repair
 * kits or remove the menu, and holds four boolean constants and logging wrappers. Awake stores the
 * most recently awakened instance in a static singleton, and Init keeps references to the main,
 * UI, menu and transition controllers. OnGUI walks DebugData_ in step with the DebugType values to
 * build the buttons.
 */
using UnityEngine;

public class ClawDebug : MonoBehaviour
{
	public const bool EnableDebugMenu_ = false;
	public const bool EnableDebugLogging_ = false;
	public const bool EnableDebugOverrideLanguage_ = false;
	public const bool EnableForceIpad_ = false;
	
	// Debug.
	protected const int DebugRepairKitsToAdd_ = 11;
	
	// Singleton.
	private static ClawDebug instance = null;
	
	/// <summary>
	/// Entries before DebugTypes must match DebugData_ one to one, because DebugTypes is used as
	/// the button count; here that count is 3.
	/// </summary>
	protected enum DebugType
	{
		UnlockAllStages,
		AddRepairKits,
		DestroyDebugMenu,
		DebugTypes,
		Undefined
	};
	
	public delegate void DebugFunction_();
	public struct DebugData
	{
		public string name_;
		public DebugFunction_ function_;
		public DebugData( string name, DebugFunction_ function )
		{
			name_ = name;
			function_ = function;
		}
	};
	public static DebugData[] DebugData_ = new DebugData[] 
	{
		new DebugData("Unlock All Stages", DebugUnlockAllStages ),
		new DebugData("Add Repair Kits", DebugAddRepairKits ),
		new DebugData("Destroy Debug", DebugDestroyDebugMenu ),
	};
	
	protected bool init_ = false;
	
	protected ClawGameMain main_ = null;
	protected GameUIController uiManager_ = null;
	protected ClawMenuController menuManager_ = null;
	protected ScreenTransitionManager screenTransitionManager_ = null;
	
	protected bool debugMenuOpen_ = false;
	
	public static ClawDebug Instance { get { return instance; } }

	void Awake()
	{
		instance = this;
	}

	void OnGUI()
	{ 	
		// NOTE: Explicitly invoked only within OnGUI.
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		
		// The area starts halfway across the screen, so the buttons sit in the right half.
		GUILayout.BeginArea(new Rect(0.5f*Screen.width, 0.0f, Screen.width, Screen.height));
		GUILayout.BeginVertical();
		
		float dpScale = 0.2f;
		// The 0.2 start is always capped, so every button is 10% of the screen height and 40% of
		// its width.
		if ( dpScale > 0.1f )
		{
			dpScale = 0.1f;
		}
		
		if ( !debugMenuOpen_ )
		{
			if ( GUILayout.Button("Open Debug", GUILayout.Width(0.4f*Screen.width), GUILayout.Height(dpScale*Screen.height)) )
			{
				debugMenuOpen_ = !debugMenuOpen_;
			}				
		}
		else
		{
			if ( GUILayout.Button("Close Debug", GUILayout.Width(0.4f*Screen.width), GUILayout.Height(dpScale*Screen.height)) )
			{
				debugMenuOpen_ = !debugMenuOpen_;
			}	
			
			for ( int i = 0; i < (int)DebugType.DebugTypes; ++i )
			{
				if ( GUILayout.Button( DebugData_[i].name_, GUILayout.Width(0.4f*Screen.width), GUILayout.Height(dpScale*Screen.height)) )
				{
					DebugData_[i].function_();
				}
			}						
		}

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Marks every stage index as unlocked and writes the save once after the loop; the stage list
	/// is refreshed only when a menu controller exists.
	/// </summary>
	protected static void DebugUnlockAllStages()
	{
		for ( int iStage = 0; iStage < (int)ClawStage.StageType.StageTypes; ++iStage )
		{
			ClawSaveManager.SetSaveableType( ClawSaveManager.SaveableType.UnlockedStage, true, iStage, false );
		}

		ClawSaveManager.Flush();
		
		if ( null != ClawGameManager.Instance_.MenuController_ )
		{
			ClawGameManager.Instance_.MenuController_.RefreshStageSelectScreen();
		}
	}
	
	/// <summary>
	/// Adds DebugRepairKitsToAdd_ (11) kits, saves, and refreshes the stage list the same way.
	/// </summary>
	protected static void DebugAddRepairKits()
	{
		ClawGameManager.Instance_.AddRepairKits( DebugRepairKitsToAdd_ );

		ClawSaveManager.Flush();
		
		if ( null != ClawGameManager.Instance_.MenuController_ )
		{
			ClawGameManager.Instance_.MenuController_.RefreshStageSelectScreen();
		}		
	}
	
	protected static void DebugDestroyDebugMenu()
	{
		ClawGameManager.Instance_.DestroyDebugMenu();
	}

	public void Init( ClawGameMain main, GameUIController uiManager, ClawMenuController menuManager, ScreenTransitionManager screenTransitionManager )
	{
		main_ = main;
        uiManager_ = uiManager;
		menuManager_ = menuManager;
		screenTransitionManager_ = screenTransitionManager;
		init_ = true;
	}
	
	/// <summary>
	/// These logging methods have empty bodies, so the messages and contexts passed to them are
	/// discarded.
	/// </summary>
	public static void Log( string message, UnityEngine.Object context = null )
	{
	}

	public static void LogWarning( string message, UnityEngine.Object context = null )
	{
	}
	
	public static void LogError( string message, UnityEngine.Object context = null )
	{
	}
	
	public static void LogException( System.Exception exception, UnityEngine.Object context = null )
	{
	}
}
