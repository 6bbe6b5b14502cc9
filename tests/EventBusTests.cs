/*
 * Checks that an int event sent by one behaviour reaches another object's registered callback with
 * its payload. It also checks that the callback stops once that object is destroyed and a frame
 * has run.
 */
using UnityEngine;
using UnityEngine.Internal;
using Fenrivel.Events;
using Xunit;

namespace Fenrivel.Tests
{
	public class EventBusTests : World
	{
		/// <summary>A behaviour that joins the bus as the game's behaviours do in Awake.</summary>
		private class Listener : EventMonoBehavior
		{
			/// <summary>
			/// -1 shows that nothing has arrived yet.
			/// </summary>
			public int m_received = -1;

			private void Awake()
			{
				InitializeEventClient();
				RegisterCallBackForIntEvent(value => m_received = value, EMTBEventType.CHECK_POINT_START);
			}
		}

		private class Sender : EventMonoBehavior
		{
		}

		[Fact]
		public void AnEventReachesAnotherObjectsCallbackWithItsPayloadUntilThatObjectIsDestroyed()
		{
			Listener listener = new GameObject("listener").AddComponent<Listener>();
			Sender sender = new GameObject("sender").AddComponent<Sender>();

			sender.SendEvent(EMTBEventType.CHECK_POINT_START, 7);
			// Listener never registers CHECK_POINT_END, so this send leaves the 7 in place.
			sender.SendEvent(EMTBEventType.CHECK_POINT_END);
			Assert.Equal(7, listener.m_received);

			Object.Destroy(listener.gameObject);
			// Destroy only takes effect once a frame runs, so the step is needed before the next
			// send.
			Engine.Step();
			sender.SendEvent(EMTBEventType.CHECK_POINT_START, 9);
			Assert.Equal(7, listener.m_received);
		}
	}
}
