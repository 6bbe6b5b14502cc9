/*
 * When the start trigger is entered while enabled, it sends the phone HUD input event for its
 * tutorial step. It then creates a tutorial HUD manager from the prefab and disables itself.
 */
using UnityEngine;

using Fenrivel.HUD.Tutorial;

namespace Fenrivel.Events.Trigger
{
    public class TriggerTutorial : TriggerEventBehaviour
    {		
		public TutorialHUDBase m_prefabTiltTutorialHUD;
		public TutorialHUDBase m_prefabJoypadHUDTutorialHUD;
		public TutorialHUDManager m_tutorialHUDManager;
		[SerializeField]private ETutorialSteps _tutorialStep;
		
        public TriggerTutorial()
        {
        }
		
		public override void OnTriggerStartEnter()
		{
			if (this.enabled == true)
			{
				// Steps not listed send no event, but the manager is still created.
				switch (_tutorialStep)
				{
					case ETutorialSteps.START_TEACH_TURNING:
						SendEvent(EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_THUMB);
						break;
					case ETutorialSteps.START_TEACH_JUMPING:
						SendEvent(EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_JUMP);
						break;
					case ETutorialSteps.START_TEACH_DUCKING:
						SendEvent(EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_DUCK);
						break;
				}
				
				// The manager is created once; the trigger then disables itself.
				Instantiate(m_tutorialHUDManager);
				this.enabled = false;
			}
		}
	}
}
