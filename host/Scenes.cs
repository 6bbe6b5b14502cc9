using System;
using System.Collections.Generic;
using System.Linq;
using Fenrivel.Analytics;
using Fenrivel.Audios;
using Fenrivel.Customization;
using Fenrivel.HUD;
using Fenrivel.HUD.ChoosingControlHUD;
using Fenrivel.HUD.ChoosingLanguage;
using Fenrivel.HUD.DailyBonus;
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
using Fenrivel.HUD.NewSummaryScoreHUD;
using Fenrivel.Audios;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.BikePlayer;
using Fenrivel.Camera;
using Fenrivel.Customization;
using Fenrivel.Level;
using Fenrivel.Objectives;
using Fenrivel.PlayerInput;
using Fenrivel.Replay;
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
			public string Parent;
			public string Name;
			public Type[] With = new Type[0];
		}

		private static Root R<T>(string tag = null, bool active = true, string parent = null, string name = null, params Type[] with)
		{
			return new Root { Type = typeof(T), Tag = tag, Active = active, Parent = parent, Name = name, With = with };
		}

		// The login prompt is the splash's own; elsewhere a login button the player presses signs in at once.
		private static readonly Type[] FacebookPopups = { typeof(FacebookMessagePopup), typeof(FacebookLoginSuccessPopup), typeof(FacebookWarningPopup) };

		private static readonly Dictionary<string, Spec> _table = new Dictionary<string, Spec>
		{
			{ SceneCollection.ChoosingLanguageScene, new Spec { Roots = new[] { R<ChoosingLanguageHUD>() } } },
			{ SceneCollection.SplashScene, new Spec
				{
					Popups = FacebookPopups.Concat(new[] { typeof(FacebookLoginPopup) }).ToArray(),
					Roots = new[] { R<SplashScreenHUD>() },
					// The second fade shows once the first one ends.
					Wire = s => s.Find("SplashScreenHUD/m_secondTweenAlpha").SetActive(false),
				}
			},
			{ SceneCollection.TitleScene, new Spec
				{
					Popups = FacebookPopups.Concat(new[] { typeof(SettingMainMenuPopup), typeof(RedeemCodeSubmitPopup), typeof(SummaryLastWeekWinnerHUD), typeof(QuitGameNowPopUp), typeof(NewVersionNoticeHUD), typeof(DailyBonusPopup) }).ToArray(),
					Roots = new[] { R<BundleVersionChecker>("BundleVersionChecker"), R<TitleHUD>(), R<EnterGameButton>(), R<VersionLabel>() },
					Wire = s =>
					{
						// Last week's top five, one row each.
						SceneBuilder.Set(s.Find("SummaryLastWeekWinnerHUD").GetComponent<SummaryLastWeekWinnerHUD>(), "_leaderboardRowHUDs", Enumerable.Range(1, 5).Select(i => s.Child<FacebookLeaderboardRowHUD>("Row" + i, "SummaryLastWeekWinnerHUD")).ToArray());
						DayPanels(s);
					},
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
						R<UIAudioManager>(), R<TrickSlotPanel>(), R<TrickLessonChooserPanel>(active: false),
						R<NewMainMenuChartBoostManager>(),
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
						DayPanels(s);
						// The leaderboard's invite button sends the app request.
						s.Add<NewMainMenuAddFriendButton>("m_addFriendButtonTransform");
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
						Share(s.Find("_upgradeAndBroostInfoPanel").GetComponent<UpgradeAndBroostInfoPanel>(), "_uiButton", s.Find("_upgradeAndBroostInfoPanel/_buttonCallBack").AddComponent<UIButton>());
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
						// The rider or bike is chosen in Start, the two boxes one radio group; the shop buttons of the right panel are the menu's.
						foreach (string box in new[] { "m_bikeCheckBox", "m_humanCheckBox" })
						{
							UICheckbox checkbox = s.Find(box).GetComponent<UICheckbox>();
							checkbox.startsChecked = false;
							checkbox.radioButtonRoot = s.Find("NewMainMenuModelHUD").transform;
						}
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
						// A finger's drag turns the models.
						model.m_characterCustomization.gameObject.AddComponent<CustomizationControl>();
						model.m_bikeCustomization.gameObject.AddComponent<CustomizationControl>();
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
						SavedActive(s.Find("_prefabVirtualGoodHud"));
						SavedActive(s.Find("_prefabCustomizeColorHud"));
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
						SavedActive(s.Find("m_IAPItemPrefab"));
					},
				}
			},
			{ SceneCollection.ChoosingControlScene, new Spec
				{
					Popups = new[] { typeof(DialogPopUp) },
					Roots = new[] { R<ChoosingControlHUD>() },
					// "Don't show" starts unticked; ticking it opens the dialog through the checkbox's callback.
					Wire = s =>
					{
						s.Find("_doNotShowScreenCheckBox").GetComponent<UICheckbox>().startsChecked = false;
						s.Find("_doNotShowScreenCheckBox").AddComponent<ButtonCallBack>();
					},
				}
			},
			{ SceneCollection.GameScene, new Spec
				{
					Roots = new[]
					{
						// The objectives load when the run starts and are saved when it is left, while the
						// run they measure is still there.
						R<ObjectiveDataManager>(),
						// The rider wakes and starts first: the camera and the game manager read it.
						R<Player>("Player", with: new[] { typeof(Rigidbody), typeof(PlayerInputManager) }),
						R<DynamicCamera>("PlayerMainCamera", with: typeof(UnityEngine.Camera)),
						R<LevelConstructor>("LevelConstructor", with: typeof(ItemPlacementManager)),
						// The game manager hands the HUD its game information before the HUD starts.
						R<GameManager>("GameManager", with: typeof(SkillManager)),
						R<HUDManager>(),
						// HUDManager finds its panels among its children by name.
						R<CountDownPanel>(parent: "HUDManager", name: "CountingDownPanel", with: typeof(UIPanel)),
						R<RetryPanel>(parent: "HUDManager", name: "RetryPanel", with: typeof(UIPanel)),
						R<GestureHUD>(parent: "HUDManager", name: "GesturePanel", with: typeof(UIPanel)),
						// The gesture manager lays the gesture grid out for the rider's unlocked tricks.
						R<GestureManager>(parent: "HUDManager"),
						R<GameOverPanel>(parent: "HUDManager", name: "GameOverPanel", with: typeof(UIPanel)),
						R<EnergyPanel>(parent: "HUDManager", name: "EnergyAndCoinPanel", with: new[] { typeof(UIPanel), typeof(NutsPanel) }),
						R<PausePanel>(parent: "HUDManager", name: "PausePanel", with: typeof(UIPanel)),
						R<WhilePlayRacingRank>(parent: "HUDManager", name: "WhilePlayRankPanel", with: typeof(UIPanel)),
						R<WhilePlayRacingSingleRank>(parent: "HUDManager", name: "WhilePlaySingleRankPanel", with: typeof(UIPanel)),
						// The booster buttons stay hidden until the game shows a booked booster's button.
						R<WhilePlayBroosterButtonPanels>(active: false, parent: "HUDManager", name: "WhilePlayBroosterButtonsPanel", with: typeof(UIPanel)),
						R<LocalPlayerScorePanel>(parent: "HUDManager", name: "LocalPlayerScorePanel", with: typeof(UIPanel)),
						R<InGameMenuPanel>(parent: "HUDManager", name: "InGameMenuPanel", with: new[] { typeof(UIPanel), typeof(Popup) }),
						R<ThumbstickHUD>("ThumbstickHUD"), R<JumpAndDuckButtons>("JumpAndDuckButtons"),
						// The tutorial's hints sit at the HUD's bottom centre or centre.
						R<UIAnchor>("UIAnchorBottomCenter", name: "BottomCenterAnchor"), R<UIAnchor>("UIAnchorCenter", name: "CenterAnchor"),
						R<EveryplayRecordManager>(),
					},
					Wire = s =>
					{
						Player player = s.Find("Player").GetComponent<Player>();
						// The wheels are meshes; the drive train's clip turns with them.
						s.Find("Player/m_FrontWheel").AddComponent<MeshRenderer>();
						// A landing plays the wheels' hit particles.
						s.Find("Player/m_frontWheelHitParticleFXPrefab").AddComponent<ParticleSystem>();
						s.Find("Player/m_rearWheelHitParticleFXPrefab").AddComponent<ParticleSystem>();
						player.m_DriveTrainAnimation = new AnimationClip { length = 1f };
						player.m_PlayerAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animators/Rider");
						// The bike the rider rides: its frame is the bike whose level and upgrades the run uses.
						BikeCustomization bike = s.Child<BikeCustomization>("Bike", "Player");
						bike.m_bikeFrame = new[] { s.Child<SkinnedMeshRenderer>("Frame", "Player/Bike") };
						bike.m_bikeWheels = new MeshRenderer[0];
						// The energy bar is a slider that grows with the rider's energy; its sprites go by name.
						GameObject energyBar = s.Find("EnergyAndCoinPanel/m_slider");
						energyBar.name = "EnergyProgressBar";
						s.Add<EnergyProgressBar>(energyBar);
						s.Find("EnergyProgressBar/_foregroundSprite").name = "Foreground";
						s.Find("EnergyProgressBar/_barCapSprite").name = "EnergyBarCap";
						// The level streams the block groups of Resources/BlockPrefabs; a revived rider
						// starts again on a forest group.
						LevelConstructor level = s.Find("LevelConstructor").GetComponent<LevelConstructor>();
						level.m_debugMode = false;
						// A trick block (a jump into a trick area) is laid after every 40 s of play.
						level.m_minPlayedTimeBeforeNextTrickBlock = 40f;
						level.m_maxPlayedTimeBeforeNextTrickBlock = 40f;
						SceneBuilder.Set(level, "_revivingForestBlockGroupPrefab", Resources.Load<GameObject>("BlockPrefabs/ForestFlat"));
						// A new rider's first run starts on the tutorial group; the rider's body, standing on the road, sets off its triggers.
						level.m_tutorialBlockGroupList = new[] { Resources.Load<GameObject>("BlockPrefabs/Tutorial") };
						player.m_PlayerCollider.gameObject.tag = "EventActivator";
						player.m_PlayerCollider.center = Vector3.up;
						// The obstacle marks of the blocks name their obstacles in this table.
						level.m_obstacleTable = new[] { "Rock", "Log" }.Select(key => new ObstacleMapping { Key = key, Prefabs = new[] { Resources.Load<GameObject>("Obstacles/" + key).GetComponent<ObstacleInfo>() } }).ToArray();
						// The item prefabs the level places.
						ItemPlacementManager items = level.GetComponent<ItemPlacementManager>();
						items.m_coinPrefabs = Item("Coin");
						items.m_blueCoinPrefab = Item("BlueCoin");
						items.m_redCoinPrefab = Item("RedCoin");
						items.m_scoreItemPrefab = Item("ScoreItem");
						items.m_energyItemPrefab = Item("EnergyCan");
						items.m_itemPrefabs = new[] { Item("Armor"), Item("Magnet"), Item("FastForward") };
						// The racing rank's first-place marker is a sprite.
						s.Child<UISprite>("NumberOne", "WhilePlayRankPanel/m_numberOneSymbol");
						// The pause menu is the HUD's popup, on the popups' layer.
						GameObject pauseMenu = s.Find("InGameMenuPanel");
						SceneBuilder.Set(s.Find("HUDManager/_popupManager").GetComponent<PopupManager>(), "m_popups", new[] { pauseMenu.GetComponent<Popup>() });
						// Its buttons sit on its two panels: resume and exit, or the quit question.
						s.Find("m_duringPauseResumeButton").transform.parent = s.Find("_ingameButtonsPanel").transform;
						s.Find("m_duringPauseExitButton").transform.parent = s.Find("_ingameButtonsPanel").transform;
						s.Find("_quitYesButtonCallback").transform.parent = s.Find("_quitQuestionGamePanel").transform;
						s.Find("_quitNoButtonCallback").transform.parent = s.Find("_quitQuestionGamePanel").transform;
						foreach (Transform t in pauseMenu.GetComponentsInChildren<Transform>(true))
						{
							t.gameObject.layer = LayerMask.NameToLayer("HUDPopup");
						}
						// The game over panel holds no leaderboard of its own; its objectives show in three rows.
						s.Find("GameOverPanel/m_facebookLeaderboardHUD").SetActive(false);
						foreach (string label in new[] { "m_totalScore", "m_nutsCount", "m_distance" })
						{
							s.Find("GameOverPanel/" + label).transform.parent = s.Find("GameOverPanel/m_scoreResultPanel").transform;
						}
						// The run's score label turns green and grows while it counts up to the score.
						s.Find("LocalPlayerScorePanel/m_scoreNumberLabel").AddComponent<TweenColor>();
						s.Find("LocalPlayerScorePanel/m_scoreNumberLabel").AddComponent<TweenScale>();
						// The trick gesture grid: its points are sprites that pulse; its guide lines and progress bar.
						GameObject point = s.Find("GesturePanel/m_prefabGesturePoint");
						point.AddComponent<UISprite>();
						point.AddComponent<TweenScale>();
						point.AddComponent<BoxCollider>();
						point.transform.localScale = new Vector3(64f, 64f, 1f);
						foreach (string prefab in new[] { "m_prefabGesturePoint", "m_prefabGuideLine", "m_prefabFailedGuideLine", "m_prefabSuccessGuideLine", "m_prefabAnimateGuideLine" })
						{
							SavedActive(s.Find("GesturePanel/" + prefab));
						}
						s.Child<UISprite>("Foreground", "GesturePanel/m_progressBar");
						// The phone's controls, in screen pixels from the centre: the thumbstick's 80-pixel knob at the
						// bottom left; the jump button above the duck button on the right.
						s.Find("ThumbstickHUD").transform.localPosition = new Vector3(-440f, -200f, 0f);
						s.Find("ThumbstickHUD/_innerCenterWidget").transform.localScale = new Vector3(80f, 80f, 1f);
						s.Find("JumpAndDuckButtons").transform.localPosition = new Vector3(440f, 0f, 0f);
						s.Find("JumpAndDuckButtons/_jumpButtonTransform").transform.localPosition = new Vector3(0f, 180f, 0f);
						s.Find("JumpAndDuckButtons/_duckButtonTransform").transform.localPosition = new Vector3(0f, -180f, 0f);
						// The buttons tint when pressed; the tutorial's hint makes its button blink.
						s.Find("JumpAndDuckButtons/_jumpButtonTransform").AddComponent<UIButtonColor>();
						s.Find("JumpAndDuckButtons/_duckButtonTransform").AddComponent<UIButtonColor>();
						// The input HUD holds the pad's parts: the keyboard and Tilting inputs destroy it, a trick hides it.
						GameObject inputHUD = (GameObject)SceneBuilder.Get(player.GetComponent<PlayerInputManager>(), "_inputHUDGo");
						inputHUD.name = "InputHUD";
						inputHUD.transform.parent = s.Find("ThumbstickHUD").transform.parent;
						s.Find("ThumbstickHUD").transform.parent = s.Find("JumpAndDuckButtons").transform.parent = inputHUD.transform;
						s.Find("m_objectiveTabManager").GetComponent<ObjectiveTabManager>().m_objectiveTabList = Enumerable.Range(1, 3).Select(i => ObjectiveRow(s, "Objective" + i)).ToArray();
					},
				}
			},
			{ SceneCollection.NewScoreSummary, new Spec
				{
					Popups = FacebookPopups.Concat(new[] { typeof(LevelUpRewardPopUp), typeof(BragPopup) }).ToArray(),
					Roots = new[] { R<NewSummaryScoreHUD>(), R<UIAudioManager>() },
					Wire = s =>
					{
						// The UI sounds' player is a root of its own, kept across loads.
						s.Find("UIAudioManager").transform.parent = null;
						NewSummaryScoreHUD hud = s.Find("NewSummaryScoreHUD").GetComponent<NewSummaryScoreHUD>();
						// The counts run up along a one-second curve.
						SceneBuilder.Set(hud, "_scoreRunANimationCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
						// The bonus marks: double XP and the bike's XP upgrade; the bike's coin upgrade.
						SceneBuilder.Set(hud, "_xpBonusSprites", new[] { s.Child<UISprite>("DoubleXP", "_levelBonusPanel"), s.Child<UISprite>("UpgradeXP", "_levelBonusPanel") });
						SceneBuilder.Set(hud, "_coinBonusSprites", new[] { s.Child<UISprite>("UpgradeCoin", "_levelBonusPanel") });
						// The boosters that a run may have booked, charged once the summary ends.
						SceneBuilder.Set(hud, "_broosterInfoList", new[] { "DoubleXP", "SecondChance", "PowerUpTime", "FastStart" }.Select(b => Resources.Load<Fenrivel.Brooster.BroosterInfo>("Boosters/" + b)).ToArray());
						// The level bonus shows after the base count, the buttons at the end.
						s.Find("_levelBonusNumber").transform.parent = s.Find("_levelBonusPanel").transform;
						s.Find("_levelBonusPanel").SetActive(false);
						// A new high score fades its label in.
						s.Find("_animation/_tweenSequence").GetComponent<TweenSequence>().m_tweenGroups = new[] { new TweenGroup { m_tweens = new UITweener[] { s.Child<UILabel>("NewHighScore", "_animation").gameObject.AddComponent<TweenAlpha>() } } };
						foreach (string button in new[] { "_onNextButtonCallBack", "_onBragButtonCallBack", "_onEveryplayButtonCallBack" })
						{
							s.Find(button).transform.parent = s.Find("_buttonsPanel").transform;
						}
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
				scene.Root(root.Type, root.Tag, root.Active, root.Parent, root.Name, root.With);
			}
			// Every scene tracks its visit.
			scene.Root(typeof(ScreenTracker), null, true);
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

		/// <summary>Part or set tab buttons under a tab manager (which selects the first).</summary>
		private static void Tabs(SceneBuilder scene, string manager, params Enum[] tabs)
		{
			foreach (Enum tab in tabs)
			{
				SceneBuilder.Set(scene.Child<UIPartTabButton>(tab + "Tab", manager), tab is EPart ? "_modelPart" : "_set", tab);
			}
		}

		/// <summary>The daily bonus popup's five days.</summary>
		private static void DayPanels(SceneBuilder scene)
		{
			SceneBuilder.Set(scene.Find("DailyBonusPopup").GetComponent<DailyBonusPopup>(), "_dailyDayPanelList", Enumerable.Range(1, 5).Select(i => scene.Child<DailyDayPanel>("Day" + i, "DailyBonusPopup")).ToArray());
		}

		private static ObjectiveTab ObjectiveRow(SceneBuilder scene, string name)
		{
			ObjectiveTab row = scene.Child<ObjectiveTab>(name, "m_objectiveTabManager");
			string path = "m_objectiveTabManager/" + name;
			scene.Child<UISprite>("Icon", path);
			scene.Child<UISlider>("Progress Bar", path);
			foreach (string label in new[] { "Name", "Desc" })
			{
				scene.Child<UILabel>(label, path);
			}
			scene.Child<UILabel>("Completed", path).text = "Completed";
			return row;
		}

		private static Transform Item(string name)
		{
			return Resources.Load<GameObject>("Items/" + name).transform;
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
