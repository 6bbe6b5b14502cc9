/*
 * Starts Everyplay video recording at scene start when the game setting enables it and the device
 * supports recording. It starts again whenever Everyplay raises ReadyForRecording. The handler is
 * subscribed only when the setting read in Start is on, and OnDestroy unsubscribes under the same
 * condition.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.Setting;

namespace Fenrivel.Replay
{
	public class EveryplayRecordManager : EventMonoBehavior
	{
        private bool _everyplayEnabled = false;
		
 		// Use this for initialization
		private void Start ()
		{
			InitializeEventClient();
			OtherSetting otherSetting = ApplicationFactory.GetGameSetting().m_otherSetting;
			_everyplayEnabled = otherSetting.m_everyplayEnabled;
			
			if (_everyplayEnabled)
			{
				Everyplay.ReadyForRecording += OnReadyForRecording;
			
				if (CanRecordVideo())
				{
					Everyplay.StartRecording();
				}
			}
		}
		
		private bool CanRecordVideo()
		{
			return _everyplayEnabled && Everyplay.IsRecordingSupported();
		}
		
		/// <summary>
		/// The event's flag is ignored; whether to record comes from the setting and the support
		/// check.
		/// </summary>
		private void OnReadyForRecording (bool enabled) 
		{ 
			if (CanRecordVideo())
			{
				Everyplay.StartRecording();
			}
		}
		
		public override void OnDestroy()
		{
			base.OnDestroy();
			if (_everyplayEnabled)
			{
				Everyplay.ReadyForRecording -= OnReadyForRecording;					
			}
		}
    }
}
