/*
 * Drives a touch gesture minigame on a grid of gesture points: a pattern is shown, the player
 * traces points, and completed tricks are queued and handed to the player to perform.
 * GestureManager builds the ID grid and calls Initialize, which spawns the points and three
 * GestureGuideLine helpers that share one point array. Point selections arrive through
 * OnGesturePointSelect. Update runs a state machine on EHUDGestureState that judges a released
 * drag, times the success and fail animations, counts down the input timer and hides the HUD after
 * a short delay. Normal mode follows one randomly chosen pattern point by point; advance mode
 * records any trace and matches it against the unlocked patterns on release.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.BikePlayer;
using Fenrivel.Events;
using Fenrivel.Factory;
using Fenrivel.Setting;
using Fenrivel.Trick;

namespace Fenrivel.HUD
{
	public class GestureHUD : EventMonoBehavior
	{
		#region Define Private Variable
		
		#region Private Read/Write
		/// <summary>
		/// Tricks completed in the current input session, in order; Update ends the session once
		/// three are collected, and PrivateHideHud empties it.
		/// </summary>
		private List<ETrick> 					_successTricks;
		
		/// <summary>
		/// Spawned by Initialize in row-major order, so array index i sits at column i % width and
		/// row i / width.
		/// </summary>
		private GesturePoint[]			 		_gesturePoints;
		private Transform 						_cachTransform;		
		private List<GesturePattern>			_patterns;
		
		/// <summary>
		/// Position within _currentPattern.m_patterns of the last correctly hit point in normal
		/// mode; int.MinValue means the first point has not been hit yet.
		/// </summary>
		private int								_lastPlayerGestureInputIndex;
		
		private UIRoot							_uiRoot;
		private UISprite						_foregroundProgressBarSprite;
		
		private GestureGuideLine 				_gestureGuideLine;
		private GestureGuideLine 				_gestureFailedGuideLine;
		private GestureGuideLine				_gestureSuccessGuideLine;
		
		private GesturePattern					_currentPattern;
		private BikePlayer.Player				_player;
		
		/// <summary>
		/// _maxDuration is copied from the game info in Initialize; _currentDuration counts down
		/// from it in real time and drives the progress bar.
		/// </summary>
		private float							_maxDuration;
		private float							_currentDuration;
		
		private float							_scoreMultiply;
		
		/// <summary>
		/// Retries left before a failed advance-mode trace ends the session; Initialize sets it to
		/// zero.
		/// </summary>
		private int								_trickFailedAllowed;
		
		/// <summary>
		/// Set by HideHUD or a successful session; Update lowers it by 0.1 per frame and calls
		/// PrivateHideHud when it reaches zero, so a value of 0.1 hides on the next frame that
		/// reaches that branch.
		/// </summary>
		private float							_delayBeforeHideHud;
		
		private bool							_isInitialize;
		
		/// <summary>
		/// IDLE accepts no input; WAIT_FOR_FIRST_PRESSED and DURING_DRAG let point selections
		/// through; the two animation states hold until _animationDuration runs out.
		/// </summary>
		enum EHUDGestureState
		{
			EHGS_IDLE,
			EHGS_WAIT_FOR_FIRST_PRESSED,
			EHGS_DURING_DRAG,
			EHGS_PLAY_FAILED_ANIMATION,
			EHGS_PLAY_SUCCESS_ANIMATION,
		};

		private bool 							_advanceMode			= false;
		/// <summary>
		/// Array indexes of points traced in advance mode, in the order hit, each at most once;
		/// cleared after a success and when the session ends.
		/// </summary>
		private List<int>						_performingTrickPointIndexes	= new List<int>();
		
		private IRealTimeData 					_irealTimeData;
		private IGameInformation				_gameInfo;
		
		private EHUDGestureState 				_gestureState;
		private float							_animationDuration;	// grids' glow up/ flies away time
		
		const float ANIMATION_DURATION 										= 1;
		
		#endregion

		#region Public Read/Write
		
		public GesturePoint m_prefabGesturePoint;

		public GestureLineRenderer m_prefabGuideLine;
		public GestureLineRenderer m_prefabFailedGuideLine;
		public GestureLineRenderer m_prefabSuccessGuideLine;

		public TrailRenderer m_prefabAnimateGuideLine;
		
		public UISlider m_progressBar;
		public UIPanel 		m_tutorialPanel;
		
		/// <summary>
		/// True while the input timer should run; set by ShowHUD, cleared by HideHUD, by Initialize
		/// and by a session that ends with tricks queued.
		/// </summary>
		public bool m_showUI 												{ get; private set; }
		
		#endregion
		
		#region Private-ReadOnly Property
		#endregion
		
		#region Public-ReadOnly Property
		
		/// <summary>
		/// True while any finger touches the screen; Update judges a drag on the first frame this
		/// turns false.
		/// </summary>
		public static bool IS_TOUCH 										{ get { return Input.touchCount > 0; } }
		/// <summary>
		/// Lazily finds the UIRoot above this object and maps its activeHeight to two world units,
		/// e.g. an activeHeight of 720 gives about 0.00278 units per pixel.
		/// </summary>
		public float m_worldUnitPerPixelUnit 
		{
			get 
			{
				if (_uiRoot == null)
				{
					_uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
				}

				return 2.0f / (float)_uiRoot.activeHeight;
			}
		}
		
		#endregion
		#endregion
		
		#region Define Public Method
		
		/// <summary>
		/// Entry for a point being selected by its ID; Initialize gives each point a back-reference
		/// to this HUD. Dispatches on _advanceMode.
		/// </summary>
		public void OnGesturePointSelect(int id)
		{
			if (_advanceMode)
			{
				OnAdvanceModeGesturePointSelect(id);
			}
			else
			{
				OnNormalModeGesturePointSelect(id);
			}
		}
		
		/// <summary>
		/// Linear search returning the array index of the point with this ID, or -1 if none
		/// matches.
		/// </summary>
		private int GetPointIndexFromID(int id)
		{
			for (int i = 0; i < _gesturePoints.Length; ++i)
			{
				if (_gesturePoints[i].m_ID == id)
				{
					return i;
				}
			}
			
			return -1;
		}
		
		/// <summary>
		/// Ignored while paused or outside the two input states. Unknown IDs and points already in
		/// the trace are skipped, so each point joins the trace once; the first accepted point
		/// moves the state to DURING_DRAG.
		/// </summary>
		private void OnAdvanceModeGesturePointSelect(int id)
		{
			print("OnAdvanceModeGesturePointSelect id = " + id);
			if (_gameInfo.m_gameManagerState == Fenrivel.GameManager.EState.PAUSE)
				return;
			
			if (_gestureState != EHUDGestureState.EHGS_DURING_DRAG 
				&& _gestureState != EHUDGestureState.EHGS_WAIT_FOR_FIRST_PRESSED)
			{
				return;
			}

			int pointIndex = GetPointIndexFromID(id);

			if (pointIndex >= 0 && !_performingTrickPointIndexes.Contains(pointIndex))
			{
				GesturePoint gestureNode = GetGesturePoint(id);
				gestureNode.StopAnimation();
				
				// add to the performing index list
				_performingTrickPointIndexes.Add(pointIndex);
				
				// Draw the guide line
				_gestureGuideLine.DrawGuildLineWithPointArray(_performingTrickPointIndexes.ToArray());
				
				_gestureState = EHUDGestureState.EHGS_DURING_DRAG;
				
				SendEvent(EMTBEventType.TRICK_INPUT_TARGET_HIT);
			}
		}
		
		/// <summary>
		/// Accepts only the next point of _currentPattern; any other ID is ignored rather than
		/// counted as a miss. Example for pattern [0, 4, 8]: hitting 0 sets the index to 0 and
		/// animates point 4, hitting 4 sets it to 1 and animates 8, and hitting 8 reaches Length -
		/// 1 and triggers success.
		/// </summary>
		private void OnNormalModeGesturePointSelect(int id)
		{
			if (_gameInfo.m_gameManagerState == Fenrivel.GameManager.EState.PAUSE)
				return;
			
			if (_gestureState != EHUDGestureState.EHGS_DURING_DRAG 
				&& _gestureState != EHUDGestureState.EHGS_WAIT_FOR_FIRST_PRESSED)
			{
				return;
			}
			
			// After the first hit, compare against the entry that follows the last correct one.
			if (_lastPlayerGestureInputIndex != int.MinValue)
			{
				if (_currentPattern.m_patterns[_lastPlayerGestureInputIndex + 1] == id)
				{
					GesturePoint gestureNode = GetGesturePoint(id);
					gestureNode.StopAnimation();					
					
					_lastPlayerGestureInputIndex++;
					
					if (_lastPlayerGestureInputIndex == _currentPattern.m_patterns.Length - 1)
					{
						OnPlayTrickSuccess(_currentPattern.m_trick);
					}
					else
					{
						GesturePoint nextGestureNode = GetGesturePoint(_currentPattern.m_patterns[_lastPlayerGestureInputIndex+1]);
						nextGestureNode.PlayAnimation(false);
					}
					
					SendEvent(EMTBEventType.TRICK_INPUT_TARGET_HIT);
				}
			}
			else
			{
				// No hit yet: only the pattern's first point starts the drag.
				if (_currentPattern.m_patterns[0] == id)
				{
					SendEvent(EMTBEventType.TRICK_INPUT_TARGET_HIT);
					GesturePoint gestureNode = GetGesturePoint(id);
					gestureNode.StopAnimation();					
					
					GesturePoint nextGestureNode = GetGesturePoint(_currentPattern.m_patterns[1]);
					nextGestureNode.PlayAnimation(false);
					
					_lastPlayerGestureInputIndex = 0;
					
					_gestureState = EHUDGestureState.EHGS_DURING_DRAG;
				}
			}
		}
		
		#region show method
		
		public void ShowTutorial()
		{
			m_tutorialPanel.alpha = 1.0f;
		}
		
		/// <summary>
		/// Shows the current pattern from its start: resets progress, animates its first point,
		/// activates only the points it uses and draws its guide line. Pattern entries serve here
		/// both as IDs and as array indexes; for the 3x3 grid from GestureManager the two are the
		/// same numbers.
		/// </summary>
		private void PrivateShowHUD()
		{
			m_tutorialPanel.alpha = 0.0f;
			
			_lastPlayerGestureInputIndex = int.MinValue;
			
			GesturePoint node = GetGesturePoint(_currentPattern.m_patterns[0]);
			node.PlayAnimation(false);
				
			for (int i = 0; i < _currentPattern.m_patterns.Length; ++i)
			{
				int index = _currentPattern.m_patterns[i];
				_gesturePoints[index].gameObject.SetActive(true);
			}
			
			_gestureGuideLine.DrawGuideLine(_currentPattern);
			
			_gestureState = EHUDGestureState.EHGS_WAIT_FOR_FIRST_PRESSED;
		}
		
		/// <summary>
		/// Prepares the next trick after a success by resetting and hiding every point, then
		/// showing the full grid in advance mode or another random pattern in normal mode.
		/// _currentDuration is not reset here, so chained tricks share one countdown.
		/// </summary>
		public void ShowNextHUD()
		{
			_gestureSuccessGuideLine.StopDrawGuideLine();
			
			_gestureState = EHUDGestureState.EHGS_WAIT_FOR_FIRST_PRESSED;
						
			for (int i = 0; i < _gesturePoints.Length; ++i)
			{
				_gesturePoints[i].Reset();
				_gesturePoints[i].gameObject.SetActive(false);
			}

			if (_advanceMode)
			{
				ShowAdvanceHUD();
			}
			else
			{
				if (_patterns.Count > 0)
				{
					// Random.Range with ints excludes the upper bound, so i is a valid list index;
					// the pattern is then looked up again by trick, which yields the first pattern
					// carrying that trick.
					int i = Random.Range(0, _patterns.Count);
					ETrick trickIndex = _patterns[i].m_trick;
				
					if (trickIndex != ETrick.NONE)
					{
						GesturePattern pattern = null;
					
						foreach (GesturePattern findPattern in _patterns)
						{
							if (findPattern.m_trick == trickIndex)
							{
								pattern = findPattern;
								break;
							}
						}
						
						if (pattern != null)
						{
							_currentPattern = pattern;
						
							// Show the HUD
							PrivateShowHUD();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Shows and animates every point, since any unlocked pattern may be traced, and resets the
		/// progress bar to white.
		/// </summary>
		public void ShowAdvanceHUD()
		{
			m_tutorialPanel.alpha = 0.0f;
			
			_lastPlayerGestureInputIndex = int.MinValue;
			
			for (int i = 0; i < _gesturePoints.Length; ++i)
			{
				GesturePoint gesturePoint = _gesturePoints[i];
				gesturePoint.gameObject.SetActive(true);
				gesturePoint.PlayAnimation(true);
			}

			m_progressBar.gameObject.SetActive(true);
			_foregroundProgressBarSprite.color = new Color(1.0f, 1.0f, 1.0f);
						
			_gestureState = EHUDGestureState.EHGS_WAIT_FOR_FIRST_PRESSED;
		}

		/// <summary>
		/// Shows the first pattern whose trick matches; if none matches, nothing is shown and no
		/// event is sent.
		/// </summary>
		public void ShowHUD(ETrick trick)
		{
			GesturePattern pattern = null;
					
			foreach (GesturePattern findPattern in _patterns)
			{
				if (findPattern.m_trick == trick)
				{
					pattern = findPattern;
					break;
				}
			}
			
			if (pattern != null)
			{
				_currentPattern = pattern;
				PrivateShowHUD();

				m_progressBar.gameObject.SetActive(true);
				_foregroundProgressBarSprite.color = new Color(1.0f, 1.0f, 1.0f);
				
				// after show the HUD
				SendEvent(EMTBEventType.TRICK_INPUT_ACTIVATED);
			}
		}
		
		/// <summary>
		/// Starts an input session by resetting the countdown to _maxDuration and setting m_showUI
		/// before showing. Does nothing when there are no patterns, or in normal mode when the
		/// random pick's trick is NONE.
		/// </summary>
		public void ShowHUD()
		{
			if (_patterns.Count > 0)
			{
				if (_advanceMode)
				{
					m_showUI = true;
					_currentDuration = _maxDuration;
					
					ShowAdvanceHUD();
				}
				else
				{
					int i = Random.Range(0, _patterns.Count);
					ETrick trick = _patterns[i].m_trick;

					if (trick != ETrick.NONE)
					{
						// Reset the timer
						_currentDuration	= _maxDuration;
						
						// Show the UI
						m_showUI = true;
						
						ShowHUD(trick);
					}	
				}
			}
		}

		#endregion

		/// <summary>
		/// Stops input at once and leaves clearing the grid to PrivateHideHud through
		/// _delayBeforeHideHud.
		/// </summary>
		public void HideHUD()
		{
			m_showUI = false;
			
			_delayBeforeHideHud = 0.1f;

			m_tutorialPanel.alpha = 0.0f;
			_gestureState = EHUDGestureState.EHGS_IDLE;
		}
		
		/// <summary>
		/// Lasts ANIMATION_DURATION seconds. In advance mode the fail line follows the actual
		/// trace, untraced points are hidden and traced ones play the fail effect; in normal mode
		/// the whole pattern is drawn and every visible point fails.
		/// </summary>
		public void PlayFailAnimation()
		{
			_animationDuration = ANIMATION_DURATION;

			_gestureGuideLine.StopDrawGuideLine();

			if (_advanceMode)
			{
				_gestureFailedGuideLine.DrawGuildLineWithPointArray(_performingTrickPointIndexes.ToArray());
			}
			else
			{
				_gestureFailedGuideLine.DrawGuideLine(_currentPattern);
			}

			for (int i = 0; i < _gesturePoints.Length; ++i)
			{
				GesturePoint gesturePoint = _gesturePoints[i];

				if (_advanceMode)
				{
					if (!_performingTrickPointIndexes.Contains(i))
					{
						gesturePoint.gameObject.SetActive(false);
					} 
					else
					{
						gesturePoint.PlayFailAnimation();
					}
				}
				else
				{
					if (gesturePoint.gameObject.activeSelf)
					{
						gesturePoint.PlayAnimation(false);
						gesturePoint.PlayFailAnimation();
					}
				}
			}
		}

		/// <summary>
		/// Lasts half a second; the success line follows the trace in advance mode or the whole
		/// pattern otherwise, and every visible point plays its success effect.
		/// </summary>
		public void PlaySuccessAnimation()
		{
			_animationDuration = 0.5f;					// half second

			_gestureGuideLine.StopDrawGuideLine();

			if (_advanceMode)
			{
				_gestureSuccessGuideLine.DrawGuildLineWithPointArray(_performingTrickPointIndexes.ToArray());
			}
			else
			{
				_gestureSuccessGuideLine.DrawGuideLine(_currentPattern);
			}
			
			for (int i = 0; i < _gesturePoints.Length; ++i)
			{
				GesturePoint gesturePoint = _gesturePoints[i];
				if (gesturePoint.gameObject.activeSelf)
				{
					gesturePoint.PlayAnimation(false);
					gesturePoint.PlaySuccessAnimation();
				}
			}
		}
		#endregion
		
		#region Define Private Method
		
		/// <summary>
		/// Returns the point with this ID, or null when none matches.
		/// </summary>
		private GesturePoint GetGesturePoint(int id)
		{
			for (int i = 0; i < _gesturePoints.Length; ++i)
			{
				if (_gesturePoints[i].m_ID == id)
				{
					return _gesturePoints[i];
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Clears all three guide lines, hides the progress bar and every point, and empties
		/// _successTricks, so any queued tricks are dropped.
		/// </summary>
		private void PrivateHideHud()
		{
			_gestureGuideLine.StopDrawGuideLine();
			_gestureFailedGuideLine.StopDrawGuideLine();
			_gestureSuccessGuideLine.StopDrawGuideLine();

			m_progressBar.gameObject.SetActive(false);
			
			for (int i = 0; i < _gesturePoints.Length; ++i)
			{
				_gesturePoints[i].Reset();
				_gesturePoints[i].gameObject.SetActive(false);
			}
			
			_successTricks.Clear();	
		}
		
		/// <summary>
		/// Records the trick and leaves the input states so further selections are ignored; Update
		/// then shows the next pattern or ends the session once the animation time runs out.
		/// </summary>
		private void OnPlayTrickSuccess(ETrick trick)
		{
			_gestureGuideLine.StopDrawGuideLine();
			
			_successTricks.Add(trick);
			
			SendEvent(EMTBEventType.TRICK_INPUT_SUCESS);
			
			_gestureState = EHUDGestureState.EHGS_PLAY_SUCCESS_ANIMATION;
			
			PlaySuccessAnimation();

			// Cleared only after PlaySuccessAnimation, because that call draws the success line
			// from this trace.
			_performingTrickPointIndexes.Clear();
		}
		
		/// <summary>
		/// With at least one trick queued, the HUD is scheduled to hide and the queue is passed to
		/// the player as a sequence; with none, END_TRICK_EVENT is sent. Either way the state
		/// returns to IDLE.
		/// </summary>
		private void EndInputSession()
		{
			Debug.Log("EndInputSession()");
			if (_successTricks.Count > 0)
			{
				// Hide the HUD
				m_showUI = false;
				
				_delayBeforeHideHud = 0.1f;
				m_tutorialPanel.alpha = 0.0f;

				// Play the Trick on Player
				_player.PlayTrickSequence(_successTricks);
				
				_gestureState = EHUDGestureState.EHGS_IDLE;
			}
			else
			{
				_gestureState = EHUDGestureState.EHGS_IDLE;
				SendEvent(EMTBEventType.END_TRICK_EVENT);
			}
			
			_performingTrickPointIndexes.Clear();
		}
		
		/// <summary>
		/// While retries remain, one is used and the pattern is shown again from the start;
		/// otherwise TRICK_EVENT_FAILED is sent, the progress bar turns red and the fail animation
		/// starts.
		/// </summary>
		private void OnPlayTrickFail()
		{
			if (_trickFailedAllowed > 0)
			{
				_trickFailedAllowed--;
				
				RestoreHUD();
			}
			else
			{
				//--- Send Event
				SendEvent(EMTBEventType.TRICK_EVENT_FAILED);
				
				_gestureState = EHUDGestureState.EHGS_PLAY_FAILED_ANIMATION;
				
				_foregroundProgressBarSprite.color = new Color(0.8f, 0.0f, 0.0f);
				
				// Play animation when play sequence is fail
				PlayFailAnimation();
			}
		}
		
		/// <summary>
		/// Hides then reshows the current pattern; because PrivateHideHud clears _successTricks,
		/// earlier successes in the session are discarded.
		/// </summary>
		private void RestoreHUD()
		{
			PrivateHideHud();
			PrivateShowHUD();
		}
		
		//-----------------------------------------------------------
		#region Method Event
		
		public void Initialize(int[,] areaID, Vector3 stepBetweenArea, List<GesturePattern> patterns,
			IRealTimeData realTimeData, IGameInformation gameInfo)
		{
			// Runs once; later calls are ignored. Width comes from the first dimension of areaID
			// and height from the second, and the grid is laid out around this transform.
			if (!_isInitialize)
			{
				_isInitialize	= true;
				
				_delayBeforeHideHud = 0.0f;
				
				_player			= GameSceneFactory.GetPlayer();

				_gesturePoints 	= new GesturePoint[areaID.Length];
				_patterns		= patterns;
				
				_cachTransform 	= transform;
				
				Vector3 prefabScale = m_prefabGesturePoint.transform.localScale;
				
				int width		= areaID.GetLength(0);
				int height 		= areaID.GetLength(1);
				
				float height_off 	= 80;
				
				// Centres the columns around x = 0 and raises the grid. With the 3x3 grid and step
				// (193, 174): x = -0.5 * 193 * 2 = -193 and y = 0.4 * (174 * 2 + 80) = 171.2.
				Vector3 baseLocalPosition = new Vector3(-0.5f * stepBetweenArea.x * (width - 1), 0.4f * (stepBetweenArea.y * (height - 1) + height_off), 0);
				
				for (int i = 0; i < _gesturePoints.Length; ++i)
				{
					// Point i lands at column i % width and row i / width from the base; e.g. i =
					// 4 gives (193 - 193, -174 + 171.2) = (0, -2.8).
					Vector3 localPosition	= new Vector3(stepBetweenArea.x * (i % width), -stepBetweenArea.y * (i / width), 0);
					localPosition = localPosition + baseLocalPosition;
					
					_gesturePoints[i] 					= GameObject.Instantiate(m_prefabGesturePoint) as GesturePoint;
					_gesturePoints[i].m_ID				= areaID[i / width, i % width];
					_gesturePoints[i].m_cachTransform.parent		= _cachTransform;
					_gesturePoints[i].m_cachTransform.localScale 	= prefabScale;
					_gesturePoints[i].m_cachTransform.localPosition	= localPosition;
					_gesturePoints[i].m_gestureHUD 		= this;
				}
				
				// Places the progress bar height_off below the bottom row; for the 3x3 example y =
				// 171.2 - 348 - 80 = -256.8.
				Vector3 progressLocalPosition = new Vector3(0, baseLocalPosition.y - ((height - 1) * stepBetweenArea.y) - height_off, 0);
				m_progressBar.transform.localPosition = progressLocalPosition;
				
				// Only the main guide line gets the animated trail prefab; all three share the
				// point array and this object's layer.
				_gestureGuideLine = new GestureGuideLine(_cachTransform, gameObject.layer, m_worldUnitPerPixelUnit, m_prefabGuideLine, m_prefabAnimateGuideLine, _gesturePoints);
				_gestureFailedGuideLine = new GestureGuideLine(_cachTransform, gameObject.layer, m_worldUnitPerPixelUnit, m_prefabFailedGuideLine, null, _gesturePoints);
				_gestureSuccessGuideLine = new GestureGuideLine(_cachTransform, gameObject.layer, m_worldUnitPerPixelUnit, m_prefabSuccessGuideLine, null, _gesturePoints);
				
				PrivateHideHud();
				
				m_showUI = false;
				
				_irealTimeData 	= realTimeData;
				_gameInfo 		= gameInfo;

				_gestureState 	= EHUDGestureState.EHGS_IDLE;
				
				// Finds the child named Foreground so the bar can be recoloured; if several match,
				// the last one is kept.
				foreach (Transform t in m_progressBar.transform)
				{
					if (t.name == "Foreground")
					{
						_foregroundProgressBarSprite = t.gameObject.GetComponent(typeof(UISprite)) as UISprite;
					}
				}
				
				_scoreMultiply = 1.0f;
				_trickFailedAllowed = 0;
				
				// Reads _gameInfo, so it must stay after that field is assigned.
				_maxDuration = _gameInfo.m_trickDurationMax;
			}
		}
		#endregion
		
		#region Method UnityEngine.MonoBehavior Event
		
		private void Awake()
		{
			_successTricks = new List<ETrick>();
			
			_isInitialize	= false;
		}
		
		/// <summary>
		/// Advance mode comes from the application's other settings.
		/// </summary>
		private void Start()
		{
			InitializeEventClient();

			OtherSetting otherSetting = ApplicationFactory.GetOtherSetting();

			_advanceMode = otherSetting.m_advanceTrickMode;
		}

		/// <summary>
		/// Returns the first unlocked pattern whose entries equal the trace element by element, or
		/// null. The trace holds array indexes and patterns hold point IDs; with the 3x3 grid from
		/// GestureManager these are the same numbers, so trace [0, 4, 8] matches pattern [0, 4, 8].
		/// </summary>
		private GesturePattern FindTrickWithPattern(List<int> indexList)
		{
			GesturePattern result = null;

			for (int i = 0; i < _patterns.Count; i++)
			{
				bool found = false;

				GesturePattern pattern = _patterns[i];
				if (!pattern.isLocked() && pattern.m_patterns.Length == indexList.Count)
				{
					found = true;
					for (int j = 0; j < indexList.Count; j++)
					{
						if (pattern.m_patterns[j] != indexList[j])
						{
							found = false;
							break;
						}
					}
				}

				if (found)
				{
					result = pattern;
					break;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Nothing runs before Initialize or while paused, so every timer freezes during a pause.
		/// The branches are exclusive and checked in order, so the countdown and guide line updates
		/// run only when no drag is being judged and no animation is playing.
		/// </summary>
		private void Update()
		{
			if (!_isInitialize)
				return;
			
			if (_gameInfo.m_gameManagerState == Fenrivel.GameManager.EState.PAUSE)
				return;
			
			if (_gestureState == EHUDGestureState.EHGS_DURING_DRAG && !IS_TOUCH)
			{
				if (_advanceMode)
				{
					// Find pattern
					GesturePattern pattern = FindTrickWithPattern(_performingTrickPointIndexes);

					// Found trick!
					if (pattern != null)
					{
						for (int i = 0; i < _gesturePoints.Length; ++i)
						{
							if (!_performingTrickPointIndexes.Contains(i))
							{
								_gesturePoints[i].gameObject.SetActive(false);
							}
						}
						OnPlayTrickSuccess(pattern.m_trick);
					}
					else
					{
						OnPlayTrickFail();
					}
				}
				else
				{
					// A completed normal-mode pattern has already left DURING_DRAG, so a release
					// here means the pattern was unfinished.
					PlayFailAnimation();
					_gestureState = EHUDGestureState.EHGS_PLAY_FAILED_ANIMATION;
				}
			}
			else if (_gestureState == EHUDGestureState.EHGS_PLAY_FAILED_ANIMATION)
			{
				_animationDuration -= _irealTimeData.m_realTimeDelta;
				
				if (_animationDuration <= 0.0f)
				{
					EndInputSession();
				}
			}
			else if (_gestureState == EHUDGestureState.EHGS_PLAY_SUCCESS_ANIMATION)
			{
				_animationDuration -= _irealTimeData.m_realTimeDelta;
				
				if (_animationDuration <= 0.0f)
				{
					// Up to three tricks are chained per session before the queue is played.
					if (_successTricks.Count < 3)
					{
						ShowNextHUD();
					}
					else
					{
						EndInputSession();
					}
				}
			}
			else
			if (m_showUI && _currentDuration > 0.0f)
			{
				// Reached while waiting for input, or during a drag while a finger is still down.
				_gestureGuideLine.Update(_irealTimeData.m_realTimeDelta);
				_gestureFailedGuideLine.Update(_irealTimeData.m_realTimeDelta);
				_gestureSuccessGuideLine.Update(_irealTimeData.m_realTimeDelta);
				
				_currentDuration -= _irealTimeData.m_realTimeDelta;
				
				// Update Progress bar UI
				float percentage = 1.0f - _currentDuration / _maxDuration;
				// Progress is the fraction of time used, e.g. 2 of 5 seconds left gives 0.6.
				m_progressBar.sliderValue = Mathf.Clamp01(percentage);
				
				if (_currentDuration <= 0.0f)
				{
					EndInputSession();
				}
			}
			else
			if (_delayBeforeHideHud > 0.0f)
			{
				// Steps by a fixed 0.1 per frame, not by elapsed time.
				_delayBeforeHideHud -= 0.1f;
				if (_delayBeforeHideHud <= 0.0f)
				{
					PrivateHideHud();
				}
			}
		}
		#endregion

		#endregion
	}
}
