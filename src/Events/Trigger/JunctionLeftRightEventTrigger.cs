/*
 * Controls a junction where the player picks a branch. Two InputTurnSplineDisabledEvent objects
 * start inactive, and the JUNCTION_SELECT_RIGHT or JUNCTION_SELECT_LEFT event activates the
 * matching one. After the start trigger enables this component, the first junction trigger the
 * player enters tells Player which branch to take and disables the component again. The failed
 * trigger selects FAIL and also sends END_REQUEST_INPUT.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.Events;



namespace Fenrivel.Events.Trigger
{
	public class JunctionLeftRightEventTrigger : TriggerEventBehaviour
	{
		public InputTurnSplineDisabledEvent m_turnLeftEvent;
		public InputTurnSplineDisabledEvent m_turnRightEvent;

		private Player _player;

		public JunctionLeftRightEventTrigger()
		{
		}

        protected override void Start()
        {
			base.Start();
			// The player comes from the scene factory here, not from a tag lookup.
			_player = Fenrivel.Factory.GameSceneFactory.GetPlayer();
			
			InitializeEventClient();
						
			// Both turn prompts stay inactive until a select event switches one on.
			m_turnLeftEvent.gameObject.SetActive(false);
			m_turnRightEvent.gameObject.SetActive(false);
	
			RegisterCallBackForEvent( OnSelectRight, EMTBEventType.JUNCTION_SELECT_RIGHT );
			RegisterCallBackForEvent( OnSelectLeft, EMTBEventType.JUNCTION_SELECT_LEFT );
			Reset(false);
			
		}
		
    	private void OnSelectRight()
		{
			m_turnRightEvent.gameObject.SetActive( true );
		}
		
		private void OnSelectLeft()
		{
			m_turnLeftEvent.gameObject.SetActive( true );
		}
		
        public override void OnTriggerJunctionLeftStartEnter()
        {
			// TriggerEvent calls these hooks directly, so each one checks enabled itself.
			if (!this.enabled)
				return;
			_player.SelectJunction( Player.EJunstionSelection.LEFT );
			// Disabling means that after the first junction hit, the other junction triggers do
			// nothing until the start trigger enables it again.
			this.enabled = false;
		}

        public override void OnTriggerJunctionRightStartEnter()
        {
			if (!this.enabled)
				return;
			_player.SelectJunction( Player.EJunstionSelection.RIGHT );
			this.enabled = false;
		}
		
        public override void OnTriggerJunctionFailedEnter()
        {
			if (!this.enabled)
				return;
			_player.SelectJunction( Player.EJunstionSelection.FAIL );
			Reset(true);
		}

        public override void OnTriggerJunctionLeftFFStartEnter()
        {
			// Fast-forward triggers act only when the player has both m_IsFastForward and
			// m_IsFastStart set.
			if (!this.enabled || !_player.m_IsFastForward  || !_player.m_IsFastStart)
				return;
			_player.SelectJunction( Player.EJunstionSelection.LEFT );
			this.enabled = false;
		}

        public override void OnTriggerJunctionRightFFStartEnter()
        {
			if (!this.enabled || !_player.m_IsFastForward || !_player.m_IsFastStart)
				return;
			_player.SelectJunction( Player.EJunstionSelection.RIGHT );
			this.enabled = false;
		}

        public override void OnTriggerStartEnter()
        {
			if (this.enabled == true)
				return;
			this.enabled = true;
		}
		
		private void Reset(bool endRequest)
		{
			this.enabled = false;
			if (endRequest)
				SendEvent(EMTBEventType.END_REQUEST_INPUT);
		}
		
		public override void OnDestroy()
		{
			_player = null;
			base.OnDestroy();
		}
	}
}
