using System;
using System.Collections.Generic;
using System.Linq;
using Fenrivel.Audios;
using Fenrivel.Customization;
using Fenrivel.HUD;
using Fenrivel.HUD.ChoosingLanguage;
using Fenrivel.HUD.Facebook;
using Fenrivel.HUD.GameReview;
using Fenrivel.HUD.MainMenu;
using Fenrivel.HUD.NewMainMenuHUD;
using Fenrivel.HUD.NewMainMenuHUD.ItemShop;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;
using Fenrivel.HUD.RedeemCode;
using Fenrivel.HUD.Setting;
using Fenrivel.HUD.SplashScreen;
using Fenrivel.Scene;
using Fenrivel.Version;
using UnityEngine;

namespace Fenrivel.Host
{
	/// <summary>
	/// The scene table: for each scene of SceneCollection, the root behaviours that the game's code
	/// shows belong to it, with the tags that the code finds them by, the popups its PopupManager
	/// holds, and the wiring that a scene file would hold beyond what SceneBuilder fills itself.
	/// </summary>
	public static class Scenes
	{
		private sealed class Spec
		{
			public Type[] Popups = new Type[0];
			public Root[] Roots;
			public Action<SceneBuilder> Wire;
		}

		private sealed class Root
		{
			public Type Type;
			public string Tag;
			public bool Active = true;
		}

		private static Root R<T>(string tag = null, bool active = true)
		{
			return new Root { Type = typeof(T), Tag = tag, Active = active };
		}

		private static readonly Type[] FacebookPopups = { typeof(FacebookLoginPopup), typeof(FacebookMessagePopup), typeof(FacebookLoginSuccessPopup), typeof(FacebookWarningPopup) };

