// UserManager.Save writes the player to the device through IPersistence.SaveUser (the user and a
// completion), so a saved player comes back with their credits on the next load.
using System;
using System.IO;
using Engine;
using UnityEngine;
using Xunit;

public class UserSaveTests
{
	[Fact]
	public void SavedPlayerLoadsBackWithTheirCredits()
	{
		Host.Reset();
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "user-save-" + Guid.NewGuid().ToString("N"));
		User player = new User { Credits = 4321 };
		player.EnsureSetup();
		UserManager.Instance.User = player;

		UserManager.Instance.Save();

		User loaded = null;
		new LocalFilePersistence().LoadUser(u => loaded = u);
		Assert.Equal(player.UserID, loaded.UserID);
		Assert.Equal(4321, loaded.Credits);
	}
}
