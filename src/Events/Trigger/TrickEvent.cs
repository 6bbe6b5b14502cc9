/*
 * Turns trick-area trigger hits into events. The first start entry sends BEGIN_TRICK_EVENT, plus
 * SHOW_TRICK_TUTORIAL when the tutorial flag is set. Every trick-area entry sends
 * ENTER_TRICK_AREA, and every end entry sends TRICK_EVENT_TRY_TO_END.
 */
using UnityEngine;

namespace Fenrivel.Events.Trigger
{
	public class TrickEvent : TriggerEventBehaviour
	{
		public bool m_showTutorialGuide = false;
		public TrickEvent()
		{
		}
		
		protected override void Awake()
		{
			base.Awake();
			_alreadyTriger = false;
		}
		
		protected override void Start()
		{
			base.Start();
			
			InitializeEventClient();
		}
			
		public override void OnTriggerEndEnter()
		{
			SendEvent(EMTBEventType.TRICK_EVENT_TRY_TO_END);
		}
		
		public override void OnTriggerEnterTrickAreaEnter()
		{
			SendEvent(EMTBEventType.ENTER_TRICK_AREA);
		}

		public override void OnTriggerStartEnter()
		{
			// One-shot until the base Reset() clears the flag.
			if (!_alreadyTriger)
			{
				_alreadyTriger = true;
				SendEvent(EMTBEventType.BEGIN_TRICK_EVENT);	
				if (m_showTutorialGuide == true)
				{
					SendEvent( EMTBEventType.SHOW_TRICK_TUTORIAL );
				}
			}

		}
	}
}