		private static readonly Dictionary<string, Spec> _table = new Dictionary<string, Spec>
		{
			{ SceneCollection.ChoosingLanguageScene, new Spec { Roots = new[] { R<ChoosingLanguageHUD>() } } },
			{ SceneCollection.SplashScene, new Spec
				{
					Popups = FacebookPopups,
					Roots = new[] { R<SplashScreenHUD>() },
					// The second fade shows once the first one ends.
					Wire = s => s.Find("SplashScreenHUD/m_secondTweenAlpha").SetActive(false),
				}
			},
			{ SceneCollection.TitleScene, new Spec
				{
					Popups = FacebookPopups.Concat(new[] { typeof(SettingMainMenuPopup), typeof(RedeemCodeSubmitPopup), typeof(SummaryLastWeekWinnerHUD), typeof(QuitGameNowPopUp), typeof(NewVersionNoticeHUD), typeof(DailyBonusPopup) }).ToArray(),
					Roots = new[] { R<BundleVersionChecker>("BundleVersionChecker"), R<TitleHUD>(), R<EnterGameButton>(), R<VersionLabel>() },
				}
			},
			{ SceneCollection.NewMainMenuScene, new Spec
				{
					Popups = FacebookPopups.Concat(new[] { typeof(ItemShopPopup), typeof(MessagePopUp), typeof(NotEnoughCoinsPopUp), typeof(GetOutfitPopup), typeof(AnimationPopup), typeof(GameCenterPopUp), typeof(QuitGameNowPopUp), typeof(SettingMainMenuPopup), typeof(RedeemCodeSubmitPopup), typeof(RedeemItemPopUp), typeof(DailyBonusPopup), typeof(TrickGetPopUp), typeof(BikeUpgradePopup), typeof(GetBroosterRewardPopup), typeof(TrickLearnConfirmPopup), typeof(GameReviewPopup) }).ToArray(),
					Roots = new[]
					{
						R<NewMainMenuHUD>(), R<NewMainMenuModelHUD>(), R<LeaderboardTab>(), R<OutfitterHUD>(active: false), R<NewMainMenuBroostAndUpgradeManager>(active: false),
						R<TrickInventoryPanel>(active: false), R<TrickLessonLearnPanel>(active: false), R<NewMainMenuProfile>(active: false),
						R<UIAudioManager>(), R<TrickSlotPanel>(), R<TrickLessonChooserPanel>(active: false),
					},
					Wire = s =>
					{
						// The UI sounds are a root of their own, kept from scene to scene.
						s.Find("UIAudioManager").transform.parent = null;
						// The heart bar lights one sprite a heart.
						SceneBuilder.Set(s.Find("_heartBar").GetComponent<NewMainMenuHeartBar>(), "_countLightList", Enumerable.Range(0, 5).Select(i => s.Child<UISprite>("light" + i, "_heartBar")).ToArray());
						// The objects that each state of the menu shows.
						ShowWith(s, "_showWithOutfitMode", "OutfitterHUD", "_outfitterBackButton");
						ShowWith(s, "_shownWithUpgradeMode", "NewMainMenuBroostAndUpgradeManager", "_upgradeBackButton");
						ShowWith(s, "_showWithProfileMode", "NewMainMenuProfile", "_profileBackButton");
						ShowWith(s, "_showWithTrickInventoryMode", "TrickInventoryPanel", "_trickCustomizeBackButton");
						ShowWith(s, "_showWithTrickLearnMode", "TrickLessonLearnPanel", "_trickCustomizeBackButton");
						ShowWith(s, "_showWithTrickShopMode", "TrickSlotPanel", "_trickCustomizeBackButton");
						ShowWith(s, "_showWithTrickDeckMode", "TrickLessonChooserPanel", "_trickCustomizeBackButton");
						// The this-week tab lies in front of the last-week one.
						s.Find("LeaderboardTab/_thisWeekButtonCallBack").transform.localPosition = new Vector3(0f, 0f, -1f);
						// The coin and diamond counts pop when they change.
						s.Find("_coinBar/_coinLabel").AddComponent<TweenScale>();
						s.Find("_diamondBar/_diamondLabel").AddComponent<TweenScale>();
						// The upgrade popup's skill labels fade.
						s.Find("BikeUpgradePopup/_currentLevelSkillLabel").AddComponent<TweenAlpha>();
						s.Find("BikeUpgradePopup/_nextLevelSkillLabel").AddComponent<TweenAlpha>();
						// A shop row's buy button takes the clicks.
						s.Find("ItemShopPopup/_itemBuyHUDPrefab/_buyButton").AddComponent<ButtonCallBack>();
						s.Find("_itemBuyHUDPrefab/_bonusLabel").transform.parent = s.Find("_itemBuyHUDPrefab/_extraBonusParent").transform;
						// The upgrade and booster panel: its info assets, and the buttons that show them.
						NewMainMenuBroostAndUpgradeManager upgrades = s.Find("NewMainMenuBroostAndUpgradeManager").GetComponent<NewMainMenuBroostAndUpgradeManager>();
						foreach (string[] info in new[] { new[] { "_scoreUpgradeInfo", "Upgrades/ScoreUpgrade" }, new[] { "_trickTimeUpgradeInfo", "Upgrades/TrickTimeUpgrade" }, new[] { "_energyUpgradeInfo", "Upgrades/EnergyUpgrade" },
							new[] { "_broosterDoubleXPInfo", "Boosters/DoubleXP" }, new[] { "_broosterSecondChanceInfo", "Boosters/SecondChance" }, new[] { "_broosterPowerUpTimeInfo", "Boosters/PowerUpTime" }, new[] { "_broosterFastStartInfo", "Boosters/FastStart" } })
						{
							SceneBuilder.Set(upgrades, info[0], Resources.Load(info[1]));
						}
						foreach (string button in new[] { "_upgradeScoreButton", "_upgradePowerUpTimeButton", "_upgradeEnergyButton" })
						{
							s.Add<UpgradeButton>(button);
						}
						foreach (string button in new[] { "_broosterDoubleXPButton", "_broosterSecondChanceButton", "_broosterPowerUpTimeButton", "_broosterFastStartButton", "_rewardBroosterCallback" })
						{
							s.Add<BroosterButton>(button);
						}
						s.Find("_rewardBroosterCallback").AddComponent<UICheckbox>();
						s.Find("_watchAdColonyButtonCallback").AddComponent<UIButton>();
						s.Child<UILabel>("_buttonLabel", "_upgradeAndBroostInfoPanel/_buttonCallBack");
						// The menu's rider and bike carry the look: one customisation that the outfitter and the profile view share.
						CustomizeSerialization look = s.Find("NewMainMenuModelHUD").AddComponent<CustomizeSerialization>();
						look.m_characterCustomization = s.Add<CharacterCustomization>("NewMainMenuModelHUD/m_humanGO");
						look.m_bikeCustomization = s.Add<BikeCustomization>("NewMainMenuModelHUD/m_bikeGO");
						look.m_bikeCustomization.m_bikeFrame = new[] { s.Child<SkinnedMeshRenderer>("_frame", "NewMainMenuModelHUD/m_bikeGO") };
						look.m_bikeCustomization.m_bikeWheels = new[] { s.Child<MeshRenderer>("_wheels", "NewMainMenuModelHUD/m_bikeGO") };
						object outfitterModel = SceneBuilder.Get(s.Find("OutfitterHUD").GetComponent<OutfitterHUD>(), "_outfitterModelHUD");
						Share(outfitterModel, "_customizeSerialization", look);
						Share(outfitterModel, "_characterCustomization", look.m_characterCustomization);
						Share(outfitterModel, "_bikeCustomization", look.m_bikeCustomization);
						Share(s.Find("NewMainMenuProfile").GetComponent<NewMainMenuProfile>(), "m_customizeSerialization", look);
						// The rider or bike is chosen in Start; the shop buttons of the right panel are the menu's.
						s.Find("m_bikeCheckBox").GetComponent<UICheckbox>().startsChecked = false;
						s.Find("m_humanCheckBox").GetComponent<UICheckbox>().startsChecked = false;
						NewMainMenuRightButtonsPanel rightButtons = s.Find("m_rightButtonPanel").GetComponent<NewMainMenuRightButtonsPanel>();
						Share(rightButtons, "_bikeShopButton", s.Find("NewMainMenuHUD/_bikeShopButton").AddComponent<UIImageButton>());
						Share(rightButtons, "_outfitterButton", s.Find("NewMainMenuHUD/_outfitterButton").AddComponent<UIImageButton>());
						// An outfit row: its bike details show in bike mode only, its labels sit on their panels, its bonus text fades from one bonus to the next.
						s.Find("_outfitBuyHUDPrefab/_specialSkillLabel").AddComponent<TweenAlpha>();
						GameObject bikeMode = new GameObject("_bikeMode");
						bikeMode.transform.parent = s.Find("_outfitBuyHUDPrefab").transform;
						Under(s, bikeMode, "_levelNumberLabel", "_energyNumberLabel", "_specialSkillLabel", "_levelSlider", "_upgradeButtonCallback");
						SceneBuilder.Set(s.Find("_outfitBuyHUDPrefab").GetComponent<OutfitBuyHUD>(), "_bikeBuyModeObjects", new[] { bikeMode });
						Under(s, s.Find("_outfitBuyHUDPrefab/_exclusivePanel"), "_exclusiveLabel");
						Under(s, s.Find("_outfitBuyHUDPrefab/_lockInfoPanel"), "_lockInfoLabel");
						// The trick shop: one trick card prefab, the model's trick preview, a row of the inventory, the buttons that send their message.
						TrickCard cardPrefab = s.Find("TrickSlotPanel/_trickCardPrefab").GetComponent<TrickCard>();
						Card(cardPrefab);
						Card(s.Find("TrickGetPopUp/_trickCard").GetComponent<TrickCard>());
						Share(s.Find("TrickLessonLearnPanel").GetComponent<TrickLessonLearnPanel>(), "_trickCardPrefab", cardPrefab.gameObject);
						TrickInventoryPanelButton row = s.Add<TrickInventoryPanelButton>("TrickInventoryPanel/_trickInfoButtonPrefab");
						Share(row, "_cardPrefab", cardPrefab);
						OutfitBuyButtonHUD rowBuy = (OutfitBuyButtonHUD)SceneBuilder.Get(row, "_buyButton");
						Share(row, "_buyButtonCallback", rowBuy.gameObject.AddComponent<ButtonCallBack>());
						Message(s.Child<UIButtonMessage>("_useButton", "_trickInfoButtonPrefab").gameObject, row.gameObject, "OnUseButtonClick");
						Message(s.Find("TrickSlotPanel/_learnNewTrickButtonCallback"), s.Find("TrickSlotPanel"), "OnLearnNewTrickClick");
						Message(s.Find("TrickInventoryPanel/_learnNewTrickButtonCallback"), s.Find("TrickInventoryPanel"), "OnClickLearnNewTrickButton");
						SavedActive(cardPrefab.gameObject);
						SavedActive(row.gameObject);
						object preview = SceneBuilder.Get(s.Find("NewMainMenuModelHUD").GetComponent<NewMainMenuModelHUD>(), "m_trickPreviewAnimation");
						Share(s.Find("TrickSlotPanel").GetComponent<TrickSlotPanel>(), "_trickPreviewAnimation", (Component)preview);
						Share(s.Find("TrickInventoryPanel").GetComponent<TrickInventoryPanel>(), "_trickPreviewAnimation", (Component)preview);
						// A buy button's sprite shows its price or its caption.
						foreach (string button in new[] { "_outfitBuyHUDPrefab/_outfitBuyButtonHUD/_imageButton", "_itemBuyHUDPrefab/_buyButton/_imageButton", "_trickInfoButtonPrefab/_buyButton/_imageButton" })
						{
							s.Find(button).GetComponent<UIImageButton>().target = s.Find(button).AddComponent<UISprite>();
						}
						// The settings' control screen checkbox tells the popup its clicks.
						s.Find("SettingMainMenuPopup/_alwaysShowControlScreenCheckBox").AddComponent<ButtonCallBack>();
						// What the popup for too little money says.
						NotEnoughCoinsPopUp notEnough = s.Find("NotEnoughCoinsPopUp").GetComponent<NotEnoughCoinsPopUp>();
						SceneBuilder.Set(notEnough, "_coinsTextStringKey", "NeedMoreCoins1");
						SceneBuilder.Set(notEnough, "_diamondsTextStringKey", "NeedMoreDiamonds1");
						SceneBuilder.Set(notEnough, "_heartsTextStringKey", "NextProteinBarTime");
					},
				}
			},
		};

