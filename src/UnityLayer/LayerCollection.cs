using UnityEngine;

namespace Fenrivel.UnityLayer
{
	/// <summary>
	/// The layers the player's colliders move between, looked up by the names that Player,
	/// FastForwardEffect and LevelConstructor use.
	/// </summary>
	public static class LayerCollection
	{
		public static readonly int PLAYER_OBSTACLE_LAYER_INT = LayerMask.NameToLayer("PlayerObstacle");
		public static readonly int PLAYER_INVINCIBLE_LAYER_INT = LayerMask.NameToLayer("InvinciblePlayer");
		public static readonly int PLAYER_COLLIDER_LAYER_INT = LayerMask.NameToLayer("PlayerCollider");
		public static readonly int PLAYER_WHEEL_LAYER_INT = LayerMask.NameToLayer("WheelMeshCollider");
	}
}
