/// <summary>
/// Moments that can trigger effects: start, middle and end of entering and leaving free spin, bonus
/// and progressive rounds, win grades, anticipation start and its outcome, level-up, and
/// achievement completion.
/// </summary>
public enum TriggerPoint
{
    StartFreeSpinEntrance = 0,
    MidFreeSpinEntrance,
    EndFreeSpinEntrance,

    StartBonusEntrance,
    MidBonusEntrance,
    EndBonusEntrance,

    StartProgressiveEntrance,
    MidProgressiveEntrance,
    EndProgressiveEntrance,

    StartFreeSpinExit,
    MidFreeSpinExit,
    EndFreeSpinExit,

    StartBonusExit,
    MidBonusExit,
    EndBonusExit,

    StartProgressiveExit,
    MidProgressiveExit,
    EndProgressiveExit,

    StandardWin,
    BigWin,
    EpicWin,
    MegaWin,
    FiveOfAKindWin,

    AnticipationStart,

    AnticipationFail,
    AnticipationSuccess,

    LevelUp,
    AchievementComplete
}
