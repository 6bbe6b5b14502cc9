/*
 * Gives scene code static, lazily cached access to objects found by tag: the player, its camera,
 * game manager data, level and tutorial info, HUD anchors, input controls and the popup manager.
 * Each getter searches only while its cache is null, and returns null when nothing is found, so a
 * later call searches again. ClearAllObjects drops the cached references so that later calls look
 * them up afresh.
 */
using UnityEngine;
using Fenrivel.Level;
using Fenrivel.BikePlayer;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.HUD;

namespace Fenrivel.Factory
{
	public class GameSceneFactory
	{
		private static Player _player = null;
		private static Transform _playerTransform = null;
		/// <summary>
		/// Typed as an interface, so == null is a plain reference check. Unlike the Unity-object
		/// fields, which read as null once destroyed, a destroyed GameManager stays cached until
		/// ClearAllObjects.
		/// </summary>
		private static IGameInformation _igameInformation = null;
		private static UnityEngine.Camera _playerCamera = null;
		private static ILevelInfo _levelInfo = null;
		private static Transform _hudAnchorCenterTransform = null;
		private static Transform _hudAnchorBottomCenterTransform = null;
		private static Transform _hudAnchorRightTransform = null;
		private static TutorialManager _tutorialManager = null;
		private static ThumbstickHUD _thumbstickHUD = null;
		private static JumpAndDuckButtons _jumpAndDuckButtons = null;
		private static PopupManager _popupManager = null;

		public static Player GetPlayer()
		{
			// Finds the Player-tagged object; the as cast leaves the cache null when that object
			// has no Player component.
			if(_player == null)
			{
				GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
				if(playerObj != null)
					_player = playerObj.GetComponent(typeof(Player)) as Player;
			}
			return _player;
		}
		
		public static Transform GetPlayerTransform()
		{
			if(_playerTransform == null)
			{
				GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
				if(playerObj != null)
					_playerTransform = playerObj.transform;
			}
			return _playerTransform;
		}
		
		public static IGameInformation GetGameInfo()
		{
			if(_igameInformation == null)
			{
				// Fetches the GameManager component and exposes it as IGameInformation; if the
				// cast yields null, the cache stays empty.
				GameObject gameInfoObj = GameObject.FindGameObjectWithTag("GameManager");
				if(gameInfoObj != null)
					_igameInformation = gameInfoObj.GetComponent(typeof(GameManager)) as IGameInformation;
			}
			return _igameInformation;
		}
		
		public static TutorialManager GetTutorialManager()
		{
			if(_tutorialManager == null)
			{
				// Goes through GetGameInfo, so this also fills that cache; the tutorial manager is
				// cached only once game info exists.
				IGameInformation igameInformation = GetGameInfo();
				if(igameInformation != null)
				{
					_tutorialManager = igameInformation.m_tutorialManager;	
				}
			}
			return _tutorialManager;
		}
		
		public static IGameDifficultyInfo GetGameDifficultyInfo()
		{
			// Shares the game info cache with GetGameInfo, then reads m_difficultyInfo from it
			// directly, so it expects the GameManager-tagged object to be present.
			if(_igameInformation == null)
			{
				GameObject gameInfoObj = GameObject.FindGameObjectWithTag("GameManager");
				if(gameInfoObj != null)
					_igameInformation = gameInfoObj.GetComponent(typeof(GameManager)) as IGameInformation;
			}
			return _igameInformation.m_difficultyInfo;			
		}
		
		public static UnityEngine.Camera GetPlayerCamera()
		{
			if(_playerCamera == null)
			{
				GameObject playerCameraObj = GameObject.FindGameObjectWithTag("PlayerMainCamera");
				if(playerCameraObj != null)
					_playerCamera = playerCameraObj.camera;
			}
			return _playerCamera;		
		}
		
		public static ILevelInfo GetLevelInfo()
		{
			if(_levelInfo == null)
			{
				GameObject gameInfoObj = GameObject.FindGameObjectWithTag("GameManager");
				if(gameInfoObj != null)
				{
					GameManager gameManager = gameInfoObj.GetComponent(typeof(GameManager)) as GameManager;
					if(gameManager != null)
						_levelInfo = gameManager.m_levelConstructor;
				}
			}
			return _levelInfo;
		}
		
		public static Transform GetHUDBottomCenterTransform()
		{
			if(_hudAnchorBottomCenterTransform == null)
			{
				GameObject uiAnchorBottomCenterObj = GameObject.FindGameObjectWithTag("UIAnchorBottomCenter");
				if(uiAnchorBottomCenterObj != null)
					_hudAnchorBottomCenterTransform = uiAnchorBottomCenterObj.transform;
			}
			return _hudAnchorBottomCenterTransform;
		}
		
		public static Transform GetHUDCenterTransform()
		{
			if(_hudAnchorCenterTransform == null)
			{
				GameObject uiAnchorCenterObj = GameObject.FindGameObjectWithTag("UIAnchorCenter");
				if(uiAnchorCenterObj != null)
					_hudAnchorCenterTransform = uiAnchorCenterObj.transform;
			}
			return _hudAnchorCenterTransform;			
			
		}
		
		public static Transform GetHUDRightTransform()
		{
			if(_hudAnchorRightTransform == null)
			{
				GameObject anchorRightObj = GameObject.FindGameObjectWithTag("UIAnchorRight");
				if(anchorRightObj != null)
					_hudAnchorRightTransform = anchorRightObj.transform;
			}
			return _hudAnchorRightTransform;			
		}
		
		public static ThumbstickHUD GetThumbstickHUD()
		{
			if(_thumbstickHUD == null)
			{
				GameObject thumbstickHUDObj = GameObject.FindGameObjectWithTag("ThumbstickHUD");
				if(thumbstickHUDObj != null)
					_thumbstickHUD = thumbstickHUDObj.GetComponent(typeof(ThumbstickHUD)) as ThumbstickHUD;
			}
			return _thumbstickHUD;	
		}
		
		public static JumpAndDuckButtons GetJumpAndDuckButtons()
		{
			if(_jumpAndDuckButtons == null)
			{
				GameObject jumpAndDuckButtonsObj = GameObject.FindGameObjectWithTag("JumpAndDuckButtons");
				if(jumpAndDuckButtonsObj != null)
					_jumpAndDuckButtons = jumpAndDuckButtonsObj.GetComponent(typeof(JumpAndDuckButtons)) as JumpAndDuckButtons;
			}
			return _jumpAndDuckButtons;
		}

		public static PopupManager GetScenePopupManager()
		{
			if(_popupManager == null){
				GameObject popupManagerObj = GameObject.FindGameObjectWithTag("PopupManager");
				if(popupManagerObj != null)
					_popupManager = popupManagerObj.GetComponent(typeof(PopupManager)) as PopupManager;
			}
			return _popupManager;
		}
		
		/// <summary>
		/// After this, each cleared getter searches the scene again on its next call.
		/// </summary>
		public static void ClearAllObjects()
		{
			_popupManager = null;
			_player = null;
			_playerTransform = null;
			_igameInformation = null;
			_playerCamera = null;
			_levelInfo = null;
			_hudAnchorCenterTransform = null;
			_hudAnchorRightTransform = null;
			_tutorialManager = null;
			_thumbstickHUD = null;
			_jumpAndDuckButtons = null;
		}
	}
}
