/*
 * Pairs a message handler with whether it serves a request and with a state that callers can set.
 * A request tracker starts as Finish; any other starts as Waiting.
 */
using System;

namespace Dalmevia
{
  public class VMessageTracker
  {
      private EMessageState _state;
      private bool _isNeedRequest;
      private Action<VReadMessage> _handle;

      public VMessageTracker(Action<VReadMessage> mHandle, bool mRequest)
      {
            _handle = mHandle;
            _isNeedRequest = mRequest;

            if (mRequest == true)
            {
                _state = EMessageState.Finish;
            }
            else
            {
                _state = EMessageState.Waiting;
            }
      }

      public bool IsNeedRequest
      {
          get { return _isNeedRequest; }
      }

      public Action<VReadMessage> Haneld
      {
          get { return _handle; }
      }

      public EMessageState State
      {
          get
          {
              return _state;
          }

          set
          {
              _state = value;
          }
      }
  }
}//Dalmevia
