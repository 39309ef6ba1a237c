/*
 * Lists achievement trigger actions and whether progress increments or resets.
 */
namespace Engine.Config
{
	public enum AchievementAction {
		Spin,
		Collect,
		Win,
		FreeSpin,
		FiveOfKind,
		BigWin,
		MegaWin,
		EpicWin
	}

	public enum AchievementProgress {
		Increment,
		Reset
	}
}
