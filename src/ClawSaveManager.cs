/*
 * Stores and loads the game's persistent values through EncryptedPlayerPrefs, driven by a table
 * with one entry per SaveableType. Each value's key comes from the enum's integer plus, for
 * multi-element types, an element index. The entry's objectType_ decides how the value is turned
 * into a stored int, float, bool or string and back. CreateSaveData writes every entry's initial
 * value, then overrides the language and the first unlocked stage. DeleteSaveData only clears the
 * SaveDataExists flag, and CreateSaveData and Flush call EncryptedPlayerPrefs.Flush.
 */
using UnityEngine;
using System;
using System.Collections;

public static class ClawSaveManager {
	#region //Number definitions
	/// <summary>
	/// Fixed suffix appended to every stored key.
	/// </summary>
	private const string EncryptedSaveableTypeNameGeneric_ = "WsBu4sCB";
	#endregion //Number definitions

	/// <summary>
	/// One table row: key_ holds the enum name and initValue_ is what CreateSaveData writes.
	/// cheatValue_ is the fallback that GetSaveableType passes for a missing key, and count_ is how
	/// many indexed elements share the type.
	/// </summary>
	public struct SaveableTypeData {
		public string key_;
		public object initValue_;
		public object cheatValue_;
		public int count_;
		public SaveableObjectType objectType_;
        
        public SaveableTypeData(SaveableType saveableType, object initValue, object cheatValue, int count, SaveableObjectType objectType) {
			key_ = saveableType.ToString();
			initValue_ = initValue;
			cheatValue_ = cheatValue;
			count_ = count;
			objectType_ = objectType;
		}
	}

	public enum SaveableObjectType {
		String,
		Int,
		Float,
		Bool,
		DateTime,
		TimeSpan,
		ArrayList,
		SaveableObjectTypes,
		Undefined,
	}

	public enum SaveableType {
		SaveDataExists,
		Language,
		UnlockedStage,
		PlayedStage,
		ClearedStage,
		BestScore,
		OptionMusicOn,
		OptionSoundEffectsOn,
		RepairKitCount,
		ArmHP,
		ExperiencedFirstArmBreakage,
		TakenFreeRepairKitDates,
		ExperiencedForcedTutorial,
		ExperiencedFirstBossTutorial,
		ReceivedTopRankBonusRepairKit,
		/// <summary>
		/// Serves as the count of real saveable types: it sizes SaveableTypeData_ and bounds
		/// CreateSaveData's loop, so new types belong before it.
		/// </summary>
		SaveableTypes,
		Undefined,
	}
	/// <summary>
	/// Rows are found by casting the enum to int, so they must stay in enum order. Types with count
	/// 42 hold one element per index from 0 to 41, each under its own key.
	/// </summary>
	public static SaveableTypeData[] SaveableTypeData_ = new SaveableTypeData[(int) SaveableType.SaveableTypes] {
		//							type															initValue			cheatValue		count	objectType
		new SaveableTypeData(	SaveableType.SaveDataExists,					true,				false,			1,					SaveableObjectType.Bool),
		new SaveableTypeData(	SaveableType.Language,							0,					0,				1,					SaveableObjectType.Int),
		new SaveableTypeData(	SaveableType.UnlockedStage,						false,				false,			42,					SaveableObjectType.Bool),
		new SaveableTypeData(	SaveableType.PlayedStage,						false,				false,			42,					SaveableObjectType.Bool),
		new SaveableTypeData(	SaveableType.ClearedStage,						false,				false,			42,					SaveableObjectType.Bool),
		new SaveableTypeData(	SaveableType.BestScore,							0,					0,				42,					SaveableObjectType.Int),
		new SaveableTypeData(	SaveableType.OptionMusicOn,						true,				true,			1,					SaveableObjectType.Bool),
		new SaveableTypeData(	SaveableType.OptionSoundEffectsOn,				true,				true,			1,					SaveableObjectType.Bool),
		new SaveableTypeData(	SaveableType.RepairKitCount,					0,					0,				1,					SaveableObjectType.Int),
		new SaveableTypeData(	SaveableType.ArmHP,								100,				0,				1,					SaveableObjectType.Int),
		new SaveableTypeData(	SaveableType.ExperiencedFirstArmBreakage,		false,				true,			1,					SaveableObjectType.Bool),
		new SaveableTypeData(	SaveableType.TakenFreeRepairKitDates,			new ArrayList(),	new ArrayList(),1,					SaveableObjectType.ArrayList),
		new SaveableTypeData(	SaveableType.ExperiencedForcedTutorial,			false,				false,			1,					SaveableObjectType.Bool),
		new SaveableTypeData(	SaveableType.ExperiencedFirstBossTutorial,		false,				false,			1,					SaveableObjectType.Bool),
		new SaveableTypeData(	SaveableType.ReceivedTopRankBonusRepairKit,		false,				true,			42,					SaveableObjectType.Bool),
	};

