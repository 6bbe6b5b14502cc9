/*
 * Shows or hides a helper box's renderer and collider to match the player's ShouldEnableHelperBox.
 * At Start it also moves the object onto the level's invincible-helper layer.
 */
using Fenrivel.BikePlayer;
using Fenrivel.Factory;
using UnityEngine;

namespace Fenrivel.Level
{
    public class InvincibleHelperBox : MonoBehaviour
    {
        private Renderer _cachRenderer;
        private Player _player;
        private Collider _cachCollider;

        public InvincibleHelperBox()
        {

        }

        private void Start()
        {
            _player = GameSceneFactory.GetPlayer();
            _cachRenderer = renderer;
            _cachCollider = collider;
            _cachRenderer.enabled = _player.ShouldEnableHelperBox();
            _cachCollider.enabled = _player.ShouldEnableHelperBox();
            gameObject.layer = GameSceneFactory.GetLevelInfo().m_invincibleHelperLayerIndex;
        }

        private void Update()
        {
            // Only the renderer state is compared. The collider is written along with it, so both
            // change together whenever the answer flips.
            if (_cachRenderer.enabled != _player.ShouldEnableHelperBox())
            {
                _cachRenderer.enabled = _player.ShouldEnableHelperBox();
                _cachCollider.enabled = _player.ShouldEnableHelperBox();
            }
        }
    }
}
