/*
 * Base state arguments: a completion callback that takes a success flag, plus extra arguments. A
 * null argument array is replaced by an empty one, so readers can index it without a null check.
 */
using System;

namespace Dalmevia
{
    public class VStateArgs
    {
        public System.Action<bool> onComplete;

        public object[] args;

        public VStateArgs(System.Action<bool> callback_, params object[] args_)
        {
            this.onComplete = callback_;
            this.args = args_;
            if (this.args == null)
            {
                this.args = new object[0];
            }
        }
    }
}
