/*
 * Buys packages through the IAP wrapper and checks receipts against a remote validator. Each
 * purchase is queued in RecentAttempts. Each verification event from GoogleIABManager dequeues the
 * oldest attempt, so events are paired with attempts purely by order. An empty but non-null
 * product list triggers the base retry and also grants any items still owned.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Payments {
	public class GooglePaymentPlatform : PaymentPlatform {
		public GooglePaymentPlatform(PurchasePackage[] packages) {
	        Packages = packages;
			RecentAttempts = new Queue<PurchaseAttempt>();
			// The handler is added once per instance and is not removed anywhere in this class.
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += GoogleIABManager_purchaseCompleteAwaitingVerificationEvent;
		}

	    private Queue<PurchaseAttempt> RecentAttempts { get; set; }

	    private PurchasePackage[] Packages { get; set; }

		public override void ReceiveIAPProducts(List<IAPProduct> products)
		{
		    base.ReceiveIAPProducts(products);
		    if (products != null && products.Count == 0) 
	        {
	            this.ConsumeLeftoverItems();
		    }
		}
		
		
		/// <summary>
		/// Static, so the store key is passed to IAP.init only once per process, however many
		/// instances call InitPackages. It is set even when no config is found, so a missing config
		/// is not retried.
		/// </summary>
		private static bool didInitConfig = false;
		
		public override void InitPackages(string[] packageIds)
		{
			if(!didInitConfig)
			{
				GooglePaymentConfig config = PlatformConstants.GetConfig<GooglePaymentConfig>();
				if(config != null)
				{
					IAP.init(config.StoreKey);				
				}
				
				didInitConfig = true;
			}
		  // Runs on every call, including the base class's retries, and passes packageIds for both
		  // id arguments.
		  IAP.requestProductData(packageIds, packageIds, ReceiveIAPProducts);	
		}
		
		public override void Purchase(PurchaseAttempt attempt) {
			RecentAttempts.Enqueue(attempt);
			
			// Consumable and non-consumable packages use different purchase calls, but both
			// complete or fail the attempt the same way.
			if(attempt.Package.Consumable)
			{
				IAP.purchaseConsumableProduct(attempt.Package.Id, delegate(bool success, string id, string error) 
				{
					if(success)
					{
						attempt.TriggerComplete();
					}
					else
					{
						attempt.TriggerError(error);
					}
				});	
			}
			else
			{
				IAP.purchaseNonconsumableProduct(attempt.Package.Id, delegate(bool success, string id, string error) 
				{
					if(success)
					{
						attempt.TriggerComplete();
					}
					else
					{
						attempt.TriggerError(error);
					}
				});		
			}   
		}
		
		private void ConsumeLeftoverItems()
		{
			foreach(GooglePurchase purchase in IAP.androidPurchasedItems)
			{
				PurchasePackage package = Packages.FirstOrDefault(p => p.Id == purchase.productId);
				if(package == null)
					continue;

				// Owned items whose ids match a known package are granted through new attempts
				// tagged "LeftOver". Unmatched ids are skipped.
				var attempt = new PurchaseAttempt {
					Package = package,
					Source = "LeftOver"
				};
				attempt.TriggerComplete();			
			}
		}
		
		private void GoogleIABManager_purchaseCompleteAwaitingVerificationEvent(string data, string signature)
		{
			if(RecentAttempts != null && RecentAttempts.Count > 0)
			{
				UnityRunner.Instance.StartCoroutine(VerifyAndroidPurchase(data, signature, RecentAttempts.Dequeue()));	
			}		
		}
		
		private IEnumerator VerifyAndroidPurchase(string data, string signature, PurchaseAttempt attempt)
		{
			WWWForm formData = new WWWForm();
			formData.AddField("data", data);
			formData.AddField("signature", signature);
			formData.AddField("product", attempt.Package.Id);
			formData.AddField("app", PlatformConstants.APP_PREFIX);
			WWW verificationEndpoint = new WWW("http://receipts.example/androidReceiptValidator.php", formData);
			yield return verificationEndpoint;
			
			PurchasePackage package = attempt.Package;
			// A transport error is recorded as Unknown. Otherwise the response body must equal the
			// package id exactly: for example, "gems_100\n" against "gems_100" is recorded as
			// Fake.
			if(!string.IsNullOrEmpty(verificationEndpoint.error))
			{
				StatsManager.Instance.TrackPurchaseVerification(package.Id, package.Quantity, package.Price, PurchaseVerificationResult.Unknown, attempt.Source);
			}
			else if(verificationEndpoint.text != package.Id)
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
