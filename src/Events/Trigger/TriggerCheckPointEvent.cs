/*
 * Reports checkpoints. A start entry sends CHECK_POINT_START with the checkpoint name as an int,
 * and an end entry sends CHECK_POINT_END. Both share _alreadyTriger, so only the trigger entered
 * first sends anything until Reset() clears it.
 */
using UnityEngine;
using Fenrivel.Events.Trigger;
using Fenrivel.BikePlayer;
namespace Fenrivel.Events.Trigger
{
	public class TriggerCheckPointEvent : TriggerEventBehaviour
	{
		public enum ECheckPointName
		{
			ECPN_START,
			ECPN_TURN_RIGHT,
			ECPN_TURN_LEFT,
			ECPN_JUMP,
			ECPN_DUCK,
			ECPN_TRICK
		}
		
		[SerializeField]private ECheckPointName _checkPointName;

		public TriggerCheckPointEvent()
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
				// The cast gives the declared order, from ECPN_START = 0 to ECPN_TRICK = 5.
				SendEvent(EMTBEventType.CHECK_POINT_START, (int)_checkPointName);
			}
		}
		public override void OnTriggerEndEnter()
		{
			if (!_alreadyTriger)
			{
				_alreadyTriger = true;
				SendEvent(EMTBEventType.CHECK_POINT_END);
			}
		}	
	}


}
