/*
 * Drives the energy HUD each frame from IGameInformation: the slider shows the energy fraction,
 * the foreground is tinted from the empty color through yellow to green, and PLAYER_HURT flashes
 * every child sprite. Below 35 % energy four tweens are started to make the bar blink; once energy
 * is back at or above that level they are reset and disabled. Update does nothing until
 * SetGameInfo supplies the game data, which also sizes the bar through EnergyProgressBar.
 */
using UnityEngine;
using Fenrivel.Events;

namespace Fenrivel.HUD.WhilePlayHUD
{
public class EnergyPanel : EventMonoBehavior 
{
	private const int HURT_SWAP_COLOR_COUNT = 3;
	private const float BLINK_PERCENTAGE = 0.35f;
	public UISlider m_slider;
	public TweenAlpha m_energyBarTweenerAlpha;
	public TweenAlpha m_energyBarEndTweenerAlpha;
	public TweenScale m_energycanBgTweenerScale;
	public TweenAlpha m_energycanBgTweenerAlpha;

	IGameInformation _gameInfo;
	private Color _normalColor = new Color(1.0f,1.0f,1.0f);
	private Color _currentColor = new Color(1.0f,1.0f,1.0f);
	private Color _fullEnergyColor = new Color(0.48f,1.0f,0f);
	private Color _halfEnergyColor = new Color(1.0f,1.0f,0.0f);
	private Color _emptyEnergyColor = new Color(1.0f,0.2f,0.0f);
	private Color _targetColor;
	private int _hurtSwapCount;
	Component[] _allSpriteComponents;
	UISprite _eneryBarForeground;
	
	// Use this for initialization
	void Start () 
	{
		InitializeEventClient();
		RegisterCallBackForEvent(OnHurt,EMTBEventType.PLAYER_HURT);
		
		_allSpriteComponents = gameObject.GetComponentsInChildren(typeof(UISprite));
	
		foreach(UISprite _sprite in _allSpriteComponents)
		{
			// The foreground is found by the GameObject name "Foreground"; if several match, the
			// last one found is kept.
			if(_sprite.name == "Foreground")
			{
				_eneryBarForeground = _sprite;
			}
		}
	}
	
	/// <summary>
	/// Making the target equal the current color sends the next Update into the swap branch with
	/// three swaps to run.
	/// </summary>
	void OnHurt()
	{
		_targetColor = _currentColor;
		_hurtSwapCount = HURT_SWAP_COLOR_COUNT;
	}
	
	public void SetGameInfo(IGameInformation gameInfo)
	{
		_gameInfo = gameInfo;
		EnergyProgressBar progressBar = m_slider.GetComponent(typeof(EnergyProgressBar)) as EnergyProgressBar;
		progressBar.SetMaxEnergy(_gameInfo.m_energyValue);
	}
	
	private void GetCurrentEnergyBarColor(out Color color)
	{
		if(_gameInfo.m_energyPercentage >= 0.75f)
		{
			// From 75 % up the tint goes from half to full color, e.g. 0.875 is halfway; from 25 %
			// to 75 % it goes from empty to half, e.g. 0.5 is halfway.
			float _procentage = (_gameInfo.m_energyPercentage-0.75f)/0.25f;
			color = Color.Lerp(_halfEnergyColor,_fullEnergyColor,_procentage);
		}
		else if(_gameInfo.m_energyPercentage >= 0.25f)
		{
			float _procentage = ((_gameInfo.m_energyPercentage-0.25f)/0.5f);
			color = Color.Lerp(_emptyEnergyColor,_halfEnergyColor,_procentage);
		}
		else
		{
			color = _emptyEnergyColor;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(_gameInfo == null || m_slider == null)
		{
			return;
		}
		
		m_slider.sliderValue = _gameInfo.m_energyPercentage;

		Color _currentEnergyColor;
		GetCurrentEnergyBarColor(out _currentEnergyColor); 
		_eneryBarForeground.color = _currentEnergyColor;
		
		// Frames alternate: one frame picks the next color, the next paints every child sprite
		// with it. From normal, three swaps give empty, normal, empty, then the zero count returns
		// to normal, so the bar shows the empty color twice over about eight frames.
		if(_currentColor != _targetColor)
		{
			_currentColor = _targetColor;
			foreach(UISprite _sp in _allSpriteComponents)
			{
				_sp.color = _currentColor;
			}
			// Painting all sprites overwrote the foreground's energy tint, so it is put back on
			// return to normal.
			if(_targetColor==_normalColor)
			{
				_eneryBarForeground.color = _currentEnergyColor;
			}
		}
		else
		{
			if(_hurtSwapCount > 0)
			{
				_hurtSwapCount--;
				_targetColor = _targetColor == _emptyEnergyColor? _normalColor : _emptyEnergyColor;
			}
			else
			{
				_targetColor = _normalColor;
			}
		}
	
		if(_gameInfo.m_energyPercentage < BLINK_PERCENTAGE )
		{	
			// The bar tween's enabled flag serves as the blinking state, so the tweens start once
			// on crossing below the threshold, not every frame.
			if(!m_energyBarTweenerAlpha.enabled)
			{
				m_energyBarTweenerAlpha.enabled = true;
				m_energyBarTweenerAlpha.alpha = 0;
				m_energyBarTweenerAlpha.Play(true);
				
				m_energyBarEndTweenerAlpha.enabled = true;
				m_energyBarEndTweenerAlpha.alpha = 0;
				m_energyBarEndTweenerAlpha.Play(true);
				
				m_energycanBgTweenerScale.enabled = true;
				m_energycanBgTweenerScale.Reset();
				m_energycanBgTweenerScale.Play(true);
				
				m_energycanBgTweenerAlpha.enabled = true;
				m_energycanBgTweenerAlpha.alpha = 0;
				m_energycanBgTweenerAlpha.Reset();
				m_energycanBgTweenerAlpha.Play(true);
			}
		}
		else if(_gameInfo.m_energyPercentage >= BLINK_PERCENTAGE)
		{	
			if(m_energyBarTweenerAlpha.enabled)
			{
				m_energyBarTweenerAlpha.enabled = false;
				m_energyBarTweenerAlpha.alpha = 1;
				m_energyBarTweenerAlpha.Reset();
				
				m_energyBarEndTweenerAlpha.enabled = false;
				m_energyBarEndTweenerAlpha.alpha = 1;
				m_energyBarEndTweenerAlpha.Reset();

				m_energycanBgTweenerScale.Reset();
				m_energycanBgTweenerScale.enabled = false;
				
				m_energycanBgTweenerAlpha.Reset();
				m_energycanBgTweenerAlpha.alpha = 1;
				m_energycanBgTweenerAlpha.enabled = false;
			}
		}
	}
}
}
