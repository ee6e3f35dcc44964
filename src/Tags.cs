using UnityEngine;

/// <summary>
/// Tag names must match the tags defined in the project; comparing against an undefined tag fails
/// at runtime.
/// </summary>
public static class Tags
{	
	/*
	
	https://docs.unity3d.com/Manual/Tags.html
	Default Unity Tags
	---
	Untagged	Don't use to tag your game objects.
	Respawn	For location of re-spawn.
	Finish	Can be used for the finish line of a race course.
	EditorOnly	Used for objects that only exist in the Editor. The object will be stripped from builds.
	MainCamera	Should be used for your scene’s main camera.
	Player	Should be used for the player.
	GameController	Good for your global game controller script.
	
	Scene Objects/Game Objects - Claw, Cauldron, Collectible Enemy, Etc.
	--- 
	Claw - Claw as main controller avatar for player to grab and drop collectible enemies.
	GameMain - Main code controlling primary game loop and game state.
	GameUI - User interface handling reactions to user interaction, such as tapping menu buttons, popups, and so on.
	SoundManager - Manages global sounds in the scene.
	TurtleCauldron - Cauldron/Bowl container where the player drops collected enemies into as main storage container.
	*/

	public static readonly string Untagged = "Untagged";					// Don't use to tag your game objects.
	public static readonly string Respawn = "Respawn";						// For location of re-spawn.
	public static readonly string Finish = "Finish";						// Can be used for the finish line of a race course.
	public static readonly string EditorOnly = "EditorOnly";				// Used for objects that only exist in the Editor. The object will be stripped from builds.
	public static readonly string MainCamera = "MainCamera";				// Should be used for your scene’s main camera.
	public static readonly string Player = "Player";						// Should be used for the player.
	public static readonly string GameController = "GameController";		// Good for your global game controller script.
	public static readonly string Claw = "Claw";							// Claw as main controller avatar for player to grab and drop collectible enemies.
	public static readonly string GameMain = "GameMain";					// Main code controlling primary game loop and game state.
	public static readonly string GameUI = "GameUI";						// User interface handling reactions to user interaction, such as tapping menu buttons, popups, and so on.
	public static readonly string SoundManager = "SoundManager";			// Manages global sounds in the scene.
	public static readonly string TurtleCauldron = "TurtleCauldron";		// Cauldron/Bowl container where the player drops collected enemies into as main storage container.
	public static readonly string GameMenu = "GameMenu";					// pause menu
	public static readonly string Arena = "Arena";

    /// <summary>
    /// Project tags that have no notes on their use.
    /// </summary>
    public static readonly string SceneData = "SceneData";
    public static readonly string SoupCollider = "SoupCollider";
    public static readonly string GameManager = "GameManager";
    public static readonly string ScreenTransitionManager = "ScreenTransitionManager";

    public static readonly string GameWindow = "GameWindow";

    /// <summary>
    /// Tags for stage hazards.
    /// </summary>
    public static readonly string Stalagmite = "Stalagmite";
    public static readonly string VolcanoRock = "VolcanoRock";

    public static readonly string PluginsController = "PluginsController";
}
