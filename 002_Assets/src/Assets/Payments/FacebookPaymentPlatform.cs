/*
 * Charges through the Facebook canvas payment dialog, using an Open Graph page URL built from the
 * package id, and completes or fails the attempt from the dialog's response.
 */
using Facebook;
using UnityEngine;

namespace Assets.Payments {
	public class FacebookPaymentPlatform : PaymentPlatform {
		
		public override void InitPackages(string[] packageIds)
		{
			DidInit = true;
		}
		
		public override void Purchase(PurchaseAttempt attempt)
		{
			if(FB.IsLoggedIn) {
				string openGraphId = PlatformConstants.REMOTE_GAME_BASE + "/OpenGraph/" + attempt.Package.Id + ".html";
				Debug.Log("OpenGraphURL: "+openGraphId);
				FB.Canvas.Pay(openGraphId, "purchaseitem", 1, null, null, null, null, null, delegate (FBResult result) {
					Debug.Log("Facebook Purchase: "+result.Text);
					// Success is detected only by the word "completed" in the raw response text.
					// Any other response fails the attempt with result.Error.
					bool wasSuccessful  = result.Text.Contains("completed");
					PurchasePackage pkg = attempt.Package;
					if(wasSuccessful)
					{
						attempt.TriggerComplete();
						StatsManager.Instance.TrackPurchaseVerification(pkg.Id, pkg.Quantity, pkg.Price, PurchaseVerificationResult.Real, attempt.Source);
					}
					else{
						attempt.TriggerError(result.Error);
					}
				});
			} else {
				Debug.LogError("User not logged into FB to make purchases");
				attempt.TriggerError("User not logged into FB to make purchases");
			}
		}

	}
}
