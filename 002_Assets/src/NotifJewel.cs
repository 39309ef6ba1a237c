/*
 * Notification badge that stays hidden until a per-key date in the user's data has passed; it
 * shows when no date is stored. Trigger hides it and sets that date a random 5 to 8 days ahead.
 */
using UnityEngine;
using System;

public class NotifJewel : MonoBehaviour {
    public string DateTimeKey;

	void Start () {

        if (UserManager.Instance.User.Dates.ContainsKey(DateTimeKey) && UserManager.Instance.User.Dates[DateTimeKey] > DateTime.UtcNow)
        {
            gameObject.SetActive(false);
        }
	}

    public void Trigger()
    {
        UserManager.Instance.User.Dates[DateTimeKey] = DateTime.UtcNow.AddDays(UnityEngine.Random.Range(5f, 8f));
        gameObject.SetActive(false);
    }
}
