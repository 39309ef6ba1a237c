/*
 * Sends an iOS receipt and product id to a remote validator. It then finds the first recent
 * attempt for that product, removes it and records the verification result. Nothing is tracked
 * when no recent attempt matches.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Payments {
	public class IOSPaymentPlatform : PaymentPlatform {
		public IOSPaymentPlatform() {
			RecentAttempts = new List<PurchaseAttempt>();
		}

	    private List<PurchaseAttempt> RecentAttempts { get; set; }
		
		public override void InitPackages(string[] packageIds)
		{
		}
		
		public override void Purchase(PurchaseAttempt attempt)
		{
		}

		
		private IEnumerator VerifyiOSPurchase(string receipt, string product) {
			WWWForm formData = new WWWForm();
			formData.AddField("receipt", receipt);
			formData.AddField("product", product);
			formData.AddField("app", PlatformConstants.APP_PREFIX);
			WWW verificationEndpoint = new WWW("http://receipts.example/itunesReceiptValidator.php", formData);
			yield return verificationEndpoint;	
			// The lookup happens only after the request returns, so attempts added while waiting
			// can still be matched.
			if(RecentAttempts.Count == 0)
				yield break;
			
			PurchaseAttempt attempt = RecentAttempts.FirstOrDefault (a => a.Package.Id == product);
			if (attempt == null)
				yield break;
			RecentAttempts.Remove(attempt);
			
			PurchasePackage package = attempt.Package;
			// Same classification as the Android path: a request error is Unknown, a body that
			// differs from the product id is Fake, and an exact match is Real.
			if(!string.IsNullOrEmpty(verificationEndpoint.error))
			{
				StatsManager.Instance.TrackPurchaseVerification(package.Id, package.Quantity, package.Price, PurchaseVerificationResult.Unknown, attempt.Source);
			}
			else if(verificationEndpoint.text != product)
			{
				StatsManager.Instance.TrackPurchaseVerification(package.Id, package.Quantity, package.Price, PurchaseVerificationResult.Fake, attempt.Source);
			}
			else
			{
				StatsManager.Instance.TrackPurchaseVerification(package.Id, package.Quantity, package.Price, PurchaseVerificationResult.Real, attempt.Source);
			}		
		}
	}
}
