/*
 * Tags a collider's object with a surface type and tells which surfaces raise dirt smoke.
 */
using UnityEngine;

namespace Fenrivel.Level
{
	public class ColliderInfo : MonoBehaviour
	{
        public enum ESurfaceType
        {
            NONE,
            DIRT_AND_GRASS,
            DIRT_ONLY,
            WOOD
        }

        public ESurfaceType m_surface;

        public ColliderInfo()
        {
        }

        /// <summary>
        /// True only for DIRT_AND_GRASS and DIRT_ONLY; NONE and WOOD give false.
        /// </summary>
        public static bool CanCauseDirtSmoke(ESurfaceType surfaceType)
        {
            return surfaceType == ESurfaceType.DIRT_AND_GRASS || surfaceType == ESurfaceType.DIRT_ONLY;
        }
	}
}
