/*
 * Saves a User with LocalFilePersistence and loads it back, each test in its own temporary folder.
 * The tests check that values survive the round trip, that the latest save still loads when two
 * data files share a write time, and that the backup read after 101 saves holds the 101st.
 */
using System;
using System.IO;
using Engine;
using Serialization;
using UnityEngine;
using Xunit;

public class PersistenceTests
{
	[Fact]
	public void SavedUserLoadsBackWithCreditsExpAndResources()
	{
		// A new Guid folder for each test keeps files from other runs out of the load.
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "persistence-tests-" + Guid.NewGuid().ToString("N"));
		User user = new User();
		user.Credits = 123456;
		user.Exp = 789;
		user.Resources["VIPPoints"] = new Resource { Name = "VIPPoints", Count = 42 };
		LocalFilePersistence persistence = new LocalFilePersistence();

		persistence.SaveUser(user, null);
		User loaded = null;
		// The assertions expect LoadUser to call back before it returns; if it doesn't, loaded is
		// still null here.
		persistence.LoadUser(u => loaded = u);

		Assert.NotSame(user, loaded);
		Assert.Equal(123456, loaded.Credits);
		Assert.Equal(789, loaded.Exp);
		Assert.Equal(42, loaded.GetResource("VIPPoints").Count);
	}

	[Fact]
	public void TheSaveWrittenLastLoadsEvenWhenBothFilesCarryTheSameWriteTime()
	{
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "persistence-tests-" + Guid.NewGuid().ToString("N"));
		LocalFilePersistence persistence = new LocalFilePersistence();
		User user = new User { Credits = 123456 };
		persistence.SaveUser(user, null);
		user.Credits = 777;
		persistence.SaveUser(user, null);
		User loaded = null;

		persistence.LoadUser(u => loaded = u);
		Assert.Equal(777, loaded.Credits);

		DateTime sameTime = DateTime.UtcNow;
		// The first two DATA_FILES are given the same timestamp, so the load can't pick the file
		// by write time and must still return the 777 save.
		foreach (string file in LocalFilePersistence.DATA_FILES.GetRange(0, 2))
		{
			File.SetLastWriteTimeUtc(Path.Combine(Host.PersistentDataPath, file), sameTime);
		}
		persistence.LoadUser(u => loaded = u);
		Assert.Equal(777, loaded.Credits);
	}

	[Fact]
	public void TheBackupMadeAfterAHundredSavesHoldsTheSaveJustWritten()
	{
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "persistence-tests-" + Guid.NewGuid().ToString("N"));
		LocalFilePersistence persistence = new LocalFilePersistence();
		User user = new User();
		// Each save writes its own number as Credits, so the backup's value of 101 shows it holds
		// the last save, not an earlier one.
		for (int save = 1; save <= 101; save++)
		{
			user.Credits = save;
			persistence.SaveUser(user, null);
		}

		User backup = UnitySerializer.DeserializeFromFile<User>(LocalFilePersistence.BACKUP_DATA_FILE);
		Assert.Equal(101, backup.Credits);
	}
}
