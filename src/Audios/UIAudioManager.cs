/*
 * Plays the game's interface sound effects from one instance that persists across scenes. Awake
 * keeps the first UIAudioManager and destroys any later copy. Start fetches the shared audio
 * settings. PlayUISound routes an ESoundType to a Play method, which checks the matching mute flag
 * and plays its clip through NGUITools.PlaySound at the user volume scaled by a per-clip ratio.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.Setting;

namespace Fenrivel.Audios
{
	public class UIAudioManager : MonoBehaviour
	{
		/// <summary>
		/// PlayUISound maps each value to one Play method, so a new value also needs a case there
		/// or it plays nothing.
		/// </summary>
		public enum ESoundType
		{
			EST_BUTTON_CLICK1 = 0,
			EST_POPUP_SHOW1,
			EST_NEW_HIGH_SCORE,
			EST_SCORE_COUNT,
			EST_SCORE_COUNT_SHORT,
			EST_SHUTTER,
			EST_EAT_PROTIEN_BAR,
			EST_DISPLAY_NEW_ITEM,
			EST_FINISH_UPGRADE
		}

		#region Inspector Variables
		[SerializeField]
		AudioClip _cameraShutterClip = null;

		[SerializeField]
		AudioClip _buttonClickClip = null;

		[SerializeField]
		AudioClip _popUpClip = null;

		[SerializeField]
		AudioClip _newHighscoreClip = null;

		[SerializeField]
		AudioClip _scoreCountingClip = null;

		[SerializeField]
		AudioClip _scoreCountingShortClip = null;

		[SerializeField]
		AudioClip _protienBarEatingClip = null;

		[SerializeField]
		AudioClip _displayNewItemClip = null;

		[SerializeField]
		AudioClip _finishUpgradeClip = null;

		#endregion

		/// <summary>
		/// This field is assigned only in Start, so the Play methods depend on Start having run
		/// before they are called.
		/// </summary>
		MTBAudioSettingContainer _audioSetting;

		/// <summary>
		/// These are multipliers on the user volume; _defaultVolumeRatio applies to every clip
		/// except the button click and the popup.
		/// </summary>
		[SerializeField]
		float _buttonClickVolumeRatio = 1.0f;

		[SerializeField]
		float _popupVolumeRatio = 1.0f;

		[SerializeField]
		float _defaultVolumeRatio = 1.0f;

		#region Unity
		void Awake()
		{
			// The count includes this object, so a count above one means another instance already
			// exists, and this newcomer removes its whole GameObject.
			Object[] existObject = Object.FindObjectsOfType( typeof( UIAudioManager ) );

			if ( existObject != null && existObject.Length > 1 )
			{
				GameObject.Destroy( this.gameObject );
			}
			else
			{
				// The object survives scene loads, which is why copies placed in later scenes are
				// destroyed above.
				GameObject.DontDestroyOnLoad( this.gameObject );
			}
		}

		void Start()
		{
			_audioSetting = ApplicationFactory.GetAudioSetting();
		}
		#endregion

		public void PlayUISound( ESoundType soundType )
		{
			// A value with no case falls through and plays nothing.
			switch ( soundType )
			{
				case ESoundType.EST_BUTTON_CLICK1:
					this.PlayButtonClick();
					break;
				case ESoundType.EST_POPUP_SHOW1:
					this.PlayPopup();
					break;
				case ESoundType.EST_NEW_HIGH_SCORE:
					this.PlayHighScoreMusic();
					break;
				case ESoundType.EST_SCORE_COUNT:
					this.PlayScoreCountSound();
					break;
				case ESoundType.EST_SCORE_COUNT_SHORT:
					this.PlayShortScoreCountSound();
					break;
				case ESoundType.EST_SHUTTER:
					this.PlayShutterSound();
					break;
				case ESoundType.EST_EAT_PROTIEN_BAR:
					this.PlayEatProtienBar();
					break;
				case ESoundType.EST_DISPLAY_NEW_ITEM:
					this.PlayDisplayNewItem();
					break;
				case ESoundType.EST_FINISH_UPGRADE:
					this.PlayFinishUpgrade();
					break;
			}
		}

		public void PlayFinishUpgrade()
		{
			if ( !_audioSetting.m_muteSoundEffect )
			{
				NGUITools.PlaySound( _finishUpgradeClip, ( _audioSetting.m_soundEffectVolume * _defaultVolumeRatio ), 1.0f );
			}
		}

		public void PlayDisplayNewItem()
		{
			if ( !_audioSetting.m_muteSoundEffect )
			{
				NGUITools.PlaySound( _displayNewItemClip, ( _audioSetting.m_soundEffectVolume * _defaultVolumeRatio ), 1.0f );
			}
		}

		public void PlayEatProtienBar()
		{
			if ( !_audioSetting.m_muteSoundEffect )
			{
				NGUITools.PlaySound( _protienBarEatingClip, ( _audioSetting.m_soundEffectVolume * _defaultVolumeRatio ), 1.0f );
			}
		}

		public void PlayShutterSound()
		{
			if ( !_audioSetting.m_muteSoundEffect )
			{
				NGUITools.PlaySound( _cameraShutterClip, ( _audioSetting.m_soundEffectVolume * _defaultVolumeRatio ) , 1.0f );
			}
		}

		public void PlayShortScoreCountSound()
		{
			if ( !_audioSetting.m_muteSoundEffect )
			{
				NGUITools.PlaySound( _scoreCountingShortClip, ( _audioSetting.m_soundEffectVolume * _defaultVolumeRatio ), 1.0f );
			}
		}
		
		public void PlayScoreCountSound()
		{
			if ( !_audioSetting.m_muteSoundEffect )
			{
				NGUITools.PlaySound( _scoreCountingClip, ( _audioSetting.m_soundEffectVolume * _defaultVolumeRatio ), 1.0f );
			}
		}
		
		/// <summary>
		/// Unlike the other clips, this one checks the music mute and uses music volume, so muting
		/// sound effects does not silence it.
		/// </summary>
		public void PlayHighScoreMusic()
		{
			if ( !_audioSetting.m_muteMusic )
			{
				NGUITools.PlaySound( _newHighscoreClip, ( _audioSetting.m_musicVolume * _defaultVolumeRatio ), 1.0f );
			}
		}

		public void PlayButtonClick()
		{
			if ( !_audioSetting.m_muteSoundEffect )
			{
				// The final volume is the user sound volume times the inspector ratio, for example
				// 0.8 × 0.5 = 0.4; the 1.0 argument is the pitch.
				NGUITools.PlaySound( _buttonClickClip, ( _audioSetting.m_soundEffectVolume * _buttonClickVolumeRatio ), 1.0f );
			}
		}
		
		public void PlayPopup()
		{
			if ( !_audioSetting.m_muteSoundEffect )
			{
				NGUITools.PlaySound( _popUpClip, ( _audioSetting.m_soundEffectVolume * _popupVolumeRatio ), 1.0f );
			}
		}
	}
}
