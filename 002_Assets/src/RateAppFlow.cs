/*
 * Runs the rate-the-app sequence. TryFire decides whether to queue the star dialog; a five-star
 * rating then queues a store review request and any other rating an email feedback dialog, and
 * accepting either opens the store page or a support email. Each of these paths ends in Close,
 * which clears IsOpen and raises OnClose.
 */
using UnityEngine;
using System.Collections;
using System;

public class RateAppFlow : MonoBehaviour {

	public bool ShouldFireOnLobbyLoad;
	/// <summary>
	/// Set true by TryFire when the dialog is queued and false by Close.
	/// </summary>
	public bool IsOpen;

	public FlyupText		FlyupTextPrefab;

	public event Action OnCreditUpdate; // something that aren't usermanager can listen to 

	private RateAppDialog rateAppDialogInstance;

	public event Action OnClose;

	// Use this for initialization
	void Start () {
		ShouldFireOnLobbyLoad = false;
		IsOpen = false;
	}

	/// <summary>
	/// Stores LastRatingDate, which TryFire uses to wait more than 11 days before asking again; the
	/// store URL opens only when a RateAppConfig exists.
	/// </summary>
	private void RateAppRequest_OnOKButton ()
	{
		UserManager.Instance.User.SetDate("LastRatingDate", DateTime.UtcNow);

		// stats
		StatsManager.Instance.LogEvent("reviewRequestDialogAccept", 
		                               StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);

		RateAppConfig config = PlatformConstants.GetConfig<RateAppConfig>();
		if (config != null)
		{
			Application.OpenURL(config.Url);
		}

		// Notify main page that the dialog is closed
		Close ();
	}

	private void RateAppFeedback_OnOKButton ()
	{
		// stats
		StatsManager.Instance.LogEvent("emailFeedbackRequestDialogAccept", 
		                               StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);

		UserManager.Instance.InvokeSupportEmail("RateApp", null);
		Close ();
	}

	void RateAppDialog_OnStar (int rating)
	{
		// stats
		var stats = StatsManager.Instance.BuildPlayerStateStats();
		stats["starRating"] = rating.ToString();
		StatsManager.Instance.LogEvent("rateDialogStarClicked", stats, false, 0L, false);

		// Only a five-star rating leads to the store review request.
		if (rating == 5) {
			// stats
			StatsManager.Instance.LogEvent("reviewRequestDialogView", 
			                               StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);

			UILogic UIRoot = (UILogic)GameObject.FindObjectOfType(typeof(UILogic));	
			RateAppRequest rateAppRequestInstance = UIRoot.DialogManager.CreateDialog<RateAppRequest>("RateAppRequest");
			rateAppRequestInstance.OnClose += Close;
			rateAppRequestInstance.OnOKButton += RateAppRequest_OnOKButton;
			UIRoot.DialogManager.Queue(rateAppRequestInstance);
		} else {
			// stats
			StatsManager.Instance.LogEvent("emailFeedbackRequestDialogView", 
			                               StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);

			UILogic UIRoot = (UILogic)GameObject.FindObjectOfType(typeof(UILogic));	
			RateAppFeedback rateAppFeedback = UIRoot.DialogManager.CreateDialog<RateAppFeedback>("RateAppFeedback");
			rateAppFeedback.OnClose += Close;
			rateAppFeedback.OnOKButton += RateAppFeedback_OnOKButton;
			UIRoot.DialogManager.Queue(rateAppFeedback);
		}
		
		UserManager.Instance.Save(true); // save immediately
		
		if (OnCreditUpdate != null) {
			OnCreditUpdate();
		}
	}
	
	void Close ()
	{
		IsOpen = false;
		if (OnClose != null) {
			OnClose ();
		}
	}

	/// <summary>
	/// Fires only when the RateMyApp experiment is 1, the win multiplier is at least 10, the last
	/// rating date is missing or over 11 days old, and RatingSessionDays is at least 3. Example:
	/// multiplier 12, last rating 15 days ago, 4 session days resets the counter to 0 and queues
	/// the dialog.
	/// </summary>
	public bool TryFire (double winMultiplier)
	{
		if (UserManager.Instance.GetExperiment("RateMyApp") == 1 && winMultiplier >= 10d) {
			if (!UserManager.Instance.User.GetDate ("LastRatingDate").HasValue || (DateTime.UtcNow - UserManager.Instance.User.GetDate("LastRatingDate").Value).TotalDays > 11)
			{
				if (UserManager.Instance.User.GetResource("RatingSessionDays").Count >= 3)
				{
					IsOpen = true;
					UserManager.Instance.User.GetResource("RatingSessionDays").Count = 0;
					
					UILogic UIRoot = (UILogic)GameObject.FindObjectOfType(typeof(UILogic));	
					rateAppDialogInstance = UIRoot.DialogManager.CreateDialog<RateAppDialog>("RateAppDialog");
					rateAppDialogInstance.OnClose += Close;
					rateAppDialogInstance.OnStar += RateAppDialog_OnStar;
					UIRoot.DialogManager.Queue(rateAppDialogInstance);

					// stats
					StatsManager.Instance.LogEvent("rateDialogView", 
					                               StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);
					
					return true;
				}
			}
		}
		
		// Returns true while an earlier star dialog is still active, even when the checks above
		// fail.
		if (rateAppDialogInstance != null && rateAppDialogInstance.gameObject.activeInHierarchy) {
			return true;
		}
		
		return false;
	}
}
