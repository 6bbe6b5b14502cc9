/*
 * Records the latest press state in m_pressed; the override does not call UIButton's OnPress.
 */
using UnityEngine;

namespace Fenrivel.UI
{
    public class FKUIButton : UIButton
    {
        public bool m_pressed
        {
            get;
            set;
        }

        public override void OnPress(bool isPressed)
        {   
            m_pressed = isPressed;
        }
    }
}
