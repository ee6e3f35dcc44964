using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The stage's own data, on the SceneData-tagged object of each stage scene. Everything the stage
/// brings (spawn points, run paths, stand points, cauldron, bosses) sits under this object, so
/// destroying it before the next load clears the stage.
/// </summary>
public class SceneDataController : MonoBehaviour
{
	public enum CauldronType
	{
		Normal,
		Ice,
		/// <summary>
		/// A TurtleCauldron that walks off whenever a boss attacks.
		/// </summary>
		Moving,
		CauldronTypes,
		Undefined,
	}

	/// <summary>
	/// Spawn weight per FieldEnemyBase.EnemyType; 0 means the type never spawns and is never
	/// ordered.
	/// </summary>
	public int[] SpawnRate_ = new int[ (int) FieldEnemyBase.EnemyType.EnemyTypes ];
	/// <summary>
	/// Spawn spots for enemies that need no run path.
	/// </summary>
	public Transform[] StandPoints_ = new Transform[ 0 ];
	public CauldronType CauldronType_ = CauldronType.Normal;
	public BossBase.BossIntensity BossIntensity_ = BossBase.BossIntensity.Low;

	protected RunPath[] runPaths_;

	/// <summary>
	/// Sets up the cauldron first (a walking one must exist before a boss looks for it), then the
	/// bosses, then places the initial enemies. Returns the most enemies the field holds, one per
	/// spawn point; the field is topped up to it as enemies go. The arena needs nothing from the
	/// stage: its SetActiveStageElementsOnLoad has already run.
	/// </summary>
	public int Setup( ClawGameMain gameMain, ArenaController arenaController )
	{
		runPaths_ = GetComponentsInChildren<RunPath>();

		Cauldron[] cauldrons = GetComponentsInChildren<Cauldron>();
		foreach( Cauldron cauldron in cauldrons )
		{
			cauldron.Setup( CauldronType.Ice == CauldronType_ );
		}

		BossBase[] bosses = GetComponentsInChildren<BossBase>();
		foreach( BossBase boss in bosses )
		{
			boss.Setup( BossIntensity_, CauldronType_ );
		}

		EnemySpawnPoint[] spawnPoints = GetComponentsInChildren<EnemySpawnPoint>();
		foreach( EnemySpawnPoint spawnPoint in spawnPoints )
		{
			spawnPoint.Setup( gameMain );
		}

		return spawnPoints.Length;
	}

	/// <summary>
	/// A random run path no enemy is using, or null when all are taken.
	/// </summary>
	public RunPath FindRandomUnusedRunPath()
	{
		if( null == runPaths_ )
		{
			runPaths_ = GetComponentsInChildren<RunPath>();
		}

		List<RunPath> unusedRunPaths = new List<RunPath>();
		foreach( RunPath runPath in runPaths_ )
		{
			if( null != runPath && !runPath.InUse_ )
			{
				unusedRunPaths.Add( runPath );
			}
		}

		if( unusedRunPaths.Count == 0 )
		{
			return null;
		}

		return Utility.FindRandomElementInList( unusedRunPaths );
	}
}
