/*
 * Asset tying a sequence of gesture point IDs to a trick, with its rank, upgrade bonus, icon,
 * price tier and lock data. Both lock checks consult the local player profile first, so an owned
 * trick is never reported as locked.
 */
using UnityEngine;
using Fenrivel.Trick;
using Fenrivel.Setting;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.ContentLock;
using Fenrivel.Factory;

namespace Fenrivel.HUD
{
	public class GesturePattern : ScriptableObject
	{
		#region Define Public Variable
		
		public int[] 				m_patterns;
		
		public ETrick				m_trick;
		public ETrickRank			m_trickRank;
		
		public Fenrivel.BikePlayer.ObjectUpgradeElement m_skillBonus;
		
		public Texture2D			m_icon;
		
		public int					m_wrenchPriceTier;
		
		[SerializeField]
		public ContentLockInfo		m_contentLockInfo;
		
		#endregion
		
		#region Define Public UnityEngine.MonoBehavior's Variable
		
		[SerializeField]
		public string				_descriptionKey;
		#endregion
		
		#region Define Public Property
		
		/// <summary>
		/// Computed from the tier on each read.
		/// </summary>
		public uint 				m_wrenchPrice   { get { return VirtualEconomicManager.GetWrenchPrice(m_wrenchPriceTier); } }

		#endregion	
		
		#region Define Public Method
		
		/// <summary>
		/// Marks the trick as owned in the local profile, after which isLocked and isLockedAtLevel
		/// return false.
		/// </summary>
		public void Unlock()
		{
			Fenrivel.BikePlayer.Profile.PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
		
			profile.AddOwnTrick(m_trick);
		}
		
		/// <summary>
		/// Returns false when the trick is owned or there is no lock info; otherwise the lock info
		/// decides for the given level.
		/// </summary>
		public bool isLockedAtLevel(int level)
		{
			Fenrivel.BikePlayer.Profile.PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			
			if (profile.OwnThisTrick(m_trick) || m_contentLockInfo == null)
			{
				return false;
			}

			return m_contentLockInfo.IsStillLockedAtLevel( level );
		}
		
		public bool isLocked()
		{
			Fenrivel.BikePlayer.Profile.PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			
			if (profile.OwnThisTrick(m_trick) || m_contentLockInfo == null)
			{
				return false;
			}

			return m_contentLockInfo.IsStillLocked( );
		}
		
		#endregion
	}
}
