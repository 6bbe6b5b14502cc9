/*
 * Shows a countdown driven by unscaled real time: StartCountDown sets the seconds left and Update
 * subtracts the real-time delta each frame, displaying the ceiling of what remains. Each new whole
 * number swaps in the texture for 3, 2 or 1, sends a beep event with that number and restarts the
 * number's scale and alpha tweens. Once the time drops below zero the state becomes finished and,
 * if m_showFinishCountDownSprite is set, the header tween plays with a beep of 0; when it ends the
 * panel hides and returns to idle.
 */
using UnityEngine;
using Fenrivel.Events;

namespace Fenrivel.HUD.WhilePlayHUD
{
public class CountDownPanel : EventMonoBehavior 
{
	public enum EState
	{
		ES_IDLE,
		ES_COUNT_DOWN,
		ES_FINISH_COUNT_DOWN,
	};

	public TweenScale m_numberTweenScale;
	public TweenAlpha m_numberTweenAlpha;
	public TweenAlpha m_headerAlpha;

	public Texture2D m_countdownNumberThreeTexture;
	public Texture2D m_countdownNumberTwoTexture;
	public Texture2D m_countdownNumberOneTexture;
	
	public UITexture m_numberUITexture;
	public UITexture m_headerCountDownFinishedUITexture;
	public UIPanel m_uiPanel;

	private GameManager.EState _prevState;
	private int _currentShownNumber;

	private float _countDownNumber;

	public EState m_state {get; private set;}

	public bool m_showFinishCountDownSprite {get; set;}

	private Fenrivel.IRealTimeData _realTimeData;

	// Use this for initialization
	void Start () 
	{
		_realTimeData = Fenrivel.Factory.ApplicationFactory.GetIRealTimeData();

		if(m_uiPanel == null)
		{
			m_uiPanel = GetComponent(typeof(UIPanel)) as UIPanel;
		}
		m_uiPanel.enabled = false;

		// int.MinValue never equals a real count, so the first tick always redraws.
		_currentShownNumber = int.MinValue;
		InitializeEventClient();
	}

	public void StartCountDown(float maxCountDownNumber)
	{
		_countDownNumber = maxCountDownNumber;
		m_state = EState.ES_COUNT_DOWN;
	}

	public bool IsCountDownFinished()
	{
		return m_state == EState.ES_FINISH_COUNT_DOWN;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(m_state == EState.ES_IDLE)
		{
			return;
		}

		if(m_state == EState.ES_COUNT_DOWN)
		{
			_countDownNumber -= _realTimeData.m_realTimeDelta;

			// Ceiling turns 2.4 seconds left into 2 and 0.3 into 1; numbers above 3 or at 0 still
			// restart the tweens but keep the previous texture and send no beep.
			TickNumber(Mathf.CeilToInt(_countDownNumber));

			if(_countDownNumber < 0.0f)
			{
				m_state = EState.ES_FINISH_COUNT_DOWN;

				Hide(m_showFinishCountDownSprite);
			}
		}
	}

	private void TickNumber (int number)
	{
		if(number != _currentShownNumber)
		{
			_currentShownNumber = number;

			switch (number) {
			case 1:
				m_numberUITexture.mainTexture = m_countdownNumberOneTexture;
				SendEvent(EMTBEventType.PLAY_COUNT_DOWN_BEEP, 1);
				break;
			case 2:
				m_numberUITexture.mainTexture = m_countdownNumberTwoTexture;
				SendEvent(EMTBEventType.PLAY_COUNT_DOWN_BEEP, 2);
				break;
			case 3:
				m_numberUITexture.mainTexture = m_countdownNumberThreeTexture;
				SendEvent(EMTBEventType.PLAY_COUNT_DOWN_BEEP, 3);
				break;

			}

			m_uiPanel.enabled = true;
			m_numberUITexture.enabled = true;
			m_headerCountDownFinishedUITexture.enabled = false;
			
			m_headerAlpha.alpha = 1.0f;
			m_numberTweenAlpha.from = 0.0f;
			m_numberTweenAlpha.to = 1.0f;
			
			m_numberTweenScale.Reset();
			m_numberTweenAlpha.Reset();
			m_numberTweenScale.Play(true);
			m_numberTweenAlpha.Play(true);
		}
	}
	
	/// <summary>
	/// When showCountDownFinishedSpirte is false only the number is hidden; the state stays
	/// finished and the panel stays enabled.
	/// </summary>
	private void Hide(bool showCountDownFinishedSpirte)
	{
		m_numberUITexture.enabled = false;
		if(showCountDownFinishedSpirte)
		{
			m_headerCountDownFinishedUITexture.enabled = true;
			
			m_headerAlpha.Reset();
			m_headerAlpha.Play(true);
			m_headerAlpha.eventReceiver = gameObject;
			// OnHideFinishFadeOut removes this handler again, so repeated countdowns do not stack
			// subscriptions.
			m_headerAlpha.onFinished += OnHideFinishFadeOut;
			
			m_numberUITexture.alpha = 0;
			SendEvent(EMTBEventType.PLAY_COUNT_DOWN_BEEP, 0);
		}
	}
	
	private void OnHideFinishFadeOut(UITweener tweener)
	{
		m_headerAlpha.onFinished -= OnHideFinishFadeOut;
		
		m_uiPanel.enabled = false;
		_currentShownNumber = int.MinValue;
		m_state = EState.ES_IDLE;
		_currentShownNumber = int.MinValue;
	}
}
}
