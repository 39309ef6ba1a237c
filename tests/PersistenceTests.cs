using System;
using System.IO;
using Engine;
using UnityEngine;
using Xunit;

public class PersistenceTests
{
	[Fact]
	public void SavedUserLoadsBackWithCreditsExpAndResources()
	{
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "persistence-tests-" + Guid.NewGuid().ToString("N"));
		User user = new User();
		user.Credits = 123456;
		user.Exp = 789;
		user.Resources["VIPPoints"] = new Resource { Name = "VIPPoints", Count = 42 };
		LocalFilePersistence persistence = new LocalFilePersistence();

		persistence.SaveUser(user, null);
		User loaded = null;
		persistence.LoadUser(u => loaded = u);

		Assert.NotSame(user, loaded);
		Assert.Equal(123456, loaded.Credits);
		Assert.Equal(789, loaded.Exp);
		Assert.Equal(42, loaded.GetResource("VIPPoints").Count);
	}
}
