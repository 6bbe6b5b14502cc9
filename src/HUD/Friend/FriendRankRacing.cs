/*
 * Places up to five friend rank markers along the racing track from leaderboard scores, keeping
 * one layout for this week and one for last week. Initialize builds the track, creates a hidden
 * pool of five markers, and subscribes to the leaderboard HUD's timestamp event and to the logout
 * event. Update polls until the player is logged in and both weeks' scores are ready. It then lays
 * out both weeks once and shows the week the HUD currently selects. Later timestamp changes only
 * swap which stored layout is shown, and logout clears the ready flag so the next login rebuilds
 * both layouts with new random offsets.
 */
using UnityEngine;
using Fenrivel;
using Fenrivel.Factory;
using Fenrivel.Facebook;

namespace Fenrivel.HUD.Friend{
	public class FriendRankRacing : MonoBehaviour {
		public Texture2D m_defaultProfilePicture;
		public FriendRacingRankHUD m_prefabFriendRacingRankHUD;
		public Transform m_parentTransFriendRacingHUD;
		/// <summary>
		/// Smallest gap, in UI units along the track, kept between neighbouring markers.
		/// </summary>
		public float m_minXDistanceUI = 100;
		/// <summary>
		/// Vertical gap in UI units below which two markers within 25 degrees of vertical of each
		/// other count as too close.
		/// </summary>
		public float m_minYDistanceUI = 150;
		/// <summary>
		/// This is a fraction of the track length; the top score starts at least half of it before
		/// the track's end.
		/// </summary>
		public float m_reserveGap = 0.3f; // we need to reserve some gap between oldest score and background end edge
		
		[SerializeField] private FriendRacingTrack _racingTrack;
		
		private FacebookLeaderboardManager _leaderboardManager;
		private FacebookManager _facebookManager;
		private bool _isInitialize = false;
		/// <summary>
		/// Tangent of 25 degrees (about 0.466), computed once in Initialize for the steepness test.
		/// </summary>
		private float _cachTan25Degrees = 0f;
		
		private FriendRacingRankHUD[] _friendRacingRankHUDPool;
		private FriendLeaderboardHUD _leaderboardHUD;
		private RacingInfo[] _thisWeekRacingInfos;
		private RacingInfo[] _lastWeekRacingInfos;
		private bool _isInitializeRacingInfo = false;
		
		#region Public API
		public FriendRacingTrack m_racingTrack{
			get{
				return _racingTrack;
			}
		}
		
		public void Initialize(FacebookManager facebookManager, FriendLeaderboardHUD leaderboardHUD, FacebookLeaderboardManager leaderboardManager){
			_facebookManager = facebookManager;
			_leaderboardManager = leaderboardManager;
			_racingTrack.Initialize();
			_isInitialize = true;
			_isInitializeRacingInfo = false;
			_cachTan25Degrees = Mathf.Tan(25f*Mathf.Deg2Rad);
			leaderboardHUD.me_onLeaderboardTimestampChanged += OnLeaderboardTimestampChange;
			_leaderboardHUD = leaderboardHUD;
			CreateFriendRacingRankHUDPool(5);
			_facebookManager.me_onLogout += OnFacebookLogout;
		}
		#endregion
		
		/// <summary>
		/// Ignored until both layouts exist; Update then shows the HUD's current timestamp, so a
		/// change made earlier still takes effect.
		/// </summary>
		private void OnLeaderboardTimestampChange(ELeaderboardTimestamp timestamp){
			if(_isInitializeRacingInfo){
				SwitchRacingTrack(timestamp);
			}
		}

		// True if they would go through -25 degrees reflection region
		private bool IsUIPointsTooCloseInVertical(Vector3 a, Vector3 b){
			// Example: points (0,0) and (30,100) give 30/100 = 0.3, which is below 0.466, and a
			// vertical gap of 100, which is under 150, so they count as too close. A zero vertical
			// gap always satisfies the angle part.
			float xDistance = Mathf.Abs(a.x - b.x);
			float yDistance = Mathf.Abs(a.y - b.y);
			return (Mathf.Approximately(yDistance, 0) || xDistance/yDistance < _cachTan25Degrees) && yDistance < m_minYDistanceUI;
		}
		
