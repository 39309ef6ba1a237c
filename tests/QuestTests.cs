// Quests as the game joins them: the achievements built from the Game workbook's quest sets when the user
// loads, the quests dialog opened from the HUD, a daily-bonus collection moving the first quest, the
// quest-complete dialog paying the reward, and the tournament player asked for once the user has loaded.
using System;
using Engine;
using UnityEngine;
using Xunit;
using static Tests.TestData;

public class QuestTests : IDisposable
{
	readonly User user;

	public QuestTests()
	{
		user = StartGame();
		// as UserManager.Initialize does once the user has loaded
		UserManager.Instance.InitAchievements();
	}

	public void Dispose()
	{
		Host.Reset();
	}

	[Fact]
	public void QuestsButtonOpensTheQuestsDialogListingTheShippedQuestSets()
	{
		Dialog<QuestDialog>("QuestDialog").QuestBarPrefab = Wire(Host.CreatePrefab("QuestBar").AddComponent<QuestBar>());
		UILogic ui = UITests.BuildUI();

		ui.QuestsButton.SimulateClick();

		QuestDialog dialog = Assert.IsType<QuestDialog>(Assert.Single(ui.DialogManager.GetCurrentDialogs()));
		QuestBar bar = Assert.Single(dialog.ContentContainer.GetComponentsInChildren<QuestBar>(true));
		Assert.Equal("Collect your daily bonus", bar.Description.text);
		Assert.Equal("0/1", bar.ProgressBarText.text);

		Host.RunFrames(1);
		dialog.CloseButton.SimulateClick();
		Host.RunFrames(1);
		Assert.Empty(ui.DialogManager.GetCurrentDialogs());
		Assert.False(ui.ModalBG.activeSelf);
	}

	[Fact]
	public void CollectingTheDailyBonusCompletesTheFirstStarterQuest()
	{
		GameObject lobby = new GameObject("DailyBonus");
		lobby.SetActive(false);
		DailyBonusLobbyLogic bonus = Wire(lobby.AddComponent<DailyBonusLobbyLogic>());
		Child("Art", bonus.CollectButton.transform).AddComponent<tk2dSlicedSprite>();
		Child("Label", bonus.CollectButton.transform).AddComponent<tk2dTextMesh>();
		Child("Label", bonus.WatchButton.transform).AddComponent<tk2dTextMesh>();
		lobby.SetActive(true);
		Host.RunFrames(1);

		bonus.CollectButton.SimulateClick();

		Assert.True(GameConfig.Instance.GetQuest("Starter_1").IsCompleted(user));
	}

	[Fact]
	public void ACompletedQuestOpensQuestCompleteDialogWhoseCollectPaysTheReward()
	{
		Dialog<QuestCompleteDialog>("QuestCompleteDialog");
		UILogic ui = UITests.BuildUI();
		double credits = user.Credits;

		// as the daily bonus's collect button does
		UserManager.Instance.SetQuestResource("Daily_Bonus_Collected", 1, true);
		QuestCompleteDialog dialog = Assert.IsType<QuestCompleteDialog>(Assert.Single(ui.DialogManager.GetCurrentDialogs()));
		Assert.True(Host.RunUntil(() => dialog.CollectButton.gameObject.activeSelf, 200));
		dialog.CollectButton.SimulateClick();

		Assert.Equal(credits + 1000, user.Credits);
		Assert.True(Host.RunUntil(() => ui.CreditsValue == user.Credits, 100));
		Assert.Equal("Starter_2", UserManager.Instance.Achievements[0].CurrentQuest(user).Name);
		Assert.Empty(ui.DialogManager.GetCurrentDialogs());
	}

	[Fact]
	public void PersistedElementsAskTheTournamentServerForThePlayerOnceTheUserHasLoaded()
	{
		int errors;
		Host.Reset();
		Assert.Equal("PersistedElements", PreLobbyBoot.Run(900, out errors));

		TournamentManger tournaments = new GameObject("PersistedLogic").AddComponent<PersistedLogicManager>().TournamentManger;

		Assert.True(tournaments.InializingUser);
		// the Parse stand-in refuses the request: no player, so the tournament panel stays on "connecting"
		Assert.True(Host.RunUntil(() => !tournaments.InializingUser, 300));
		Assert.False(tournaments.Ready);
	}
}
