/*
 * Keeps the player's active effects in a dictionary keyed by effect type, so at most one effect of
 * each type is held. ApplyGameEffect either refreshes the held effect of that type or applies and
 * stores the new one. Update ticks each effect, collects the expired types, and then deapplies and
 * removes them. LateUpdate calls the held effects in enum order. Removals during iteration go
 * through the shared _toRemoveEffect list, which is filled in one pass and cleared after the
 * second.
 */
using UnityEngine;
using System.Collections.Generic;

using Fenrivel.Items;
using Fenrivel.Events;

namespace Fenrivel.BikePlayer.GameEffect
{
	public class GameEffectManager
	{
		public GameEffectManager (Player player)
		{
			// The same Player object serves both as the effect target and as the event sender
			// passed to every effect.
			_IplayerGameEffect = player;
			_eventSender = player;
			_gameEffectDict = new Dictionary<EGameEffectType, GameEffectBase>();
			_toRemoveEffect = new List<EGameEffectType>();
		}
		
		public int GetMaxCoinCollectedMultiply()
		{
			int maxMultiply = 1;
			foreach(KeyValuePair<EGameEffectType, GameEffectBase> gameEffectPair in _gameEffectDict)
			{
				if (gameEffectPair.Key == EGameEffectType.COIN_MAGNET)
				{
					// Only one COIN_MAGNET entry can exist, and it must be a MagnetEffect for this
					// cast. The method returns that entry's multiplier, or 1 if none is held or
					// its multiplier is below 1.
					MagnetEffect magnetEffect = (MagnetEffect) gameEffectPair.Value;
					if (maxMultiply < magnetEffect.m_coinMultiply)
					{
						maxMultiply = magnetEffect.m_coinMultiply;
					}
				}
			}
			
			return maxMultiply;
		}
		
		public void Reset()
		{
			foreach (EGameEffectType type in _gameEffectDict.Keys)
			{
				_toRemoveEffect.Add(type);
			}
			
			foreach (EGameEffectType type in _toRemoveEffect)
			{
				DeapplyGameEffect (type);
			}
			
			_toRemoveEffect.Clear();
		}
		
		public bool HaveGameEffect(EGameEffectType type)
		{
			return _gameEffectDict.ContainsKey(type);
		}
		
		public bool RefreshExistEffect(EGameEffectType type)
		{
			GameEffectBase gameEffect = null;
			if( _gameEffectDict.TryGetValue(type, out gameEffect) )
			{
				gameEffect.RefreshEffect(_IplayerGameEffect, this);
				return true;
			}
			
			return false;
		}
		
		public bool ApplyGameEffect(GameEffectBase gameEffect, GameObject parentGameObject)
		{
			GameEffectBase oldEffect = null;
			// A second effect of an already held type is never applied. The existing one is
			// refreshed, the passed object is dropped, and the call still reports success.
			if ( _gameEffectDict.TryGetValue (gameEffect.m_type, out oldEffect) )
			{
				// refresh duration
				oldEffect.RefreshEffect (_IplayerGameEffect, this);
				return true;
			}
			if ( gameEffect.CanApply (_IplayerGameEffect, this ) )
			{
				// OnApply runs before the effect is stored, so anything it asks of the manager
				// does not yet see this effect.
				gameEffect.OnApply (_IplayerGameEffect, this, parentGameObject, _eventSender);
				_gameEffectDict.Add (gameEffect.m_type, gameEffect);
				return true;
			}
			
			return false;
		}
		
		public void DeapplyGameEffect (EGameEffectType type)
		{
			GameEffectBase gameEffect = null;
			if( _gameEffectDict.TryGetValue(type, out gameEffect) )
			{
				gameEffect.OnDeapply (_IplayerGameEffect, this, _eventSender);
				_gameEffectDict.Remove(type);
			}
		}
		
		public bool DeapplyFirstOccurenceNegativeEffect()
		{
			GameEffectBase holdEffect = null;
			// Which negative effect counts as first follows Dictionary enumeration order, which is
			// not guaranteed. The loop only remembers the effect and breaks, so the removal
			// happens after enumeration has ended.
			foreach (KeyValuePair<EGameEffectType, GameEffectBase> gameEffect in _gameEffectDict)
			{
				if ( !gameEffect.Value.m_IsGoodEffect )
				{
					holdEffect = gameEffect.Value;
					break;
				}
			}
			if (holdEffect != null)
			{
				holdEffect.OnDeapply (_IplayerGameEffect, this, _eventSender);
				_gameEffectDict.Remove (holdEffect.m_type);
				return true;
			}
			
			return false;
		}
		
