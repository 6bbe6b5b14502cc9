/*
 * Plays the configured UI sound each time this object is enabled. It finds the audio manager by
 * the GameObject name UIAudioManager, and plays nothing if that object is absent.
 */
using UnityEngine;

namespace Fenrivel.Audios
{
	public class UIAudioPlayOnEvent : MonoBehaviour 
	{
		public enum EEventType
		{
			EET_ON_ENABLE = 0
		}

		[SerializeField]
		UIAudioManager.ESoundType _soundType;

		[SerializeField]
		EEventType _eventType;

		void PlaySound()
		{
			GameObject audioGameObject = GameObject.Find( "UIAudioManager" );
		
			if ( audioGameObject != null )
			{
				UIAudioManager audioManager = (UIAudioManager)audioGameObject.GetComponent( typeof( UIAudioManager ) );
				audioManager.PlayUISound( _soundType );
			}
		}
		
		void OnEnable()
		{
			if ( _eventType == EEventType.EET_ON_ENABLE )
			{
				PlaySound();
			}
		}
	}
}
