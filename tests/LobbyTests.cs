// The lobby a new player reaches on the Unity and tk2d stand-ins: the PreLobby boot, the persisted UI, then the
// LobbyLoader scene and Lobby1's objects as the scenes hold them, with the dialog prefabs the lobby opens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.TestData;

public class LobbyTests : IDisposable
{
	/// <summary>
	/// The shared save folder is captured here so Dispose can put it back after each test's private
	/// folder.
	/// </summary>
	readonly string saves = Host.PersistentDataPath;
	UILogic ui;

	public LobbyTests()
	{
		// a new player each test
		Host.PersistentDataPath = Path.Combine(saves, Guid.NewGuid().ToString("N"));
		Host.Reset();
	}

	public void Dispose()
	{
		// The reset runs before the path is restored, so the next test starts from empty state.
		Host.Reset();
		Host.PersistentDataPath = saves;
	}

	// PreLobby boots a new player; PersistedElements holds the UI and the persisted logic, kept across levels.
	void Boot()
	{
		int errors;
		// A successful boot names PersistedElements as the level to load next.
		Assert.Equal("PersistedElements", PreLobbyBoot.Run(900, out errors));
		ui = UITests.BuildUI();
		ui.Camera = Child("Camera", ui.transform).AddComponent<Camera>();
		ui.gameObject.AddComponent<PersistObject>();
		Child("Persisted", null).AddComponent<PersistedLogicManager>();
		Dialog<MenuDialog>("MenuDialog").MenuRows = new List<tk2dUIItem>();
		Dialog<NetworkIssuesDialog>("NetworkIssuesDialog");
		Dialog<SaleDialog>("SaleDialog");
		// The purchase dialog is sized to the number of legacy packages.
		Dialog<PurchaseDialog>("PurchaseDialogContainer", PlatformConstants.PurchaseManager.GetLegacyPackages().Count);
	}

	// A visit: back to the LobbyLoader scene, which asks for Lobby1, whose lobby logic then starts.
	LobbyLogic Visit(Action<MapCard> prefab = null)
	{
		Application.LoadLevel("LobbyLoader");
		Wire(Child("LobbyLoader", null).AddComponent<LobbyLoaderLogic>());
		// The test waits until the loader has switched to Lobby1, failing after 30.
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "Lobby1", 30));
		GameObject root = Child("Lobby", null);
		LobbyLogic lobby = root.AddComponent<LobbyLogic>();
		lobby.Cards = new List<MapCard>();
		lobby.LevelUI = Wire(Child("Level", root.transform).AddComponent<LobbyLevelUI>());
		// The prefab callback runs before any frame, so the lobby builds its cards from the edited
		// prefab.
		lobby.MapCardPrefab = Wire(Host.CreatePrefab("MapCard").AddComponent<MapCard>());
		if (prefab != null)
			prefab(lobby.MapCardPrefab);
		lobby.MapDotPrefab = Host.CreatePrefab("MapDot").AddComponent<MapDot>();
		lobby.MapDotPrefab.gameObject.AddComponent<tk2dSprite>();
		lobby.MapContent = Child("MapContent", root.transform);
		lobby.MapBG = Child("MapBG", root.transform);
		lobby.ModalBG = Child("ModalBG", root.transform);
		lobby.Music = root.AddComponent<AudioSource>();
		// The buttons are assigned by reflection using the field names listed.
		foreach (string button in new[] { "MenuButton", "MuteButton", "ScrollLeftButton", "ScrollRightButton" })
			typeof(LobbyLogic).GetField(button).SetValue(lobby, Child(button, root.transform).AddComponent<tk2dUIItem>());
		// Two frames let the lobby start and build its cards.
		Host.RunFrames(2);
		return lobby;
	}

	T Open<T>() where T : DialogView
	{
		// Returns the most recently opened dialog of that type, or null when none is open.
		return ui.DialogManager.GetCurrentDialogs().OfType<T>().LastOrDefault();
	}

	[Fact]
	public void Lobby1BuildsACardForEachMachineOfTheLobbyAndItsMenuButtonOpensTheMenu()
	{
		Boot();
		LobbyLogic lobby = Visit();

		Assert.Equal(new[] { "Classic", "Classic2" }, lobby.Cards.Select(c => c.MachineName));
		lobby.MenuButton.SimulateClick();
		Assert.NotNull(Open<MenuDialog>());
	}

	[Fact]
	public void MuteMusicInTheLobbyMenuSilencesTheLobbyMusic()
	{
		Boot();
		LobbyLogic lobby = Visit();
		lobby.MenuButton.SimulateClick();
		Host.RunFrames(1);

		Open<MenuDialog>().MuteMusic.SimulateClick();

		Assert.True(UserManager.Instance.User.MuteMusic);
		Assert.Equal(0f, lobby.Music.volume);
	}

	[Fact]
	public void AFailedDownloadAfterTwoLobbyVisitsOpensOneNetworkIssuesDialog()
	{
		Boot();
		Visit();
		// Two visits create two lobby logics, but the failed download must still open only one
		// dialog.
		Visit();

		AssetBundleManager.Instance.PromoteDownload("Classic");
		Host.RunFrames(30);

		Assert.Single(ui.DialogLayer.GetComponentsInChildren<NetworkIssuesDialog>(true));
	}

	[Fact]
	public void ASaleOfferAfterTheStoreRefusedOneReachesTheStore()
	{
		Boot();
		UserManager.Instance.User.Exp = 300;
		Visit();
		Wire(Child("Sale", null).AddComponent<SaleLobbyLogic>());
		Host.RunFrames(2);
		SaleDialog sale = Open<SaleDialog>();

		sale.PurchaseButtons[0].SimulateClick();
		Host.RunFrames(2);
		// Closing the first purchase's waiting dialog lets the second sale button reach the store.
		Open<PurchaseDialog>().CloseWaitingDialogButton.SimulateClick();
		Host.RunFrames(1);
		sale.PurchaseButtons[1].SimulateClick();
		Host.RunFrames(2);

		PurchaseDialog store = Open<PurchaseDialog>();
		Assert.True(store != null && store.CustomerSupportButton.gameObject.activeSelf);
	}

	[Fact]
	public void ALockedMachinesCardWithoutALockedTextStillShowsItsLock()
	{
		Boot();
		// The card prefab has no locked text object, yet Classic2's card must still show its lock.
		LobbyLogic lobby = Visit(card => card.LockedTextObject = null);

		MapCard locked = lobby.Cards.Single(c => c.MachineName == "Classic2");
		Assert.True(locked.LockedLevel.gameObject.activeSelf);
		Assert.False(locked.PlayTextObject.activeSelf);
	}
}
