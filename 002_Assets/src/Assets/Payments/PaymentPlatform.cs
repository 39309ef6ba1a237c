/*
 * Base class for store integrations. Subclasses load packages and run purchases. The shared
 * product callback either marks the platform initialized or schedules a retry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Payments {
	public abstract class PaymentPlatform
	{
		public abstract void InitPackages(string[] packageIds);
		
		public bool DidInit {get;protected set;}
		
		public virtual void ReceiveIAPProducts(List<IAPProduct> products)
		{
			if (products != null && products.Count > 0)
			{	
				Debug.Log("Successfully received: " + products.Count + " packages from requestProductData.");
				DidInit = true;
			}
			else
			{
				Debug.Log("Received null / empty IAP back from requestProductData; retrying...");
				// Each null or empty result schedules another InitPackages call on the purchase
				// manager one second later. This code sets no limit on retries.
				UnityRunner.Instance.StartCoroutine(RetryInitPackages());
			}
		}
		
		public IEnumerator RetryInitPackages()
		{
			yield return new WaitForSeconds(1.0f);
			PlatformConstants.PurchaseManager.InitPackages();
			yield return null;
		}

		public abstract void Purchase(PurchaseAttempt attempt);
	}
}
