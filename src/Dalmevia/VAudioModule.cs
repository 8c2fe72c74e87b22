/*
 * Plays rows from the audio sheet. Rows with soundType 1 are effects, played on pooled VAudio
 * units grouped per row, and any other row is attached to one shared music unit. Play looks up the
 * row, finds or creates its group, and either attaches the clip to a recycled or new unit or, when
 * the group is at its cap, wakes an idle one. DoUpdate, called every frame, returns Sleeping units
 * to the idle pool and drops groups it empties, keeping the dictionary and the ordered config list
 * in step. Pause, Resume, Stop and Clean address one row or, with except, every effect group but
 * one; three volume levels are loaded from PlayerPrefs at construction and saved when set.
 */
using System.Collections.Generic;
using DG.Tweening;
using System;
using UnityEngine;

namespace Dalmevia
{
    public class VAudioModule : VModule
    {
        /// <summary>
        /// Initial value only; the constructor overwrites it with the saved level, or 1 when
        /// nothing is saved.
        /// </summary>
        private float _globalVolume = 1.0f;
        public float golbalVolume
        {
            get { return _globalVolume; }
            set
            {
                // The check compares the unclamped value. For example, setting 1.5 while the
                // stored level is 1 still passes, stores Mathf.Clamp01(1.5) = 1 and writes the
                // same preference again.
                if (_globalVolume != value)
                {
                    _globalVolume = Mathf.Clamp01(value);
                    // Saved at once under the enum name, the same key the constructor reads back.
                    PlayerPrefs.SetFloat(EPlayerPrefs.Global_volume.ToString(), _globalVolume);
                }
            }
        }
        private float _music_volume = 1.0f;
        public float music_volume
        {
            get { return _music_volume; }
            set
            {
                // Same pattern as the global level: clamp to 0..1, then persist under the music
                // key.
                if (_music_volume != value)
                {
                    _music_volume = Mathf.Clamp01(value);
                    PlayerPrefs.SetFloat(EPlayerPrefs.Music_volume.ToString(), _music_volume);
                }
            }
        }
        private float _effect_volume = 1f;
        public float effect_volume
        {
            get { return _effect_volume; }
            set
            {
                // Same pattern again, persisted under the effect key.
                if (_effect_volume != value)
                {
                    _effect_volume = Mathf.Clamp01(value);
                    PlayerPrefs.SetFloat(EPlayerPrefs.Effect_volume.ToString(), _effect_volume);
                }
            }
        }

        /// <summary>
        /// Reset units waiting for reuse. Play takes from the front, and DoUpdate and CleanOneAudio
        /// append to the back.
        /// </summary>
        private List<VAudio> _idleAudioUnitList = new List<VAudio>();
        /// <summary>
        /// Effect units keyed by their sheet row; each key also has one entry in
        /// _playingSoundEffectConfigList.
        /// </summary>
        private Dictionary<AudioRowData, List<VAudio>> _playingSoundEffectDict = new Dictionary<AudioRowData, List<VAudio>>();
        /// <summary>
        /// Ordered copy of the dictionary keys, walked by index in DoUpdate and Clean so rows can
        /// be removed during the walk without a dictionary enumerator.
        /// </summary>
        private List<AudioRowData> _playingSoundEffectConfigList = new List<AudioRowData>();

        private AudioListener _globalListener;
        /// <summary>
        /// Single music unit, created on the first non-effect Play and reused for every later music
        /// row; it is not pooled.
        /// </summary>
        private VAudio _currentMusic;
        public VAudio currentMusic { get { return _currentMusic; } }

