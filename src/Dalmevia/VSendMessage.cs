/*
 * Holds a serialized request body and its message id until VNetConnect frames and writes it. The
 * second constructor also records a reply id; with the first constructor that id keeps its default
 * value.
 */
namespace Dalmevia
{
    public class VSendMessage
    {
        private byte[] _pMsg;
        private MsgID _messageID;
        private MsgID _waitID;

        public VSendMessage(byte[] pMsg, MsgID mid)
        {
            _pMsg = pMsg;
            _messageID = mid;
        }

        public VSendMessage(byte[] pMsg, MsgID mid, MsgID wid)
        {
            _pMsg = pMsg;
            _messageID = mid;
            _waitID = wid;
        }

        public byte[] Msg { get { return _pMsg; } }
        public MsgID messageID { get { return _messageID; } }
        public MsgID waitID { get { return _waitID; } }
    }
}
