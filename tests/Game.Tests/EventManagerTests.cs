/*
 * Checks that the game event manager, made on a reset engine, hands a sent event to a registered
 * listener with its id, sender, receiver and extra info unchanged.
 */
using System.Collections.Generic;
using Framework.Logic.Events;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EventManagerTests
    {
        /// <summary>
        /// Keeps every event it is given, so the test can count them and read each one back.
        /// </summary>
        class Listener : IListener
        {
            public readonly List<IEvent> Events = new List<IEvent>();
            public void OnEvent(IEvent e) { Events.Add(e); }
        }

        [Fact]
        public void AnEventSentThroughTheGameEventManagerReachesItsListener()
        {
            EngineHost.Reset();
            new GameObject("GameEventManager").AddComponent<GameEventManager>();
            var listener = new Listener();
            GameEventManager.RegisterListener(listener);

            GameEventManager.SendEvent(GameEvent.EventID.Recolect, 1, 2, "Egg");

            // Single fails unless exactly one event arrived, and IsType fails unless that event is
            // a GameEvent. The event id is stored in Msg as its int value.
            GameEvent sent = Assert.IsType<GameEvent>(Assert.Single(listener.Events));
            Assert.Equal((int)GameEvent.EventID.Recolect, sent.Msg);
            Assert.Equal(1, sent.Sender);
            Assert.Equal(2, sent.Receiver);
            Assert.Equal("Egg", sent.ExtraInfo);
        }
    }
}
