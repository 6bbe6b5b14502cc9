/*
 * A popup whose only content is a message label, written and read directly through that label.
 */
namespace Fenrivel.HUD.Facebook {
	public class FacebookMessagePopup: Popup {
		public UILabel m_messageLabel;
		
		#region public
		public string m_message {
			get{
				return m_messageLabel.text;
			}
		}
		
		public void Setting(string message){
			m_messageLabel.text = message;
		}
		#endregion
	}
}
