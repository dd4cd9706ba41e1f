/*
 * Wraps an EventID with its sender, receiver and extra data as a framework event, passing the id
 * on as an int.
 */
using UnityEngine;
using Framework.Logic.Events;



public class GameEvent : IEvent
{
    public enum EventID
    {
        Recolect
    }

    public GameEvent(EventID msg, int sender, int receiver, object extraInfo)
        : base((int)msg, sender, receiver, extraInfo)
    {
    }
}
