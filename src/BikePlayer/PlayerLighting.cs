/*
 * Fades the scene's ambient light toward a colour chosen by area events: the cave colour, the
 * indoor castle colour, or the forest colour on leaving a closed area, on the game-continue
 * timeout and at start. Start registers the callbacks, which only change the target, and Update
 * eases RenderSettings.ambientLight toward it each frame.
 */
using UnityEngine;
using Fenrivel;
using Fenrivel.Events;

namespace Fenrivel.BikePlayer
{
    public class PlayerLighting : EventMonoBehavior
    {
        const float TARGET_COLOR = 0.6f;
        public Color m_caveAmbientColor;
        public Color m_forestAmbientColor;
        public Color m_indoorCastleAmbientColor;
        Color _targetColor;

        // Use this for initialization
        void Start()
        {
            InitializeEventClient();
            RegisterCallBackForEvent(OnEnteringCave, Fenrivel.Events.EMTBEventType.ENTERING_CAVE);
            RegisterCallBackForEvent(OnEnteringCastleIndoor, Fenrivel.Events.EMTBEventType.ENTERING_CASTLE_INDOOR);
            RegisterCallBackForEvent(OnLeavingClosedArea, Fenrivel.Events.EMTBEventType.LEAVING_CLOSED_AREA);
            RegisterCallBackForEvent(OnGameOver, Fenrivel.Events.EMTBEventType.GAME_CONTINUE_TIMEOUT);

            _targetColor = m_forestAmbientColor;
        }

        void OnGameOver()
        {
            _targetColor = m_forestAmbientColor;
        }

        void OnEnteringCave()
        {
            _targetColor = m_caveAmbientColor;
        }

        void OnLeavingClosedArea()
        {
            _targetColor = m_forestAmbientColor;
        }

        void OnEnteringCastleIndoor()
        {
            _targetColor = m_indoorCastleAmbientColor;
        }

        // Update is called once per frame
        void Update()
        {
            Color renderSetting = RenderSettings.ambientLight;
            if (renderSetting != _targetColor)
            {
                // Lerp with 3 times deltaTime closes that share of the remaining gap each frame;
                // at 60 frames per second that is 5 percent, so the change slows as it nears the
                // target. Alpha is left as it is.
                renderSetting.r = Mathf.Lerp(renderSetting.r, _targetColor.r, 3f * Time.deltaTime);
                renderSetting.g = Mathf.Lerp(renderSetting.g, _targetColor.g, 3f * Time.deltaTime);
                renderSetting.b = Mathf.Lerp(renderSetting.b, _targetColor.b, 3f * Time.deltaTime);
                RenderSettings.ambientLight = renderSetting;
            }
        }
    }
}
