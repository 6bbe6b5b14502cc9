/*
 * Plays the configured UI sound when NGUI sends OnClick. It plays only while this component is
 * enabled and an object named UIAudioManager exists.
 */
using UnityEngine;

namespace Fenrivel.Audios
{
	public class UIButtonAudioPlayback : MonoBehaviour 
	{
		[SerializeField]
		UIAudioManager.ESoundType _soundType;

		void OnClick()
		{
			if ( this.enabled )
			{
				GameObject audioGameObject = GameObject.Find( "UIAudioManager" );
				
				if ( audioGameObject != null )
				{
					UIAudioManager audioManager = (UIAudioManager)audioGameObject.GetComponent( typeof( UIAudioManager ) );
					audioManager.PlayUISound( _soundType );
				}
			}
		}
	}
}
