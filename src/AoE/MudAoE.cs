/*
 * Applies a mud game effect to riders inside this trigger volume. OnTriggerEnter and OnTriggerStay
 * both pass the collider to ApplyMudEffect. ApplyMudEffect finds the rider through a per-collider
 * cache, then either refreshes an existing MUD effect or adds a new MudEffect built with
 * m_beastPrefab. The cache matters because this work repeats on every physics step that a collider
 * stays inside.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fenrivel.AoE
{
	public class MudAoE : AoEBase 
	{

		public MudBeast m_beastPrefab;
		
		Dictionary<int, Fenrivel.BikePlayer.Player> _playerDict; //cache player component
		
		public MudAoE()
			:base()
		{
			
		}
		
		protected override void Awake()
		{
			base.Awake ();
			// The cache is created here, so the trigger callbacks depend on Awake having run
			// first.
			_playerDict = new Dictionary<int , Fenrivel.BikePlayer.Player>();
		}
		
		Fenrivel.BikePlayer.Player GetPlayer( Collider collider)
		{
			Fenrivel.BikePlayer.Player player;
			var col_ID = collider.GetInstanceID();
			if( _playerDict.TryGetValue( col_ID , out player) )
			{
				return player;
			}
			else
			{
				var playerComponent = collider.attachedRigidbody != null ? collider.attachedRigidbody.GetComponent( typeof(Fenrivel.BikePlayer.Player) ) : null;
				player = playerComponent as Fenrivel.BikePlayer.Player;
			}
			// Misses are cached as well, so a collider with no Player on its rigidbody maps to
			// null and is never searched again.
			_playerDict.Add( col_ID , player);
			return player;
		}
		
		void ApplyMudEffect( Collider collider )
		{
			var player = GetPlayer ( collider );
			// An existing mud effect is refreshed rather than stacked; riders whose m_safetyType
			// is below EST_TURN_OBSTACLES get nothing.
			if( player != null && player.m_safetyType >= Fenrivel.BikePlayer.Player.ESafetyType.EST_TURN_OBSTACLES && !player.RefreshExistEffect( Fenrivel.BikePlayer.GameEffect.EGameEffectType.MUD ) )
			{
				var mudEffect = new Fenrivel.BikePlayer.GameEffect.MudEffect( player , m_beastPrefab , null );
				player.ApplyGameEffect( mudEffect );
			}
		}
		
		void OnDestroy()
		{
			_playerDict.Clear();
			_playerDict = null;
		}
		
		void OnTriggerEnter( Collider collider )
		{
			ApplyMudEffect( collider );
		}
		
		void OnTriggerStay( Collider collider )
		{
			ApplyMudEffect( collider );
		}
	}
}
