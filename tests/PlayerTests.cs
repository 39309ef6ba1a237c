/*
 * Boots the pre-lobby twice in a private save folder. Both boots must reach PersistedElements with
 * no errors, and the second must load the user the first one saved.
 */
using System;
using System.IO;
using Engine;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PlayerTests
	{
		[Fact]
		public void PreLobbyBootsToPersistedElementsAndTheNextBootLoadsTheSavedUser()
		{
			string saved = Host.PersistentDataPath;
			Host.PersistentDataPath = Path.Combine(saved, "player-" + Guid.NewGuid().ToString("N"));
			try
			{
				int errors;
				Host.Reset();
				Assert.Equal("PersistedElements", PreLobbyBoot.Run(900, out errors));
				Assert.Equal(0, errors);
				string firstUserId = UserManager.Instance.User.UserID;

				Host.Reset();
				Assert.Equal("PersistedElements", PreLobbyBoot.Run(900, out errors));
				Assert.Equal(0, errors);
				Assert.Equal(firstUserId, UserManager.Instance.User.UserID);
			}
			finally
			{
				// The finally block resets and puts back the shared save path, so later tests keep
				// using this run's folder even if an assertion fails.
				Host.Reset();
				Host.PersistentDataPath = saved;
			}
		}
	}
}
