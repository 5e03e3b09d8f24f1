// The host's scene: the shop popup (coin pack, Boom Bank, double coins, offerwall, restore, prices), the price of the
// death overlay's double coins, the share button of the level-complete screen, and what the stand-ins show.
using System;
using System.Globalization;
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		partial void BuildShop()
		{
			// Host settings: SHORTFUSED_ADS=off (no video, no offerwall), SHORTFUSED_AD_LENGTH=seconds an ad lasts.
			if (string.Equals(Environment.GetEnvironmentVariable("SHORTFUSED_ADS"), "off", StringComparison.OrdinalIgnoreCase))
				IronSource.VideoAvailable = IronSource.OfferwallAvailable = false;
			var length = Environment.GetEnvironmentVariable("SHORTFUSED_AD_LENGTH");
			if (!string.IsNullOrEmpty(length))
				IronSource.AdLength = float.Parse(length, CultureInfo.InvariantCulture);

			var menu = Get<MenuManager>();
			var ui = Find("MainMenu").transform.parent;
			var shop = Field<PopUpPanel>(menu, "PurchasablesPopup");
			var display = Field<GameObject>(shop, "DisplayPanel").transform;
			Button("ShopButton", Find("MenuGeneric").transform, () => shop.OpenPanelPressed());
			Button("CloseShopButton", display, () => shop.ClosePanelPressed());

			var coins = Button("BuyCoinsButton", display, () => MenuManager.Instance.PurchaseCoins());
			Text("BuyCoinsLabel", coins.transform, "2000 COINS");
			Price(coins.transform, IAPManager.k_purchaseCoins);

			// The Boom Bank: the piggy bank's coins for a price; the bomb bursts as it pays out.
			var boom = Button("BoomBankButton", display, () => MenuManager.Instance.PurchaseBoomBank());
			Live(Text("BoomBankCoins", boom.transform), () => "BOOM BANK " + UserDetails.playerdetails.PiggyBankCoins + " COINS");
			Price(boom.transform, IAPManager.k_boomBank);
			Set(menu, "BombObject", Sprite("BoomBankBomb", boom.transform, "BoomBank").gameObject);
			Set(menu, "ExplosionParticle", Add<ParticleSystem>(Prefab("BoomBankExplosion")));
			Set(menu, "CoinParticle", Add<ParticleSystem>(Prefab("BoomBankCoins")));
			Set(menu, "CoinParticle2", Add<ParticleSystem>(Prefab("BoomBankCoins2")));
			Set(menu, "coinParticleAttractor", Attractor("BoomBankAttractor", display));
			Set(menu, "coinParticleAttractor2", Attractor("BoomBankAttractor2", display));
			Button("RestorePurchasesButton", display, () => MenuManager.Instance.RestorePurchasesPressed());

			// CoinBoost: double coins forever, or the offerwall's coins.
			var boost = Add<CoinBoost>(Obj("CoinBoost", display));
			var t = boost.transform;
			boost.IAPButton = Button("ShopDoubleCoinsButton", t, boost.IAPPressed).gameObject;
			boost.IAPText = Text("ShopDoubleCoinsLabel", t, "DOUBLE COINS FOREVER").gameObject;
			Price(boost.IAPButton.transform, IAPManager.k_doubleCoins);
			boost.IAPPurchased = Text("DoubleCoinsOwned", t, "DOUBLE COINS OWNED").gameObject;
			boost.IAPPurchased.SetActive(false);
			var offerwall = Button("OfferwallButton", t, boost.ShowAdvert);
			boost.AdsButton = Add<tk2dSprite>(offerwall.gameObject);
			boost.AdsText = Text("OfferwallText", offerwall.transform, "FREE COINS");
			boost.audiosrc = Add<AudioSource>(Obj("OfferwallAudio", t));
			boost.audiosrc2 = Add<AudioSource>(Obj("DoubleCoinsAudio", t));
			Set(boost, "CoinParticle", Add<ParticleSystem>(Prefab("OfferwallCoins")));
			Set(boost, "CoinParticle2", Add<ParticleSystem>(Prefab("OfferwallCoins2")));
			Set(boost, "coinParticleAttractor", Attractor("OfferwallAttractor", t));
			Set(boost, "coinParticleAttractor2", Attractor("OfferwallAttractor2", t));

			// The death overlay's double-coins price, the level-complete screen's share button.
			var overlay = Get<DeathOverlay>();
			if (overlay != null && overlay.IAPButton != null)
				Price(overlay.IAPButton.transform, IAPManager.k_doubleCoins);
			var levelComplete = Get<LevelComplete>();
			if (levelComplete != null)
				Button("ShareButton", levelComplete.transform, () => MenuManager.Instance.SocialSharePressed());

			// What the stand-ins would draw over the game: the cross promotion, an ad playing. CrossPromoListener hides the
			// promotion off the main menu, so it sits where it runs on every screen.
			Find("CrossPromo").transform.SetParent(ui, false);
			Live(Text("CrossPromo", ui), () => SOLVEDEX.CPConfig.Instance.IsShowing ? "More games from us!" : "");
			Live(Text("Advert", ui), () => AdsHelper.IsAdShown ? "(an ad is playing)" : "");
		}

		// A product's price (InAppPurchasePriceDisplay fills it in once billing connects).
		void Price(Transform parent, string product)
		{
			var price = Add<InAppPurchasePriceDisplay>(Obj(product + "Price", parent));
			price.displayText = Add<tk2dTextMesh>(price.gameObject);
			price.Product = product;
		}

		static void Live(tk2dTextMesh mesh, Func<string> text)
		{
			mesh.gameObject.AddComponent<LiveText>().text = text;
		}
	}

	// Host side: a text that shows a state of the game or a stand-in, each frame (empty: nothing shown).
	public class LiveText : MonoBehaviour
	{
		public Func<string> text;

		void LateUpdate()
		{
			GetComponent<tk2dTextMesh>().text = text != null ? text() : "";
		}
	}
}
