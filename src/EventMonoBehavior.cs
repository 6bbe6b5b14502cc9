/*
 * Joined behaviours are kept in one static list shared by every instance, so SendEvent on any
 * behaviour reaches every joined one, including the sender if it joined. Each behaviour keeps four
 * dictionaries, one per payload shape, each mapping an event type to a combined delegate.
 * Registering adds to that delegate, and EventRecieved looks up the dictionary for the payload's
 * shape and invokes the result. A behaviour may register before calling InitializeEventClient, but
 * it receives nothing until it joins, and Send prunes destroyed clients before each delivery.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.Events;

namespace Fenrivel
{
	public delegate void OnEventWithNoArgument();
	public delegate void OnEventWithIntArgument(int intValue);
	public delegate void OnEventWithIntFloatArgument(int intValue, float floatValue);
	public delegate void OnEventWithVector3Argument(Vector3 vectorValue);

	/// <summary>
	/// The game's event bus. A behaviour joins it with InitializeEventClient; an event that any
	/// behaviour sends then reaches, with its payload, the callbacks that each joined behaviour
	/// registered for that event type. A destroyed behaviour's callbacks are dropped.
	/// </summary>
	public class EventMonoBehavior : MonoBehaviour, IEventClient
	{
		/// <summary>
		/// Being static, the list outlives scene loads, and entries leave it only through OnDestroy
		/// or the null pruning in Send.
		/// </summary>
		private static readonly List<EventMonoBehavior> _clients = new List<EventMonoBehavior>();

		/// <summary>
		/// An event type with no entry is ignored, and registrations for one payload shape never
		/// fire for a send of another, e.g. a callback registered here does not run for
		/// SendEvent(type, 5).
		/// </summary>
		private readonly Dictionary<EMTBEventType, OnEventWithNoArgument> _callbacks = new Dictionary<EMTBEventType, OnEventWithNoArgument>();
		private readonly Dictionary<EMTBEventType, OnEventWithIntArgument> _intCallbacks = new Dictionary<EMTBEventType, OnEventWithIntArgument>();
		private readonly Dictionary<EMTBEventType, OnEventWithIntFloatArgument> _intFloatCallbacks = new Dictionary<EMTBEventType, OnEventWithIntFloatArgument>();
		private readonly Dictionary<EMTBEventType, OnEventWithVector3Argument> _vector3Callbacks = new Dictionary<EMTBEventType, OnEventWithVector3Argument>();

		protected void InitializeEventClient()
		{
			// Without this check a behaviour could join twice and then receive each event twice.
			if (!_clients.Contains(this))
			{
				_clients.Add(this);
			}
		}

		public virtual void OnDestroy()
		{
			_clients.Remove(this);
		}

		/// <summary>
		/// For a type with no entry, registered stays null and Delegate.Combine(null, callback)
		/// yields callback alone; registering the same callback twice makes it run twice per event.
		/// </summary>
		private static void Register<T>(Dictionary<EMTBEventType, T> callbacks, T callback, EMTBEventType eventType) where T : class
		{
			T registered;
			callbacks.TryGetValue(eventType, out registered);
			callbacks[eventType] = Delegate.Combine(registered as Delegate, callback as Delegate) as T;
		}

		public void RegisterCallBackForEvent(OnEventWithNoArgument callback, EMTBEventType eventType)
		{
			Register(_callbacks, callback, eventType);
		}

		public void RegisterCallBackForIntEvent(OnEventWithIntArgument callback, EMTBEventType eventType)
		{
			Register(_intCallbacks, callback, eventType);
		}

		public void RegisterCallBackForIntFloatEvent(OnEventWithIntFloatArgument callback, EMTBEventType eventType)
		{
			Register(_intFloatCallbacks, callback, eventType);
		}

		public void RegisterCallBackForVector3fEvent(OnEventWithVector3Argument callback, EMTBEventType eventType)
		{
			Register(_vector3Callbacks, callback, eventType);
		}

		/// <summary>
		/// Delivers to the joined behaviours that are still alive, in the order they joined.
		/// </summary>
		private static void Send(Action<IEventClient> deliver)
		{
			// Destroyed Unity objects compare equal to null, so this drops behaviours that were
			// destroyed but are still listed, for instance when an OnDestroy override skips the
			// base call.
			_clients.RemoveAll(client => client == null);
			// Iterating a copy lets a callback join, leave or destroy behaviours during delivery
			// without breaking the loop; a behaviour that joins mid-send first hears the next
			// event.
			foreach (IEventClient client in _clients.ToArray())
			{
				deliver(client);
			}
		}

		public void SendEvent(EMTBEventType eventType)
		{
			Send(client => client.EventRecieved(eventType));
		}

		public void SendEvent(EMTBEventType eventType, int intValue)
		{
			Send(client => client.EventRecieved(eventType, intValue));
		}

		public void SendEvent(EMTBEventType eventType, int intValue, float floatValue)
		{
			Send(client => client.EventRecieved(eventType, intValue, floatValue));
		}

		public void SendEvent(EMTBEventType eventType, Vector3 vectorValue)
		{
			Send(client => client.EventRecieved(eventType, vectorValue));
		}

		public void EventRecieved(EMTBEventType eventType)
		{
			OnEventWithNoArgument callback;
			// The this != null test uses Unity's destroyed-object check, skipping a behaviour
			// destroyed earlier in the same send, after the list was pruned.
			if (this != null && _callbacks.TryGetValue(eventType, out callback))
			{
				callback();
			}
		}

		public void EventRecieved(EMTBEventType eventType, int intValue)
		{
			OnEventWithIntArgument callback;
			if (this != null && _intCallbacks.TryGetValue(eventType, out callback))
			{
				callback(intValue);
			}
		}

		public void EventRecieved(EMTBEventType eventType, int intValue, float floatValue)
		{
			OnEventWithIntFloatArgument callback;
			if (this != null && _intFloatCallbacks.TryGetValue(eventType, out callback))
			{
				callback(intValue, floatValue);
			}
		}

		public void EventRecieved(EMTBEventType eventType, Vector3 vectorValue)
		{
			OnEventWithVector3Argument callback;
			if (this != null && _vector3Callbacks.TryGetValue(eventType, out callback))
			{
				callback(vectorValue);
			}
		}

		// No behaviour sends string or float payloads; the interface asks for these overloads.
		public void EventRecieved(EMTBEventType eventType, string strValue)
		{
		}

		public void EventRecieved(EMTBEventType eventType, float floatValue)
		{
		}
	}
}
