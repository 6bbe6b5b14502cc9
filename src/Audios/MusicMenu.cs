/*
 * Keeps a single menu music player alive across scene loads. The first instance stores itself in a
 * static field and survives loads, while any later copy destroys its own GameObject. The player
 * follows the music volume and mute settings through events. After each level load it stops the
 * music in the game scene, starts it if it is not playing in other scenes, and leaves it as is in
 * the score summary scene.
 */
using UnityEngine;
using Fenrivel.Scene;
using Fenrivel.Factory;
using Fenrivel.Setting;

namespace Fenrivel.Audios
{
	public class MusicMenu : MonoBehaviour 
	{
		private static MusicMenu _musicMenu;
		
		private AudioSource _audioSource;
		
		private MTBAudioSettingContainer _audioSetting;
		
		void Awake () 
		{
			if( _musicMenu != null )
			{
				Destroy( gameObject );
				// Also disabled, because Destroy only takes effect at the end of the frame.
				enabled = false;
				return ;
			}
			else
			{
				_musicMenu =this;
			}

			_audioSetting = ApplicationFactory.GetAudioSetting();
			
			_audioSource = audio;
			
			_audioSource.volume = _audioSetting.m_musicVolume;
			_audioSource.mute = _audioSetting.m_muteMusic;
			
			_audioSetting.me_onMusicVolumeChange += OnMusicVolumeChange;
			_audioSetting.me_onMuteMusicChange += OnMusicMute;
			
			UpdateAudioSource();
			
			DontDestroyOnLoad( gameObject );
		}
		
		private void OnMusicMute( bool mute )
		{
			_audioSource.mute = mute;
		}
		
		private void OnMusicVolumeChange( float musicVolume )
		{
			_audioSource.volume = musicVolume;
		}
		
		private void UpdateAudioSource()
		{
			if( _audioSource )
			{
				if( Application.loadedLevelName == SceneCollection.GameScene )
				{
					_audioSource.Stop();
				}
				else if( Application.loadedLevelName != SceneCollection.NewScoreSummary && !_audioSource.isPlaying )
				{
					_audioSource.Play();
				}
			}
		}
		
		void OnLevelWasLoaded( int index )
		{
			UpdateAudioSource();
		}
		
		void OnApplicationQuit()
		{
			if( _audioSetting != null )
			{
				_audioSetting.me_onMusicVolumeChange -= OnMusicVolumeChange;
				_audioSetting.me_onMuteMusicChange -= OnMusicMute;
			}
		}
	}
}
