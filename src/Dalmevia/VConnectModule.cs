/*
 * Queues outgoing messages for each connection that is not yet connected, and replays them in
 * order once that connection reports success. It also relays connection events to the module's own
 * events. AddLogic hooks each added connection's events into the module's handlers. VWaitMessage
 * holds one queued message with its send id, wait id and a countdown timer. A wait id of 0 marks a
 * one-way message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{
	/// <summary>
	/// One queued message. It has a timer and a resend counter that logs an error when the timer
	/// expires without a reply.
	/// </summary>
	public class VWaitMessage{
		private object                         _msg;
		private VTimer                         mTimer;
		private sbyte                          mResendNum;
		private MsgID                          _resendId;
		private MsgID                          _waitId;
		private bool                           _only;

		/// <summary>
		/// Construction goes through Reset, so the same object can be set up again with new ids.
		/// </summary>
		public VWaitMessage(MsgID rid, MsgID wid, object msg, bool only){
			Reset( rid, wid, msg, only );
		}

		public void Reset(MsgID rid, MsgID wid, object msg, bool only){
			_resendId  = rid;
			_waitId    = wid;
			_msg       = msg;
			_only      = only;

			// Each Reset arms a fresh timer with 10 and sets the resend count to 1.
			mTimer     = new VTimer( -1f );
			mTimer.SetTimer( 10f );
			mResendNum = 1;
		}

		/// <summary>
		/// Dropping the timer turns Update into a no-op.
		/// </summary>
		public void FinishWait(){
			if( mTimer != null ){
				mTimer = null;
			}
			_msg      = null;
		}


		public void Update(){
			if( mTimer == null ){
				return;
			}
			
			// Each expiry lowers the count and rearms the timer. From 1, the first expiry reaches
			// 0 and logs; every later expiry lowers it further and logs again.
			if( mTimer.IsExpired(false) ){
				mResendNum--;
				mTimer.SetTimer( 10f );
				
				if( mResendNum <= 0 ){
					Debug.LogError( "No response ! send id : " + _resendId + " wait id : " + _waitId );
				}
			}

		}

		public MsgID resendID {
			get{ return _resendId; }
		}

		public MsgID waitId {
			get{ return _waitId; }
		}

		public sbyte resendNum {
			get{ return mResendNum; }
		}

		public object msg {
			get{ return _msg; }
		}

		public bool only {
			get{ return _only; }
		}
    }

	/// <summary>
	/// Frame work for mobile client and server multiple network conection,you can extend this class and VNetConnect
	/// to implement server connection accroding to game design
	/// </summary>
	public class VConnectModule : VModule
	{
        public event Action<VNetConnect> onConnectSuccess;
        public event Action<VNetConnect> onConnectFail;
        public event Action<VNetConnect> onDisConnect;
        public event Action<VNetConnect> onNoResponse;

	    public bool encryptNetMsg = false;//是否加密

		#region Connect Client
        /// <summary>
        /// One first-in, first-out list of waiting messages per connection, created on first use.
        /// </summary>
        private Dictionary<VNetConnect, List<VWaitMessage>> _client2WaitMsgBuff = new Dictionary<VNetConnect, List<VWaitMessage>>();

        public override void DoDestroy()
        {
	        onConnectSuccess = null;
	        onConnectFail    = null;
	        onDisConnect     = null;
	        onNoResponse     = null;
            
            base.DoDestroy();
        }

        /// <summary>
        /// The connection's events are wired only when the base class reports that the logic was
        /// added.
        /// </summary>
        protected override bool AddLogic<T>()
        {
            if (base.AddLogic<T>())
            {
                var client = GetLogic<T>() as VNetConnect;
                client.onConnectSuccess += OnConnectSuccess;
                client.onConnectFail += OnConnectFail;
                client.onDisConnect += OnDisconnect;
                client.onNoResponse += OnNoResponse;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Get net connect by VNetConnect type
        /// </summary>
        /// <typeparam name="T">VNetConnect type</typeparam>
        /// <returns>VNetConnect instance</returns>
        public T GetNetConnect<T>() where T : VNetConnect, new()
        {
            return GetLogic<T>();
        }

        public VNetConnect GetNetConnect(Type t)
        {
            return GetLogic(t) as VNetConnect;
        }

        /// <summary>
        /// Add handler to handle the receive message from server
        /// </summary>
        public void AddOnMessageHandler(MsgID messageID, Action<VReadMessage> handler, bool isRequest)
        {
            // Ids below MsgID.Min are ignored.
            if (messageID < MsgID.Min)
            {
                return;
            }

            // As in SendMessage, an id with no connection registers nothing.
            var client = GetClientByMsgID(messageID);
            if (client != null)
            {
                client.AddOnMessageHandler(messageID, handler, isRequest);
            }
        }

        /// <summary>
        /// Send only message to server
        /// </summary>
        /// <typeparam name="T">Message struct</typeparam>
        /// <param name="sendId">sender id</param>
        /// <param name="msg">Message instance</param>
        public void SendMessage<T>(MsgID sendId, T msg)
        {
            // One-way send: if the connection is connected the message goes out now. Otherwise it
            // is queued with wait id 0 and Connect is called, so OnConnectSuccess will flush it.
            var client = GetClientByMsgID(sendId);

            if (client != null)
            {
                if (client.state == EClientState.Connected)
                {
                    client.SendMessage(sendId, msg);
                }
                else
                {
                    if(!_client2WaitMsgBuff.ContainsKey(client))
                    {
                        _client2WaitMsgBuff.Add(client, new List<VWaitMessage>());
                    }

                    _client2WaitMsgBuff[client].Add(new VWaitMessage(sendId, 0, msg, false));
                    client.Connect();
                }
            }
        }

        /// <summary>
        /// Send synchronize a message to server
        /// </summary>
        /// <typeparam name="T">Message struct</typeparam>
        /// <param name="sendId">sender id</param>
        /// <param name="receiveId">receiver id</param>
        /// <param name="msg">Message instance</param>
        /// <param name="only">if only is true, the waitting message will be cleared</param>
        public void SendMessage<T>(MsgID sendId, MsgID receiveId, T msg, bool bOpenCircle = true, bool only = false)
        {
            // Unlike the one-way overload, this does not call Connect. A queued request waits
            // until the connection succeeds by some other call.
            var client = GetClientByMsgID(sendId);

            if (client != null)
            {
                if (client.state == EClientState.Connected)
                {
                    client.SendMessage(sendId, receiveId, msg, bOpenCircle, only);
                }
                else
                {
                    // With only set, an already queued entry with the same send and wait ids
                    // blocks the new one. E.g. (A,B) queued, then another (A,B) with only, logs a
                    // warning and drops it. Without only, duplicates queue.
                    if (only && _client2WaitMsgBuff.ContainsKey(client))
                    {
                        for (int i = 0, imax = _client2WaitMsgBuff[client].Count; i < imax; ++i)
                        {
                            if (_client2WaitMsgBuff[client][i].resendID == sendId && _client2WaitMsgBuff[client][i].waitId == receiveId)
                            {
                                Debug.LogWarning("消息 sendID:" + sendId + ",waitID:" + receiveId + "上一次请求还未完成,无法发送!");
                                return;
                            }
                        }
                    }

                    if (!_client2WaitMsgBuff.ContainsKey(client))
                    {
                        _client2WaitMsgBuff.Add(client, new List<VWaitMessage>());
                    }

                    _client2WaitMsgBuff[client].Add(new VWaitMessage(sendId, receiveId, msg, only));
                }
            }
        }

        private void OnConnectSuccess(VNetConnect client)
        {
            if (onConnectSuccess != null)
                onConnectSuccess(client);

            // Flush the queue in order. A non-zero wait id picks the request overload; 0 picks the
            // one-way overload.
            if (_client2WaitMsgBuff.ContainsKey(client))
            {
                // Send the waiting message if need
                while (_client2WaitMsgBuff[client].Count != 0)
                {
					VWaitMessage msgInfo = _client2WaitMsgBuff[client][0];
									
									if(msgInfo.waitId != 0){
                        // The queue does not keep bOpenCircle, so the resent request uses its
                        // default and keeps only.
                        SendMessage(msgInfo.resendID, msgInfo.waitId, msgInfo.msg, true, msgInfo.only);
                    }else{					
                        SendMessage(msgInfo.resendID, msgInfo.msg);
                    }

                    // The head is removed only after it is resent, which keeps the original order.
                    _client2WaitMsgBuff[client].RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// OnDisconnect, OnConnectFail and OnNoResponse only relay the connection's event to the
        /// module's subscribers.
        /// </summary>
        private void OnDisconnect(VNetConnect client)
        {
            if (onDisConnect != null)
                onDisConnect(client);
        }

        private void OnConnectFail(VNetConnect client)
        {
            if (onConnectFail != null)
                onConnectFail(client);
        }

        private void OnNoResponse(VNetConnect client)
        {
            if (onNoResponse != null)
                onNoResponse(client);
        }

        #endregion //Connect Client

        #region Send Message

        private VNetConnect GetClientByMsgID(MsgID msgID)
        {
            return null;
        }

        #endregion //Send Message
	}
}//Dalmevia
