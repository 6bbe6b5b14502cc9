/*
 * On the first start entry while enabled, it disables itself and hides and destroys the current
 * tutorial HUD if one is showing.
 */
using UnityEngine;

using Fenrivel.HUD.Tutorial;
using Fenrivel.Factory;
using Fenrivel.BikePlayer;

namespace Fenrivel.Events.Trigger 
{
	public class TriggerEndTutorial : TriggerEventBehaviour
	{
		public TriggerEndTutorial()
		{
		}
		
		public override void OnTriggerStartEnter()
		{
			if ( this.enabled == true )
			{
				this.enabled = false;
				if(TutorialHUDBase.m_currentTutorialHUD != null)
				{
					TutorialHUDBase.m_currentTutorialHUD.HideAndDestroy();		
				}			
			}
		}
    }
}
