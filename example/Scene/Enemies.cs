// The host's scene: enemy prefabs ("Enemies/<kind>"), the powerups' "PowerupEffects/<type>", the powerup bar,
// the continue overlay's panels, the detonator button, and the powerup shop (upgrades, detonator packs).
using System;
using System.Linq;
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		partial void BuildEnemies()
		{
			var game = Get<GameManager>();
			var ui = Find("MainMenu").transform.parent;

			Resource("Enemies/Wanderer", EnemyPrefab<Enemy>("Wanderer", 2f, false));
			Resource("Enemies/Seeker", EnemyPrefab<Enemy>("Seeker", 1.75f, true));
			Resource("Enemies/CoinThief", EnemyPrefab<CoinThief>("CoinThief", 1.5f, false));
			Resource("Enemies/FlyingEnemy", EnemyPrefab<FlyingEnemy>("FlyingEnemy", 1f, false));

			// The effect a powered-up player carries (the powerup prefabs are the Level area's)
			var types = Enum.GetValues(typeof(Powerup.ePowerupType)).Cast<Powerup.ePowerupType>().Where(t => t != Powerup.ePowerupType.None).ToArray();
			foreach (var type in types)
				Add<ParticleSystem>(Resource("PowerupEffects/" + type, Prefab(type + "Effect")));

			// The bar of the running powerup
			var bar = Add<PowerUpRunningOut>(Obj("PowerupBar", Find("InGamePassive").transform));
			bar.enabled = false;
			var icon = Sprite("PowerupIcon", bar.transform, "Powerup_None");
			var sections = Obj("Sections", bar.transform);
			icon.gameObject.SetActive(false);
			sections.SetActive(false);
			Set(bar, "_icon", icon);
			Set(bar, "_bar", sections);
			Set(bar, "_sections", Enumerable.Range(0, 10).Select(i => Sprite("Section" + i, sections.transform, "PowerupBar")).ToArray());
			Set(game, "powerupRunningOut", bar);

			BuildContinueOverlay(ui);
			Button("DetonatorButton", Find("InGame").transform, () => GameManager.Instance.ApplyDetonator());

			// The powerup shop: an upgrade widget per powerup and the detonator pack, opened from the main and pause menus
			var shop = Popup("PowerupUpgrade", ui);
			var upgrade = Add<PowerupUpgrade>(shop.gameObject);
			var display = shop.transform.GetChild(0);
			Button("CloseUpgradesButton", display, () => upgrade.Hide());
			foreach (var menu in new[] { "MainMenu", "PauseDisplay" })
				Button("UpgradesButton", Find(menu).transform, () => upgrade.Show());
			var effect = Add<PowerupUpgradePurchasedEffect>(Obj("UpgradeEffect", display));
			var effectSprite = Sprite("UpgradeEffectSprite", effect.transform, "Powerup_None");
			effectSprite.gameObject.SetActive(false);
			Set(effect, "_sprite", effectSprite);
			foreach (var type in types.Where(t => Powerup.GetPowerupLevel(t) >= 0))
			{
				var widget = Add<PowerupUpgradeWidget>(Obj(type + "Upgrade", display));
				Set(widget, "_powerupType", type);
				Set(widget, "_price", Text(type + "UpgradePrice", widget.transform));
				var button = Button("Upgrade" + type + "Button", widget.transform, () => widget.UpgradePressed());
				Add<tk2dSprite>(button.gameObject);
				Set(widget, "_upgradeButton", button);
				Set(widget, "_levels", Enumerable.Range(0, 5).Select(i => Sprite(type + "Level" + i, widget.transform, "UpgradeLevel")).ToArray());
				Set(widget, "_purchaseEffect", effect);
			}
			var menuManager = Get<MenuManager>();
			var pack = Button("BuyDetonatorsButton", display, () => MenuManager.Instance.BuyDetonators());
			Text("DetonatorPackText", pack.transform, string.Format("{0} detonators: {1}",
				FindField(typeof(MenuManager), "numberOfDetonatorsToBuy").GetValue(menuManager),
				FindField(typeof(MenuManager), "detonatorPowerupCost").GetValue(menuManager)));
		}

		// An enemy prefab: Enemy (or a kind of it) with its Collider on the root, the sprite a child.
		GameObject EnemyPrefab<T>(string kind, float speed, bool seeker) where T : Enemy
		{
			var root = Prefab(kind);
			var enemy = Add<T>(root);
			Set(enemy, "movementSpeed", speed);
			Set(enemy, "seeker", seeker);
			Set(enemy, "sprite", Sprite("Sprite", root.transform, kind).transform);
			return root;
		}

		// The continue offer's panels (the overlay itself, its countdown and costs are in Menus.cs): pay coins or watch an ad.
		void BuildContinueOverlay(Transform ui)
		{
			// On the UI root: the overlay slides its panels out when disabled only while it is active.
			// The panels wait off screen; the overlay slides them in.
			var overlay = Get<ContinueOverlay>();
			overlay.transform.SetParent(ui, false);
			overlay.ContinuePanel = Obj("ContinuePanel", overlay.transform);
			overlay.BannerText = Text("BannerText", overlay.ContinuePanel.transform, "Continue?");
			overlay.CountDownDisplay.transform.SetParent(overlay.ContinuePanel.transform, false);
			overlay.CoinPanel = Obj("CoinPanel", overlay.transform);
			var pay = Button("PayCoinsButton", overlay.CoinPanel.transform, () => overlay.PayCoins());
			overlay.ButtonText = Text("ButtonText", pay.transform);
			overlay.AdvertPanel = Obj("AdvertPanel", overlay.transform);
			var advert = Button("WatchAdButton", overlay.AdvertPanel.transform, () => overlay.ShowAdvert());
			overlay.ContinueCollider = pay.GetComponent<Collider>();
			overlay.AdCollider = advert.GetComponent<Collider>();
			foreach (var panel in new[] { overlay.ContinuePanel, overlay.CoinPanel, overlay.AdvertPanel })
				panel.transform.localPosition = new Vector3(40f, 0f, 0f);
			foreach (var button in new[] { pay, advert })
			{
				button.GetComponent<Collider>().enabled = false;
				button.enabled = false;
				Add<ColliderButton>(button.gameObject);
			}
		}
	}

	// Host side of a tk2d button whose collider the game switches (tk2d taps hit colliders): it takes taps only while that is on.
	public class ColliderButton : MonoBehaviour
	{
		void LateUpdate()
		{
			GetComponent<tk2dUIItem>().enabled = GetComponent<Collider>().enabled;
		}
	}
}
