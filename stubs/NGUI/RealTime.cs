// Replacement for NGUI RealTime: time that runs on while the game is paused (Time.timeScale 0): the engine's unscaled clock and frame time.
using UnityEngine;

public static class RealTime
{
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}

	public static float deltaTime
	{
		get { return EngineLoop.FrameTime; }
	}
}
