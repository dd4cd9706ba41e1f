using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Framework.PlatformNetwork;
using Framework.PlatformNetwork.Listeners;
using SimpleJSON;

namespace RalreVio
{
    /// <summary>
    /// Queues JSON commands by priority and sends at most one per Update tick as a cloud-code call.
    /// Each sent message stays pending until its transaction succeeds, and is resent after an error
    /// or timeout.
    /// </summary>
    public class ClientMessageScheduler : 
        Framework.Utils.SingletonComponent<ClientMessageScheduler>,
        IPlatformNetworkCustomCodeListener
    {
		// Magic number indicating infinite number of retries
		public const int RETRYFOREVER = -1;
		// App42 API with the Cloud Code
		private const string ApplicationNetworkServerAPI = "RalreVioNetworkAPI";
		
		private bool __msgLogInit = false;
		private List<string> __msgLog = new List<string>();
		
		// Retry mechanism
		[SerializeField]
		private float _msgIntervalSeconds;													// Keep a delay between messages to avoid packet overload
		/// <summary>
		/// An errored or timed-out message is resent only once this many seconds have passed since
		/// its last send.
		/// </summary>
		[SerializeField]
		private float _msgRetrySeconds;														// Mandatory for retry mechanism. Minimum time between retries
		/// <summary>
		/// A pending message with no reply after this many seconds is treated as failed, even
		/// without an error callback.
		/// </summary>
		[SerializeField]
		private float _msgTimeoutSeconds;													// Defines when to assume a timeout on message send
			
		/// <summary>
		/// Initializes the dictionaries and variables used.
		/// </summary>
		protected override void Awake()			
		{
			base.Awake();
			
			// Persistent IDs key the pending-ACK map, so they must stay unique for the component's
			// lifetime.
			_nCurrentMessageID = 0;
			
			_generalQueue = new ClientMessageQueue(ClientMessageQueue.Scheduling.ByPriority,
			                                                  ClientMessageQueue.MessageDelivery.Concurrent,
			                                                  (int)0);
				
			_dictionaryCommandType2Queue = new Dictionary<string, ClientMessageQueue>();
			// The reversed comparer makes Values iterate from the highest queue priority down. The
			// send loop relies on this order.
			_dictionaryPriority2Queue = new SortedDictionary<int, ClientMessageQueue>(new PrioritySortComparer());
			
			_dictionaryIDToPendingMessageACK = new Dictionary<int, ClientMessage>();
			_dictionaryType2PendingMessageCount= new SortedDictionary<string, int>();
			_dictionaryTransactionID2PersistentID = new Dictionary<int, int>();
			
			_fMessageIntervalTimer = 0f;
			
			// Each queue priority can be registered only once, because a duplicate key makes Add
			// throw.
			_dictionaryPriority2Queue.Add((int)0, _generalQueue);
			
			// Reset has its own queue at int.MaxValue, so it is visited before every other queue.
			AddAdditionalQueue("Reset",
			                   new ClientMessageQueue(ClientMessageQueue.Scheduling.OldestFirst,
			                                          ClientMessageQueue.MessageDelivery.Concurrent,
			                                          (int)int.MaxValue));
		}
		
		/// <summary>
		/// Adds an additional queue of operation.
		/// </summary>
		/// <param name="strCommand">
		/// The command within specific queue should be added.
		/// </param>
		/// <param name="queue">
		/// The queue that should be added.
		/// </param>
		public void AddAdditionalQueue(string strCommand, ClientMessageQueue queue)
		{
			// Both Add calls throw on a duplicate key. If the second one throws, the command
			// mapping from the first stays in place.
			_dictionaryCommandType2Queue.Add(strCommand, queue);
			_dictionaryPriority2Queue.Add(queue.QueuePriority, queue);
		}
		
		/// <summary>
		/// Schedule the message given as a JSON string along with given priority.
		/// </summary>
		public void ScheduleMessage(string strData, int nPriority, int nMaxRetries)
		{
			JObject jobject = JSON.Parse(strData);
			
			if (jobject != null)
			{
				ScheduleMessage(jobject as JSONClass, nPriority, nMaxRetries);
			}
		}

        public void LogMessage(ClientMessage message, JSONClass jsonData, string desc)
        {
            // This reads UserName from the payload, so it shows a value only after ScheduleMessage
            // has injected it.
            string cmd = (string)message.JSONData["Command"];
            string username = (string)message.JSONData["UserName"];

            string strHeaderLog = "[" + System.DateTime.Now + "]" + "[" + desc + "]" + "[" + message.PersistentID.ToString("0000") + "]" + "[" + cmd +  "]"+ "[" + username + "]";

            string strFinal = string.Empty;

            // If serialising throws, the exception is logged and an empty payload line is printed.
            try
            {
                strFinal = strHeaderLog.PadRight(80) + jsonData.ToString();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }

            // Nested JSON appears as escaped quoted strings. These replaces only tidy the log
            // text, not the payload that is sent.
            strFinal = strFinal.Replace("\\\"", "\"");
            strFinal = strFinal.Replace("\"{", "{");
            strFinal = strFinal.Replace("}\"", "}");

            Debug.Log("[NET]" + strFinal);
        }
		
		/// <summary>
		/// Schedule the message with the given priority.
		/// </summary>
		public void ScheduleMessage(JSONClass jsonData, int nPriority, int nMaxRetries)
		{
			// Messages scheduled before a Guid exists are discarded, not held for later.
			if (ApplicationNetwork.Instance.GetGuid() == string.Empty)
            {
                Debug.Log("##Msg Scheduler: Message ignored (empty Guid) " + (string)jsonData["Command"]);
                return;
            }

			ClientMessage clientMessage = new ClientMessage(jsonData, nPriority, nMaxRetries);
			Debug.Log("##Msg Scheduler: Scheduled " + (string)jsonData["Command"]);

			// Post-increment, so the first message gets ID 0.
			int nPersistentID = _nCurrentMessageID++;
			clientMessage.NotifyEnqueued(nPersistentID);

			// Inject persistent ID
			clientMessage.JSONData.Add("PersistentID", clientMessage.PersistentID.ToString());
			
			// Inject username
			clientMessage.JSONData.Add("UserName", ApplicationNetwork.Instance.GetUserName());
			clientMessage.JSONData.Add("Guid", ApplicationNetwork.Instance.GetGuid());

			string strCommand = (string)jsonData["Command"];
			LogMessage(clientMessage, clientMessage.JSONData, "QUEUED  ");
			
			// Commands without a dedicated queue fall into the general priority-0 queue.
			if (_dictionaryCommandType2Queue.ContainsKey(strCommand))
			{
				ClientMessageQueue queue = _dictionaryCommandType2Queue[strCommand];
				queue.EnqueueMessage(clientMessage);
			}
			else
			{
				_generalQueue.EnqueueMessage(clientMessage);
			}
		}

        public void SendResetMessage()
        {
            JSONClass resetCommand = new JSONClass();
            resetCommand.Add("Command", "Reset");

            // -1 equals RETRYFOREVER, so Reset is resent until it is acknowledged.
            ScheduleMessage(resetCommand, int.MaxValue, -1);
        }

        /// <summary>
        /// Replies whose transaction is no longer mapped are ignored. This covers a send that was
        /// superseded by a resend, or a message that was dropped.
        /// </summary>
        public void OnSuccessRunCode(int transactionId, JSONClass jsonclass)
        {
            if (_dictionaryTransactionID2PersistentID.ContainsKey(transactionId))
            {
                int persistentID = _dictionaryTransactionID2PersistentID[transactionId];

                if (_dictionaryIDToPendingMessageACK.ContainsKey(persistentID))
                {
                    ClientMessage message = _dictionaryIDToPendingMessageACK[persistentID];
                    string strCmd = (string)message.JSONData["Command"];

                    _dictionaryIDToPendingMessageACK.Remove(persistentID);
                    _dictionaryTransactionID2PersistentID.Remove(transactionId);

                    // The entry is removed at zero, so ContainsKey means at least one message of
                    // that command is still pending.
                    _dictionaryType2PendingMessageCount[strCmd]--;
                    if (_dictionaryType2PendingMessageCount[strCmd] == 0)
                    {
                        _dictionaryType2PendingMessageCount.Remove(strCmd);
                    }

                    LogMessage(message, jsonclass, "RECEIVED");

                    ApplicationNetwork.Instance.OnSuccessRunCode(transactionId, jsonclass);
                }
            }
        }
		 
        /// <summary>
        /// The message stays pending in the Error state. Unmapping the transaction makes a late
        /// reply to it ignored, and Update resends it after _msgRetrySeconds.
        /// </summary>
        public void OnExceptionRunCode(int transactionId, int httpErrorCode, int appErrorCode, string message, string details)
        {
            Debug.Log("##Msg Scheduler: Fail Transaction ID = " + transactionId + " HTTP Error = " + httpErrorCode + " App error = " + appErrorCode + " Message = " + message + " Details = " + details);

            if (_dictionaryTransactionID2PersistentID.ContainsKey(transactionId))
            {
                int persistentID = _dictionaryTransactionID2PersistentID[transactionId];
                ClientMessage msg = _dictionaryIDToPendingMessageACK[persistentID];
                string strCmd = (string)msg.JSONData["Command"];

				// Mark as error
				msg.NotifyError();

				// Mark to retry
				_dictionaryTransactionID2PersistentID.Remove(transactionId);
            }
        }

        /// <summary>
        /// The timer resets only after a send, so when idle the next message goes out on the first
        /// frame it is available.
        /// </summary>
        private void Update()
        {
			_fMessageIntervalTimer += Time.deltaTime;
			
			if (_fMessageIntervalTimer > _msgIntervalSeconds)
			{
				if (SelectNewMessageAndSend() == true)
				{
					// Sleep for a few milliseconds to avoid packet overload
					_fMessageIntervalTimer = 0f;
				}
			}
		}
		
		/// <summary>
		/// Selects the new message and sends it, based on the message priority.
		/// </summary>
		/// <returns>
		/// Return sucess if it sent a message, otherwise return failure.
		/// </returns>
		private bool SelectNewMessageAndSend()
		{
			// int.MinValue stays here when every queue is empty.
			int nHighestPriority = int.MinValue;
			// Get the highest queue priority with a message in queue
			foreach (ClientMessageQueue queue in _dictionaryPriority2Queue.Values)
			{
				if (queue.MessageCount > 0)
				{
					ClientMessage message = queue.PeekFirstMessage();
	
					if (message.Priority > nHighestPriority)
					{
						nHighestPriority = message.Priority;
					}
				}
			}

			int nHighestPriorityToResend = int.MinValue;
			ClientMessage highestResendMessage = null;
			// Get the highest priority of pending ACK messages
			foreach (ClientMessage message in _dictionaryIDToPendingMessageACK.Values)
			{
				// When the timeout is shorter than the retry delay, the retry delay decides when a
				// resend happens.
				if (message.State == ClientMessage.MessageState.Error || Time.time - message.LastSentTime > _msgTimeoutSeconds)
				{
					if (Time.time - message.LastSentTime > _msgRetrySeconds)
					{
						// Once a message is due, replies to its old send are ignored, even if
						// another message is resent this tick.
						if (_dictionaryTransactionID2PersistentID.ContainsKey(message.TransactionID))
						{
							_dictionaryTransactionID2PersistentID.Remove(message.TransactionID);
						}

						if (message.Priority > nHighestPriorityToResend)
						{
							nHighestPriorityToResend = message.Priority;
							highestResendMessage = message;
						}
					}
				}
			}

			// Because of >=, a resend wins a tie against a queued message of equal priority.
			if (highestResendMessage != null && nHighestPriorityToResend >= nHighestPriority)
			{
				// resend the messages with higher priority
				if ((highestResendMessage.RetryCounter < highestResendMessage.MaxRetries) || (highestResendMessage.MaxRetries == ClientMessageScheduler.RETRYFOREVER))
				{
					Debug.Log(string.Format("Resending message {0}/{1} (transaction ID = {2})", highestResendMessage.RetryCounter, highestResendMessage.MaxRetries, highestResendMessage.TransactionID));
					_dictionaryTransactionID2PersistentID.Remove(highestResendMessage.TransactionID);

					int nTransactionID = InternalSendMessage(highestResendMessage);
					highestResendMessage.NotifyResending(nTransactionID);

					_dictionaryTransactionID2PersistentID.Add(nTransactionID, highestResendMessage.PersistentID);

					Debug.Log("New transaction ID = " + nTransactionID);

					return true;
				}
				else
				{
					// The drop is reported through the normal success path with Result "-10",
					// using the last transaction ID.
					Debug.Log("Dropping message (Max retries). Transaction ID: " + highestResendMessage.TransactionID);

					// Remove message from being resend
					string strCommand = (string)highestResendMessage.JSONData["Command"];
					_dictionaryIDToPendingMessageACK.Remove(highestResendMessage.PersistentID);
					_dictionaryType2PendingMessageCount[strCommand]--;

					if (_dictionaryType2PendingMessageCount[strCommand] == 0)
					{
						_dictionaryType2PendingMessageCount.Remove(strCommand);
					}

					// Notify Match logic about an error
					JSONClass json = new JSONClass();
					json.Add("Command", highestResendMessage.JSONData["Command"]);
					json.Add("Result", "-10");

					ApplicationNetwork.Instance.OnSuccessRunCode(highestResendMessage.TransactionID, json);
					
					return true;
				}
			}
			else
			{
				// Did not resend any messages, send other type of messages
				foreach(ClientMessageQueue queue in _dictionaryPriority2Queue.Values)
				{
					if (queue.MessageCount > 0)
					{
						ClientMessage message = queue.PeekFirstMessage();
						string strCommand = (string)message.JSONData["Command"];
						bool bDoIt = true;
	
						// OneByOne allows at most one pending message per command at a time.
						if (queue.Delivery == ClientMessageQueue.MessageDelivery.OneByOne)
						{
							// If queue is in sync mode
							// and
							// there is any message pending ACK with same message type (string)
							if (_dictionaryType2PendingMessageCount.ContainsKey(strCommand) && _dictionaryType2PendingMessageCount[strCommand] > 0)
							{
								// Don't send the message
								bDoIt = false;
							}
						}
	
						if (bDoIt == true)
						{
							// Send message now
							queue.GetAndRemoveFirstMessage();
							
							// Update pending ACK messages arrays
							_dictionaryIDToPendingMessageACK.Add(message.PersistentID, message);
							
							if (_dictionaryType2PendingMessageCount.ContainsKey(strCommand) == false)
								_dictionaryType2PendingMessageCount.Add(strCommand, 1);
							else
								_dictionaryType2PendingMessageCount[strCommand]++;
								
							// Send it
							int nTransactionID = InternalSendMessage(message);
							message.NotifySending(nTransactionID);
							
							// This mapping is how a reply finds its message again.
							_dictionaryTransactionID2PersistentID.Add(nTransactionID, message.PersistentID);
							
							return true;
						}
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Logs the message and sends it to the server.
		/// </summary>
		/// <param name="msg">
		/// Message being sent.
		/// </param>
		private int InternalSendMessage(ClientMessage msg)
		{
			LogMessage(msg, msg.JSONData, "SENT    ");
        	// The returned transaction ID is the key that the reply callbacks receive.
        	int nTransactionID = PlatformNetworkManager.Instance.RunCodeJSON(ClientMessageScheduler.ApplicationNetworkServerAPI, msg.JSONData, this);
			
			return nTransactionID;
		}
		

		// DATA MEMBERS

		/// <summary>
		/// Element to hold the current cached message id.
		/// </summary>
		private int _nCurrentMessageID;
		
		/// <summary>
		/// The general message queue, assigned by default for all messages - priority 0
		/// </summary>
		private ClientMessageQueue _generalQueue;
		
		
		/// <summary>
		/// Contains a structure to retrieve a client message queue, based on the associated command with the message.
		/// </summary>
		private Dictionary<string, ClientMessageQueue> _dictionaryCommandType2Queue;
		
		/// <summary>
		/// Contains a structure to point a priority to the associated message queue.
		/// </summary>
		private SortedDictionary<int, ClientMessageQueue> _dictionaryPriority2Queue;
		
		/// <summary>
		/// Contains a structure to retrieve client message based on its ID.
		/// </summary>
		private Dictionary<int, ClientMessage> _dictionaryIDToPendingMessageACK;
		
		/// <summary>
		/// Contains a structure to identity the number of messages pending ACK for each Command type.
		/// Messages with the same command are always sent in sync order.
		/// </summary>
		private SortedDictionary<string, int> _dictionaryType2PendingMessageCount;

		/// <summary>
		/// Maps live transaction IDs to persistent IDs. Only the latest send of each message has an
		/// entry.
		/// </summary>
		private Dictionary<int, int> _dictionaryTransactionID2PersistentID;
		
		/// <summary>
		/// Timer to allow the sending of message to be periodic in time.
		/// </summary>
		private float _fMessageIntervalTimer;
		
		/// <summary>
		/// Descending order: for example, queues at 0 and int.MaxValue are visited as int.MaxValue
		/// first, then 0.
		/// </summary>
		private class PrioritySortComparer : IComparer<int>
        {
            public int Compare(int a, int b)
            {
                //Returns the opposite of the default comparison.
                return a.CompareTo(b) *-1;
            }
        }
    }
}