	/// <summary>
	/// Returns false after DeleteSaveData, and also when nothing has been stored, since this
	/// entry's fallback is false.
	/// </summary>
	public static bool CheckSaveDataExists() {
		return (bool) GetSaveableType(SaveableType.SaveDataExists);
	}

	public static string GetKeyForSaveableType(SaveableType saveableType, int elem = 0) {
		var saveableTypeCastInt = (int) saveableType;
		var saveableTypeKey = SaveableTypeData_[saveableTypeCastInt].key_;

		//Add "encryption" simply by renaming the key.
		saveableTypeKey = string.Concat(saveableTypeCastInt.ToString(), EncryptedSaveableTypeNameGeneric_);

		// For example BestScore has enum value 5 and a count of 42, so element 3 gets "5", then
		// the suffix, then "3"; single-element types ignore elem.
		if (SaveableTypeData_[saveableTypeCastInt].count_ > 1) {
			//Saveable types with 2 or more elements get their key indices appended to it.
			saveableTypeKey = string.Concat(saveableTypeKey, elem.ToString());
		}

		return saveableTypeKey;
	}

	/// <summary>
	/// Returns a boxed value whose type follows objectType_, and callers must cast to match. For a
	/// missing key the entry's cheatValue_ comes back, not initValue_. DateTime and TimeSpan are
	/// read from strings holding ToBinary output or ticks.
	/// </summary>
	public static object GetSaveableType(SaveableType saveableType, int elem = 0) {
		var saveableTypeCastInt = (int) saveableType;
		var saveableTypeKey = GetKeyForSaveableType(saveableType, elem);
		object saveableTypeValue = null;

		switch(SaveableTypeData_[saveableTypeCastInt].objectType_) {
		case SaveableObjectType.String: {
			saveableTypeValue = EncryptedPlayerPrefs.GetString(saveableTypeKey, (string) SaveableTypeData_[saveableTypeCastInt].cheatValue_);
			break;
		}
		case SaveableObjectType.Int: {
			saveableTypeValue = EncryptedPlayerPrefs.GetInt(saveableTypeKey, (int) SaveableTypeData_[saveableTypeCastInt].cheatValue_);
			break;
		}
		case SaveableObjectType.Float: {
			saveableTypeValue = EncryptedPlayerPrefs.GetFloat(saveableTypeKey, (float) SaveableTypeData_[saveableTypeCastInt].cheatValue_);
			break;
		}
		case SaveableObjectType.Bool: {
			saveableTypeValue = EncryptedPlayerPrefs.GetBool(saveableTypeKey, (bool) SaveableTypeData_[saveableTypeCastInt].cheatValue_);
			break;
		}
		case SaveableObjectType.DateTime: {
			saveableTypeValue = DateTime.FromBinary(Convert.ToInt64(EncryptedPlayerPrefs.GetString(saveableTypeKey, ((DateTime) SaveableTypeData_[saveableTypeCastInt].cheatValue_).ToBinary().ToString())));
			break;
		}
		case SaveableObjectType.TimeSpan: {
			saveableTypeValue = TimeSpan.FromTicks(Convert.ToInt64(EncryptedPlayerPrefs.GetString(saveableTypeKey, ((TimeSpan) SaveableTypeData_[saveableTypeCastInt].cheatValue_).Ticks.ToString())));
			break;
		}
		case SaveableObjectType.ArrayList: {
			// Array lists take no fallback from the table; a missing or empty string gives an
			// empty list.
			saveableTypeValue = GetArrayList(saveableTypeKey);
			break;
		}
		}

		return saveableTypeValue;
	}

