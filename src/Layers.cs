/*
 * String constants naming physics layers, so code refers to a layer through a field instead of
 * repeating the literal. Each value must match a layer name configured in the Unity project,
 * because a mismatch is not caught at compile time.
 */
using UnityEngine;

public static class Layers
{
    public static readonly string Default = "Default";
    public static readonly string TransparentFX = "TransparentFX";
    /// <summary>
    /// Unity's built-in layer name contains a space, so here the field name and its value differ.
    /// </summary>
    public static readonly string IgnoreRaycast = "Ignore Raycast";
    public static readonly string Water = "Water";
    public static readonly string ClawUpperLeg = "ClawUpperLeg";
    public static readonly string ClawLowerLeg = "ClawLowerLeg";
    public static readonly string Enemy = "Enemy";
    public static readonly string StageFloor = "StageFloor";
    public static readonly string NGUI = "NGUI";

    public static readonly string EnemyNonGrabbable = "EnemyNonGrabbable";
    public static readonly string StageWall = "StageWall";
    public static readonly string ClawStopper = "ClawStopper";
    public static readonly string NoCollisions = "NoCollisions";
    public static readonly string Background = "Background";
    public static readonly string EnemyMinor = "EnemyMinor";
    public static readonly string EnemySplitBody = "EnemySplitBody";
    public static readonly string EnemySplitHead = "EnemySplitHead";
    public static readonly string EnemyClawRepulsor = "EnemyClawRepulsor";
    public static readonly string EnemySplitHeadWalled = "EnemySplitHeadWalled";
    public static readonly string EnemySplitBodyWalled = "EnemySplitBodyWalled";
    public static readonly string CauldronWall = "CauldronWall";
    public static readonly string NGUITransition = "NGUITransition";
    public static readonly string EnemySplitHeadDecap = "EnemySplitHeadDecap";
    public static readonly string EnemySplitBodyDecap = "EnemySplitBodyDecap";
    /// <summary>
    /// FieldEnemySpring returns this layer from BodyLayerName for its body.
    /// </summary>
    public static readonly string EnemyNonGrabbableNotWalled = "EnemyNonGrabbableNotWalled";
}
