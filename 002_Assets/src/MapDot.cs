/*
 * Lights a lobby map pin once the user has reached its Level, after a delay of Level × timescale
 * seconds. Timescale is 0.5, or 5 / user level once the user is above level 5. For example, at
 * user level 20, pin 8 lights after 8 × 0.25 = 2 s.
 */
using UnityEngine;
using System.Collections;

public class MapDot : MonoBehaviour {

    public int Level;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(AnimateDelay());
    }

    IEnumerator AnimateDelay()
    {
        float timescale = 0.5f;

        if(UserManager.Instance.User.Level.LevelNum > 5)
        {
            timescale = 5/(float)UserManager.Instance.User.Level.LevelNum;
        }

        yield return new WaitForSeconds(Level * timescale);

        if (UserManager.Instance.User.Level.LevelNum >= Level)
        {
            GetComponent<tk2dSprite>().SetSprite("lobby_pin_light");
        }

        yield return null;
    }
}
