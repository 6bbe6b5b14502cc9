/*
 * A query contract for skill parameters: each Get method returns durations and multipliers through
 * out parameters, OwnThisTrick checks ownership of a trick, and PrintAllTricks is a further
 * method.
 */
using Fenrivel.Items;
using System.Collections.Generic;
using UnityEngine;
namespace Fenrivel
{
	public interface ISkillManager
	{
		/// <summary>
		/// The ratio dictionaries are ordinary parameters rather than out parameters, so the caller
		/// must pass in an existing instance.
		/// </summary>
		void GetInvincibleSkillInfo ( out float duration, out bool enableSmashedWrench, Dictionary<ItemCoin.ENutCoinType, int> smashedCoinsRatio );

		void GetMagnetSkillInfo ( out float duration, out int coinMultiply );

		void GetCoinSkillInfo ( out int coinMultiply, Dictionary<ItemCoin.ENutCoinType, int> coinsRatio );

		void GetTrickSkillInfo ( out float duration, out int failedTimes, out float scoreMultiply );

		void GetFastForwardSkillInfo ( out float duration );

		bool OwnThisTrick ( Trick.ETrick trick );

		void PrintAllTricks ();
	}
}