        /// <summary>
        /// Reuses the AudioListener already on the VEntry object or adds one, so VEntry.instance
        /// must exist before this module is built; then loads the three levels, with 1 for any key
        /// not saved.
        /// </summary>
        public VAudioModule()
        {
            _globalListener = VEntry.instance.gameObject.GetComponent<AudioListener>();
            if (_globalListener == null)
            {
                _globalListener = VEntry.instance.gameObject.AddComponent<AudioListener>();
            }
            _globalVolume = PlayerPrefs.GetFloat(EPlayerPrefs.Global_volume.ToString(), 1f);
            _music_volume = PlayerPrefs.GetFloat(EPlayerPrefs.Music_volume.ToString(), 1f);
            _effect_volume = PlayerPrefs.GetFloat(EPlayerPrefs.Effect_volume.ToString(), 1f);
        }
        /// <summary>
        /// Unknown ids are ignored. Example for an effect row whose first typeParams entry is "3":
        /// up to three units are attached; a fourth call finds the group full and resumes the first
        /// Pausing unit or replays the first Ready one, or does nothing if none is in either state.
        /// </summary>
        public void Play(int configID)
        {
            AudioRowData config = V.Pool<VSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(configID);
            if (config == null)
                return;

            List<VAudio> audioList;
            // Every row, music included, gets a group here before soundType is checked. A new row
            // is added to both collections; a stored null list is replaced in place, and the
            // ordered list is left as it is.
            if (!_playingSoundEffectDict.TryGetValue(config, out audioList))
            {
                audioList = new List<VAudio>();
                _playingSoundEffectDict.Add(config, audioList);
                _playingSoundEffectConfigList.Add(config);
            }
            else if (audioList == null)
            {
                audioList = new List<VAudio>();
                _playingSoundEffectDict[config] = audioList;
            }

            // soundType 1 marks an effect; every other value takes the music path.
            if (config.soundType == 1)
            {
                // The cap starts at 1. A first parameter that fails to parse leaves 0, because
                // TryParse sets its out value to 0 on failure, and Mathf.Max lifts anything below
                // 1 back to 1.
                int maxCount = 1;
                if (config.typeParams.Count > 0)
                    int.TryParse(config.typeParams[0], out maxCount);
                maxCount = Mathf.Max(1, maxCount);
                if (audioList.Count < maxCount)
                {
                    VAudio audioUnit = null;
                    // The oldest idle unit is recycled before a new one is allocated.
                    if (_idleAudioUnitList.Count > 0)
                    {
                        audioUnit = _idleAudioUnitList[0];
                        _idleAudioUnitList.RemoveAt(0);
                    }
                    else
                    {
                        audioUnit = new VAudio();
                    }
                    _playingSoundEffectDict[config].Add(audioUnit);
                    audioUnit.AttachClip(config);
                }
                else
                {
                    // Only the first unit found Pausing or Ready is acted on; units in other
                    // states are passed over.
                    foreach (var unit in audioList)
                    {
                        if (unit.state == EAudioState.Pausing)
                        {
                            unit.Resume();
                            break;
                        }
                        else if (unit.state == EAudioState.Ready)
                        {
                            unit.Play(true);
                            break;
                        }
                    }
                }
            }
            else
            {
                // The new row is attached to that same unit, so one music row at a time occupies
                // it.
                if (_currentMusic == null)
                    _currentMusic = new VAudio();
                _currentMusic.AttachClip(config);
            }
        }
        /// <summary>
        /// Without except, a music id is matched first and returns early. Otherwise it acts on that
        /// row's effects, or, with except set, on every effect group except that id. The same shape is used by
        /// Resume and Stop.
        /// </summary>
        public void Pause(int configID, bool except = false)
        {
            if (!except && _currentMusic != null && _currentMusic.config != null && _currentMusic.config.key == configID)
            {
                _currentMusic.Pause();
                return;
            }

            if (except)
            {
                foreach (var kv in _playingSoundEffectDict)
                {
                    // Groups are matched on the row's key field, so with except the named id keeps
                    // its state; the music unit is not touched on this path.
                    if (kv.Key.key == configID)
                        continue;

                    foreach (var v in kv.Value)
                    {
                        v.Pause();
                    }
                }
            }
            else
            {
                // The dictionary is keyed by AudioRowData, so the id is turned back into its row
                // first; an id with no row or no group does nothing.
                AudioRowData config = V.Pool<VSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(configID);
                if (config != null && _playingSoundEffectDict.ContainsKey(config))
                {
                    foreach (var v in _playingSoundEffectDict[config])
                    {
                        v.Pause();
                    }
                }
            }
        }
        /// <summary>
        /// Same selection as Pause, calling Resume on the music unit or the effect units.
        /// </summary>
        public void Resume(int configID, bool except = false)
        {
            if (!except && _currentMusic != null && _currentMusic.config != null && _currentMusic.config.key == configID)
            {
                _currentMusic.Resume();
                return;
            }
            if (except)
            {
                foreach (var kv in _playingSoundEffectDict)
                {
                    if (kv.Key.key == configID)
                        continue;

                    foreach (var v in kv.Value)
                    {
                        v.Resume();
                    }
                }
            }
            else
            {
                AudioRowData config = V.Pool<VSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(configID);
                if (config != null && _playingSoundEffectDict.ContainsKey(config))
                {
                    foreach (var v in _playingSoundEffectDict[config])
                    {
                        v.Resume();
                    }
                }
            }
        }
        /// <summary>
        /// Same selection as Pause. Stopped effect units stay in their group; DoUpdate recycles
        /// them once they report Sleeping, and Clean recycles them at once.
        /// </summary>
        public void Stop(int configID, bool except = false)
        {
            if (!except && _currentMusic != null && _currentMusic.config != null && _currentMusic.config.key == configID)
            {
                _currentMusic.Stop();
                return;
            }

            if (except)
            {
                foreach (var kv in _playingSoundEffectDict)
                {
                    if (kv.Key.key == configID)
                        continue;

                    foreach (var v in kv.Value)
                    {
                        v.Stop();
                    }
                }
            }
            else
            {
                AudioRowData config = V.Pool<VSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(configID);
                if (config != null && _playingSoundEffectDict.ContainsKey(config))
                {
                    foreach (var v in _playingSoundEffectDict[config])
                    {
                        v.Stop();
                    }
                }
            }
        }
        /// <summary>
        /// Loop counters kept as fields and shared by DoUpdate and Clean; each method resets them
        /// before its own loop.
        /// </summary>
        private int _i;
        private int _leni;
        private int _j;
        private int _lenj;
        private VAudio _audio;
        /// <summary>
        /// Walks groups by index. When a unit or group is removed, both index and length step back,
        /// so the element that slides into the freed slot is not skipped.
        /// </summary>
        public override void DoUpdate()
        {
            _i = 0; _leni = _playingSoundEffectConfigList.Count;
            while (_i < _leni)
            {
                _j = 0; _lenj = _playingSoundEffectDict[_playingSoundEffectConfigList[_i]].Count;
                while (_j < _lenj)
                {
                    _audio = _playingSoundEffectDict[_playingSoundEffectConfigList[_i]][_j];
                    if (_audio.state == EAudioState.Sleeping)
                    {
                        // Example with units [A, B] and A Sleeping at _j = 0: A is removed, _j
                        // becomes -1 and _lenj 1, and _j++ brings it back to 0, which now holds B.
                        _playingSoundEffectDict[_playingSoundEffectConfigList[_i]].RemoveAt(_j);
                        _j--;
                        _lenj--;
                        _audio.Reset();
                        _idleAudioUnitList.Add(_audio);
                        // An emptied group is removed from both collections and _i steps back the
                        // same way. The inner loop then ends, because _j and _lenj are both 0.
                        if (_playingSoundEffectDict[_playingSoundEffectConfigList[_i]].Count == 0)
                        {
                            _playingSoundEffectDict.Remove(_playingSoundEffectConfigList[_i]);
                            _playingSoundEffectConfigList.RemoveAt(_i);
                            _i--;
                            _leni--;
                        }
                    }
                    else
                    {
                        // Only units that are not Sleeping are ticked.
                        _audio.DoUpdate();
                    }
                    _j++;
                }
                _i++;
            }

            // Music is ticked separately and is never returned to the idle pool.
            if (_currentMusic != null)
            {
                _currentMusic.DoUpdate();
            }
        }
        /// <summary>
        /// Clean(0, true) stops every effect group whose key is not 0 and moves its units into the
        /// idle list, where they are destroyed. A group left behind, with key 0, is destroyed
        /// through the dictionary walk, and the music unit last.
        /// </summary>
        public override void DoDestroy()
        {
            Clean(0, true);
            foreach (var v in _idleAudioUnitList)
            {
                v.DoDestroy();
            }
            _idleAudioUnitList.Clear();
            foreach (var list in _playingSoundEffectDict.Values)
            {
                foreach (var v in list)
                {
                    v.DoDestroy();
                }
            }
            _playingSoundEffectDict.Clear();
            _playingSoundEffectConfigList.Clear();
            if (_currentMusic != null)
                _currentMusic.DoDestroy();
            _currentMusic = null;

            // Base teardown runs only after every unit has been destroyed.
            base.DoDestroy();
        }