		public int CountGoodEffect()
		{
			int goodEffectCount = 0;
			foreach (GameEffectBase goodEffect in _gameEffectDict.Values)
			{
				if (goodEffect.m_IsGoodEffect)
				{
					goodEffectCount++;	
				}
			}

			return goodEffectCount;
		}

		public int CountNegativeEffect()
		{
			int negativeEffectCount = 0;
			foreach (GameEffectBase negativeEffect in _gameEffectDict.Values)
			{
				if (!negativeEffect.m_IsGoodEffect)
				{
					negativeEffectCount++;	
				}
			}
			
			return negativeEffectCount;
		}
		
		public List<GameEffectBase> GetNegativeEffects()
		{
			List<GameEffectBase> negativeEffectList = new List<GameEffectBase>();
			foreach (GameEffectBase negativeEffect in _gameEffectDict.Values)
			{
				if (!negativeEffect.m_IsGoodEffect)
				{
					negativeEffectList.Add(negativeEffect);
				}
			}
			
			return negativeEffectList;
		}
		
		public List<GameEffectBase> GetGoodEffects()
		{
			List<GameEffectBase> goodEffectList = new List<GameEffectBase>();
			foreach (GameEffectBase goodEffect in _gameEffectDict.Values)
			{
				if (goodEffect.m_IsGoodEffect)
				{
					goodEffectList.Add(goodEffect);
				}
			}
			
			return goodEffectList;
		}
		
		public void DrawGizmos()
		{
			foreach(KeyValuePair<EGameEffectType, GameEffectBase> gameEffectPair in _gameEffectDict)
			{
				gameEffectPair.Value.DrawGizmos();
			}
		}
		
		public void DeapplyAllGameEffects()
		{
			foreach( KeyValuePair<EGameEffectType, GameEffectBase> gameEffectPair in _gameEffectDict )
			{
				GameEffectBase gameEffect = gameEffectPair.Value;
				gameEffect.Update (_IplayerGameEffect, this);
				_toRemoveEffect.Add (gameEffectPair.Key);
			}
			
			foreach( EGameEffectType type in _toRemoveEffect )
			{
				GameEffectBase gameEffect = _gameEffectDict[type];
				gameEffect.OnDeapply(_IplayerGameEffect, this, _eventSender);
				_gameEffectDict.Remove (type);
			}
			
			_toRemoveEffect.Clear();	
		}
		
		public void Update()
		{
			foreach( KeyValuePair<EGameEffectType, GameEffectBase> gameEffectPair in _gameEffectDict )
			{
				GameEffectBase gameEffect = gameEffectPair.Value;
				gameEffect.Update (_IplayerGameEffect, this);
				if( gameEffect.m_IsExpire )
				{
					_toRemoveEffect.Add (gameEffectPair.Key);
				}
			}
			
			// Deapplying in a second pass keeps the dictionary unchanged while it is enumerated.
			// An OnDeapply that applies a follow-up effect, as InvincibleEffect does, adds it
			// here, and the new effect first updates on the next frame.
			foreach( EGameEffectType type in _toRemoveEffect )
			{
				GameEffectBase gameEffect = _gameEffectDict[type];
				gameEffect.OnDeapply(_IplayerGameEffect, this, _eventSender);
				_gameEffectDict.Remove (type);
			}
			
			_toRemoveEffect.Clear();
		}

		public void LateUpdate()
		{
			// Steps through each enum value from INVINCIBLE up to, but not including, MAXIMUM.
			// Held effects therefore get LateUpdate in enum order rather than dictionary order,
			// and a type outside that range is never called.
			for( EGameEffectType type = EGameEffectType.INVINCIBLE; type != EGameEffectType.MAXIMUM; type ++ )
			{
				if( _gameEffectDict.ContainsKey (type) )
				{
					_gameEffectDict[type].LateUpdate (_IplayerGameEffect, this);
				}
			}
		}
		
		private Dictionary<EGameEffectType, GameEffectBase> _gameEffectDict;
		/// <summary>
		/// Scratch list shared by Reset, Update and DeapplyAllGameEffects, and cleared at the end
		/// of each.
		/// </summary>
		private List<EGameEffectType> _toRemoveEffect;
		private IPlayerGameEffect _IplayerGameEffect;
		private EventMonoBehavior _eventSender;
	}
}
