/*
 * A contract for reading a real-time clock value and its per-frame delta.
 */
namespace Fenrivel
{
	public interface IRealTimeData
	{
		float m_realTime{ get; }

		float m_realTimeDelta{ get; }
	}
}
