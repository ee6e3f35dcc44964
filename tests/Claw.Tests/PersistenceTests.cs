/*
 * Checks the save's life cycle across a restart: absent in a fresh session, created by booting,
 * then a bool, an int, an indexed int and a list of date strings written and flushed are read back
 * in a new session on the same data folder.
 */
using System.Collections;
using UnityEngine;
using Xunit;
using Save = ClawSaveManager.SaveableType;

public class PersistenceTests
{
	[Fact]
	public void SaveIsCreatedOnFirstRunAndEveryKindOfValueReadsBackAfterRestart()
	{
		// The returned folder is kept so the later restart reopens this save.
		string data = Play.Session();
		Assert.False( ClawSaveManager.CheckSaveDataExists() );
		Play.Boot();
		Assert.True( ClawSaveManager.CheckSaveDataExists() );
		Assert.Equal( 100, (int) ClawSaveManager.GetSaveableType( Save.ArmHP ) );

		ClawSaveManager.SetSaveableType( Save.OptionMusicOn, false );
		ClawSaveManager.SetSaveableType( Save.RepairKitCount, 42 );
		ClawSaveManager.SetSaveableType( Save.BestScore, 1234, 7 );
		ArrayList dates = (ArrayList) ClawSaveManager.GetSaveableType( Save.TakenFreeRepairKitDates );
		// The starting count is recorded rather than assumed zero, and the whole list is written
		// back after adding.
		int datesBefore = dates.Count;
		dates.Add( new System.DateTime( 2026, 12, 1 ).ToString() );
		ClawSaveManager.SetSaveableType( Save.TakenFreeRepairKitDates, dates );
		ClawSaveManager.Flush();

		// Passing the kept folder restarts on the flushed save.
		Play.Session( data );
		Assert.True( ClawSaveManager.CheckSaveDataExists() );
		Assert.False( (bool) ClawSaveManager.GetSaveableType( Save.OptionMusicOn ) );
		Assert.Equal( 42, (int) ClawSaveManager.GetSaveableType( Save.RepairKitCount ) );
		Assert.Equal( 1234, (int) ClawSaveManager.GetSaveableType( Save.BestScore, 7 ) );
		// Only index 7 was set, so index 6 still reading 0 shows indexed values are stored per
		// index.
		Assert.Equal( 0, (int) ClawSaveManager.GetSaveableType( Save.BestScore, 6 ) );
		ArrayList read = (ArrayList) ClawSaveManager.GetSaveableType( Save.TakenFreeRepairKitDates );
		Assert.Equal( datesBefore + 1, read.Count );
		Assert.Contains( new System.DateTime( 2026, 12, 1 ).ToString(), read.ToArray() );
	}
}
