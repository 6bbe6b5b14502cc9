/*
 * Shows the player's nut and wrench coin counts, reading them from the VirtualEconomicManager in
 * Start and polling it each frame.
 */
using UnityEngine;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Factory;

namespace Fenrivel.HUD.IGP.IAP
{
	public class CoinPanel : MonoBehaviour 
	{
		public UILabel m_nutNumLabel;
		public UILabel m_wrenchNumLabel;
		private uint _nutNum;
		private uint _wrenchNum;
		private VirtualEconomicManager _vem;

		void Start () 
		{
			_vem = ApplicationFactory.GetVirtualEconomicManager();
			_nutNum = _vem.m_PlayerNutCoin;
			m_nutNumLabel.text = _nutNum.ToString();
			_wrenchNum = _vem.m_PlayerWrenchCoin;
			m_wrenchNumLabel.text = _wrenchNum.ToString();
		}
		
		void Update () 
		{
			// Labels are rewritten only when a count differs from the cached copy, which avoids
			// rebuilding text every frame.
			if(_wrenchNum != _vem.m_PlayerWrenchCoin)
			{
				_wrenchNum = _vem.m_PlayerWrenchCoin;
				m_wrenchNumLabel.text = _wrenchNum.ToString();
			}
			
			if(_nutNum != _vem.m_PlayerNutCoin)
			{
				_nutNum = _vem.m_PlayerNutCoin;
				m_nutNumLabel.text = _nutNum.ToString();
			}
		}
	}
}
