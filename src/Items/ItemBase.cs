using UnityEngine;
using PathologicalGames;
using Fenrivel.BikePlayer;

namespace Fenrivel.Items
{
	/// <summary>
	/// A collectible of the run. The rider collects it by riding through its trigger, or a magnet
	/// pulls it in; it gives the rider what it is worth, then goes back to its pool (or is
	/// destroyed when it came from none).
	/// </summary>
	public abstract class ItemBase : MonoBehaviour
	{
		public enum EItemtype
		{
			ESIT_COIN,
			ESIT_SCORE,
			ESIT_ENERGY,
			ESIT_ARMOR,
			ESIT_MAGNET,
			ESIT_FAST_FORWARD,
		}

		/// <summary>
		/// ItemPlacementManager hands power-ups an interval scale of 5, or 10 under the power-up
		/// time booster; the skill's duration is scaled by it against this, so the booster doubles it.
		/// </summary>
		protected const float NORMAL_INTERVAL_SCALE = 5.0f;

		protected SpawnPool _pool;
		protected float _intervalScale = NORMAL_INTERVAL_SCALE;

		public bool m_isCollected { get; private set; }
		public bool m_magnetizeDisabled { get; set; }

		public abstract EItemtype GetItemType();

		protected abstract void OnCollected(Player player);

		/// <summary>
		/// Pooled items are used again: the spawner resets them before they are placed.
		/// </summary>
		public virtual void Reset()
		{
			m_isCollected = false;
			m_magnetizeDisabled = false;
		}

		protected ISkillManager GetSkillManager()
		{
			GameManager gameManager = GameObject.FindWithTag("GameManager").GetComponent(typeof(GameManager)) as GameManager;
			return gameManager.m_skillManager;
		}

		void OnTriggerEnter(Collider other)
		{
			Rigidbody body = other.attachedRigidbody;
			if (body != null && body.GetComponent(typeof(Player)) != null)
			{
				Collect(body.gameObject);
			}
		}

		public void Collect(GameObject playerObject)
		{
			if (m_isCollected)
			{
				return;
			}
			m_isCollected = true;
			OnCollected(playerObject.GetComponent(typeof(Player)) as Player);
			DestroyOrPutBackToPool();
		}

		public void DestroyOrPutBackToPool()
		{
			if (_pool != null)
			{
				_pool.Despawn(transform);
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}
}
