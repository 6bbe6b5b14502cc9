/*
 * Read-only view of the running level: the begin and end spline points of the current segment,
 * current block info, ground and obstacle masks, several layer indices and the category of the
 * last instance block.
 */
namespace Fenrivel.Level
{
	public interface ILevelInfo
	{
		SplinePoint m_beginCurrentSplinePoint { get; }
		SplinePoint m_endCurrentSplinePoint { get; }
		InstanceBlockInfo m_currentInstantBlockInfo { get; }
		UnityEngine.LayerMask m_groundMask { get; }
		UnityEngine.LayerMask m_obstacleMask { get; }
		int m_invincibleHelperLayerIndex { get; }
		int m_groundLayerIndex { get; }
		int m_obstacleLayerIndex { get; }
		int m_unpassableObstacleLayerIndex { get; }
		int m_itemLayerIndex { get; }
		int m_triggerEventLayerIndex { get; }
		BlockInfo.EBlockCategory m_lastInstanceBlockCategory { get; }
	}
}
