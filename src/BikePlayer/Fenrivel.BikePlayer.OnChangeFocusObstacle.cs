/*
 * A callback type that receives the obstacle losing focus and the one gaining it.
 */
using Fenrivel.Level;
namespace Fenrivel.BikePlayer
{
	public delegate void OnChangeFocusObstacle( ObstacleInfo lostFocus, ObstacleInfo newFocus );
}
