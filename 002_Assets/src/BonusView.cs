/*
 * Base of the bonus round screens. ConfigName names the bonus workbook the view loads in Start
 * (with Resources.Load or from the machine's asset bundle; the "_b" variant for E3 cohorts 1 and
 * 3), MachineName the machine whose sounds and jackpots the round uses, and GameLogic the game the
 * round reports its summary to. The view builds its BonusStateMachine into the StateMachine that
 * ScreenBehavior hands out through GetStateMachine().
 */
using UnityEngine;

public class BonusView : ScreenBehavior
{
	public string ConfigName;
	public string MachineName;
	public GameLogic GameLogic;
}
