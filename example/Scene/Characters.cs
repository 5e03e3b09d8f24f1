// The host's scene: the shipped characters on CharacterManager, the character selection screen, the gatcha screen, and the main-menu buttons that open them.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.U2D;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		partial void BuildCharacters()
		{
			Set(Get<CharacterManager>(), "characters", ShippedCharacters());
			BuildCharacterSelection(Find("CharacterSelection").transform);
			BuildGatcha(Find("GatchaScreen").transform);
			Text("NewCharacterText", Find("SelectionIndicator").transform, "NEW CHARACTER!");
		}

		// Data/Characters.json, each with a blank atlas holding every frame that Data/AtlasAnimations.json names.
		static CharacterManager.Character[] ShippedCharacters()
		{
			string data = Path.Combine(AppContext.BaseDirectory, "Data");
			var frames = JObject.Parse(File.ReadAllText(Path.Combine(data, AtlasAnimation.DataFile)))["Animations"]
				.SelectMany(a => a["Frames"]).Select(f => (string)f).Distinct().ToList();
			var characters = JsonConvert.DeserializeObject<CharacterManager.Character[]>(File.ReadAllText(Path.Combine(data, "Characters.json")));
			foreach (var c in characters)
				c.Atlas = new SpriteAtlas(c.CharacterID, frames);
			return characters;
		}

		// CharacterSelectionUI scrolls its object (the screen sits at the scene root, out of the scaled UI): one character
		// every 4 units, a 400-pixel swipe moves one along.
		void BuildCharacterSelection(Transform screen)
		{
			screen.SetParent(null, false);
			var ui = Add<CharacterSelectionUI>(Obj("CharacterScroller", screen));
			Set(ui, "spacing", 4f);
			Set(ui, "scrollHeightPercent", 0.5f);
			Set(ui, "scrollSpeed", 1f);
			Set(ui, "scrollFriction", 0.9f);
			Set(ui, "uiCamera", Find("UICamera").GetComponent<tk2dCamera>());
			Set(ui, "audioScrollSource", Add<AudioSource>(ui.gameObject));
			Set(ui, "nameText", Text("CharacterName", screen));
			var bonus = Text("CharacterBonus", screen);
			Add<ColourCycle>(bonus.gameObject);
			Set(ui, "bonusText", bonus);

			var buy = Button("CharacterBuyButton", screen, () => ui.BuyButton());
			Set(ui, "buyButton", buy.gameObject);
			Set(ui, "buyColourCycle", Add<ColourCycle>(buy.gameObject));
			Set(ui, "priceText", Text("CharacterPrice", buy.transform));
			Set(ui, "unlockText", Text("CharacterUnlock", buy.transform));
			Set(ui, "coinIcon", Text("CoinIcon", buy.transform, "coins").gameObject);
			Set(ui, "starIcon", Text("StarIcon", buy.transform, "stars").gameObject);
			Set(ui, "playButton", Button("CharacterPlayButton", screen, () => ui.PlayButton()).gameObject);
			Set(ui, "disabledButton", Sprite("ComingSoonButton", screen, "Button_Disabled").gameObject);
			Button("CharacterBackButton", screen, () => ui.BackButton());
			Button("CharacterHomeButton", screen, () => ui.ReturnHome());
			Set(ui, "unlockParticles", Add<ParticleSystem>(Prefab("UnlockParticles")));

			var prefab = Prefab("CharacterPrefab");
			var character = Add<CharacterSelectionCharacter>(prefab);
			var sprite = AtlasSprite("Sprite", prefab.transform);
			Set(character, "_animator", sprite);
			Set(character, "_renderer", sprite.GetComponent<SpriteRenderer>());
			Set(ui, "characterPrefab", character);
		}

		// The gatcha screen: GatchaHelper's prizes, the roll (free every 12 h, else 300 coins), the result, back.
		void BuildGatcha(Transform screen)
		{
			var helper = Add<GatchaHelper>(screen.gameObject);
			Set(helper, "prizes", new[]
			{
				Prize(GatchaHelper.ePrizeType.Character, 500, 1f),
				Prize(GatchaHelper.ePrizeType.Coin, 100, 4f),
				Prize(GatchaHelper.ePrizeType.Coin, 250, 2f),
				Prize(GatchaHelper.ePrizeType.Detonator, 2, 3f),
			});
			var gatcha = Add<GatchaScreen>(screen.gameObject);
			Set(gatcha, "helper", helper);
			Set(gatcha, "cost", 300);
			Text("GatchaTitle", screen, "PRIZE MACHINE: a free roll every 12 hours, else 300 coins");
			Set(gatcha, "resultText", Text("GatchaResult", screen));
			GatchaButton(Button("RollButton", screen, () => gatcha.Roll()));
			Button("GatchaBackButton", screen, () => MenuManager.Instance.BackButtonFromGatcha());
			GatchaButton(Button("GatchaButton", Find("MainMenu").transform, () => MenuManager.Instance.OpenGatcha()));
		}

		// GatchaButton flashes while a roll is free or affordable, else shows the time to the next free roll.
		void GatchaButton(tk2dUIItem button)
		{
			Add<tk2dSpriteAnimator>(button.gameObject);
			Set(Add<GatchaButton>(button.gameObject), "_timer", Text(button.name + "Timer", button.transform));
		}

		static GatchaHelper.Prize Prize(GatchaHelper.ePrizeType type, int amount, float weight)
		{
			return new GatchaHelper.Prize { type = type, amount = amount, weight = weight };
		}
	}
}
