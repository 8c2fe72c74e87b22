/*
 * An effect configured by an effect sheet row. The constructor finds the row by key and starts an
 * async load of its resource path. When the model arrives it is hidden, and Play creates a delay
 * timer unless Stop ran first. DoUpdate shows the model once the delay expires, adds up play time,
 * and calls Stop when the row's lastTime is reached; -1 means no limit. Stop either destroys the
 * effect or hides it, depending on autoDestroy.
 */
using UnityEngine;

namespace Dalmevia
{
    public class VEffect: VAsyncGameObject
    {
        private EffectRowData _rowData;
        private VTimer _delayTimer;
        private float _playingTime;
        private bool _needPlay = true;
        private bool _autoDestroy = true;

        /// <summary>
        /// A null pool falls back to the shared VEffectPool.
        /// </summary>
        public VEffect(int key_, bool autoDestroy_ = true, VMultInstancePool pool_ = null, GameObject specifyParentGameObject_ = null):base(pool_ ?? V.Pool<VEffectPool>(), specifyParentGameObject_)
        {
            _autoDestroy = autoDestroy_;
            _rowData = V.Pool<VSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(key_);

            if (_rowData != null)
            {
                LoadGameObject(_rowData.resPath);
            }
        }

        public EffectRowData rowData
        {
            get { return _rowData; }
        }

        protected override void InitGameObject()
        {
            base.InitGameObject();

            if (asyncGameObject != null)
            {
                asyncGameObject.transform.localPosition = Vector3.forward * 0.0000001f;
                // The model stays hidden until the delay timer expires in DoUpdate.
                asyncGameObject.SetActive(false);

                // _needPlay starts true, so an effect plays on load unless Stop was called before
                // the model arrived.
                if(_needPlay)
                {
                    Play();
                }
            }
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            if (_rowData != null && !isDestroyed)
            {
                if(_rowData.lastTime != -1f)
                {
                    // lastTime is compared with time added up from Time.deltaTime after the delay
                    // has passed, not with time since creation.
                    if (_playingTime >= (_rowData.lastTime))
                    {
                        Stop();
                    }
                }

                if (_delayTimer != null)
                {
                    if (_delayTimer.IsExpired(false))
                    {
                        if(!asyncGameObject.activeSelf)
                        {
                            asyncGameObject.SetActive(true);
                        }

                        _playingTime += Time.deltaTime;
                    }
                }
            }
        }

        public override void DoDestroy()
        {
            _delayTimer = null;
            _rowData = null;
            base.DoDestroy();
        }

        public void Play()
        {
            if (!isDestroyed)
            {
                _needPlay = true;
                if (_rowData != null && asyncGameObject != null)
                {
                    // An existing timer is kept, so calling Play again does not restart the delay.
                    if (_delayTimer == null)
                        _delayTimer = new VTimer(_rowData.delayTime);
                }
            }
            else
            {
                Debug.LogWarning("特效已经销毁,无法再操作……");
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            if (!isDestroyed)
            {
                _needPlay = false;

                if (_rowData != null)
                {
                    if (_delayTimer != null)
                    {
                        _delayTimer = null;
                    }

                    if (_autoDestroy)
                    {
                        // After destruction _rowData is null, so DoUpdate skips all effect logic
                        // from then on.
                        DoDestroy();
                    }
                    else if (asyncGameObject != null)
                    {
                        asyncGameObject.SetActive(false);
                    }

                    // Resetting the play time makes a later Play count from zero.
                    _playingTime = 0f;
                }
            }
            else
            {
                Debug.LogWarning("特效已经销毁,无法再操作……");
            }
        }
    }
}//Dalmevia
