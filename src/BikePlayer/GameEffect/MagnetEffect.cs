/*
 * Pulls nearby items to the player for a set time and carries a coin multiplier that
 * GameEffectManager reads. Each LateUpdate first scans a sphere around the player for collectable
 * items. It reparents new ones to the player transform and drops tracked ones that are destroyed
 * or collected. It then eases each tracked item toward a point one unit above the player and
 * collects it once close. OnDeapply hands every still-tracked item to DestroyOrPutBackToPool.
 */
using UnityEngine;
using System.Collections.Generic;

using Fenrivel.Events;
using Fenrivel.Items;

namespace Fenrivel.BikePlayer.GameEffect
{
	public class MagnetEffect : PositiveGameEffectBase
	{
		public int m_coinMultiply
		{
			get; private set;
		}
		
		private const float MAGNET_RADIUS = 5f;
		
		private Transform _playerTransform;
		/// <summary>
		/// Tracked items are keyed by GetInstanceID, which also keeps the same item from being
		/// added twice.
		/// </summary>
		private Dictionary<int, ItemBase> _magnetizedItems;
		private List<int> _toRemoveMagnetizedCoin;
		private LayerMask _itemLayerMask;
		private PlayerMagnetRenderer _playerMagnetRenderer;
		
		public MagnetEffect (Transform playerTransform, PlayerMagnetRenderer playerMagnetRenderer, 
										float duration, int multiply, GameObject particleEffectPrefab) : 
		base(duration, EGameEffectType.COIN_MAGNET, particleEffectPrefab)
		{
			_playerTransform = playerTransform;
			this.m_currentDuration = duration;
			this.m_stackNumber = 1;
			
			_magnetizedItems = new Dictionary<int, ItemBase>();
			_toRemoveMagnetizedCoin = new List<int>();
			// Turns the layer index into a one-bit mask for OverlapSphere.
			_itemLayerMask = 1 << LayerMask.NameToLayer("Item");
			
			_playerMagnetRenderer = playerMagnetRenderer;
			
			m_coinMultiply = multiply;
		}
		
		public override int m_stackNumber
		{
			get; protected set;
		}
		
		public override float m_currentDuration
		{
			get; protected set;
		}
		
		public override bool m_IsExpire
		{
			get
			{
				return m_currentDuration <= 0f;
			}
		}
		
		public override void RefreshEffect(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
			this.m_currentDuration = m_duration;
		}
		
		public override bool CanApply (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
			return true;
		}
		
		public override void OnApply (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager,
										 GameObject parentGameObject, EventMonoBehavior eventSender)
		{
			eventSender.SendEvent(EMTBEventType.MAGNET_EFFECT_ON);
			
			base.OnApply(iplayerGameEffect, gameEffectManager, parentGameObject, eventSender);
			
			_playerMagnetRenderer.enabled = true;
		}
		
		public override void OnDeapply (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager,
										   EventMonoBehavior eventSender)
		{
			eventSender.SendEvent(EMTBEventType.MAGNET_EFFECT_OFF);
			
			_playerMagnetRenderer.enabled = false;
			
			foreach(ItemBase magnetizedItem in _magnetizedItems.Values)
			{
				magnetizedItem.DestroyOrPutBackToPool();
			}
			
			_magnetizedItems.Clear();
		}
		
		public override void Update(IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
			this.m_currentDuration -= Time.deltaTime;
		}
		
		private void UpdateMagnetizedCoinDict()
		{
			Collider[] itemColliders = Physics.OverlapSphere(_playerTransform.position, MAGNET_RADIUS,
			                                                 (int)_itemLayerMask);
			foreach(Collider itemCollider in itemColliders)
			{
				if (itemCollider.CompareTag("Item"))
				{
					ItemBase item = itemCollider.GetComponent(typeof(ItemBase)) as ItemBase;
					if ( !item.m_isCollected &&  !item.m_magnetizeDisabled
					   && !_magnetizedItems.ContainsKey(item.GetInstanceID()) )
					{
						// An energy item found while another energy item is tracked gets
						// m_magnetizeDisabled set on the item itself. Nothing here clears that
						// flag, so later scans skip the item.
						if ( item.GetItemType () == ItemBase.EItemtype.ESIT_ENERGY )
						{
							// avoid magnitize two energy bubble at the same time
							foreach( KeyValuePair<int, ItemBase> magnetizedItem in _magnetizedItems )
							{
								if ( magnetizedItem.Value.GetItemType () == ItemBase.EItemtype.ESIT_ENERGY )
								{
									item.m_magnetizeDisabled = true;
									break;
								}
							}
						}
						
						if (!item.m_magnetizeDisabled)
						{
							// Parenting makes the item move with the player, so the easing below
							// only has to work in local positions.
							itemCollider.gameObject.transform.parent = _playerTransform;
							_magnetizedItems.Add(item.GetInstanceID(), item);
						}
					}
				}
			}
			
			foreach( KeyValuePair<int, ItemBase> item in _magnetizedItems )
			{
				// The null check also catches items Unity has destroyed, because a destroyed
				// UnityEngine.Object compares equal to null.
				if( item.Value == null || item.Value.m_isCollected )
				{
					_toRemoveMagnetizedCoin.Add (item.Key);
				}
			}
			
			foreach(int key in _toRemoveMagnetizedCoin)
			{
				_magnetizedItems.Remove(key);
			}
			_toRemoveMagnetizedCoin.Clear();
		}
		
		private void UpdateMagnetizedCoinPos()
		{
			foreach(ItemBase item in _magnetizedItems.Values)
			{
				Vector3 localPos = item.transform.localPosition;
				
				// Moves deltaTime times 6 of the remaining way to (0, 1, 0) in player space. At 60
				// frames per second, that is 10 percent per frame.
				item.transform.localPosition = Vector3.Lerp(localPos, Vector3.up, Time.deltaTime * 6f);
				// Tests the position from before this frame's move. A squared length under 1.5,
				// about 1.22 units from the player origin, collects the item, and the next scan
				// drops it from tracking.
				if(localPos.sqrMagnitude < 1.5f)
				{
					item.Collect(_playerTransform.gameObject);
				}
			}
		}
		
		public override void LateUpdate (IPlayerGameEffect iplayerGameEffect, GameEffectManager gameEffectManager)
		{
			UpdateMagnetizedCoinDict();
			UpdateMagnetizedCoinPos();
		}
		
		public override void DrawGizmos ()
		{
			Gizmos.DrawWireSphere(_playerTransform.position, MAGNET_RADIUS);
		}
	}
}
