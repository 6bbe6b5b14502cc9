using System;
using System.Collections.Generic;
using System.Linq;
using Fenrivel.Customization;
using Fenrivel.HUD;
using Fenrivel.HUD.ChoosingLanguage;
using Fenrivel.HUD.Facebook;
using Fenrivel.HUD.GameReview;
using Fenrivel.HUD.IGP.IAP;
using Fenrivel.HUD.IGP.VirtualEconomic;
using Fenrivel.HUD.IGP.VirtualEconomic.Tab;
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
						R<NewMainMenuCustomizationButton>(), R<NewMainMenuShopButton>(),
					},
					Wire = s =>
					{
						// The heart bar lights one sprite a heart.
						SceneBuilder.Set(s.Find("_heartBar").GetComponent<NewMainMenuHeartBar>(), "_countLightList", Enumerable.Range(0, 5).Select(i => s.Child<UISprite>("light" + i, "_heartBar")).ToArray());
						// The objects that each state of the menu shows.
						ShowWith(s, "_showWithOutfitMode", "OutfitterHUD", "_outfitterBackButton");
						ShowWith(s, "_shownWithUpgradeMode", "NewMainMenuBroostAndUpgradeManager", "_upgradeBackButton");
						ShowWith(s, "_showWithProfileMode", "NewMainMenuProfile", "_profileBackButton");
						ShowWith(s, "_showWithTrickInventoryMode", "TrickInventoryPanel", "_trickCustomizeBackButton");
						ShowWith(s, "_showWithTrickLearnMode", "TrickLessonLearnPanel", "_trickCustomizeBackButton");
						// The this-week tab lies in front of the last-week one.
						s.Find("LeaderboardTab/_thisWeekButtonCallBack").transform.localPosition = new Vector3(0f, 0f, -1f);
						// The coin and diamond counts pop when they change.
						s.Find("_coinBar/_coinLabel").AddComponent<TweenScale>();
						s.Find("_diamondBar/_diamondLabel").AddComponent<TweenScale>();
						// The upgrade popup's skill labels fade.
						s.Find("BikeUpgradePopup/_currentLevelSkillLabel").AddComponent<TweenAlpha>();
						s.Find("BikeUpgradePopup/_nextLevelSkillLabel").AddComponent<TweenAlpha>();
					},
				}
			},
			{ SceneCollection.CustomizationScene, new Spec
				{
					Popups = new[] { typeof(SimpleCustomizeConfirmPopup), typeof(AdvanceCustomizeConfirmPopup) },
					Roots = new[] { R<VirtualEconomicHUD>(), R<ModelCategoryButton>(), R<RotateButton>(), R<GenderDragButton>(), R<DragPanelMoveButton>(), R<BackgroundScrollDrawingHUD>(), R<VirtualEconomicBackbutton>(), R<GoToIAPSceneButton>() },
					Wire = s =>
					{
						// One rider and one bike: the model panel shows them, the serialization reads and writes them, the rotate button turns them.
						ModelPanel model = s.Find("_modelPanel").GetComponent<ModelPanel>();
						CustomizeSerialization serialization = s.Find("_customizeSerialization").GetComponent<CustomizeSerialization>();
						Share(serialization, "m_characterCustomization", model.m_characterCustomization);
						Share(serialization, "m_bikeCustomization", model.m_bikeCustomization);
						RotateButton rotate = s.Find("RotateButton").GetComponent<RotateButton>();
						Share(rotate, "m_characterTransform", model.m_characterCustomization.transform);
						Share(rotate, "m_bikeTransform", model.m_bikeCustomization.transform);
						Share(s.Find("DragPanelMoveButton").GetComponent<DragPanelMoveButton>(), "m_uiDragablePanel", s.Find("_virtualGoodDragablePanel").GetComponent<UIDraggablePanel>());
						model.m_bikeCustomization.m_bikeFrame = new[] { s.Child<SkinnedMeshRenderer>("frame", "_bikeCustomization") };
						model.m_bikeCustomization.m_bikeWheels = new[] { s.Child<MeshRenderer>("wheels", "_bikeCustomization") };
						// The colour tabs, one a mask, and the part and set tabs of each model.
						foreach (EColorMask mask in new[] { EColorMask.RED, EColorMask.GREEN, EColorMask.BLUE })
						{
							ColorTabButton tab = s.Child<ColorTabButton>(mask + "Tab", "_colorTabManager");
							tab.m_colorMask = mask;
							tab.gameObject.AddComponent<BoxCollider>();
						}
						Tabs(s, "m_characterTabManager", EPart.SHIRT, EPart.HELMET, ESetType.OUTFIT_SET);
						Tabs(s, "m_bikeTabManager", EPart.BIKE_FRAME, ESetType.BIKE_SET);
						// The first colour tab starts shown and active.
						SceneBuilder.Set(s.Find("REDTab").GetComponent<ColorTabButton>(), "_active", true);
						SceneBuilder.Set(s.Find("REDTab").GetComponent<ColorTabButton>(), "_enable", true);
						// The colour tabs switch their buy/use buttons' sprites as they wake: the scene holds each button's own image button.
						foreach (ColorBuyUseButton button in s.Find("_colorTabManager").GetComponentsInChildren<ColorBuyUseButton>(true))
						{
							button.m_uiImageButton = button.GetComponent<UIImageButton>();
						}
						// An image button shows its sprite on a UISprite.
						foreach (UIImageButton button in s.Find("VirtualEconomicHUD").GetComponentsInChildren<UIImageButton>(true).Concat(s.Find("GenderDragButton").GetComponentsInChildren<UIImageButton>(true)))
						{
							button.target = button.gameObject.AddComponent<UISprite>();
						}
						// The list items and colour swatches are prefabs: active, out of the scene.
						Prefab(s, "_prefabVirtualGoodHud");
						Prefab(s, "_prefabCustomizeColorHud");
					},
				}
			},
			{ SceneCollection.IAPScene, new Spec
				{
					// The back button hands on the category of its model category button, so that button is in the scene too, set to the rider (the customization's own start).
					Roots = new[] { R<IAPHud>(), R<CoinPanel>(), R<VirtualEconomicBackbutton>(), R<ModelCategoryButton>() },
					Wire = s =>
					{
						SceneBuilder.Set(s.Find("ModelCategoryButton").GetComponent<ModelCategoryButton>(), "_modelCategory", EModelCategory.HUMANOID);
						foreach (EIAPTabType type in new[] { EIAPTabType.COIN, EIAPTabType.ABILITY, EIAPTabType.TRICK })
						{
							s.Child<IAPTabButton>(type + "Tab", "m_iapTabManager").m_type = type;
						}
						// A row's coin panel holds its prices, its buy button takes the touch; a skill row lights a point a level.
						IAPItemHUD item = s.Find("m_IAPItemPrefab").GetComponent<IAPItemHUD>();
						item.m_nutPrice.transform.parent = item.m_coinPanel.transform;
						item.m_wrenchPrice.transform.parent = item.m_coinPanel.transform;
						Share(item, "m_buttonCallBack", item.m_buyButton.AddComponent<ButtonCallBack>());
						item.m_progressPoints.m_points = Enumerable.Range(0, 5).Select(i => s.Child<UISprite>("point" + i, "m_progressPoints")).ToArray();
						Prefab(s, "m_IAPItemPrefab");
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

		/// <summary>Points the field at an object of the scene instead of the child made for it.</summary>
		private static void Share(Component target, string field, Component value)
		{
			UnityEngine.Object.DestroyImmediate(((Component)SceneBuilder.Get(target, field)).gameObject);
			SceneBuilder.Set(target, field, value);
		}

		/// <summary>A prefab field's object as Unity holds it: active, but outside the live scene.</summary>
		private static void Prefab(SceneBuilder scene, string path)
		{
			GameObject prefab = scene.Find(path);
			GameObject holder = new GameObject("prefabs");
			holder.SetActive(false);
			holder.transform.parent = prefab.transform.parent;
			prefab.transform.parent = holder.transform;
			prefab.SetActive(true);
		}

		/// <summary>Part or set tab buttons under a tab manager (which selects the first).</summary>
		private static void Tabs(SceneBuilder scene, string manager, params Enum[] tabs)
		{
			foreach (Enum tab in tabs)
			{
				SceneBuilder.Set(scene.Child<UIPartTabButton>(tab + "Tab", manager), tab is EPart ? "_modelPart" : "_set", tab);
			}
		}

		private static void ShowWith(SceneBuilder scene, string field, params string[] objects)
		{
			SceneBuilder.Set(scene.Find("NewMainMenuHUD").GetComponent<NewMainMenuHUD>(), field, objects.Select(scene.Find).ToArray());
		}
	}
}
