/*
 * Opens the platform's app-rating page when the carousel card is tapped. Before the page opens, it
 * logs the tap, stores the current UTC time as the user's LastRatingDate, and logs an accept
 * event.
 */
using System;
using UnityEngine;

/// <summary>
/// Logic for a lobby carousel card that represents rating the mobile app in the app store.
/// </summary>
public class CarouselRateAppLogic : MonoBehaviour
{
	#region MonoBehaviour

	private void Start()
	{
		tk2dUIItem uiItem = GetComponent<tk2dUIItem>();
		if (uiItem != null)
		{
			uiItem.OnClick += OnClick;	
		}
	}

	#endregion MonoBehaviour

	#region Callbacks

	private void OnClick()
	{
		RateAppConfig rateAppConfig = PlatformConstants.GetConfig<RateAppConfig>();

		// Without a platform rate-app config the tap does nothing at all: no events are logged and
		// the date is not stored.
		if (rateAppConfig == null)
		{
			return;
		}

		// Log StatsManager event to track that the player clicked the carousel to open the
		// prompt for rating the app.
		StatsManager.Instance.LogEvent(eventName: "clickCarousel", 
										parameters: new System.Collections.Generic.Dictionary<string, object>
										{ 
											{"item", "RateApp"}
										});

		// Start the cooldown period for the rating period (do not show again for 
		// X seconds, seen config value: LastRatingDate).
		UserManager.Instance.User.SetDate("LastRatingDate", DateTime.UtcNow);

		// Log event that the user actually accepted the request to rate the app.
		StatsManager.Instance.LogEvent("reviewRequestDialogAccept", StatsManager.Instance.BuildPlayerStateStats());

		// Navigate to the app store in which ever platform this app is installed on.
		Application.OpenURL(rateAppConfig.Url);
	}

	#endregion Callbacks
}