	public static void SetSaveableType(SaveableType saveableType, object value, int elem = 0, bool setAll = false) {
		var saveableTypeCastInt = (int) saveableType;

		// With setAll on a multi-element type, the same value is written to every index from 0 to
		// count_ - 1. Otherwise only elem is written, so setAll has no effect on single-element
		// types.
		if (setAll && SaveableTypeData_[saveableTypeCastInt].count_ > 1) {
			for (var index = 0; index < SaveableTypeData_[saveableTypeCastInt].count_; ++index) {
				var saveableTypeKey = GetKeyForSaveableType(saveableType, index);
				switch(SaveableTypeData_[saveableTypeCastInt].objectType_) {
				case SaveableObjectType.String: {
					EncryptedPlayerPrefs.SetString(saveableTypeKey, (string) value);
					break;
				}
				case SaveableObjectType.Int: {
					EncryptedPlayerPrefs.SetInt(saveableTypeKey, (int) value);
					break;
				}
				case SaveableObjectType.Float: {
					EncryptedPlayerPrefs.SetFloat(saveableTypeKey, (float) value);
					break;
				}
				case SaveableObjectType.Bool: {
					EncryptedPlayerPrefs.SetBool(saveableTypeKey, (bool) value);
					break;
				}
				case SaveableObjectType.DateTime: {
					EncryptedPlayerPrefs.SetString(saveableTypeKey, ((DateTime) value).ToBinary().ToString());
					break;
				}
				case SaveableObjectType.TimeSpan: {
					EncryptedPlayerPrefs.SetString(saveableTypeKey, ((TimeSpan) value).Ticks.ToString());
					break;
				}
				case SaveableObjectType.ArrayList: {
					SetArrayList(saveableTypeKey, (ArrayList) value);
					break;
				}
				}
			}
		}
		else {
			var saveableTypeKey = GetKeyForSaveableType(saveableType, elem);
			Debug.Log("saveableType: " + saveableType.ToString());
			Debug.Log("saveableTypeCastInt: " + saveableTypeCastInt.ToString());
			switch(SaveableTypeData_[saveableTypeCastInt].objectType_) {
			case SaveableObjectType.String: {
				EncryptedPlayerPrefs.SetString(saveableTypeKey, (string) value);
				break;
			}
			case SaveableObjectType.Int: {
				EncryptedPlayerPrefs.SetInt(saveableTypeKey, (int) value);
				break;
			}
			case SaveableObjectType.Float: {
				EncryptedPlayerPrefs.SetFloat(saveableTypeKey, (float) value);
				break;
			}
			case SaveableObjectType.Bool: {
				EncryptedPlayerPrefs.SetBool(saveableTypeKey, (bool) value);
				break;
			}
			case SaveableObjectType.DateTime: {
				EncryptedPlayerPrefs.SetString(saveableTypeKey, ((DateTime) value).ToBinary().ToString());
				break;
			}
			case SaveableObjectType.TimeSpan: {
				EncryptedPlayerPrefs.SetString(saveableTypeKey, ((TimeSpan) value).Ticks.ToString());
				break;
			}
			case SaveableObjectType.ArrayList: {
				SetArrayList(saveableTypeKey, (ArrayList) value);
				break;
			}
			}
		}
	}

	private static void SetArrayList(string key, ArrayList value) {
		//Store all elements as one comma-separated string
		string[] values = new string[value.Count];
		for (int i = 0; i < value.Count; i++)
			values[i] = value[i].ToString();
		EncryptedPlayerPrefs.SetString(key, String.Join(",", values));
	}

	private static ArrayList GetArrayList(string key) {
		string val = EncryptedPlayerPrefs.GetString(key, EncryptedPlayerPrefs.AllowTampering.Allow);

		if (val.Length < 1) {
			return new ArrayList();
		}

		// Each parsed field is added as a string, so lists read back hold strings whatever was
		// stored.
		string[] values = CSVLine.ReadLine(val);
		var output = new ArrayList();
		foreach (var value in values) {
			output.Add(value);
		}
		return output;
	}

	public static void CreateSaveData() {
		for (var index = 0; index < (int) SaveableType.SaveableTypes; ++index) {
			// setAll fills every element of multi-element types with the initial value, so all 42
			// stages start locked, unplayed and uncleared, with a best score of 0.
			SetSaveableType((SaveableType) index, SaveableTypeData_[index].initValue_, 0, true);
		}

		var deviceLanguage = Application.systemLanguage;
		Debug.Log("Detected system language as: " + deviceLanguage.ToString());
		var language = 0;
		if (deviceLanguage == SystemLanguage.Japanese) {
			language = 1;
		}
		// Overrides the zero written by the loop: 1 for a Japanese system language, otherwise 0.
		SetSaveableType(SaveableType.Language, language);

		//Since the user has never played this game, set only the following stages unlocked:
		//1. Stage 1
		SetSaveableType(SaveableType.UnlockedStage, true);

		EncryptedPlayerPrefs.Flush();
	}

	public static void DeleteSaveData() {
		ClawDebug.Log("Deleting all data!");

		// Only the flag changes; every other stored value is left in place.
		SetSaveableType(SaveableType.SaveDataExists, false);
	}

	public static void Flush() {
		EncryptedPlayerPrefs.Flush();
	}
}
