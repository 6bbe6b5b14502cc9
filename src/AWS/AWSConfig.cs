/*
 * Holds the serialized service endpoint and retry settings and exposes them read-only. As an
 * IAWSRetryConfig it feeds AWSElasticRequest, which takes m_maxRetry as its retry budget and
 * passes the collision cap and time slot to ExponentialBackoff, where the slot is multiplied into
 * a wait in seconds.
 */
using UnityEngine;

namespace Fenrivel.AWS
{
	public class AWSConfig : ScriptableObject, IAWSRetryConfig
	{
		[SerializeField]
		private string _elasticBeanStalkURL = string.Empty;
		[SerializeField]
		private int _maxCollisionth = 5;
		[SerializeField]
		private float _collisionTimeSlot = 2;
		[SerializeField]
		private int _maxRetry = 2;
		
		public string m_elasticBeanStalkURL
        {
        	get{
				return _elasticBeanStalkURL; 
			}
        }
		
        public int m_maxCollisionth
        {
        	get{
				return _maxCollisionth; 
			}
        }

        public float m_collisionTimeSlot
        {
        	get{
				return _collisionTimeSlot; 
			}
        }
		
        public int m_maxRetry
        {
        	get{
				return _maxRetry; 
			}
        }
	}
}
