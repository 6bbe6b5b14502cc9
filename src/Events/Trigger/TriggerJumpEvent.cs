/*
 * Sends JUMP_EVENT on the first start-trigger entry and stays silent after that until Reset()
 * clears the shared one-shot flag.
 */
using UnityEngine;

namespace Fenrivel.Events.Trigger
{
	public class TriggerJumpEvent : TriggerEventBehaviour
	{
		public TriggerJumpEvent()
		{
		}
		
		protected override void Awake()
		{
			base.Awake();
		}
		
		protected override void Start()
		{
			base.Start();
			
			InitializeEventClient();
		}

		public override void OnTriggerStartEnter()
		{
			if (!_alreadyTriger)
			{
				_alreadyTriger = true;
				SendEvent(EMTBEventType.JUMP_EVENT);	
			}
		}
	}
}
