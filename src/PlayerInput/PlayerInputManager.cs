/*
 * Chooses and attaches the player's control scheme at startup. Awake caches the Player on the same
 * GameObject. Start then checks the runtime platform and adds one input component to that
 * GameObject, passing this manager so the component can pull the scene references exposed below.
 * On phones InputSetting decides between the on-screen HUD and tilt controls, and every other
 * platform uses keyboard and mouse.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.Setting;
using Fenrivel.Factory;

using Fenrivel.HUD.WhilePlayHUD;

namespace Fenrivel.PlayerInput
{
    public class PlayerInputManager : MonoBehaviour
    {
        /// <summary>
        /// These serialized scene references are handed to whichever input component is created,
        /// and each scheme reads a different subset of them.
        /// </summary>
        [SerializeField]
        private GameManager _gameManager;
        public GameManager m_gameManager
        {
            get { return _gameManager; }
        }

        [SerializeField]
        private HUDManager _hudManager;
        public HUDManager m_hudManager
        {
            get { return _hudManager; }
        }

        [SerializeField]
        private JumpAndDuckButtons _jumpAndDuckButtons;
        public JumpAndDuckButtons m_jumpAndDuckButtons
        {
            get { return _jumpAndDuckButtons; }
        }

        [SerializeField]
        private ThumbstickHUD _thumbstickHUD;
        public ThumbstickHUD m_thumbstickHUD
        {
            get { return _thumbstickHUD; }
        }

        [SerializeField]
        private GameObject _inputHUDGo;
        public GameObject m_inputHUDGo
        {
            get { return _inputHUDGo;}
        }

        private Player _player;
        public Player m_player
        {
            get { return _player; }
        }

        void Awake()
        {
            // Start relies on this cached value, so a Player must sit on the same GameObject.
            _player = GetComponent(typeof(Player)) as Player;
        }

        void CreatePhoneHUDInput()
        {
            GameObject bikePlayer = _player.gameObject;
            PlayerPhoneHUDInput playerPhoneInput = bikePlayer.AddComponent(typeof(PlayerPhoneHUDInput)) as PlayerPhoneHUDInput;
            playerPhoneInput.Initialize(this);
        }
        
        void CreatePhoneTiltingInput()
        {
            GameObject bikePlayer = _player.gameObject;
            // Tilt and PC controls use no on-screen widgets, so the HUD object is destroyed here;
            // only the HUD scheme keeps it.
            Destroy(_inputHUDGo);
            PlayerPhoneInput playerInput = bikePlayer.AddComponent(typeof(PlayerPhoneInput)) as PlayerPhoneInput;
            playerInput.Initialize(this);
        }
        
        void CreatePCInput()
        {
            GameObject bikePlayer = _player.gameObject;
            Destroy(_inputHUDGo);
            PlayerPCInput playerInput = bikePlayer.AddComponent(typeof(PlayerPCInput)) as PlayerPCInput;
            playerInput.Initialize(this);
        }

        bool IsOnPhonePlatform()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer ||
                   Application.platform == RuntimePlatform.Android ||
                   Application.platform == RuntimePlatform.WP8Player;
        }

        void Start()
        {
            if (IsOnPhonePlatform())
            {
                InputSetting inputSetting = ApplicationFactory.GetInputSetting();
                // Only HUD and TILTING are mapped. Any other setting leaves the player with no
                // input component.
                if (inputSetting.m_inputType == EInputType.HUD)
                {
                    CreatePhoneHUDInput();
                }
                else if (inputSetting.m_inputType == EInputType.TILTING)
                {
                    CreatePhoneTiltingInput();
                }
                else
                {
                    //Not handled.
                }
            }
            else
            {
                CreatePCInput();
            }
        }
    }
}
