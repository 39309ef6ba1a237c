/*
 * Matches store purchase callbacks to open purchase attempts and completes or fails them. A
 * success receipt closes the first open attempt with the same SKU. A receipt with no open attempt
 * is handled as an unknown purchase. Failures carry no SKU, so they close the oldest open attempt.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Payments {
	public class AmazonPaymentPlatform : PaymentPlatform {
		public AmazonPaymentPlatform(PurchasePackage[] packages)
		{
			Packages = packages;
			OpenAttempts = new List<PurchaseAttempt>();
			// Initialization counts as done as soon as the package list is supplied.
			DidInit = true;
		}
		
		private List<PurchaseAttempt> OpenAttempts {get;set;}
		
		private PurchasePackage[] Packages { get; set; }
		
		public override void InitPackages(string[] packageIds)
		{
		}
		
		public override void Purchase(PurchaseAttempt attempt)
		{
		}
		
		private void Amazon_purchaseSuccessfulEvent(AmazonReceipt receipt)
		{
			PurchaseAttempt attempt = OpenAttempts.FirstOrDefault(a => a.Package.Id == receipt.sku);
			if(attempt == null) 
			{
				HandleUnknownAmazonPurchase(receipt);
				return;
			}
			
			// Removed before completing, so a later receipt for the same SKU cannot complete this
			// attempt a second time.
			OpenAttempts.Remove(attempt);

			attempt.TriggerComplete();
			UnityRunner.Instance.StartCoroutine(VerifyAmazonPurchase(receipt, attempt)); 
		}	
		
		private void HandleUnknownAmazonPurchase(AmazonReceipt receipt)
		{
			PurchasePackage pkg = Packages.FirstOrDefault(p => p.Id == receipt.sku);
			if(pkg != null)
			{
				// A receipt for a known package without an open attempt is still granted, through
				// a new attempt tagged "Unknown". Unknown SKUs are only logged.
				PurchaseAttempt fakeAttempt = new PurchaseAttempt()
				{
					Package = pkg,
					Source = "Unknown"
				};
				fakeAttempt.TriggerComplete();			
			}
			else
			{
				StatsManager.Instance.LogEvent("UnknownAmazonPurchase",  new Dictionary<string, object>
				{
					{"sku", receipt.sku}
				});
			}
		}
		
		private void Amazon_purchaseFailedEvent(string reason)
		{
			if(OpenAttempts.Count == 0)
			{
				return;
			}
			
			// The failure gives only a reason, so the oldest open attempt is taken as the one that
			// failed.
			PurchaseAttempt attempt = OpenAttempts[0];
			OpenAttempts.RemoveAt(0);
			attempt.TriggerError(reason);
		}
		
		private IEnumerator VerifyAmazonPurchase(AmazonReceipt receipt, PurchaseAttempt attempt)
		{
			yield return null;
		}
	}
}