        /// <summary>
        /// Stops first, then moves the stopped units straight into the idle pool instead of waiting
        /// for DoUpdate. With except, each row whose key differs from configID is cleaned.
        /// </summary>
        public virtual void Clean(int configID, bool except = false)
        {
            Stop(configID, except);
            if (except)
            {
                _i = 0; _leni = _playingSoundEffectConfigList.Count;
                while (_i < _leni)
                {
                    AudioRowData config = _playingSoundEffectConfigList[_i];
                    if (config.key != configID)
                    {
                        CleanOneAudio(config);
                        // CleanOneAudio removes the row from the list, so the next row slides into
                        // slot _i. The index steps back only when the list actually got shorter.
                        if (_playingSoundEffectConfigList.Count < _leni)
                        {
                            _i--;
                            _leni--;
                        }
                    }
                    _i++;
                }
            }
            else
            {
                // Only the row for configID is cleaned here. If it is the music row, Stop has
                // stopped the music unit, but _currentMusic stays assigned.
                CleanOneAudio(V.Pool<VSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(configID));
            }
        }
        /// <summary>
        /// Resets every unit of the row's group, appends it to the idle pool and removes the row
        /// from both collections. A null row, or a row with no group, is a no-op.
        /// </summary>
        private void CleanOneAudio(AudioRowData config)
        {
            List<VAudio> list = null;
            if (config != null)
            {
                if (_playingSoundEffectDict.TryGetValue(config, out list))
                {
                    if (list != null)
                    {
                        foreach (var v in list)
                        {
                            v.Reset();
                            _idleAudioUnitList.Add(v);
                        }
                    }
                    _playingSoundEffectDict.Remove(config);
                    _playingSoundEffectConfigList.Remove(config);
                }
            }
        }
    }
}
