/*
 * Moves the player's marker along a friend racing track, from a start to a target track distance
 * over _runningDuration seconds, eased with a smoothstep curve. Meanwhile the displayed rank
 * counts from the old rank to the new one. Initialize must run first, and StartRunning has no
 * effect until it has. Each frame Update places the marker and then passes its velocity to any
 * friend it collides with.
 */
namespace Fenrivel.HUD.NewRank {
	using Friend;
	using UnityEngine;

	public class PlayerRankRunner : MonoBehaviour {
		[SerializeField] private FriendRacingRankHUD _playerRankHUD;
		[SerializeField] private float _runningDuration = 2.0f;
		private FriendRacingTrack _friendRacingTrack;
		private float _playerStartUIDistance;
		private float _playerTargetUIDistance;
		private FriendRankRacingFacade[] _friends;
		private bool _initialized;
		private Transform _cachTransform;
		private bool _startRunning;
		private float _currentDuration;
		private Fenrivel.Facebook.FBScoreObj _oldScore;
		private Fenrivel.Facebook.FBScoreObj _currentScore;
		private Vector3 _previousPos;

		private void Awake()
		{
			this._initialized = false;
			this._cachTransform = transform;
			this._startRunning = false;
			this._currentDuration = 0.0f;
		}

		public void Initialize(FriendRacingTrack racingTrack, 
		                       Fenrivel.Facebook.FBScoreObj oldScore, Fenrivel.Facebook.FBScoreObj currentScore, 
		                       float playerStartUIDistance, float playerTargetUIDistance,
		                       FriendRankRacingFacade[] friends)
		{
			// Only the first call stores anything, and later calls are ignored.
			if(this._initialized == false)
			{
				this._initialized = true;
				this._friendRacingTrack = racingTrack;
				this._playerStartUIDistance = playerStartUIDistance;
				this._playerTargetUIDistance = playerTargetUIDistance;
				this._friends = friends;
				this._oldScore = oldScore;
				this._currentScore = currentScore;
				this._previousPos = this._cachTransform.localPosition;
			}
		}

		//S-Curve
		private void SmoothFunction(ref float t)
		{
			// The local named sqrt holds t cubed. The result is 6t^5 - 15t^4 + 10t^3, which maps
			// 0, 0.5 and 1 to themselves and has zero slope at both ends, so 0.25 becomes about
			// 0.104.
			float sqrt = t * t * t;
			float pow4 = sqrt * t;
			float pow5 = pow4 * t;

			t = (6 * pow5) - (15 * pow4) + (10 * sqrt);
		}

		public void StartRunning()
		{
			// Running only starts if Initialize has already run.
			this._startRunning = true && this._initialized;
		}

		private void CheckCollition()
		{
			for(int i = this._friends.Length - 1; i >= 0; --i)
			{
				// Friends are checked from last to first. Each one that CanCollide accepts
				// receives the marker's velocity, which is this frame's displacement divided by
				// deltaTime.
				if(this._friends[i].CanCollide(50.0f, this._cachTransform.localPosition, this._currentScore.m_score, this._oldScore.m_score))
				{
					this._friends[i].TriggerCollisionEffect((this._cachTransform.localPosition - this._previousPos) / Time.deltaTime);
				}
			}
		}

		private void Update()
		{
			// Running stops once the elapsed time reaches the duration. Because normalize is
			// clamped on the last frame, the marker lands exactly on the target distance.
			if(this._startRunning && this._currentDuration < this._runningDuration)
			{
				this._currentDuration += Time.deltaTime;
				float normalize = Mathf.Clamp01(this._currentDuration / this._runningDuration);
				this.SmoothFunction(ref normalize);

				// The old position is saved before moving so the velocity passed to CheckCollition
				// covers this frame's step.
				this._previousPos = this._cachTransform.localPosition;
				float targetDistance = Mathf.Lerp(this._playerStartUIDistance, this._playerTargetUIDistance, normalize);

				Vector3 pos = this._friendRacingTrack.GetBackgroundUIPosUsingUIDistance(targetDistance);
				// Only x and y come from the track, and the marker keeps its own depth.
				float z = this._cachTransform.localPosition.z;
				pos.z = z;
				this._cachTransform.localPosition = pos;
				// Rounding up holds the higher number until it is passed. Going from rank 10 to
				// rank 4, normalize 0.5 gives 7 and normalize 0.6 gives 6.4, which still shows 7.
				this._playerRankHUD.m_rank = Mathf.CeilToInt(Mathf.Lerp(this._oldScore.m_rank, this._currentScore.m_rank, normalize));

				this.CheckCollition();
			}
		}
	}
}
