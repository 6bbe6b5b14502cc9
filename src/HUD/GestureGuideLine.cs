/*
 * Draws a gesture pattern as a static line through gesture points and, when a trail prefab is
 * given, loops a trail along the same path. It is a plain class, so its owner must call Update
 * with the frame time. The trail runs a three-state cycle: STARTING waits a set number of updates,
 * and RUNNING moves the trail head from the first point to the last at 1.5 normalized units per
 * second. ENDING then waits the fade time, resets the trail to the start and returns to STARTING.
 */
using UnityEngine;

namespace Fenrivel.HUD{
	public class GestureGuideLine {
		private GesturePattern _gesturePattern;
		private Transform _gestureTransform;
		private GesturePoint[] _gesturePoints;
		private GestureLineRenderer _staticLine;
		private TrailRenderer _animateLine;
		/// <summary>
		/// Used both as the trail's lifetime and as the pause after the head reaches the end, so
		/// the tail fades out before the loop restarts.
		/// </summary>
		private readonly float _animateLineFadeTime;
		private Transform _animateLineCachTransform;
		private float _normalizeDistance;
		/// <summary>
		/// Indices into _gesturePoints in drawing order, copied from the pattern.
		/// </summary>
		private int[] _patternPoints;
		private ETrailState _trailState;
		private int _waitFrame;
		private float _waitTime;
		
		private enum ETrailState{
			STARTING,
			RUNNING,
			ENDING
		}

		#region Public API
		public GestureGuideLine(
			Transform gestureTransform, 
			int hudLayerIndex, 
			float _worldUnitPerPixel, 
			GestureLineRenderer staticGuideLinePrefab,
			TrailRenderer animateGuideLinePrefab,
			GesturePoint[] gesturePoints){
			_gestureTransform = gestureTransform;
			_gesturePoints = gesturePoints;
			_normalizeDistance = 0;
			_animateLineFadeTime = 0.175f;			
			// The static line sits at local depth 1 and the trail at depth 2 under the gesture
			// transform.
			_staticLine = (GestureLineRenderer)CreateLineOrTrailGO(_gestureTransform, 1f, staticGuideLinePrefab);
			if(animateGuideLinePrefab != null){
				_animateLine = (TrailRenderer)CreateLineOrTrailGO(_gestureTransform, 2f, animateGuideLinePrefab);
				_animateLineCachTransform = _animateLine.transform;
				// Prefab widths are multiplied by world units per pixel, so a width of 8 with 0.01
				// units per pixel becomes 0.08 units.
				_animateLine.startWidth *= _worldUnitPerPixel;
				_animateLine.endWidth *= _worldUnitPerPixel;
			}				
		}
	
		public GesturePattern m_gesturePattern{
			get{
				return _gesturePattern;
			}
		}

		// tell this class which guide line to region
		public void DrawGuideLine(GesturePattern gesturePattern){	
			// Redraws only when the pattern changes, so repeated calls with the same pattern keep
			// the trail's progress.
			if(_gesturePattern != gesturePattern){
				_gesturePattern = gesturePattern;
				DrawGuildLineWithPointArray(_gesturePattern.m_patterns);	
				_waitFrame = 2;
			}
		}
		
		public void StopDrawGuideLine(){	
			// Clearing the pattern makes the next DrawGuideLine call redraw, even for the same
			// pattern.
			_gesturePattern = null;
			_staticLine.enabled = false;
			_staticLine.SetVertexCount(0);
			_normalizeDistance = 0;
			if(_animateLine != null){
				_animateLine.time = -1;
				_animateLine.enabled = false;
			}
		}
		
		public void Update(float timeDelta){
			if(_patternPoints != null && _patternPoints.Length > 0){
				UpdateAnimateGuideLine(timeDelta);
			}
		}			
		#endregion
		
		
		
		private Component CreateLineOrTrailGO(Transform parent, float depth, Component prefab){
			Component renderer = (Component)GameObject.Instantiate(prefab);
			Transform trans = renderer.transform;
			trans.parent = parent;
			trans.localPosition = new Vector3(0,0,depth);
			trans.localScale = Vector3.one;
			trans.localRotation = Quaternion.identity;
			trans.gameObject.layer = parent.gameObject.layer;
			return renderer;
		}
		
		// draw static not animate line
		public void DrawGuildLineWithPointArray(int[] patternPoints){	
			// The copy keeps later edits to the caller's array from changing the path.
			_patternPoints = patternPoints.Clone() as int[];
			_staticLine.enabled = true;			
			_staticLine.SetVertexCount(_patternPoints.Length);
			for(int loopIndex=0; loopIndex<_patternPoints.Length; ++loopIndex){
				int index = _patternPoints[loopIndex];
				_staticLine.SetPosition(loopIndex, _gesturePoints[index].m_cachTransform.localPosition);
			}
			
			_trailState = ETrailState.STARTING;
			if(_animateLine != null){
				_animateLine.enabled = true;				
			}
		}
	
		private Vector3 GetTrailLocalPos(float normalizeDistance){
			int[] thisPattern = _patternPoints;
			// Example: four points make three segments, so a distance of 0.5 maps to 1.5 and the
			// head sits halfway between the second and third points.
			float remapValue = this._normalizeDistance*(thisPattern.Length-1);
			int lowerIndex = (int)remapValue;
			float upperT = remapValue - lowerIndex;
			Vector3 lowerPos = _gesturePoints[thisPattern[lowerIndex]].m_cachTransform.localPosition;
			
			Vector3 upperPos;
			// At distance 1 the lower index is the last point, which has no next point, so it is
			// used for both ends.
			if(lowerIndex < thisPattern.Length - 1){
				upperPos = _gesturePoints[thisPattern[lowerIndex+1]].m_cachTransform.localPosition;
			}else{
				upperPos = lowerPos;
			}
			
			Vector3 pos = Vector3.Lerp(lowerPos, upperPos, upperT);
			// Keeps the trail on its own depth rather than the gesture points' depth.
			pos.z = _animateLineCachTransform.localPosition.z;
			return pos;
		}
		
		private void UpdateAnimateGuideLine(float timeDelta){
			if(_animateLine != null){
				if(_trailState == ETrailState.STARTING){
					_waitFrame--;
					if(_waitFrame <= 0){
						_animateLine.time = _animateLineFadeTime;
						_trailState = ETrailState.RUNNING;
					}
				}else if(_trailState == ETrailState.RUNNING){
					// At 1.5 per second one pass takes about 0.67 seconds; overshoot is clamped to
					// 1, so the head stays at the last point.
					_normalizeDistance += 1.5f*timeDelta;											
					if(_normalizeDistance > 1f){
						_waitTime = _animateLineFadeTime;
						_normalizeDistance = 1f;
						_trailState = ETrailState.ENDING;
					}
					
					_animateLineCachTransform.localPosition = GetTrailLocalPos(this._normalizeDistance);
				}else if(_trailState == ETrailState.ENDING){
					_waitTime -= timeDelta;
					if(_waitTime < 0){
						// The next cycle waits one update instead of two before the trail's
						// lifetime is restored.
						_waitFrame = 1;
						if(_animateLine != null){
							// The trail's lifetime is set negative while the head jumps back to
							// the first point; STARTING restores it after the wait.
							_animateLine.time = -1f;
						}
						_normalizeDistance = 0f;	
						_animateLineCachTransform.localPosition = GetTrailLocalPos(_normalizeDistance);				
						_trailState = ETrailState.STARTING;	
					}
				}
			}
		}
		
	}

}
