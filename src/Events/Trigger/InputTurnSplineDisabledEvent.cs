/*
 * Runs one turn prompt on the bike. When the start trigger is entered, it turns off the player's
 * spline following and asks for a left or right turn. Callbacks for TURN_LEFT, TURN_RIGHT and
 * TURN_NONE then turn spline following back on only if the matching direction comes in, and they
 * record that success. The middle trigger reports the success, and the end trigger restores spline
 * following and sends END_REQUEST_INPUT. The component's enabled flag serves as the "waiting for
 * input" state between the start and end triggers.
 */
using UnityEngine;

using Fenrivel.BikePlayer;
using Fenrivel.Events.Trigger;

namespace Fenrivel.Events.Trigger
{
	public class InputTurnSplineDisabledEvent : TriggerEventBehaviour
	{
		public enum ETurnType
		{
			LEFT	= 0,
			RIGHT	= 1,
			INVALID	= 2
		}
		/// <summary>
		/// Direction this prompt expects; with INVALID, OnTriggerStartEnter sends no request event.
		/// </summary>
		public ETurnType m_TurnType;
		private Player _player;
		private bool _isPlayerSuccess;
	
		public InputTurnSplineDisabledEvent()
		{
		}

		protected override void Start()
		{
			base.Start();
			
			// Needs an object tagged "Player" that carries a Player component when Start runs.
			_player = (Player)GameObject.FindWithTag("Player").GetComponent(typeof(Player));
			
			RegisterCallBackForEvent(OnTurnLeft, EMTBEventType.TURN_LEFT);
			RegisterCallBackForEvent(OnTurnRight, EMTBEventType.TURN_RIGHT);
			RegisterCallBackForEvent(OnTurnNone, EMTBEventType.TURN_NONE);
		
			// Starts disabled, so turn callbacks are ignored until the start trigger enables the
			// component; false skips sending END_REQUEST_INPUT at load.
			Reset(false);
		}
		
		private void OnTurnLeft()
		{
			// TriggerEvent calls hooks directly, so enabled is checked by hand as the "prompt
			// active" gate.
			if (!this.enabled)
				return;
			if (m_TurnType == ETurnType.LEFT)
			{
				// Read later by OnTriggerMiddleEnter to report success.
				_isPlayerSuccess = true;
				_player.EnableSplineFollowingMode(true, Events.Trigger.InputTurnSplineDisabledEvent.ETurnType.LEFT );
			}
			else
				_player.EnableSplineFollowingMode(false, Events.Trigger.InputTurnSplineDisabledEvent.ETurnType.INVALID);
		}
	
		private void OnTurnRight()
		{
			if (this.enabled == false)
				return;
			if (m_TurnType == ETurnType.RIGHT)
			{
				_isPlayerSuccess = true;
				_player.EnableSplineFollowingMode(true, Events.Trigger.InputTurnSplineDisabledEvent.ETurnType.RIGHT );
			}
			else
			{
				_player.EnableSplineFollowingMode(false, Events.Trigger.InputTurnSplineDisabledEvent.ETurnType.INVALID);
			}
		}
		
		private void OnTurnNone()
		{
			if (this.enabled == false)
				return;
			_player.EnableSplineFollowingMode(false, Events.Trigger.InputTurnSplineDisabledEvent.ETurnType.INVALID);
		}
	
		private void Reset(bool endRequest)
		{
			this.enabled = false;
			_isPlayerSuccess = false;
			if (endRequest)
				SendEvent(EMTBEventType.END_REQUEST_INPUT);
		}
	
		public override void OnTriggerMiddleEnter()
		{
			if (_isPlayerSuccess)
				SendEvent(EMTBEventType.BIKE_TURNING_EVENT_SUCCESS);
		}

		public override void OnTriggerStartEnter()
		{
			// Ignores repeated start entries so the request is sent only once per activation.
			if (this.enabled == true)
				return;
			this.enabled = true;
			
			_player.EnableSplineFollowingMode(false, m_TurnType);
			
			if (m_TurnType == ETurnType.LEFT)
			{
				SendEvent(EMTBEventType.REQUEST_INPUT_TURN_LEFT);
			}
			else if (m_TurnType == ETurnType.RIGHT)
			{
				SendEvent(EMTBEventType.REQUEST_INPUT_TURN_RIGHT);
			}
		}

		public override void OnTriggerEndEnter()
		{
			// Spline following is restored here whatever input arrived, and then Reset clears
			// success and disables the component.
			_player.EnableSplineFollowingMode(true, Events.Trigger.InputTurnSplineDisabledEvent.ETurnType.INVALID);
			Reset(true);
		}
		public override void OnDestroy()
		{
			_player = null;
			base.OnDestroy();
		}
	}
}
