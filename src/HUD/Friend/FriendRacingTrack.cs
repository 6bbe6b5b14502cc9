/*
 * Maps a fraction of travel along a chain of points to a position on the background sprite or in
 * world space. The points are stored relative to the background sprite and are scaled by its
 * localScale to get background UI positions. Initialize must run first: it measures the chain in
 * scaled background units and fills a table of cumulative fractions that every float-based lookup
 * searches. World conversions set the sprite's scale to one around a transform call and then
 * restore it, so the scale is applied only once. The distance helpers convert between UI length
 * along the track and the 0 to 1 fraction.
 */
using UnityEngine;
using Fenrivel;
using Fenrivel.Factory;

namespace Fenrivel.HUD.Friend{
	[System.Serializable]
	public class FriendRacingTrack{		
		[SerializeField] private Transform _backgroundSpriteTransform;
		[SerializeField] private Vector3[] _normalizePoints; // normalize position relative to background UI. in range [-1 to 1]
		
		/// <summary>
		/// Cumulative track length up to each point divided by the total length, so entry 0 is 0
		/// and the last entry is 1 when the total is nonzero; the lookups rely on the values rising
		/// along the array.
		/// </summary>
		private float[] _normalizeDistance;
		private bool _isInitialize = false;
		
		#region Public API
		/// <summary>
		/// Sum of the segment lengths between consecutive points, in scaled background units, using
		/// the sprite's localScale at the moment Initialize ran.
		/// </summary>
		public float m_totalUIBackgroundDistance{get; private set;}
		
		/// <summary>
		/// Example: points that scale to (0,0), (3,0) and (3,4) give running lengths 0, 3 and 7, a
		/// total of 7, and fractions 0, 0.4286 and 1.
		/// </summary>
		public void Initialize(){
			_normalizeDistance = new float[_normalizePoints.Length];
			_isInitialize = true;
			 
			m_totalUIBackgroundDistance = 0f;
			_normalizeDistance[0] = 0f;
			for(int loopIndex=1; loopIndex<_normalizeDistance.Length; ++loopIndex){
				Vector3 previousUIBackgroundPos = GetBackgroundUIPos(loopIndex-1);
				Vector3 currentUIBackgroundPos = GetBackgroundUIPos(loopIndex);				
				m_totalUIBackgroundDistance += Vector3.Distance(previousUIBackgroundPos, currentUIBackgroundPos);				
				_normalizeDistance[loopIndex] = m_totalUIBackgroundDistance;
			}
			
			// When every point coincides the total stays 0, and the fractions are left at 0
			// instead of being divided by zero.
			if(m_totalUIBackgroundDistance != 0){
				for(int loopIndex=0; loopIndex<_normalizeDistance.Length; ++loopIndex){
					_normalizeDistance[loopIndex] /= m_totalUIBackgroundDistance;
				}
			}
		}
		
		/// <summary>
		/// Calls to this method are compiled in only when DEBUG is defined; it checks that the
		/// fractions strictly rise, start at 0 and end at 1.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private void Assert(){
			for(int loopIndex=0; loopIndex<_normalizeDistance.Length-1; ++loopIndex){
				Utility.Logger.Assert(_normalizeDistance[loopIndex] < _normalizeDistance[loopIndex+1]);
			}
			
			if(_normalizeDistance.Length>=1){
				Utility.Logger.Assert(_normalizeDistance[0] == 0);
			}
			
			if(_normalizeDistance.Length>=2){
				Utility.Logger.Assert(_normalizeDistance[_normalizeDistance.Length-1] == 1);
			}
		}
		
		/// <summary>
		/// Turns a length along the track into a fraction: with a total of 7, a UI distance of 3.5
		/// becomes 0.5 before the lookup.
		/// </summary>
		public Vector3 GetWorldPosUsingUIDistance(float uiDistance){
			if(m_totalUIBackgroundDistance != 0){
				return GetWorldPos(uiDistance/m_totalUIBackgroundDistance);
			}
			
			return GetWorldPos(0);
		}
		
		public Vector3 GetBackgroundUIPosUsingUIDistance(float uiDistance){
			if(m_totalUIBackgroundDistance != 0){
				return GetBackgroundUIPos(uiDistance/m_totalUIBackgroundDistance);
			}
			
			return GetBackgroundUIPos(0);
		}
		
		/// <summary>
		/// Finds the segment that holds the fraction and interpolates inside it. With fractions 0,
		/// 0.4286 and 1 over (0,0), (3,0) and (3,4), an input of 0.5 picks index 2, so t = (0.5 -
		/// 0.4286) / (1 - 0.4286) = 0.125, which gives (3, 0.5).
		/// </summary>
		public Vector3 GetBackgroundUIPos(float normalizeDistance){
			normalizeDistance = Mathf.Clamp01(normalizeDistance);
			int upperInterpolationIndex = 0;
			for(int loopIndex=0; loopIndex<_normalizeDistance.Length; ++loopIndex){
				if(_normalizeDistance[loopIndex] >= normalizeDistance){
					upperInterpolationIndex = loopIndex;
					break;
				}
			}
			
			// Index 0 means either the fraction is 0 or no entry reached it, as happens when the
			// total length is 0; both cases return the first point.
			if(upperInterpolationIndex > 0){
				// Integer arguments select the index overloads, so these calls read stored points
				// rather than recursing.
				Vector3 lowerPos = GetBackgroundUIPos(upperInterpolationIndex-1);
				Vector3 upperPos = GetBackgroundUIPos(upperInterpolationIndex);
				float t = (normalizeDistance - _normalizeDistance[upperInterpolationIndex-1])/(_normalizeDistance[upperInterpolationIndex] - _normalizeDistance[upperInterpolationIndex-1]);
				return Vector3.Lerp(lowerPos, upperPos, t);
			}

			return GetBackgroundUIPos(upperInterpolationIndex);
		}
		
