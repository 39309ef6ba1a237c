// The project's code against the outside services' stand-ins: a purchase through the store ends unpaid.
// (The ad preload walk over the no-fill ad networks is in ManagerTests, through AdManager.)
using Engine;
using UnityEngine;
using Xunit;

public class ServiceTests
{
	[Fact]
	public void PurchaseThroughTheStoreGrantsNoCredits()
	{
		Tests.TestData.StartGame();
		double credits = UserManager.Instance.User.Credits;

		PurchaseAttempt attempt = PlatformConstants.PurchaseManager.Purchase(PlatformConstants.APP_PREFIX + "_snack", "store");
		Host.RunFrames(3);

		Assert.Equal(PurchaseAttempt.PurchaseState.Error, attempt.State);
		Assert.Equal(credits, UserManager.Instance.User.Credits);
	}
}