		private static readonly HashSet<Type> _rootTypes = new HashSet<Type>(_table.Values.SelectMany(spec => spec.Roots.Select(root => root.Type)));

		public static string[] Names
		{
			get { return _table.Keys.ToArray(); }
		}

		public static void Build(string name)
		{
			Spec spec = _table[name];
			SceneBuilder scene = new SceneBuilder(_rootTypes);
			if (spec.Popups.Length > 0)
			{
				scene.Popups(spec.Popups);
			}
			foreach (Root root in spec.Roots)
			{
				scene.Root(root.Type, root.Tag, root.Active);
			}
			scene.Build(spec.Wire);
		}

		/// <summary>A field that refers to an object of the scene made for another field: the object made for it goes.</summary>
		private static void Share(object target, string field, UnityEngine.Object value)
		{
			GameObject made = ObjectOf(SceneBuilder.Get(target, field));
			SceneBuilder.Set(target, field, value);
			if (made != null && made != ObjectOf(value))
			{
				UnityEngine.Object.DestroyImmediate(made);
			}
		}

		private static GameObject ObjectOf(object value)
		{
			Component component = value as Component;
			return component != null ? component.gameObject : value as GameObject;
		}

		/// <summary>A prefab saved active, whose clones come out active: it stays out of the scene under an inactive holder.</summary>
		private static void SavedActive(GameObject prefab)
		{
			GameObject holder = new GameObject(prefab.name + "Asset");
			holder.SetActive(false);
			holder.transform.parent = prefab.transform.parent;
			prefab.transform.parent = holder.transform;
			prefab.SetActive(true);
		}