		/// <summary>
		/// Uses the same segment search as the background lookup, but converts the endpoints to
		/// world space, so the result follows the sprite's current transform.
		/// </summary>
		public Vector3 GetWorldPos(float normalizeDistance){
			normalizeDistance = Mathf.Clamp01(normalizeDistance);
			int upperInterpolationIndex = 0;
			for(int loopIndex=0; loopIndex<_normalizeDistance.Length; ++loopIndex){
				if(_normalizeDistance[loopIndex] >= normalizeDistance){
					upperInterpolationIndex = loopIndex;
					break;
				}
			}
			
			if(upperInterpolationIndex > 0){
				Vector3 lowerPos = GetWorldPos(upperInterpolationIndex-1);
				Vector3 upperPos = GetWorldPos(upperInterpolationIndex);
				float t = (normalizeDistance - _normalizeDistance[upperInterpolationIndex-1])/(_normalizeDistance[upperInterpolationIndex] - _normalizeDistance[upperInterpolationIndex-1]);
				return Vector3.Lerp(lowerPos, upperPos, t);
			}

			return GetWorldPos(upperInterpolationIndex);
		}

		// return background ui position (including the scale of background sprite)
		public Vector3 GetBackgroundUIPos(int index){
			return NormalizePosToBackgroundUIPos(_normalizePoints[index]);
		}
		
		// return normalize position
		public Vector3 GetNormalizePos(int index){
			return _normalizePoints[index];
		}
		
		// return world position
		public Vector3 GetWorldPos(int index){
			return NormalizePosToWorldPos(_normalizePoints[index]);
		}
		#endregion
		
		#region Convertion API
		/// <summary>
		/// The inverse transform gives unscaled local coordinates, which the division by localScale
		/// then turns into normalized ones. The scale is restored before returning, so the visible
		/// sprite keeps its size.
		/// </summary>
		public Vector3 WorldPosToNormalizePos(Vector3 worldPos){
			// we need to ignore background UI scaling
			Vector3 originalScaling = _backgroundSpriteTransform.localScale;
			_backgroundSpriteTransform.localScale = Vector3.one;
			Vector3 normalizePos = _backgroundSpriteTransform.InverseTransformPoint(worldPos);
			_backgroundSpriteTransform.localScale = originalScaling;
			return BackgroundUIPosToNormalizePos(normalizePos);
		}
		
		public Vector3 NormalizePosToWorldPos(Vector3 normalizePos){
			Vector3 backgroundPos = NormalizePosToBackgroundUIPos(normalizePos);
			Vector3 originalScaling = _backgroundSpriteTransform.localScale;
			_backgroundSpriteTransform.localScale = Vector3.one;
			Vector3 worldPos = _backgroundSpriteTransform.TransformPoint(backgroundPos);
			_backgroundSpriteTransform.localScale = originalScaling;
			return worldPos;
		}
		
		public Vector3 NormalizePosToBackgroundUIPos(Vector3 normalizeBackgroundPos){
			// Component-wise product: normalized (0.5, -1, 0) with scale (400, 200, 1) gives (200,
			// -200, 0).
			return Vector3.Scale(normalizeBackgroundPos, _backgroundSpriteTransform.localScale);
		}
		
		public Vector3 BackgroundUIPosToNormalizePos(Vector3 backgroundPos){
			Vector3 inverseScaling = _backgroundSpriteTransform.localScale;
			// A zero scale component maps to 0 instead of producing an infinite value.
			inverseScaling.x = inverseScaling.x != 0 ? (1f / inverseScaling.x) : 0;
			inverseScaling.y = inverseScaling.y != 0 ? (1f / inverseScaling.y) : 0;
			inverseScaling.z = inverseScaling.z != 0 ? (1f / inverseScaling.z) : 0;
			return Vector3.Scale(backgroundPos, inverseScaling);
		}
		
		public float NormalizedDistanceToUIDistance(float normalizeDistance){
			// The fraction is clamped first, so with a total of 7 an input of 0.25 gives 1.75 and
			// a negative input gives 0.
			return Mathf.Clamp01(normalizeDistance)*m_totalUIBackgroundDistance;
		}
		
		public float UIDistanceToNormalizedDistance(float uiDistance){
			// Any length past the total clamps to 1.
			return Mathf.Clamp01(uiDistance/m_totalUIBackgroundDistance);
		}
		#endregion
	}
}
