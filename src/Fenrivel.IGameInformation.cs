/*
 * A read-only snapshot contract for the game state: distance, coins, energy, score, pause flags,
 * player position and direction, lives, wrenches, level and the related managers. Every member is
 * a getter, so nothing can be changed through this interface. Difficulty and skill data are
 * reached through the nested IGameDifficultyInfo and ISkillManager.
 */
using Fenrivel.BikePlayer;
using Fenrivel.Trick;
using System.Collections.Generic;
using UnityEngine;
namespace Fenrivel
{
	public interface IGameInformation
	{
		float m_totalDistance{ get; }

		int m_coinCount{ get; }

		string m_eventRequestMessage{ get; }

		float m_speed{ get; }

		int m_speedUpAccelator{ get; }

		float m_energyValue{ get; }

		float m_energyPercentage{ get; }

		List<ETrick> m_availableTricks{ get; }

		float m_trickDurationMax{ get; }

		float m_extraEnergy{ get; }

		float m_playedTime{ get; }

		/// <summary>
		/// Gives access to the nested difficulty data instead of copying its fields here.
		/// </summary>
		IGameDifficultyInfo m_difficultyInfo{ get; }

		uint m_playerLifeCount{ get; }

		uint m_totalWrenchCounts{ get; }

		int m_wrenchNumberToContinue{ get; }

		int m_score{ get; }

		/// <summary>
		/// Typed as GameManager.EState, so this reports the manager's own state enum.
		/// </summary>
		GameManager.EState m_gameManagerState{ get; }

		Vector3 m_currentTangentDirection{ get; }

		Vector3 m_currentPlayerPosition{ get; }

		bool m_isPausing { get; }

		bool m_isPausedByInGameMenu { get; }

		ISkillManager m_skillManager { get; }

		bool m_haveInvincibleEffect { get; }

		bool m_haveFastStartEffect{ get; }

		bool m_changeLevelByScore{get;}

		int m_gameLevelIndex{get;}

		TutorialManager m_tutorialManager { get; }
	}
}
