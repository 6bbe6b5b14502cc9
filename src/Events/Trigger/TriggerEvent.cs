/*
 * Sits on a box-collider trigger and passes enter and exit events from colliders tagged
 * "EventActivator" to the TriggerEventBehaviour on the same object or its parent. It picks the
 * hook by m_type. This lets one behaviour own several typed trigger boxes, such as start, middle,
 * end and junction, and get a separate call for each. Awake moves the object to the
 * LevelConstructor's trigger layer, and Start forces its collider to be a trigger. In the editor
 * it draws a see-through box coloured by type.
 */
using UnityEngine;
using Fenrivel.Level;


namespace Fenrivel.Events.Trigger
{
	public class TriggerEvent : MonoBehaviour
	{
		public EEventTrigger m_type;
		private BoxCollider _boxCollider;
		private Transform _thisTransform;
		
		
        private void OnDrawGizmos()
        {
            // Fetched again on every gizmo draw so collider edits show at once; the transform is
            // cached after the first draw.
            _boxCollider = GetComponent(typeof(BoxCollider)) as BoxCollider;
			if (_thisTransform == null)
				_thisTransform = this.transform;
				
            if (_boxCollider != null)
            {
				// Types not listed here, such as the fast-forward and trick-area ones, draw in
				// whatever Gizmos colour is current.
				switch(m_type)
				{
					case EEventTrigger.START:
						Gizmos.color = new Color(0.2f, 0.8f, 0.4f, 0.4f);
						break;
					case EEventTrigger.MIDDLE:
						Gizmos.color = new Color(0.8f, 0.8f, 0.2f, 0.4f);
						break;
					case EEventTrigger.END:
						Gizmos.color = new Color(0.8f, 0.2f, 0.2f, 0.4f);
						break;
					case EEventTrigger.JUNCTION_LEFT:
					case EEventTrigger.JUNCTION_RIGHT:
					case EEventTrigger.FAILED:
						Gizmos.color = new Color(0.8f, 0.8f, 0.8f, 0.4f);
						break;
				}
				// The world transform times the collider's local centre and size maps a unit cube
				// at the origin onto the box collider's bounds.
				Gizmos.matrix = Matrix4x4.TRS(_thisTransform.position, _thisTransform.rotation, _thisTransform.lossyScale) * Matrix4x4.TRS(_boxCollider.center, Quaternion.identity, _boxCollider.size);				
				Gizmos.DrawCube(Vector3.zero, Vector3.one);
				// Matrix and colour are reset so later gizmos are not drawn in this space or
				// colour.
				Gizmos.matrix = Matrix4x4.identity;
				Gizmos.color = Color.white;
				
            }
        }

		// Use this for initialization
        private void Start()
        {
			collider.isTrigger = true;
		}
		
        private void Awake()
        {
			// Needs an object tagged "LevelConstructor" with a LevelConstructor component already
			// present at Awake.
			GameObject loader = GameObject.FindGameObjectWithTag("LevelConstructor");
			LevelConstructor levelConstructSource = (LevelConstructor)loader.GetComponent(typeof(LevelConstructor));
            
            gameObject.layer = levelConstructSource.m_triggerEventLayerIndex;
        }
		
        private void OnTriggerEnter(Collider objectCollider)
        {
            // Only colliders tagged "EventActivator" fire hooks; everything else passing through
            // is ignored.
            if (objectCollider.tag != "EventActivator")
                return;
			TriggerEventBehaviour triggerEventBehaviour;
			// Needs a TriggerEventBehaviour on this object or its direct parent.
			GetTriggerEventBehaviour(out triggerEventBehaviour);
			// A type with no branch here dispatches nothing.
			if ( m_type == EEventTrigger.START)
			{
				triggerEventBehaviour.OnTriggerStartEnter();
			}
			else if ( m_type == EEventTrigger.END)
			{
				triggerEventBehaviour.OnTriggerEndEnter();
			}
			else if ( m_type == EEventTrigger.MIDDLE)
			{
				triggerEventBehaviour.OnTriggerMiddleEnter();
			}
			else if ( m_type == EEventTrigger.JUNCTION_LEFT)
			{
				triggerEventBehaviour.OnTriggerJunctionLeftStartEnter();
			}
			else if ( m_type == EEventTrigger.JUNCTION_RIGHT)
			{
				triggerEventBehaviour.OnTriggerJunctionRightStartEnter();
			}
			else if ( m_type == EEventTrigger.FAILED)
			{
				triggerEventBehaviour.OnTriggerJunctionFailedEnter();
			}
			else if ( m_type == EEventTrigger.JUNCTION_LEFT_FF)
			{
				triggerEventBehaviour.OnTriggerJunctionLeftFFStartEnter();
			}
			else if ( m_type == EEventTrigger.JUNCTIOn_RIGHT_FF)
			{
				triggerEventBehaviour.OnTriggerJunctionRightFFStartEnter();
			}
			else if (m_type == EEventTrigger.ENTER_TRICK_AREA)
			{
				triggerEventBehaviour.OnTriggerEnterTrickAreaEnter();
			}
        }
		
		private void GetTriggerEventBehaviour(out TriggerEventBehaviour triggerEventBehaviour)
		{
		    // Looks on this object first, then only on the direct parent, not on any further
		    // ancestors.
		    triggerEventBehaviour = GetComponent(typeof(TriggerEventBehaviour)) as TriggerEventBehaviour;
			if (triggerEventBehaviour == null)
			{
				Transform triggerEventTransform = transform.parent;
				if (triggerEventTransform != null)
				{
					triggerEventBehaviour = triggerEventTransform.GetComponent(typeof(TriggerEventBehaviour)) as TriggerEventBehaviour;			
				}
			}
		}
		
        /// <summary>
        /// Same filter, lookup and type order as OnTriggerEnter, but it calls the matching exit
        /// hooks.
        /// </summary>
        private void OnTriggerExit(Collider objectCollider)
        {
            if (objectCollider.tag != "EventActivator")
                return;
			TriggerEventBehaviour triggerEventBehaviour;
			GetTriggerEventBehaviour(out triggerEventBehaviour);
			
			if (m_type == EEventTrigger.START)
			{
				triggerEventBehaviour.OnTriggerStartExit();
			}
			else if (m_type == EEventTrigger.END)
			{
				triggerEventBehaviour.OnTriggerEndExit();
			}
			else if (m_type == EEventTrigger.MIDDLE)
			{
				triggerEventBehaviour.OnTriggerMiddleExit();
			}
			else if (m_type == EEventTrigger.JUNCTION_LEFT)
			{
				triggerEventBehaviour.OnTriggerJunctionLeftStartExit();
			}
			else if ( m_type == EEventTrigger.JUNCTION_RIGHT)
			{
				triggerEventBehaviour.OnTriggerJunctionRightStartExit();
			}
			else if ( m_type == EEventTrigger.FAILED)
			{
				triggerEventBehaviour.OnTriggerJunctionFailedExit();
			}
			else if ( m_type == EEventTrigger.JUNCTION_LEFT_FF)
			{
				triggerEventBehaviour.OnTriggerJunctionLeftFFStartExit();
			}
			else if ( m_type == EEventTrigger.JUNCTIOn_RIGHT_FF)
			{
				triggerEventBehaviour.OnTriggerJunctionRightFFStartExit();
			}
			else if (m_type == EEventTrigger.ENTER_TRICK_AREA)
			{
				triggerEventBehaviour.OnTriggerEnterTrickAreaExit();
			}
        }
	}
}
