/*
 * Checks the two orderings of the client message queue. OldestFirst goes by the game-clock time
 * each message was enqueued, whatever its priority; ByPriority puts higher priority first,
 * whatever the insert order.
 */
using RalreVio;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ClientMessageQueueTests
    {
        [Fact]
        public void OldestFirstQueueSendsTheMessageRegisteredFirstOnTheGameClock()
        {
            EngineHost.Reset();
            var queue = new ClientMessageQueue(ClientMessageQueue.Scheduling.OldestFirst, ClientMessageQueue.MessageDelivery.OneByOne, ClientMessageQueue.PriorityNormal);
            var older = new ClientMessage(null, ClientMessageQueue.PriorityLow, 3);
            var newer = new ClientMessage(null, ClientMessageQueue.PriorityHigh, 3);
            // older is stamped at time 0 and newer one second later, then they are queued in
            // reverse with older at the lower priority. Only the timestamps can put older first.
            older.NotifyEnqueued(1);
            EngineHost.RunFor(1f);
            newer.NotifyEnqueued(2);

            queue.EnqueueMessage(newer);
            queue.EnqueueMessage(older);

            Assert.Same(older, queue.GetAndRemoveFirstMessage());
            Assert.Same(newer, queue.PeekFirstMessage());
        }

        [Fact]
        public void PriorityQueueSendsTheHighestPriorityFirst()
        {
            var queue = new ClientMessageQueue(ClientMessageQueue.Scheduling.ByPriority, ClientMessageQueue.MessageDelivery.Concurrent, ClientMessageQueue.PriorityNormal);
            var low = new ClientMessage(null, ClientMessageQueue.PriorityLow, 3);
            var high = new ClientMessage(null, ClientMessageQueue.PriorityHigh, 3);

            queue.EnqueueMessage(low);
            // Low is inserted first, so only priority can put high at index 0.
            queue.EnqueueMessage(high);

            Assert.Same(high, queue.GetOrderedClientMessage(0));
            Assert.Same(low, queue.GetOrderedClientMessage(1));
        }
    }
}
