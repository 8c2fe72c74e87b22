/*
 * Countdown timer measured against Time.time, so it follows Time.timeScale; it reports nothing
 * until SetTimer starts it.
 */
using UnityEngine;

namespace Dalmevia {
    /// <summary>
    /// 计时器
    /// </summary>
    public class VTimer {

        private float _intervalTime;
        private bool _isStart = false;
        private float _expireTime;

        /// <summary>
        /// -1 leaves the timer unstarted; any other value, 0 included, starts it at once.
        /// </summary>
        public VTimer(float time = -1) {
            this._intervalTime = 0;
            this._isStart = false;
            this._expireTime = 0;
            if (time != -1) {
                this.SetTimer(time);
            }
        }

        /// <summary>
        /// 设置的总时间
        /// </summary>
        /// <value>The interval time.</value>
        public float intervalTime {
            get {
                return this._intervalTime;
            }
        }

        /// <summary>
        /// 剩余时间
        /// </summary>
        public float remaindTime {
            get {
                if (this._isStart) {
                    // Clamped at 0 once expired, and 0 before the timer starts.
                    return Mathf.Max(this._expireTime - Time.time, 0);
                }
                return 0.0f;
            }
        }

        /// <summary>
        /// 已计时间
        /// </summary>
        public float lastTime {
            get {
                // AddTimer extends the expiry but not intervalTime, so this can go negative:
                // interval 5 with 3 added at once gives 8 remaining and -3 elapsed.
                return this._intervalTime - this.remaindTime;
            }
        }

        public void SetTimer(float second) {
            this._intervalTime = second;
            this._isStart = true;
            this._expireTime = Time.time + this._intervalTime;
        }

        public void AddTimer(float time) {
            this._expireTime += time;
        }

        public bool IsExpired(bool reStart) {
            if (this._isStart && Time.time >= this._expireTime) {
                if (reStart) {
                    // Restarts from now rather than from the old expiry, so any overshoot is
                    // dropped.
                    this._expireTime = Time.time + this._intervalTime;
                }
                return true;
            }
            return false;
        }
    }
}
