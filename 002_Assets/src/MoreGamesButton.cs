/*
 * Button that opens the "more games" offer. It stays hidden until the ad manager reports the offer
 * exists, either at Start or later through the preload event. Each click fires the placement hook
 * and the optional jewel.
 */
using UnityEngine;

public class MoreGamesButton : MonoBehaviour
{
    public string PlacementName;
    public bool ShouldShow;

    public NotifJewel Notif;
    
	// Use this for initialization
	void Start () 
    {
        gameObject.SetActive(false);
        ShouldShow = false;
        if (AdManager.Instance.DoesMoreGamesExist())
        {
            Show();
        }
        else
        {
            AdManager.Instance.OnMoreAppsPreloaded += MoreAppsPreloaded;

        }

        GetComponent<tk2dUIItem>().OnClick += MoreGamesButton_OnClick;
	}

	void MoreAppsPreloaded()
	{
		Show();
	}

    private void Show()
    {
        // Guards against the preload event arriving after the object has been destroyed.
        if (gameObject != null)
        {
            ShouldShow = true;
            gameObject.SetActive(true); 
        }
    }

    void MoreGamesButton_OnClick()
    {
        AdManager.Instance.TriggerMoreGamesHook(PlacementName);
        if(Notif != null)
        {
            Notif.Trigger();
        }
    }
    void OnDestroy()
    {
        // Unsubscribes so the ad manager holds no handler for a destroyed button.
        AdManager.Instance.OnMoreAppsPreloaded -= MoreAppsPreloaded;
    }
}
