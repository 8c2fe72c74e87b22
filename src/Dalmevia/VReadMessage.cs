/*
 * Pairs a received message id with its payload bytes; the payload is null for the connection
 * events VNetConnect posts to itself.
 */
namespace Dalmevia
{
    public class VReadMessage
    {
        private byte[] _dataBytes;
        private MsgID _messageID;

        public VReadMessage(byte[] data, MsgID msgID)
        {
            _dataBytes = data;
            _messageID = msgID;
        }

        public byte[] dataBytes { get { return _dataBytes; } }
        public MsgID messageID { get { return _messageID; } }
    }
}
