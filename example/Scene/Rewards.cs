// The host's scene: daily reward bomb and screen, calendar reward popup, achievement pop-up in play and on the
// level-complete screen (DeathOverlay), the shop's daily-rewards button; the NTP replacement NTPChecker asks.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;
using Servers;
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		// The calendar's seven days: what each gives (day 7's character is the calendar's pick, else its coins).
		static readonly (CalendarRewardDay.eReward reward, int amount)[] CalendarDays =
		{
			(CalendarRewardDay.eReward.Coin, 50),
			(CalendarRewardDay.eReward.Coin, 100),
			(CalendarRewardDay.eReward.Detonator, 2),
			(CalendarRewardDay.eReward.Coin, 150),
			(CalendarRewardDay.eReward.Gatcha, 1),
			(CalendarRewardDay.eReward.Coin, 250),
			(CalendarRewardDay.eReward.Character, 500),
		};

		partial void BuildRewards()
		{
			// A new run of the app: no notifications of an earlier run's scene are kept by the stand-in
			// (UserDetails cancels and schedules them again at load).
			UM_NotificationController.Reset();
			TimeServer.PointGameAtIt(Application.persistentDataPath);
			Add<NtpAnswerWait>(Get<NTPChecker>().gameObject);

			var menu = Get<MenuManager>();
			BuildDailyRewardButton(Field<GameObject>(menu, "MainMenu").transform);
			BuildDailyReward(menu);
			BuildCalendarReward(menu);
			BuildAchievementPopUp(menu);
			BuildDeathOverlay(menu);
		}

		// Main menu: the bomb that burns down over 4 h; CLAIM! opens the daily reward screen.
		void BuildDailyRewardButton(Transform main)
		{
			var item = Button("DailyRewardButton", main, null);
			var button = Add<DailyRewardButton>(item.gameObject);
			item.OnClick += button.OnButtonPress;

			var bomb = Obj("BombIcon", item.transform);
			Add<tk2dSprite>(bomb).SetSprite("DailyReward");
			button.BombIcon = Add<tk2dSpriteAnimator>(bomb);
			button.Fuse = new MeshRenderer[5];
			button.Flame = new MeshRenderer[5];
			for (int i = 0; i < 5; i++)
			{
				button.Fuse[i] = Add<MeshRenderer>(Obj("Fuse" + i, bomb.transform));
				button.Flame[i] = Add<MeshRenderer>(Obj("Flame" + i, bomb.transform));
			}
			button.TimerText = Text("DailyRewardTimer", item.transform);
		}

		// The daily reward screen (MenuManager.Dailyreward): tap the bomb to claim, then the hide button.
		void BuildDailyReward(MenuManager menu)
		{
			var reward = Get<DailyReward>();
			if (reward == null)
			{
				reward = Add<DailyReward>(Obj("DailyReward", Field<GameObject>(menu, "MainMenu").transform));
				Set(menu, "Dailyreward", reward);
			}
			var t = reward.transform;
			reward.gameObject.SetActive(false);

			Set(reward, "ExplosionParticle", ParticlePrefab("DailyRewardExplosion"));
			Set(reward, "CoinParticle", ParticlePrefab("DailyRewardCoins"));
			Set(reward, "CoinParticle2", ParticlePrefab("DailyRewardCoins2"));
			var bomb = Obj("DailyRewardBomb", t);
			Sprite("BombSprite", bomb.transform, "DailyReward");
			Button("ClaimDailyRewardButton", bomb.transform, reward.ClaimReward);
			Set(reward, "BombObject", bomb);
			Set(reward, "RewardText", Text("DailyRewardText", t));
			Set(reward, "audiosource", Add<AudioSource>(Obj("CoinAudio", t)));
			Set(reward, "SecondaryAudioSource", Add<AudioSource>(Obj("ExplosionAudio", t)));
			Set(reward, "PlayButton", Button("HideDailyRewardButton", t, () => MenuManager.Instance.HideDailyReward()).gameObject);

			var counter = Obj("DailyRewardCoinCounter", t);
			var pulse = Add<ScorePulse>(counter);
			pulse.ScoreToScale = counter.transform;
			Set(reward, "ScorePulse", Add<BonusScorePulse>(counter));
			Set(reward, "coinParticleAttractor", Attractor("CoinAttractor", t));
			Set(reward, "coinParticleAttractor2", Attractor("CoinAttractor2", t));
		}

		// The calendar popup: DailyRewardsPopupPanel shows its display, which holds CalendarReward (so its OnEnable
		// refreshes the days each time it opens), seven days, the prize shown on a claim, the claim and close buttons.
		void BuildCalendarReward(MenuManager menu)
		{
			var ui = Field<GameObject>(menu, "MainMenu").transform.parent;
			var popup = Add<DailyRewardsPopupPanel>(Obj("DailyRewardsPopup", ui));
			var display = Obj("DailyRewardsPopupDisplay", popup.transform);
			Set(popup, "DisplayPanel", display);
			var shop = Field<PopUpPanel>(menu, "PurchasablesPopup");
			Set(popup, "_shopPopup", shop);

			var calendar = Get<CalendarReward>();
			if (calendar == null)
			{
				calendar = Add<CalendarReward>(Obj("CalendarReward", display.transform));
				Set(menu, "calendarReward", calendar);
			}
			var t = calendar.transform;
			t.SetParent(display.transform, false);
			Set(calendar, "_rewardsPopup", popup);
			Text("CalendarTitle", t, "DAILY REWARDS");

			var rewards = Obj("CalendarDays", t);
			var days = new CalendarRewardDay[CalendarDays.Length];
			for (int i = 0; i < days.Length; i++)
				days[i] = CalendarDay(i, rewards.transform, calendar);
			Set(calendar, "_rewards", rewards);
			Set(calendar, "_days", days);

			var prizes = Obj("CalendarPrize", t);
			Set(calendar, "_prizes", prizes);
			Set(calendar, "_prizeText", Text("CalendarPrizeText", prizes.transform));
			prizes.SetActive(false);
			Set(calendar, "_timerText", Text("CalendarTimerText", t));

			var claim = Button("ClaimCalendarButton", t, calendar.Claim);
			var cycle = Add<ColourCycle>(claim.gameObject);
			cycle.sprite = Sprite("ClaimCalendarSprite", claim.transform, "ButtonClaim");
			cycle.ColourstoCycle = new[] { new Color(1f, 0.34f, 0.12f), Color.yellow, Color.white };
			Set(calendar, "_claimButton", claim);
			Button("CloseCalendarButton", t, calendar.Hide);

			// The shop's daily-rewards button: closes the shop, opens the calendar (and the shop again on close).
			if (shop != null)
				Button("DailyRewardsButton", Field<GameObject>(shop, "DisplayPanel").transform, () => MenuManager.Instance.DailyRewardsPressed());
		}

		// One day: a tappable tile (Background, Icon, Value, Tick; day 7 also Name and Coins for SetCharacter).
		CalendarRewardDay CalendarDay(int index, Transform parent, CalendarReward calendar)
		{
			var (reward, amount) = CalendarDays[index];
			var item = Button("Day" + (index + 1), parent, calendar.Claim);
			var day = Add<CalendarRewardDay>(item.gameObject);
			var t = day.transform;
			Set(day, "_button", item);
			Set(day, "_reward", reward);
			Set(day, "_amount", amount);

			var background = Sprite("Background", t, "CalendarDay");
			var cycle = Add<ColourCycle>(background.gameObject);
			cycle.sprite = background;
			cycle.ColourstoCycle = new[] { new Color(1f, 0.34f, 0.12f), Color.yellow };
			cycle.enabled = false;
			Set(day, "_background", background);
			Text("Label", t, "DAY " + (index + 1));

			if (reward == CalendarRewardDay.eReward.Character)
			{
				var icon = Obj("Icon", t);
				AtlasSprite("Character", icon.transform);
				Text("Name", t);
				Set(day, "_icon", Sprite("Coins", t, "Coins").gameObject);
				Set(day, "_value", Text("Value", t, amount + " COINS").gameObject);
			}
			else
			{
				string[] names = { "Coins", "Detonator", "Gatcha" };
				string[] units = { " COINS", " DETONATORS", " FREE ROLL" };
				Set(day, "_icon", Sprite(names[(int)reward], t, names[(int)reward]).gameObject);
				Set(day, "_value", Text("Value", t, amount + units[(int)reward]).gameObject);
			}
			var tick = Text("Tick", t, "CLAIMED").gameObject;
			tick.SetActive(false);
			Set(day, "_tick", tick);
			return day;
		}

		// In play (arcade, level 1): the current achievement's progress; claim when reached.
		void BuildAchievementPopUp(MenuManager menu)
		{
			var popUp = Get<AchievementPopUp>();
			if (popUp == null)
			{
				popUp = Add<AchievementPopUp>(Obj("AchievementDisplay", Field<GameObject>(menu, "InGamePassive").transform));
				Set(menu, "AchievementDisplay", popUp);
			}
			Set(Get<GameManager>(), "AchievementPanel", popUp);
			var panel = AchievementPanel("AchievementPanel", popUp.transform, out var text, out var reward, out var reward2);
			popUp.AchievementPanel = panel;
			popUp.AchievementText = text;
			popUp.RewardText = reward;
			popUp.RewardText2 = reward2;
			popUp.ClaimButton = Button("ClaimAchievementButton", panel.transform, popUp.ClaimReward).gameObject;
			popUp.ClaimButton.SetActive(false);
			popUp.audiosrc = Add<AudioSource>(panel);
		}

		// On the level-complete screen (MenuManager enables it there): achievement claim, double coins, earn coins.
		void BuildDeathOverlay(MenuManager menu)
		{
			var overlay = Get<DeathOverlay>();
			if (overlay == null)
			{
				overlay = Add<DeathOverlay>(Obj("DeathOverlay"));
				Set(menu, "InGameDeath", overlay);
			}
			var levelComplete = Get<LevelComplete>();
			if (levelComplete != null)
				overlay.transform.SetParent(levelComplete.transform, false);
			overlay.enabled = false;  // MenuManager enables it for State.LevelComplete
			var t = overlay.transform;

			var panel = AchievementPanel("DeathAchievementPanel", t, out var text, out var reward, out var reward2);
			panel.transform.position = new Vector3(30f, 0f, 0f);
			overlay.AchievementPanel = panel;
			overlay.AchievementText = text;
			overlay.RewardText = reward;
			overlay.RewardText2 = reward2;
			overlay.ClaimButton = Button("ClaimAchievementRewardButton", panel.transform, overlay.ClaimReward).gameObject;
			overlay.ClaimButton.SetActive(false);
			overlay.audiosrc = Add<AudioSource>(panel);

			var iap = Obj("DoubleCoinsPanel", t);
			iap.transform.position = new Vector3(-30f, 0f, 0f);
			overlay.IAPPanel = iap;
			overlay.IAPButton = Button("BuyDoubleCoinsButton", iap.transform, overlay.IAPPressed).gameObject;
			Text("BuyDoubleCoinsLabel", overlay.IAPButton.transform, "DOUBLE COINS FOREVER");
			overlay.IAPText = Text("DoubleCoinsOwnedText", iap.transform, "DOUBLE COINS!");

			var earn = Button("EarnCoinsButton", t, overlay.ShowAdvert);
			earn.transform.position = new Vector3(-30f, 0f, 0f);
			overlay.EarnCoins = earn.gameObject;
			overlay.EarnCoinsText = Text("EarnCoinsText", earn.transform);
		}

		// An achievement panel: the progress text and the coin reward (twice: text and its shadow).
		GameObject AchievementPanel(string name, Transform parent, out tk2dTextMesh text, out tk2dTextMesh reward, out tk2dTextMesh reward2)
		{
			var panel = Obj(name, parent);
			text = Text("AchievementText", panel.transform);
			reward = Text("AchievementReward", panel.transform);
			reward2 = Text("AchievementRewardShadow", panel.transform);
			Sprite("AchievementCoin", panel.transform, "Coins");
			return panel;
		}

		// A reference the scene file holds (set by another area), or null.
		static T Field<T>(object component, string name) where T : class
		{
			var value = FindField(component.GetType(), name).GetValue(component);
			return value is UnityEngine.Object o && o == null ? null : value as T;
		}

		ParticleSystem ParticlePrefab(string name)
		{
			return Add<ParticleSystem>(Prefab(name));
		}

		CoinParticleAttractor Attractor(string name, Transform parent)
		{
			var go = Obj(name, parent);
			var attractor = Add<CoinParticleAttractor>(go);
			go.SetActive(false);
			return attractor;
		}
	}

	// The NTP replacement the host runs for NTPChecker: one per process on 127.0.0.1, a later clock by Offset.
	// Its first state comes from the environment: SHORTFUSED_NTP=off (not started), SHORTFUSED_NTP_OFFSET=1d / 26h / 90m / 3600.
	public static class TimeServer
	{
		static NtpServer server;
		static bool wanted = true;

		public static NtpServer Server
		{
			get
			{
				if (server == null)
				{
					server = new NtpServer();
					var offset = Environment.GetEnvironmentVariable("SHORTFUSED_NTP_OFFSET");
					if (!string.IsNullOrEmpty(offset))
						server.Offset = ParseOffset(offset);
					wanted = !string.Equals(Environment.GetEnvironmentVariable("SHORTFUSED_NTP"), "off", StringComparison.OrdinalIgnoreCase);
					if (wanted)
						server.Start();
				}
				return server;
			}
		}

		// Later (or earlier) than this machine's clock.
		public static TimeSpan Offset
		{
			get { return Server.Offset; }
			set { Server.Offset = value; }
		}

		public static bool Running
		{
			get { return Server.Running; }
		}

		public static void Start()
		{
			wanted = true;
			Server.Start();
		}

		public static void Stop()
		{
			wanted = false;
			Server.Stop();
		}

		// Writes the NTPServer setting (servers.json in the data folder) with the replacement's loopback address.
		// While stopped it still points there: nothing answers, as with the server unreachable.
		public static void PointGameAtIt(string dataDir)
		{
			var s = Server;
			if (s.Port == 0)
			{
				s.Start();  // takes a port
				if (!wanted)
					s.Stop();
			}
			var path = Path.Combine(dataDir, NTPChecker.SettingsFile);
			ServerSettings.Write(path, NTPChecker.ServerSettingKey, s.Address);
		}

		// "ntp" commands: ntp | ntp start | ntp stop | ntp offset 1d (also 26h, 90m, -1d, seconds).
		public static string Command(string argument)
		{
			var parts = (argument ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length > 0)
			{
				switch (parts[0].ToLowerInvariant())
				{
					case "start":
						Start();
						break;
					case "stop":
						Stop();
						break;
					case "offset":
						try { Offset = parts.Length > 1 ? ParseOffset(parts[1]) : TimeSpan.Zero; }
						catch (FormatException) { goto default; }
						break;
					default:
						return "usage: ntp [start | stop | offset SPAN]\n";
				}
			}
			return "ntp: " + (Running ? "answering on " + Server.Address : "stopped") + ", clock " + (DateTime.UtcNow + Offset).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " UTC (offset " + Offset + ")\n";
		}

		public static TimeSpan ParseOffset(string text)
		{
			text = text.Trim();
			char unit = char.ToLowerInvariant(text[text.Length - 1]);
			double scale = unit == 'd' ? 86400 : unit == 'h' ? 3600 : unit == 'm' ? 60 : unit == 's' ? 1 : 0;
			var number = scale == 0 ? text : text.Substring(0, text.Length - 1);
			return TimeSpan.FromSeconds(double.Parse(number, CultureInfo.InvariantCulture) * (scale == 0 ? 1 : scale));
		}
	}

	// For `show`: the local notifications the game scheduled and did not cancel (UM_NotificationController stand-in).
	public static class RewardNotifications
	{
		public static string Pending()
		{
			var text = new System.Text.StringBuilder();
			foreach (var n in UM_NotificationController.Instance.Pending)
			{
				var due = n.DueUtc - DateTime.UtcNow;
				if (due < TimeSpan.Zero)
					due = TimeSpan.Zero;
				text.AppendLine(string.Format(CultureInfo.InvariantCulture, "notification in {0:00}:{1:00}:{2:00}: {3}: {4}",
					(int)due.TotalHours, due.Minutes, due.Seconds, n.Title, n.Message));
			}
			return text.ToString();
		}
	}

	// The host's frames run faster than a device's: a frame with an NTP query out waits (a little, real time) for the
	// answer, as a device's frames would have passed meanwhile, so NTPChecker.Update delivers it on the next frame.
	public class NtpAnswerWait : MonoBehaviour
	{
		const int MaxWaitMs = 4000;

		void LateUpdate()
		{
			var ntp = GetComponent<NTPChecker>();
			if (ntp == null)
				return;
			var waited = System.Diagnostics.Stopwatch.StartNew();
			while (ntp.IsRequesting && waited.ElapsedMilliseconds < MaxWaitMs)
				System.Threading.Thread.Sleep(1);
		}
	}
}
