/*
 * Turns a left or right side-step request into a target sideways offset and starts the step on the
 * bike controller, ignoring requests while a step is already running.
 */
using UnityEngine;
using Fenrivel.Level;

namespace Fenrivel.BikePlayer
{
	public class PlayerSideSteppingState
	{
		BikeController _bikeController;
		readonly float _sideStepDuration = .5f;

		public PlayerSideSteppingState (BikeController bikeController)
		{
			_bikeController = bikeController;
		}

		public bool m_isStepping { get { return _bikeController.m_isSideStepping; } }


		private Lane GetCurrentLaneObject ()
		{
			// Casts from one unit above the player straight down for up to 5 units and returns the
			// Lane on the hit collider, or null.
			Ray ray = new Ray (_bikeController.m_player.transform.position + 1 * Vector3.up, Vector3.down);
			RaycastHit hit = new RaycastHit ();
			if (Physics.Raycast (ray, out hit, 5)) {
				return hit.collider.gameObject.GetComponent (typeof(Lane)) as Lane;
			}
			return null;
		}

		public void SideStep (ESideStepDir direction)
		{
			if (m_isStepping) {
				return;
			}

			float next = float.NaN;
			Lane currentLane = GetCurrentLaneObject ();
			if (currentLane != null) {
				if (direction == ESideStepDir.LEFT && currentLane.m_leftLane != null) {
					next = currentLane.m_leftLane.transform.position.x - _bikeController.m_player.transform.position.x;
				} else if (direction == ESideStepDir.RIGHT && currentLane.m_rightLane != null) {
					next = currentLane.m_rightLane.transform.position.x - _bikeController.m_player.transform.position.x;
				}
			} else {
				// Without a lane, the offset snaps among -0.5, 0 and +0.5 of the maximum: with max
				// 4 and offset 2, LEFT gives 0; with offset 0 it gives -2; with offset -2 neither
				// branch holds, next stays NaN and no step starts.
				float curOffset = _bikeController.m_OffsetX;
				float maxOffSet = _bikeController.m_MaxOffSetX;
				if (direction == ESideStepDir.LEFT) {						
					if (curOffset > 0.3f * maxOffSet) {
						next = 0;
					} else if (curOffset > -0.5f * maxOffSet) {
						next = -0.5f * maxOffSet;
					}
				} else if (direction == ESideStepDir.RIGHT) {
					if (curOffset < -0.3f * maxOffSet) {
						next = 0;
					} else if (curOffset < 0.5f * maxOffSet) {
						next = 0.5f * maxOffSet;
					}
				}
			}

			if (!float.IsNaN (next)) {
				SideStep (next);
			}
		}

		public void SideStep (float targetOffset)
		{
			float currentOffset = _bikeController.m_OffsetX;
			// The speed covers the remaining distance in 0.5 s: going from offset 0 to 2 gives 4
			// units per second.
			float sideSpeed = (targetOffset - currentOffset) / _sideStepDuration;

			// The value is g·T²/8, the peak height of a ballistic jump that returns to the ground
			// after T seconds; with g 9.81 and T 0.5 it is about 0.31.
			_bikeController.Jump (-Physics.gravity.y * .125f * _sideStepDuration * _sideStepDuration);

			_bikeController.SideStep (sideSpeed, targetOffset);
		}
	}
}
