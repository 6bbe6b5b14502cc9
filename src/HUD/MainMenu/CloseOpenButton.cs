/*
 * On each button release, toggles a buttons panel between two anchor objects' positions. It also
 * turns an arrow to 0 or 180 degrees around Z to match. Awake always places the panel at the
 * opened anchor.
 */
using UnityEngine;

namespace Fenrivel.HUD.MainMenu{
	public class CloseOpenButton : MonoBehaviour {
		
		public GameObject m_openedPosition;
		public GameObject m_closedPosition;
		public GameObject m_buttonsPanel;
		public Transform m_arrowTransform;
		
		/// <summary>
		/// Remembers which anchor the panel sits at. OnPress reads it to pick the opposite action.
		/// </summary>
		private bool _atOpenedPostion;
		private readonly float CLOSED_ROTATION = 0;
		private readonly float OPENED_ROTATION = 180;
		// Use this for initialization
		void Awake () {
			m_buttonsPanel.transform.position = m_openedPosition.transform.position;
			_atOpenedPostion = true;
		}
		
		private void closePanel(){
			m_arrowTransform.eulerAngles = new Vector3(0, 0, CLOSED_ROTATION);
			_atOpenedPostion = false;
			m_buttonsPanel.gameObject.transform.position = m_closedPosition.transform.position;
		}
		
		private void openPanel(){
			m_arrowTransform.eulerAngles = new Vector3(0, 0, OPENED_ROTATION);
			_atOpenedPostion = true;
			m_buttonsPanel.gameObject.transform.position = m_openedPosition.transform.position;
		}
		
		/// <summary>
		/// Only the release (isPress false) toggles, so one tap moves the panel once.
		/// </summary>
		void OnPress(bool isPress){
			if(isPress == false){
				if(_atOpenedPostion == true){
					closePanel();
				}
				else{
					openPanel();
				}
			}
		}
	}
}
