/*
 * Builds a random order of enemy types for a claw stage, and provides the float-keyed quicksort
 * used to shuffle it. GenerateOrder takes the stage's order length (3, or 5 for order stages) and
 * strips mimics from both input lists. It draws from the initial list without replacement first,
 * then tops up from the potential list, which also loses run-path enemies. Both input lists are
 * changed in place, so callers see the removed and drawn enemies gone.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClawOrder {
	#region //Number definitions
	/// <summary>
	/// Every generated order array has this length; slots past the stage's order length stay
	/// Undefined.
	/// </summary>
	public const int MaxOrderLength_ = 5;
	public const int NumEnemyElems_ = 5;
	public const int NumArrowElems_ = 4;
	private const int OrderLengthForRegularStages_ = 3;
	private const int OrderLengthForOrderStages_ = 5;
	#endregion //Number definitions

	#region //Score definitions
	public static readonly int[] OrderBonus_ = {
		100, 100, 200, 200, 400,
	};
	#endregion //Score definitions

	#region //Debug definitions
	public enum ClawOrderState {
		Incomplete,
		Success,
		Failure,
		ClawOrderStates,
		Undefined,
	}
	#endregion //Debug definitions

	/// <summary>
	/// Example: a regular stage with initial list [A, Mimic]. Mimic is removed, leaving a count of
	/// 1, so A fills slot 0 and slots 1 and 2 come from the potential list. The shuffle then lets A
	/// land in any of the three slots. With two or more initial enemies no shuffle runs, so slot 0
	/// always holds an initial enemy.
	/// </summary>
	public static FieldEnemyBase.EnemyType[] GenerateOrder(ClawStage.StageType clawStage, List<FieldEnemyBase.EnemyType> initialEnemyList, List<FieldEnemyBase.EnemyType> potentialEnemyList) {
		var newOrder = new FieldEnemyBase.EnemyType[MaxOrderLength_];
		for (var orderIndex = 0; orderIndex < newOrder.Length; ++orderIndex) {
			newOrder[orderIndex] = FieldEnemyBase.EnemyType.Undefined;
		}

		var clawStageInt = (int) clawStage;
		var orderLength = OrderLengthForRegularStages_;
		if (ClawStage.StageTypeData_[clawStageInt].orderStage_) {
			orderLength = OrderLengthForOrderStages_;
		}

		//Remove mimics from the pool as we are not trying to create an order with official mimics

		var initialEnemyListOriginal = new List<FieldEnemyBase.EnemyType>();
		Utility.ShallowCopy(initialEnemyList, initialEnemyListOriginal);
		// Iterating a copy lets Remove run during the scan, and each mimic in the copy triggers
		// one Remove, so every occurrence leaves the caller's list.
		foreach (var enemy in initialEnemyListOriginal) {
			if (enemy == FieldEnemyBase.EnemyType.Mimic || enemy == FieldEnemyBase.EnemyType.MimicRun) {
				initialEnemyList.Remove(enemy);
			}
		}
		// Counted after mimic removal and before drawing, so it covers only non-mimic initial
		// enemies and decides the shuffle below.
		var initialEnemyListCount = initialEnemyList.Count;

		var orderStartIndex = 0;
		//Add one enemy from the initial enemy list always,
		//most likely the enemy having a big probability in the stage.
		if (initialEnemyList.Count > 0) {
			orderStartIndex = 1;
			// Unity's integer Random.Range excludes its upper bound, so the index is always valid;
			// RemoveAt makes this a draw without replacement.
			var index = Random.Range(0, initialEnemyList.Count);
			newOrder[0] = initialEnemyList[index];
			initialEnemyList.RemoveAt(index);
		}

		//Remove enemies that need run path and mimics from the pool.
		var potentialEnemyListOriginal = new List<FieldEnemyBase.EnemyType>();
		Utility.ShallowCopy(potentialEnemyList, potentialEnemyListOriginal);
		foreach (var enemy in potentialEnemyListOriginal) {
			if (FieldEnemyBase.NeedsRunPathDefine_[(int) enemy]) {
				potentialEnemyList.Remove(enemy);
			}
			else if (enemy == FieldEnemyBase.EnemyType.Mimic || enemy == FieldEnemyBase.EnemyType.MimicRun) {
				potentialEnemyList.Remove(enemy);
			}
		}

		for (var orderIndex = orderStartIndex; orderIndex < orderLength; ++orderIndex) {
			if (initialEnemyList.Count == 0) {
				newOrder[orderIndex] = Utility.FindRandomElementInList(potentialEnemyList);
			}
			else {
				var index = Random.Range(0, initialEnemyList.Count);
				newOrder[orderIndex] = initialEnemyList[index];
				initialEnemyList.RemoveAt(index);
			}
		}

		if (initialEnemyListCount <= 1) {
			//Shuffle by sorting on random keys
			var originalOrder = new FieldEnemyBase.EnemyType[MaxOrderLength_];
			for (var index = 0; index < newOrder.Length; ++index) {
				originalOrder[index] = newOrder[index];
			}
			
			// Each slot index gets a random key, and sorting the keys carries the indices along,
			// giving a random permutation of slots 0 to orderLength - 1 only.
			var orderIndex = new int[orderLength];
			var orderRandom = new float[orderLength];
			for (var index = 0; index < orderLength; ++index) {
				orderIndex[index] = index;
				orderRandom[index] = Random.Range(0.0f, 1.0f);
			}

			Quicksort(orderRandom, orderIndex, 0, orderLength - 1);
			for (var index = 0; index < orderLength; ++index) {
				newOrder[index] = originalOrder[orderIndex[index]];
			}
		}

		return newOrder;
	}

	/// <summary>
	/// Sorts elements ascending between left and right inclusive by partitioning around the middle
	/// element. It mirrors every swap into matchingElements, so each int stays paired with its key.
	/// </summary>
	public static void Quicksort(float[] elements, int[] matchingElements, int left, int right) {
	    int i = left, j = right;
	    var pivot = elements[(left + right) / 2];

	    while (i <= j) {
	        while (elements[i].CompareTo(pivot) < 0) {
	            i++;
	        }

	        while (elements[j].CompareTo(pivot) > 0) {
	            j--;
	        }

	        if (i <= j) {
	            // Swap
	            var tmp = elements[i];
	            elements[i] = elements[j];
	            elements[j] = tmp;
	            
	            var tmpMatching = matchingElements[i];
	            matchingElements[i] = matchingElements[j];
	            matchingElements[j] = tmpMatching;

	            i++;
	            j--;
	        }
	    }

	    // Recursive calls
	    if (left < j) {
	        Quicksort(elements, matchingElements, left, j);
	    }

	    if (i < right) {
	        Quicksort(elements, matchingElements, i, right);
	    }
	}
}
