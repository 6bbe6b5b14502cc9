/*
 * Sends TURTORIAL_SUCCESSFUL on the first start-trigger entry and disables itself so later entries
 * do nothing.
 */
using UnityEngine;
using Fenrivel.HUD.Tutorial;

namespace Fenrivel.Events.Trigger
{
	public class TriggerTutorialSuccessful : TriggerEventBehaviour
	{	
		public TriggerTutorialSuccessful()
		{
		}
		
		public override void OnTriggerStartEnter()
		{
			if( this.enabled == true )
			{
				this.enabled = false;
				SendEvent( EMTBEventType.TURTORIAL_SUCCESSFUL );
			}
		}
	}
}
