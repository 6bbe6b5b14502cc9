/*
 * Knocks the friend badges away when the player's badge drops. StartPlay subscribes to the
 * player's explosion drop and starts it. When the drop signals, every friend's rigidbody is pushed
 * out from the player's position and spun, and then me_onFinishExplosion fires. Initialize stores
 * the badges once only, and the component disables itself in Awake, so all its work runs through
 * calls and callbacks.
 */
namespace Fenrivel.HUD.NewRank {
	using UnityEngine;
	using System;

	public class RankDropDownExplosionManager : MonoBehaviour {
		public event Action me_onFinishExplosion; 

		private PlayerNewRankHUD[] _friends;
		private PlayerNewRankHUD _player;

		private bool _initialize;

		private void Awake()
		{
			this._initialize = false;
			this.enabled = false;
		}

		public void Initialize(PlayerNewRankHUD[] friends, PlayerNewRankHUD player)
		{
			if(this._initialize == false)
			{
				this._initialize = true;
				this._friends = friends;
				this._player = player;
			}
		}

		public void StartPlay()
		{
			// The player must have an explosion drop here, and m_canThisRankExplode reports
			// whether it does.
			this._player.m_explosionDrop.me_onExplosion += this.AddExplosion;
			this._player.m_explosionDrop.DropExplosion();
		}

		private void AddExplosion()
		{
			Vector3 pos = this._player.rigidbody.position;
			for(int i = 0; i < this._friends.Length; ++i)
			{
				Rigidbody rigid = this._friends[i].m_rigidBody;
				rigid.AddExplosionForce(80.0f, pos, 2.0f);
				
				// Friends on either side of the player get spins of opposite direction about z,
				// applied as an instant velocity change.
				if(rigid.position.x > pos.x)
				{
					rigid.AddTorque(new Vector3(0.0f, 0.0f, -1.0f), ForceMode.VelocityChange);
				}
				else
				{
					rigid.AddTorque(new Vector3(0.0f, 0.0f, 1.0f), ForceMode.VelocityChange);
				}
			}

			if(this.me_onFinishExplosion != null)
			{
				this.me_onFinishExplosion();
			}
		}		
	}
}
