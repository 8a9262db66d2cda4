// Tests of the in-app purchases and store items: IAPManager on the billing stand-in, and
// the weapons' ownership, price and level values as ItemManager loads and saves them.
using UnityEngine;
using Xunit;

public class PurchaseTests
{
	// The store scene with the purchase manager; a few frames let billing start and the inventory answer.
	static IAPManager Store ()
	{
		Host.Scene("Store", () => new GameObject("IAPManager").AddComponent<IAPManager>());
		Host.Load("Store");
		Host.Run(0.1f);
		// The manager is found again by the name given at 12, so renaming that object breaks the
		// lookup.
		return GameObject.Find("IAPManager").GetComponent<IAPManager>();
	}

	static IAPManager.purchaseResult? Buy (IAPManager iap, string id)
	{
		// The result stays null unless the callback fires within the 0.1 seconds run below, so a
		// null return means no answer at all, which is not the same as FAILED.
		IAPManager.purchaseResult? result = null;
		iap.PurchaseProduct(id, r => result = r);
		Host.Run(0.1f);
		return result;
	}

	[Fact]
	public void APaidProductIsConsumedAndReportedBought ()
	{
		TestKit.Fresh();
		IAPManager iap = Store();
		// The purchases use the mixed-case "ProductID07", so the test expects the manager to match
		// that form to the lower-case id.
		Assert.Equal("ntpproductid07", iap.PRODUCTID_07);
		Assert.Equal("$7.99", iap.GetPrice(iap.PRODUCTID_07));
		GoogleIAB.AllowPurchases(true);
		Assert.Equal(IAPManager.purchaseResult.SUCCESS, Buy(iap, "ProductID07"));
		// An empty purchase list after SUCCESS shows the bought product was consumed rather than
		// kept as owned.
		Assert.Empty(GoogleIAB.purchases);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnUnpaidPurchaseFailsAndAnUnknownProductIsNotBought ()
	{
		TestKit.Fresh();
		IAPManager iap = Store();
		Assert.Equal("$0.99", iap.GetPrice(iap.PRODUCTID_00));
		// Before purchases are allowed, the purchase answers FAILED rather than staying
		// unanswered.
		Assert.Equal(IAPManager.purchaseResult.FAILED, Buy(iap, "ProductID00"));
		GoogleIAB.AllowPurchases(true);
		// An id outside the inventory reports "UNAVAILABLE", and its purchase never calls back.
		Assert.Equal("UNAVAILABLE", iap.GetPrice("ntpproductid10"));
		Assert.Null(Buy(iap, "ProductID10"));
		Assert.Empty(GoogleIAB.purchases);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WithoutBillingThePriceIsAnErrorAndNothingIsBought ()
	{
		TestKit.Fresh();
		// Both settings are made before Store() so the manager sees them when it starts.
		GoogleIAB.billingSupported = false;
		GoogleIAB.AllowPurchases(true);
		IAPManager iap = Store();
		Assert.Equal("ERROR", iap.GetPrice(iap.PRODUCTID_00));
		Assert.Null(Buy(iap, "ProductID00"));
		Assert.Empty(GoogleIAB.purchases);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AWeaponCostsLevelOneUntilOwnedThenTheNextLevelAndNothingAtTheTop ()
	{
		TestKit.Fresh();
		WeaponItem hammer = ItemManager.Instance.GetWeaponByName("Thor's Hammer");
		WeaponItem rifle = ItemManager.Instance.GetWeaponByName("Blue Laser Rifle");
		Assert.False(hammer.isOwned);
		// The hammer is unowned, so its price is level one's: 1000.
		Assert.Equal(1000, hammer.price);
		Assert.Equal(40f, hammer.damage);
		Assert.True(rifle.isOwned);
		Assert.Equal(250, rifle.price);

		// The "ThorHammer" key holds the stored level, and TestKit.Restart makes ItemManager read
		// it again.
		PlayerPrefs.SetInt("ThorHammer", 3);
		PlayerPrefs.Save();
		TestKit.Restart();
		hammer = ItemManager.Instance.GetWeaponByName("Thor's Hammer");
		Assert.True(hammer.isOwned);
		// At level 3 the price is the next level's (750), and the stats are those of level 3.
		Assert.Equal(750, hammer.price);
		Assert.Equal(new[] { 50f, 15f, 20f, 84f }, new[] { hammer.damage, hammer.range, hammer.fireRate, hammer.accuracy });

		ItemManager.Instance.SaveItemLevel(hammer, 15);
		// Level 15 leaves no next level, so the price drops to 0.
		Assert.Equal(0, hammer.price);
		Assert.Equal(110f, hammer.damage);
	}
}
