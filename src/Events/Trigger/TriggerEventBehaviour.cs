/*
 * Base for trigger behaviours. It provides empty virtual enter and exit hooks, one pair per
 * trigger type, which TriggerEvent calls and subclasses override as needed. It holds the one-shot
 * _alreadyTriger flag that subclasses use and caches the transform. Start retags the object
 * "TriggerEvent" and initializes the event client, so subclasses that override Awake or Start call
 * the base first.
 */
using UnityEngine;

namespace Fenrivel.Events.Trigger
{
    public class TriggerEventBehaviour : EventMonoBehavior
    {
		protected bool _alreadyTriger;
		/// <summary>
		/// Set in Awake; m_position reads it, so it is only valid after Awake.
		/// </summary>
		protected Transform pm_cachTransform;

		public Vector3 m_position
		{
			get { return pm_cachTransform.position; }
		}

		protected virtual void Awake()
		{
			_alreadyTriger = false;
			pm_cachTransform = transform;
		}
		
		protected virtual void Start()
		{
			gameObject.tag = "TriggerEvent";
			
			InitializeEventClient();
		}
		
		/// <summary>
		/// Clears the one-shot flag so subclasses that check it can fire again.
		/// </summary>
		public virtual void Reset()
		{
			_alreadyTriger = false;
		}

		public virtual void OnTriggerStartEnter()
		{
		}

		public virtual void OnTriggerEndEnter()
		{
		}

		public virtual void OnTriggerStartExit()
		{
		}

		public virtual void OnTriggerEndExit()
		{
		}

		public virtual void OnTriggerMiddleEnter()
		{
		}

		public virtual void OnTriggerMiddleExit()
		{
		}
		
		public virtual void OnTriggerJunctionLeftStartEnter()
		{
		}
		public virtual void OnTriggerJunctionRightStartEnter()
		{
		}
		public virtual void OnTriggerJunctionLeftStartExit()
		{
		}
        public virtual void OnTriggerJunctionRightStartExit()
        {
        }
        public virtual void OnTriggerJunctionFailedExit()
        {
        }
        public virtual void OnTriggerJunctionFailedEnter()
        {
        }
        public virtual void OnTriggerJunctionLeftFFStartEnter()
        {
        }
		public virtual void OnTriggerJunctionRightFFStartEnter()
        {
        }
 		public virtual void OnTriggerJunctionLeftFFStartExit()
        {
        }
		public virtual void OnTriggerJunctionRightFFStartExit()
        {
        }
		public virtual void OnTriggerEnterTrickAreaEnter()
		{
		}
		public virtual void OnTriggerEnterTrickAreaExit()
		{
		}
    }
}