		/// <summary>
		/// Each copy is parented under the marker root with unit scale at the origin, and stays
		/// inactive until SwitchRacingTrack shows it.
		/// </summary>
		private void CreateFriendRacingRankHUDPool(int count){
			_friendRacingRankHUDPool = new FriendRacingRankHUD[count];
			for(int loopIndex=0; loopIndex<count; ++loopIndex){
				_friendRacingRankHUDPool[loopIndex] = Object.Instantiate(m_prefabFriendRacingRankHUD) as FriendRacingRankHUD;
				Transform trans = _friendRacingRankHUDPool[loopIndex].transform;
				trans.parent = m_parentTransFriendRacingHUD;
				trans.localScale = Vector3.one;
				trans.localPosition = Vector3.zero;
				trans.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Snaps each component to the nearest whole UI unit, so (12.6, -3.4, 0) becomes (13, -3,
		/// 0).
		/// </summary>
		private void RoundUIPosToInt(ref Vector3 input){
			input.x = Mathf.Round(input.x);
			input.y = Mathf.Round(input.y);
			input.z = Mathf.Round(input.z);
		}
		
		/// <summary>
		/// Turns scores into track fractions, measured against index 0 and the last index, so that
		/// higher scores sit further along the track. A random gap of up to 0.1 shifts each layout,
		/// and remainingDistance is the span left after the reserve and that gap.
		/// </summary>
		private void CreateRacingInfos(System.Collections.ObjectModel.ReadOnlyCollection<FBScoreObj> scores, out RacingInfo[] racingInfos){	
			float randomGap = 0.1f*Random.value;
			float remainingDistance = 1f - m_reserveGap - randomGap;
			racingInfos = new RacingInfo[scores.Count];			
			if(scores.Count > 2){				
				float uiScoreRange = scores[0].m_score - scores[scores.Count-1].m_score;
				float oldestScoreDistance = 1f - 0.5f*m_reserveGap - randomGap*Random.value;
				float prevDistance = oldestScoreDistance;
				float normScore = 0f;
				Vector3 prevUIPos = Vector3.zero;
				for(int loopIndex=0; loopIndex<scores.Count; ++loopIndex){
					// Example with reserve 0.3, randomGap 0.05 and a second random value of 0.5:
					// remaining is 0.65 and oldest is 0.825. Scores 1000, 600 and 200 then give
					// normScores 0, 0.5 and 1, and raw fractions 0.825, 0.5 and 0.175.
					normScore = uiScoreRange != 0 ? (scores[0].m_score - scores[loopIndex].m_score)/uiScoreRange : 0f;
					float distance = oldestScoreDistance - remainingDistance*normScore;
					float uiDistance = _racingTrack.NormalizedDistanceToUIDistance(prevDistance-distance);
					// Pulls the marker back so it sits at least m_minXDistanceUI behind the
					// previous one. For index 0, prevDistance equals distance, so the first marker
					// also moves back by that gap.
					if(uiDistance < m_minXDistanceUI){
						distance = prevDistance - _racingTrack.UIDistanceToNormalizedDistance(m_minXDistanceUI);
					}                                            
					
					// The lookup clamps a fraction pushed below 0 to the track's first point.
					Vector3 pos = _racingTrack.GetBackgroundUIPos(distance);
					if(loopIndex > 0){
						// If the step from the previous marker is too steep and too short, the
						// marker is instead placed m_minYDistanceUI of track behind the previous
						// one.
						if(IsUIPointsTooCloseInVertical(pos, prevUIPos)){
							distance = prevDistance - _racingTrack.UIDistanceToNormalizedDistance(m_minYDistanceUI);
							pos = _racingTrack.GetBackgroundUIPos(distance);
						}
					}
					
					RoundUIPosToInt(ref pos);
					racingInfos[loopIndex] = new RacingInfo(scores[loopIndex].m_rank, scores[loopIndex].m_profilePicture, pos);
					// The rounded position and the adjusted fraction become the reference for the
					// next score.
					prevUIPos = pos;
					prevDistance = distance;
				}							
			}else if(scores.Count == 2){
				float scoreSum = (float)scores[0].m_score + (float)scores[1].m_score;
				// Relative lead of the top score: 300 against 100 gives 2*200/400 = 1, and 300
				// against 200 gives 200/500 = 0.4; a zero sum gives 0.
				float normScore = scoreSum != 0 ? Mathf.Clamp01(2f*(scores[0].m_score - scores[1].m_score)/scoreSum) : 0f;
				// The lead is scaled by 90 to 100 percent of remainingDistance and then raised to
				// at least the minimum horizontal gap.
				float distance1 = normScore*(0.1f*Random.value + 0.9f)*remainingDistance;
				float minimumDistance = _racingTrack.UIDistanceToNormalizedDistance(m_minXDistanceUI); 
				if(distance1 < minimumDistance){
					distance1 = minimumDistance;
				}
				
				// The top marker starts past half the reserve and is pulled back by a random share
				// of the span that the gap leaves unused.
				float distance0 = 1f - 0.5f*m_reserveGap - Random.value*(remainingDistance - distance1);
				Vector3 pos0 = _racingTrack.GetBackgroundUIPos(distance0);
				RoundUIPosToInt(ref pos0);
				
				float distance1_2 = distance0 - distance1;
				Vector3 pos1_2 = _racingTrack.GetBackgroundUIPos(distance1_2);
				if(IsUIPointsTooCloseInVertical(pos0, pos1_2)){
					distance1_2 = distance0 - _racingTrack.UIDistanceToNormalizedDistance(m_minYDistanceUI);
					pos1_2 = _racingTrack.GetBackgroundUIPos(distance1_2);
				}
				
				RoundUIPosToInt(ref pos1_2);
				RoundUIPosToInt(ref pos0);
				racingInfos[0] = new RacingInfo(scores[0].m_rank, scores[0].m_profilePicture, pos0);
				racingInfos[1] = new RacingInfo(scores[1].m_rank, scores[1].m_profilePicture, pos1_2);
			}else if(scores.Count == 1){
				// Random.Range with integer bounds excludes the upper one, so this yields -1 or 0
				// and the single marker lands at fraction 0.4 or 0.5.
				Vector3 pos = _racingTrack.GetBackgroundUIPos(0.5f + 0.1f*Random.Range(-1,1));
				racingInfos[0] = new RacingInfo(scores[0].m_rank, scores[0].m_profilePicture, pos);
			}
		}
		
		private void OnFacebookLogout(){
			_isInitializeRacingInfo = false;
			Hide();
		}
		
		private void Hide(){			
			for(int loopIndex=0; loopIndex<_friendRacingRankHUDPool.Length; ++loopIndex){
				_friendRacingRankHUDPool[loopIndex].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Points the pool at the stored layout for the timestamp. Markers past the layout's length
		/// are hidden, and a layout longer than the pool shows only as many entries as there are
		/// markers.
		/// </summary>
		private void SwitchRacingTrack(ELeaderboardTimestamp timestamp){
			RacingInfo[] racingInfos = null;
			if(timestamp == ELeaderboardTimestamp.THIS_WEEK){
				racingInfos = _thisWeekRacingInfos;
			}else if(timestamp == ELeaderboardTimestamp.LAST_WEEK){
				racingInfos = _lastWeekRacingInfos;
			}else{
				// Any other timestamp leaves the markers as they are.
				return;
			}
			
			for(int loopIndex=0; loopIndex<_friendRacingRankHUDPool.Length; ++loopIndex){
				if(loopIndex < racingInfos.Length){					
					_friendRacingRankHUDPool[loopIndex].gameObject.SetActive(true);
					_friendRacingRankHUDPool[loopIndex].m_rank = racingInfos[loopIndex].m_rank;
					_friendRacingRankHUDPool[loopIndex].m_profilePicture = racingInfos[loopIndex].m_profilePicture;
					_friendRacingRankHUDPool[loopIndex].transform.localPosition = racingInfos[loopIndex].m_uiPos;
				}else{
					_friendRacingRankHUDPool[loopIndex].gameObject.SetActive(false);
				}
			}
		}
		
		private void Update(){
			if(_isInitialize && !_isInitializeRacingInfo){
				// Both weeks must be ready before either layout is built. The flag is set first,
				// so the build runs once per login.
				if(_facebookManager.m_isLogin && _leaderboardManager.IsScoreReady(ELeaderboardTimestamp.LAST_WEEK) && _leaderboardManager.IsScoreReady(ELeaderboardTimestamp.THIS_WEEK)){
					_isInitializeRacingInfo = true;
					CreateRacingInfos(_leaderboardManager.GetScores(ELeaderboardTimestamp.THIS_WEEK), out _thisWeekRacingInfos);
					CreateRacingInfos(_leaderboardManager.GetScores(ELeaderboardTimestamp.LAST_WEEK), out _lastWeekRacingInfos);
					SwitchRacingTrack(_leaderboardHUD.m_leaderboardTimestamp);
				}
			}
		}
		
		private void OnDestroy(){
			_facebookManager.me_onLogout -= OnFacebookLogout;
		}

		/// <summary>
		/// Per-marker data computed once per layout; m_uiPos is applied as the marker's local
		/// position under the marker root.
		/// </summary>
		private struct RacingInfo{
			public int m_rank;
			public Texture2D m_profilePicture;
			public Vector3 m_uiPos;
			public RacingInfo(int rank, Texture2D profilePicture, Vector3 uiPos){
				m_rank = rank;
				m_profilePicture = profilePicture;
				m_uiPos = uiPos;
			}
		}
	}

}
