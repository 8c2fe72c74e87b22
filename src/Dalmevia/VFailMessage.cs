/*
 * Holds a request that could not be completed: its send id, the reply id it waited for, the
 * message and the only flag. VNetConnect records one on timeout or when a request is made while
 * not connected.
 */
namespace Dalmevia
{
    public class VFailMessage
    {
        private MsgID _resendId;
        private MsgID _waitId;
        private object _msg;
        private bool _only;

        public VFailMessage(MsgID rid, MsgID wid, object msg, bool only)
        {
            _resendId = rid;
            _waitId = wid;
            _msg = msg;
            _only = only;
        }

        public object msg { get { return _msg; } set { _msg = value; } }
        public MsgID resendID { get { return _resendId; } }
        public MsgID waitId { get { return _waitId; } }
        public bool only { get { return _only; } }
    }
}
