/*
 * Loads the game settings from the given folder when it is constructed and exposes the result
 * read-only.
 */
using Fenrivel.Facebook;
using Fenrivel.Utility;
using UnityEngine;

namespace Fenrivel.Setting
{
	public class GameSettingManager
	{	
		public GameSettingManager(string folderPath, MonoCallback monoCallback)
		{
			m_gameSetting = new GameSetting(folderPath);
		}

		public GameSetting m_gameSetting { get; private set; }
	}
}
