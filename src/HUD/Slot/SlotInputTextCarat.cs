using UnityEngine;

namespace Fenrivel.HUD.Slot {
    /// <summary>
    /// Slot input text carat. use in Input field of unity engine or NGUI, to emulate the position of carat in the field
    /// </summary>
	public class SlotInputTextCarat : MonoBehaviour {
        public UIAnchor m_anchor;
        public UIInput m_input;

        private void Update() {
            // An empty field centers the caret anchor and any text moves it right. Checking the
            // side first avoids setting it again every frame.
            if(string.IsNullOrEmpty (m_input.text) && m_anchor.side != UIAnchor.Side.Center) {
                m_anchor.side = UIAnchor.Side.Center;
            } else if(!string.IsNullOrEmpty (m_input.text) && m_anchor.side != UIAnchor.Side.Right) {
                m_anchor.side = UIAnchor.Side.Right;
            }
        }
    }
}
