/*
 * Keeps one AudioSource in step with the shared audio settings for its category. Start copies the
 * current mute and volume for MUSIC or SOUND_EFFECT, then subscribes to that category's change
 * events. OnDestroy removes the same handlers. Any other m_audioType value gets neither the
 * initial values nor the subscriptions.
 */
using UnityEngine;
using Fenrivel.Setting;
using Fenrivel.Factory;

namespace Fenrivel.Audio
{
	public class AdjustAudioAccrodToAudioSetting : MonoBehaviour {

		public AudioSource m_audioSource;
		public EAudioType m_audioType;
		MTBAudioSettingContainer _audioSetting;

		void Start () 
		{
			if( m_audioSource == null )
			{
				// Falls back to the AudioSource on this GameObject. If there is none, the
				// component removes itself before _audioSetting is set, so OnDestroy returns
				// early.
				m_audioSource = audio;
				if( m_audioSource == null )
				{
					Debug.LogWarning( gameObject.name + " don't have audio source." );
					Destroy( this );
					return ;
				}
			}
			_audioSetting = ApplicationFactory.GetAudioSetting();
			if( m_audioType == EAudioType.MUSIC )
			{
				m_audioSource.mute = _audioSetting.m_muteMusic;
				m_audioSource.volume = _audioSetting.m_musicVolume;
				_audioSetting.me_onMuteMusicChange += OnMusicMute;
				_audioSetting.me_onMusicVolumeChange += OnMusicVolumeChange;
			}
			else if( m_audioType == EAudioType.SOUND_EFFECT )
			{
				m_audioSource.mute = _audioSetting.m_muteSoundEffect;
				m_audioSource.volume = _audioSetting.m_soundEffectVolume;
				_audioSetting.me_onSoundEffectVolumeChange += OnSoundEffectVolumeChange;
				_audioSetting.me_onMuteSoundEffectChange += OnSoundEffectMute;
			}
		}
		
		void OnSoundEffectVolumeChange( float volume )
		{
			m_audioSource.volume = volume;
		}

		void OnMusicVolumeChange( float volume )
		{
			m_audioSource.volume = volume;
		}
		
		void OnSoundEffectMute( bool mute )
		{
			m_audioSource.mute = mute;
		}
		
		void OnMusicMute( bool mute )
		{
			m_audioSource.mute = mute;
		}
		
		void OnDestroy()
		{
			if( _audioSetting == null )
			{
				return ;
			}
			if( m_audioType == EAudioType.MUSIC )
			{
				// Without this, the settings container would keep a reference to these handlers
				// and call them after this component is destroyed.
				_audioSetting.me_onMuteMusicChange -= OnMusicMute;
				_audioSetting.me_onMusicVolumeChange -= OnMusicVolumeChange;
			}
			else if( m_audioType == EAudioType.SOUND_EFFECT )
			{
				_audioSetting.me_onSoundEffectVolumeChange -= OnSoundEffectVolumeChange;
				_audioSetting.me_onMuteSoundEffectChange -= OnSoundEffectMute;
			}
		}
	}
}
