/*
 * Holds JSON messages and their delivery bookkeeping in a list that is kept sorted by priority or
 * by register time. A ClientMessage moves through its states by Notify calls. NotifyEnqueued
 * stamps an ID and Time.time. NotifySending starts the retry counter at 0. NotifyResending bumps
 * it and swaps in a new transaction ID. ClientMessageQueue re-sorts the whole list on every
 * enqueue, so index 0 is always the next message by its scheduling policy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RalreVio
{

public class ClientMessage
{
	public enum MessageState 
	{
		Created = 0,
		Enqueued,
		Sending,
		Error,
		Resending
	}
	private SimpleJSON.JSONClass _jsonData;
	private MessageState _state;
	private int _nPersistentID;
	private int _nPriority;
	private float _fRegisterTime;
	private float _fLastSentTime;
	private int _nTransactionID;
	private int _nRetryCounter;
	private int _nMaxRetries;
	
	public ClientMessage(SimpleJSON.JSONClass jsonData, int nPriority, int nMaxRetries)
	{
		_jsonData = jsonData;
		_state = MessageState.Created;
		// -1 marks the ID, transaction and retry counter as unset until NotifyEnqueued or
		// NotifySending assign them.
		_nPersistentID = -1;
		_nPriority = nPriority;
		// RegisterTime stays 0 until NotifyEnqueued, so call it before EnqueueMessage. Otherwise,
		// under OldestFirst, the message sorts ahead of every message that was stamped.
		_fRegisterTime = 0;
		_fLastSentTime = 0;
		_nTransactionID = -1;
		_nRetryCounter = -1;
		_nMaxRetries = nMaxRetries;
	}

	public SimpleJSON.JSONClass JSONData
	{
		get { return _jsonData; }
	}

	public MessageState State
	{
		get { return _state; }
	}

	public int PersistentID
	{
		get { return _nPersistentID; }
	}

	public int Priority
	{
		get { return _nPriority; }
	}

	public float RegisterTime
	{
		get { return _fRegisterTime; }
	}

	public float LastSentTime
	{
		get { return _fLastSentTime; }
	}

	public int TransactionID
	{
		get { return _nTransactionID; }
	}

	public int RetryCounter
	{
		get { return _nRetryCounter; }
	}

	public int MaxRetries
	{
		get { return _nMaxRetries; }
	}

	public void NotifyEnqueued(int nPersistentID)
	{
		_state = MessageState.Enqueued;
		_nPersistentID = nPersistentID;
		_fRegisterTime = Time.time;
	}

	public void NotifySending(int nTransactionID)
	{
		_state = MessageState.Sending;
		// The first send counts as retry 0, and each NotifyResending adds one, so the counter
		// equals the number of resends made so far.
		_nRetryCounter = 0;
		_fLastSentTime = Time.time;
		_nTransactionID = nTransactionID;
	}

	public void NotifyError()
	{
		_state = MessageState.Error;
	}

	public void NotifyResending(int nTransactionID)
	{
		_state = MessageState.Resending;
		_fLastSentTime = Time.time;
		_nTransactionID = nTransactionID;
		_nRetryCounter++;
	}
}

public class ClientMessageQueue
{
	public enum Scheduling 
	{
		OldestFirst = 0,
		ByPriority
	}
	public enum MessageDelivery 
	{
		OneByOne = 0,
		Concurrent
	}
	
	/// <summary>
	/// Higher values are taken first under ByPriority, so the order is High (10), then Normal (0),
	/// then Low (-10).
	/// </summary>
	public const int PriorityHigh = 10;
	public const int PriorityNormal = 0;
	public const int PriorityLow = -10;
	private Scheduling _schedulingPolicy;
	private MessageDelivery _messageDelivery;
	private int _nQueuePriority;
	private List<ClientMessage> _listMessages;

	public ClientMessageQueue(Scheduling schedulingPolicy, MessageDelivery messageDelivery, int nQueuePriority)
	{
		_schedulingPolicy = schedulingPolicy;
		_messageDelivery = messageDelivery;
		_nQueuePriority = nQueuePriority;
		_listMessages = new List<ClientMessage>();
	}

	public Scheduling SchedulingPolicy
	{
		get { return _schedulingPolicy; }
	}

	public MessageDelivery Delivery
	{
		get { return _messageDelivery; }
	}

	public int QueuePriority
	{
		get { return _nQueuePriority; }
	}
	
	public int MessageCount
	{
		get { return _listMessages.Count; }
	}

	public void EnqueueMessage(ClientMessage message)
	{
		_listMessages.Add(message);
		switch(_schedulingPolicy)
		{
		case Scheduling.ByPriority:
			// List.Sort is not stable, so messages with equal priority or equal register time may
			// swap places on any enqueue.
			_listMessages.Sort(new MessagePrioritySortComparer());
			break;
		case Scheduling.OldestFirst:
			_listMessages.Sort(new MessageRegisterTimeSortComparer());
			break;
		}
	}

	public ClientMessage PeekFirstMessage()
	{
		// Throws on an empty queue; check MessageCount first.
		return _listMessages[0];
	}

	public ClientMessage GetAndRemoveFirstMessage()
	{
		// Also throws on an empty queue; removing index 0 shifts the remaining messages down by
		// one.
		ClientMessage message = _listMessages[0];
		_listMessages.RemoveAt(0);
		return message;
	}

	public ClientMessage GetOrderedClientMessage(int i)
	{
		return _listMessages[i];
	}

	private class MessagePrioritySortComparer : IComparer<ClientMessage>
	{
		public int Compare(ClientMessage a, ClientMessage b)
		{
			// Negating CompareTo reverses the order to descending, so a priority of 10 sorts
			// before 0, and 0 before -10.
			return a.Priority.CompareTo(b.Priority)*-1;
		}
	}
	private class MessageRegisterTimeSortComparer : IComparer<ClientMessage>
	{
		public int Compare(ClientMessage a, ClientMessage b)
		{
			// Ascending by Time.time, so the earliest enqueued message comes first.
			return a.RegisterTime.CompareTo(b.RegisterTime);
		}
	}
}

}
