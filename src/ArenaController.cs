/*
 * Holds protected references to a cauldron, a turtle cauldron, and two parent transforms with
 * six-slot boss and stage arrays; Awake and SetActiveStageElementsOnLoad do nothing.
 */
using UnityEngine;

public class ArenaController : MonoBehaviour
{		
	protected Cauldron cauldron_ = null;
	protected TurtleCauldron turtleCauldron_ = null;
	protected Transform bossesParent_ = null;
	protected BossBase[] boss_ = new BossBase[6];
	protected Transform stagesParent_ = null;
	protected GameObject[] stage_ = new GameObject[6];

	void Awake()
	{
	}

	public void SetActiveStageElementsOnLoad(ClawStage.StageType stageType)
	{
	}
}
