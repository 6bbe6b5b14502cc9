/*
 * A placement marker that names which obstacle list to draw from and can snap itself down onto the
 * ground below.
 */
using UnityEngine;

namespace Fenrivel.Level {
    public class ObstacleMarkPos : MonoBehaviour {

        public string KeyToObstacleList = string.Empty;
        public float RandomPlacementOffset;
        public bool UsedForInvincible;
        public bool UseThunking = true;

        public GameObject m_obstacleObject { get; set; }
                
        public void AdjustPosition() {
            if (UseThunking) {
                const float RAY_CAST_DISTANCE = 5.0f;
                RaycastHit hit = new RaycastHit();
                int playerLayerIndex = LayerMask.NameToLayer("PlayerGround");

                // Casts up to 5 units straight down, hitting only the PlayerGround layer. A hit
                // 1.2 units below moves the marker by -1.2 so it rests on the surface. With no hit
                // it stays where it is.
                if (Physics.Raycast(transform.position, -Vector3.up, out hit, RAY_CAST_DISTANCE, 1 << playerLayerIndex)) {
                    float distance = -hit.distance;
                    transform.Translate(0, distance, 0);
                }
            }
        }
    }
}
