/*
 * Marks one point of a trick pattern. Its m_active flag swaps the UISprite on the same GameObject
 * between "comboSelect" when active and "combo" when inactive, and TrickButtonPanel sets it to
 * step the player through the pattern.
 */
using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class TrickTarget : MonoBehaviour
    {
        public TrickButtonPanel m_trickButtonPanel { get; set; }

        public bool m_active
        {
            get { return _active; }
            // The sprite is swapped on every assignment, even when the value does not change,
            // before the value is stored.
            set
            {
                if (value)
                {
                    OnActivated();
                }
                else
                {
                    OnDeactivated();
                }
                _active = value;
            }
        }

        private bool _active;
        private Plane mPlane;
        private UIPanel mPanel;

        private void OnActivated()
        {
            var targetSprite = gameObject.GetComponent(typeof (UISprite)) as UISprite;
            if (targetSprite != null)
            {
                targetSprite.spriteName = "comboSelect";
            }
        }

        private void OnDeactivated()
        {
            var targetSprite = gameObject.GetComponent(typeof (UISprite)) as UISprite;
            if (targetSprite != null)
            {
                targetSprite.spriteName = "combo";
            }
        }
    }
}
