/*
 * Sends a "ScreenVisits:" design event with the loaded scene's name on Awake and after each level
 * load. It skips the event when the scene index matches the one last sent.
 */
using UnityEngine;

namespace Fenrivel.Analytics
{
	public class ScreenTracker : MonoBehaviour
	{
		private int? _lastLevelIndex;
		
		private void Awake()
		{
			SendEvent();
		}
		
		private void SendEvent()
		{
			if(!_lastLevelIndex.HasValue || _lastLevelIndex.Value != Application.loadedLevel)
			{
				_lastLevelIndex = Application.loadedLevel;
				GA.API.Design.NewEvent("ScreenVisits:" + Application.loadedLevelName);
			}
		}
		
		private void OnLevelWasLoaded(int level)
		{
			SendEvent();
		}
	}
}
