/*
 * Plays one audio row's clip on its own AudioSource, driven each frame by DoUpdate. AttachClip
 * loads the clip through the audio pool and then starts it. Play only arms the start delay;
 * DoUpdate starts the source when the delay runs out, applies fade-in, fade-out and volume, counts
 * finished passes, and then either waits the row's interval or goes to Sleeping. A counter bumped
 * by AttachClip, Stop, Reset and DoDestroy lets a late load callback tell that it no longer
 * applies.
 */
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 一个播放单元: 按音频配置行加载片段, 处理延迟, 淡入淡出, 循环次数和间隔, 播完回到 Sleeping
    /// </summary>
    public class VAudio : VLogic
    {
        private GameObject _gameObject;
        private AudioSource _source;
        private AudioRowData _config;
        private EAudioState _state = EAudioState.InsideSleeping;
        /// <summary>
        /// Generation counter: each load callback keeps the value from its own AttachClip and gives
        /// up if that value has changed.
        /// </summary>
        private int _attachIndex;
        /// <summary>
        /// Passes finished since the last restart. Fade-in uses it to act only on pass 0, and it is
        /// checked against the loop limit.
        /// </summary>
        private int _playedCount;
        private float _waitTime;
        private float _fadeTime;
        /// <summary>
        /// True while counting down either the start delay or the gap between loops; the source is
        /// not playing during that time.
        /// </summary>
        private bool _waiting;

        public VAudio()
        {
            _gameObject = new GameObject("VAudio");
            _gameObject.transform.SetParent(VEntry.instance.transform);
            _source = _gameObject.AddComponent<AudioSource>();
            _source.playOnAwake = false;
        }

        public AudioRowData config { get { return _config; } }

        public EAudioState state { get { return _state; } }

        /// <summary>
        /// 换上配置行的片段, 加载完成后从头播放
        /// </summary>
        public void AttachClip(AudioRowData config)
        {
            _source.Stop();
            _config = config;
            _state = EAudioState.Loading;
            int attachIndex = ++_attachIndex;
            V.Pool<VAudioPool>().LoadAsset(config.path, (path, args) =>
            {
                // 等待期间换了片段或被回收, 这次加载作废
                if (isDestroyed || attachIndex != _attachIndex)
                {
                    return;
                }
                _source.clip = V.Pool<VAudioPool>().GetClip(path);
                if (_source.clip == null)
                {
                    Debug.LogError("音频加载失败 " + path);
                    _state = EAudioState.Sleeping;
                    return;
                }
                _state = EAudioState.Ready;
                Play(true);
            });
        }

        /// <summary>
        /// 播放, restart 为 true 时重新计算循环次数
        /// </summary>
        public void Play(bool restart)
        {
            if (_config == null || _source.clip == null)
            {
                return;
            }
            if (restart)
            {
                _playedCount = 0;
            }
            _state = EAudioState.Playing;
            _waiting = true;
            _waitTime = _config.delayTime;
            // The source is stopped here and started again only by DoUpdate after delayTime. Even
            // a zero delay therefore starts on the next update.
            _source.Stop();
        }

        public void Pause()
        {
            if (_state == EAudioState.Playing)
            {
                _state = EAudioState.Pausing;
                _source.Pause();
            }
        }

        public void Resume()
        {
            if (_state == EAudioState.Pausing)
            {
                _state = EAudioState.Playing;
                _source.UnPause();
            }
        }

        /// <summary>
        /// 停止, 有淡出时间时先淡出
        /// </summary>
        public void Stop()
        {
            // A fade-out happens only while the clip is actually sounding. A stop during the start
            // delay or a loop gap ends at once.
            if (_state == EAudioState.Playing && !_waiting && _config.fadeOutTime > 0)
            {
                _state = EAudioState.Stoping;
                _fadeTime = _config.fadeOutTime;
            }
            else if (_state != EAudioState.InsideSleeping)
            {
                // 加载中的片段不再播放
                _attachIndex++;
                _source.Stop();
                _state = EAudioState.Sleeping;
            }
        }

        /// <summary>
        /// 回收前清空, 之后的加载回调不再生效
        /// </summary>
        public void Reset()
        {
            _attachIndex++;
            _source.Stop();
            _source.clip = null;
            _config = null;
            _state = EAudioState.InsideSleeping;
        }

        private float targetVolume
        {
            get
            {
                VAudioModule module = V.AudioModule();
                // soundType 1 picks the effect volume and any other value the music volume. For
                // example, row volume 0.5, global 1 and type volume 0.8 give 0.4.
                float typeVolume = _config.soundType == 1 ? module.effect_volume : module.music_volume;
                return _config.volume * module.golbalVolume * typeVolume;
            }
        }

        public override void DoUpdate()
        {
            // Unscaled time keeps delays and fades running when Time.timeScale is changed or set
            // to zero.
            float deltaTime = Time.unscaledDeltaTime;
            if (_state == EAudioState.Stoping)
            {
                _fadeTime -= deltaTime;
                // Volume falls linearly with the remaining fade time: with fadeOutTime 2, after
                // 0.5 s the source plays at 75% of targetVolume.
                _source.volume = targetVolume * Mathf.Clamp01(_fadeTime / _config.fadeOutTime);
                if (_fadeTime <= 0)
                {
                    _source.Stop();
                    _state = EAudioState.Sleeping;
                }
                return;
            }
            if (_state != EAudioState.Playing)
            {
                return;
            }
            if (_waiting)
            {
                _waitTime -= deltaTime;
                if (_waitTime > 0)
                {
                    return;
                }
                _waiting = false;
                _source.Play();
            }
            if (_source.isPlaying)
            {
                float volume = targetVolume;
                float length = _source.clip.length;
                if (_config.fadeInTime > 0 && _playedCount == 0)
                {
                    volume *= Mathf.Clamp01(_source.time / _config.fadeInTime);
                }
                // A loopCount of 0 or less loops forever. With loopCount 3, passes 0 and 1 play
                // normally and pass 2 is the last, the only one that fades out over its final
                // fadeOutTime seconds.
                bool lastLoop = _config.loopCount > 0 && _playedCount + 1 >= _config.loopCount;
                if (_config.fadeOutTime > 0 && lastLoop)
                {
                    volume *= Mathf.Clamp01((length - _source.time) / _config.fadeOutTime);
                }
                _source.volume = volume;
                return;
            }
            // 一遍播完
            _playedCount++;
            if (_config.loopCount > 0 && _playedCount >= _config.loopCount)
            {
                _state = EAudioState.Sleeping;
            }
            else
            {
                _waiting = true;
                _waitTime = _config.interval;
            }
        }

        public override void DoDestroy()
        {
            _attachIndex++;
            if (_gameObject != null)
            {
                Object.Destroy(_gameObject);
            }
            _gameObject = null;
            base.DoDestroy();
        }
    }
}