		/// <summary>A button that sends its message to the target when clicked.</summary>
		private static void Message(GameObject button, GameObject target, string function)
		{
			UIButtonMessage message = button.GetComponent<UIButtonMessage>() ?? button.AddComponent<UIButtonMessage>();
			message.target = target;
			message.functionName = function;
		}

		/// <summary>A trick card: its front shows the trick and its nine pattern points in a grid; the faces flip.</summary>
		private static void Card(TrickCard card)
		{
			Transform points = ((GameObject)SceneBuilder.Get(card, "_patternParent")).transform;
			SceneBuilder.Set(card, "_trickPoints", Enumerable.Range(0, 9).Select(i =>
			{
				GameObject point = new GameObject("_point" + i);
				point.transform.parent = points;
				point.transform.localPosition = new Vector3(i % 3 * 40f, -(i / 3) * 40f, 0f);
				return point.AddComponent<UISprite>();
			}).ToArray());
			GameObject front = (GameObject)SceneBuilder.Get(card, "_frontCard");
			foreach (string field in new[] { "_frontCardSprite", "_trickIcon", "_trickName", "_trickDesc", "_patternParent" })
			{
				ObjectOf(SceneBuilder.Get(card, field)).transform.parent = front.transform;
			}
			front.AddComponent<TweenScale>();
			((Component)SceneBuilder.Get(card, "_backCardSprite")).gameObject.AddComponent<TweenScale>();
		}

		private static void Under(SceneBuilder scene, GameObject parent, params string[] children)
		{
			foreach (string child in children)
			{
				scene.Find(parent.transform.parent.name + "/" + child).transform.parent = parent.transform;
			}
		}

		private static void ShowWith(SceneBuilder scene, string field, params string[] objects)
		{
			SceneBuilder.Set(scene.Find("NewMainMenuHUD").GetComponent<NewMainMenuHUD>(), field, objects.Select(scene.Find).ToArray());
		}
	}
}
