/*
 * A callback type that receives the trigger event losing focus and the one gaining it.
 */
using Fenrivel.Events.Trigger;
namespace Fenrivel.BikePlayer
{
	public delegate void OnChangeFocusTriggerEvent( TriggerEventBehaviour lostFocus, TriggerEventBehaviour newFocus );
}
