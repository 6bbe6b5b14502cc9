/*
 * Relays each OnInputChanged message and its UIInput to m_onInputChanged, doing nothing while it
 * is unset.
 */
using UnityEngine;

namespace Fenrivel.HUD
{
    public class TextInputChangeCallback : MonoBehaviour
    {
        public System.Action<UIInput> m_onInputChanged;

        private void OnInputChanged(UIInput uiInput)
        {
            if (m_onInputChanged != null)
                m_onInputChanged(uiInput);
        }
    }
}
