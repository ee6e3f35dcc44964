/*
 * Shared constants and layer checks: stage wall identifiers with their object names, sentinel
 * values, tween scale and alpha limits, and name tests for enemy and claw layers.
 */
using UnityEngine;

public static class Defines  
{
	public enum StageWall
	{
		Top,
		Bottom,
		Left,
		Right,
	
		/// <summary>
		/// StageWalls counts the four real walls, and Undefined follows it; only the four values
		/// before StageWalls have an entry in StageWallNames_, in the same order.
		/// </summary>
		StageWalls
	,
		Undefined
	};
	
	public const string EmptyString_ = "";
	public const string LineReturnString_ = "\n";

	public const string AnimationParameter_ = "anim";
	
	public const int UndefinedArrayElement_ = -1;
	
	public readonly static string[] StageWallNames_ = 
	{ 
		"StageWallTop",
		"StageWallBottom",
		"StageWallLeft",
		"StageWallRight"
	};
	
	public readonly static Vector3 DistantPoint_ = new Vector3(9999,9999,9999);
	
	public readonly static Vector3 TweenMinimalScale_ = new Vector3(0.01f, 0.01f, 1);
	public readonly static Vector3 TweenNormalScale_ = Vector3.one;

	public const float MinAlpha_ = 0.0f;
	public const float MaxAlpha_ = 1.0f;
	
	/// <summary>
	/// Compares by exact string equality against the listed Layers names, and any other name
	/// returns false.
	/// </summary>
	public static bool LayerIsAnEnemyLayer(string layerName)
	{
		return layerName == Layers.Enemy || 
			   layerName == Layers.EnemyClawRepulsor ||
			   layerName == Layers.EnemyMinor ||
			   layerName == Layers.EnemyNonGrabbable ||
			   layerName == Layers.EnemySplitBody ||
			   layerName == Layers.EnemySplitBodyWalled ||
			   layerName == Layers.EnemySplitHead ||
			   layerName == Layers.EnemySplitHeadWalled ||
			   layerName == Layers.EnemySplitBodyDecap ||
			   layerName == Layers.EnemySplitHeadDecap||
			   layerName == Layers.EnemyNonGrabbableNotWalled;
	}
	
	public static bool LayerIsAClawLayer(string layerName)
	{
		return layerName == Layers.ClawLowerLeg || 
			   layerName == Layers.ClawUpperLeg ||
			   layerName == Layers.ClawStopper;
	}
}
