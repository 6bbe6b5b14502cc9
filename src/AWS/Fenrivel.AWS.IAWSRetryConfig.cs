/*
 * A read-only contract for retry settings: maximum collision count, a float time slot, and a
 * maximum retry count.
 */
namespace Fenrivel.AWS
{
	public interface IAWSRetryConfig
	{
		int m_maxCollisionth { get; }
		float m_collisionTimeSlot { get; }
		int m_maxRetry { get; }
	}
}
