/*
 * Shows only the level number for an exp value, looked up through GameConfig; the progress
 * fraction is not used.
 */
using UnityEngine;

public class LobbyLevelUI : MonoBehaviour
{
    public tk2dTextMesh Numbers;

    double exp = 0;

    public double Exp
    {
        get
        {
            return exp;
        }
        set
        {
            this.exp = value;
            Engine.LevelWithPercentage l = Engine.GameConfig.Instance.CalculateLevelForExp(value);
            Numbers.text = l.Level.LevelNum.ToString();
            Numbers.Commit();
        }
    }
}
