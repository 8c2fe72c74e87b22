/*
 * Manages UI panels on a root canvas, finding that canvas and two cameras by name under the entry
 * object. Opening a panel queues its callback and stores its direct flag and arguments. It then
 * adds the panel to the dynamic list, or to the fixed list when fixDepth is set, and starts a
 * preload. OnPanelPreLoadComplete opens the panel if it is still listed and re-layers every listed
 * panel. Closing removes a panel from its list and closes it if it was opening or opened.
 * Callbacks wait in dictionaries until DoUpdate sees the panel reach the opened or closed state,
 * so they run on a later update and not inside the call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dalmevia
{
    /// <summary>
    /// UI管理模块
    /// </summary>
    public class VUIModule : VModule
    {
        /// <summary>
        /// UI相机
        /// </summary>
        Camera _uicamera;
        /// <summary>
        /// 背景相机
        /// </summary>
        Camera _bgCamera;
        /// <summary>
        /// 面板控制器
        /// </summary>
        RuntimeAnimatorController _defaultAnimatorController = null;
        /// <summary>
        /// 根画布
        /// </summary>
        Canvas _canvas = null;
        /// <summary>
        /// 画布缩放
        /// </summary>
        CanvasScaler _canvasScale = null;

        /// <summary>
        /// 等待打开的面板字典
        /// </summary>
        Dictionary<VPanel, bool> _waitOpenDirectDict = new Dictionary<VPanel, bool>();
        /// <summary>
        /// 等待打开的回调方法
        /// </summary>
        Dictionary<VPanel, List<Action<VPanel>>> _waitOpenCallBackListDict = new Dictionary<VPanel, List<Action<VPanel>>>();
        /// <summary>
        /// 等待关闭的回调
        /// </summary>
        Dictionary<VPanel, List<Action<VPanel>>> _waitClosedCallBackListDict = new Dictionary<VPanel, List<Action<VPanel>>>();
        /// <summary>
        /// 等待打开的参数字典
        /// </summary>
        Dictionary<VPanel, System.Object[]> _waitOpenArgsDict = new Dictionary<VPanel, object[]>();
        /// <summary>
        /// 动态可更改层级的面板链表
        /// </summary>
        List<VPanel> _dynamicDepthPanelList = new List<VPanel>();
        /// <summary>
        /// 固定层级的面板链表
        /// </summary>
        List<VPanel> _fixDepthPanelList = new List<VPanel>();

        /// <summary>
        /// 当更新界面状态时
        /// </summary>
        public event Action<VPanel, bool> onPanelStateChange;

        /// <summary>
        /// UI相机
        /// </summary>
        public Camera camera
        {
            get { return _uicamera; }
        }

        /// <summary>
        /// 背景相机
        /// </summary>
        public Camera bgCamera
        {
            get { return _bgCamera; }
        }

        /// <summary>
        /// 默认面板控制器
        /// </summary>
        public RuntimeAnimatorController defaultAnimatorController
        {
            get { return _defaultAnimatorController; }
        }

        /// <summary>
        /// 启用或禁用UI
        /// </summary>
        public bool enableUI
        {
            get
            {
                return _uicamera != null && _uicamera.enabled;
            }
            set
            {
                if (_uicamera != null)
                {
                    _uicamera.enabled = value;
                }
            }
        }

        /// <summary>
        /// Canvas
        /// </summary>
        public Canvas canvas
        {
            get { return _canvas; }
        }

        public CanvasScaler canvasScale
        {
            get { return _canvasScale; }
        }

        //临时变量
        VPanel tempPanel;
        /// <summary>
        /// Shared scratch fields, together with tempPanel, reused by DoUpdate, DoLateUpdate and
        /// DoOnGUI to avoid per-frame locals; they carry nothing between calls.
        /// </summary>
        List<Action<VPanel>> tempCallBackList;

        /// <summary>
        /// Requires VEntry.instance and its config to exist. A missing canvas or UI camera is only
        /// logged and leaves the field null. In that case canvasScale stays null, and enableUI
        /// reads false and ignores writes. A UI camera that is found is forced orthographic with a
        /// far clip plane of 1000.
        /// </summary>
        public VUIModule()
        {
            GameObject findGo = null;
            Transform findTf = VEntry.instance.transform.Find(VDefine.UI_CANVAS_NAME);
            findGo = findTf != null ? findTf.gameObject : null;
            if (findGo != null)
            {
                _canvas = findGo.GetComponent<Canvas>();
            }
            if (_canvas == null)
            {
                Debug.LogError("缺少UGUI系统的Canvas组件!");
            }
            else
            {
                _canvasScale = _canvas.GetComponent<CanvasScaler>();
            }

            findTf = VEntry.instance.transform.Find(VDefine.UI_CAMERA_NAME);
            findGo = findTf != null ? findTf.gameObject : null;
            if (findGo != null)
            {
                _uicamera = findGo.GetComponent<Camera>();
            }
            if (_uicamera == null)
            {
                Debug.LogError("UI系统缺少相机!");
            }
            else
            {
                _uicamera.orthographic = true;
                _uicamera.farClipPlane = 1000f;
            }

            // A missing background camera logs the same message as a missing UI camera. Unlike the
            // UI camera, its settings are left untouched.
            findTf = VEntry.instance.transform.Find(VDefine.BG_CAMERA_NAME);
            findGo = findTf != null ? findTf.gameObject : null;
            if (findGo != null)
            {
                _bgCamera = findGo.GetComponent<Camera>();
            }
            if (_bgCamera == null)
            {
                Debug.LogError("UI系统缺少相机!");
            }

            // Resources.Load returns null when nothing exists at this path, so
            // defaultAnimatorController can be null.
            _defaultAnimatorController = Resources.Load<RuntimeAnimatorController>("UIAnimation/default/panel_ctl");

            // Language changes reach the panels through ClientConfig_onLanguageChange; the
            // finalizer removes this handler again.
            VEntry.instance.config.onLanguageChange += ClientConfig_onLanguageChange;
        }

        ~VUIModule()
        {
            VEntry.instance.config.onLanguageChange -= ClientConfig_onLanguageChange;
        }

        public override void Initialize()
        {
            base.Initialize();

            //默认的LoadingPanel
            this.AddLogic<VFirstLoadingPanel>();
            // Registers both loading panels as logics. ClosePanel(Type[]) skips these types and
            // their subclasses.
            this.AddLogic<VOtherLoadingPanel>();
        }

        /// <summary>
        /// 当语言切换时
        /// </summary>
        /// <param name="language"></param>
        void ClientConfig_onLanguageChange(SystemLanguage language)
        {
            VPanel tempPanel;
            // Only panels whose game object exists, meaning they are already loaded, get
            // UpdateLanguage; unloaded panels are skipped.
            for (int i = 0, imax = _logicDictKeyList.Count; i < imax; i++)
            {
                tempPanel = _logicDict[_logicDictKeyList[i]] as VPanel;
                if (tempPanel != null && tempPanel.gameobject != null)
                {
                    tempPanel.UpdateLanguage(language);
                }
            }
        }

        /// <summary>
        /// 打开一个面板
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="direct"></param>
        /// <param name="callback"></param>
        /// <param name="args"></param>
        void OpenPanel(VPanel panel, bool direct, Action<VPanel> callBack = null, params System.Object[] args)
        {
            // A null panel is ignored, and so is its callback.
            if (panel != null)
            {
                // The callback is queued before the duplicate check. Opening a panel that is
                // already listed still adds a callback, which runs once DoUpdate next sees the
                // panel opened.
                if (callBack != null)
                {
                    if (!_waitOpenCallBackListDict.ContainsKey(panel))
                    {
                        _waitOpenCallBackListDict.Add(panel, new List<Action<VPanel>>());
                    }
                    _waitOpenCallBackListDict[panel].Add(callBack);
                }

                // A fixDepth of int.MinValue marks a dynamic-depth panel. Any other value puts the
                // panel in the fixed list, which is ordered by that value.
                if (panel.fixDepth == int.MinValue)
                {
                    // A panel already in the list has an open pending or done. A repeat call only
                    // logs the state and keeps the first direct flag and arguments.
                    if (_dynamicDepthPanelList.Contains(panel) == false)
                    {
                        if (!_waitOpenDirectDict.ContainsKey(panel))
                        {
                            _waitOpenDirectDict.Add(panel, false);
                        }
                        _waitOpenDirectDict[panel] = direct;

                        if (!_waitOpenArgsDict.ContainsKey(panel))
                        {
                            _waitOpenArgsDict.Add(panel, null);
                        }
                        _waitOpenArgsDict[panel] = args;

                        // Both entries are written and the panel is listed before PreLoad.
                        // OnPanelPreLoadComplete reads the entries with the indexer and checks
                        // list membership, so both must already be in place when it runs.
                        _dynamicDepthPanelList.Add(panel);
                        panel.PreLoad(OnPanelPreLoadComplete, args);
                    }
                    else
                    {
                        Debug.LogWarning(panel.GetType() + " isOpening? " + panel.isOpening + " isOpened? " + panel.isOpened + " isClosing? " + panel.isClosing + " isClosed? " + panel.isClosed);
                    }
                }
                else
                {
                    if (_fixDepthPanelList.Contains(panel) == false)
                    {
                        if (!_waitOpenDirectDict.ContainsKey(panel))
                        {
                            _waitOpenDirectDict.Add(panel, false);
                        }
                        _waitOpenDirectDict[panel] = direct;

                        if (!_waitOpenArgsDict.ContainsKey(panel))
                        {
                            _waitOpenArgsDict.Add(panel, null);
                        }
                        _waitOpenArgsDict[panel] = args;

                        _fixDepthPanelList.Add(panel);
                        panel.PreLoad(OnPanelPreLoadComplete, args);
                    }
                    else
                    {
                        Debug.LogWarning(panel.GetType() + " isOpening? " + panel.isOpening + " isOpened? " + panel.isOpened + " isClosing? " + panel.isClosing + " isClosed? " + panel.isClosed);
                    }
                }
            }
        }

        /// <summary>
        /// Completion only acts if the panel is still listed. ClosePanel removes it during a
        /// preload, so a panel closed before loading finished does not open.
        /// </summary>
        void OnPanelPreLoadComplete(VPanel panel)
        {
            if (_dynamicDepthPanelList.Contains(panel) || _fixDepthPanelList.Contains(panel))
            {
                // A panel that is already opening or opened is not reopened. A closing panel is
                // first finished with Closed(), so Open starts from the closed state.
                if (panel.isClosed || panel.isClosing)
                {
                    if (panel.isClosing)
                    {
                        panel.Closed();
                    }

                    panel.Open(_waitOpenDirectDict[panel], _waitOpenArgsDict[panel]);
                    if (onPanelStateChange != null)
                    {
                        onPanelStateChange(panel, true);
                    }
                }

                // The pending direct flag and arguments are dropped whether or not Open ran. Then
                // every listed panel is re-layered, including this one.
                _waitOpenDirectDict.Remove(panel);
                _waitOpenArgsDict.Remove(panel);

                UpdatePanelSibling();
            }
        }

        /// <summary>
        /// 关闭一个面板
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="direct"></param>
        /// <param name="callbback"></param>
        void ClosePanel(VPanel panel, bool direct = false, Action<VPanel> callback = null)
        {
            // The close callback is queued even when the panel is not open, and DoUpdate runs it
            // on the first update where the panel reports closed. Closing does not re-layer the
            // panels that remain, so they keep their planeDistance and sorting layers until the
            // next open or focus.
            if (panel != null)
            {
                if (callback != null)
                {
                    if (!_waitClosedCallBackListDict.ContainsKey(panel))
                    {
                        _waitClosedCallBackListDict.Add(panel, new List<Action<VPanel>>());
                    }
                    _waitClosedCallBackListDict[panel].Add(callback);
                }

                //先更新链表
                if (_dynamicDepthPanelList.Contains(panel))
                {
                    // Removing the panel from the list first means a preload still in flight finds
                    // it unlisted and skips opening. A panel that is still preloading is only
                    // dropped, not closed.
                    _dynamicDepthPanelList.Remove(panel);
                    // Close and the state event only happen for a panel that is opening or opened.
                    if (panel.isOpening || panel.isOpened)
                    {
                        panel.Close(direct);
                        if (onPanelStateChange != null)
                        {
                            onPanelStateChange(panel, false);
                        }
                    }
                }
                else if (_fixDepthPanelList.Contains(panel))
                {
                    _fixDepthPanelList.Remove(panel);
                    if (panel.isOpening || panel.isOpened)
                    {
                        panel.Close(direct);
                        if (onPanelStateChange != null)
                        {
                            onPanelStateChange(panel, false);
                        }
                    }
                }

                if (_waitOpenArgsDict.ContainsKey(panel))
                {
                    _waitOpenArgsDict.Remove(panel);
                }
                if (_waitOpenDirectDict.ContainsKey(panel))
                {
                    _waitOpenDirectDict.Remove(panel);
                }
            }
        }

        /// <summary>
        /// 聚焦
        /// </summary>
        /// <param name="target"></param>
        void FocusPanel(VPanel target)
        {
            // Only dynamic panels can be focused. Moving the target to the end of the list gives
            // it the top dynamic layer, which is still below every fixed panel. Nothing happens if
            // the target is already last, is alone, is unlisted or is null.
            if (_dynamicDepthPanelList.Contains(target))
            {
                if (_dynamicDepthPanelList.Count != 1)
                {
                    if (_dynamicDepthPanelList[_dynamicDepthPanelList.Count - 1] != target)
                    {
                        _dynamicDepthPanelList.Remove(target);
                        _dynamicDepthPanelList.Add(target);
                        UpdatePanelSibling();
                    }
                }
            }
        }

        /// <summary>
        /// 更新屏幕面板显示
        /// </summary>
        void UpdatePanelSibling()
        {
            // Walks the dynamic panels in list order, then the fixed panels by ascending fixDepth.
            // Each step lowers planeDistance by Panel_Z_Interval and raises the sorting layer
            // index by one. With dynamic A, B and fixed F: A gets Panel_Z_Start minus one interval
            // on layer 1, B minus two intervals on layer 2, and F minus three intervals on layer
            // 3. Later panels therefore sit nearer and on top. Layer index 0 is never used, so
            // there must be more sorting layers than listed panels.
            VPanel tempPanel = null;
            float tempValue = VDefine.Panel_Z_Start;
            int tempSortingLayer = 0;

            for (int i = 0, imax = _dynamicDepthPanelList.Count; i < imax; i++)
            {
                tempValue -= VDefine.Panel_Z_Interval;
                tempSortingLayer++;
                //保证为_dynamicDepthPanelList链表中最靠后的显示
                tempPanel = _dynamicDepthPanelList[i];
                // Unloaded panels still use up a step and still get UpdateSortingLayer, so each
                // panel's layer depends only on its position in the lists.
                if (tempPanel.gameobject != null)
                {
                    // Calling SetAsLastSibling in list order leaves the canvases ordered under
                    // their parent the same way as the lists.
                    tempPanel.canvas.gameObject.transform.SetAsLastSibling();
                    tempPanel.canvas.planeDistance = tempValue;
                }

                if (SortingLayer.layers.Length > tempSortingLayer)
                {
                    tempPanel.UpdateSortingLayer(SortingLayer.layers[tempSortingLayer]);
                }
                else
                {
                    Debug.LogError("定义的SortingLayers不够用!");
                }
            }

            //按照层级大小排序
            _fixDepthPanelList.Sort(delegate(VPanel x, VPanel y)
            {
                // List.Sort is not stable, so panels with equal fixDepth can change order between
                // calls.
                return x.fixDepth.CompareTo(y.fixDepth);
            });

            // Continues from the values where the dynamic loop stopped, which keeps every fixed
            // panel above every dynamic one.
            for (int i = 0, imax = _fixDepthPanelList.Count; i < imax; i++)
            {
                tempValue -= VDefine.Panel_Z_Interval;
                tempSortingLayer++;
                //保证为_fixDepthPanelList链表中最靠后的显示
                tempPanel = _fixDepthPanelList[i];
                if (tempPanel.gameobject != null)
                {
                    tempPanel.canvas.transform.SetAsLastSibling();
                    tempPanel.canvas.planeDistance = tempValue;
                }

                if (SortingLayer.layers.Length > tempSortingLayer)
                {
                    tempPanel.UpdateSortingLayer(SortingLayer.layers[tempSortingLayer]);
                }
                else
                {
                    Debug.LogError("定义的SortingLayers不够用!");
                }
            }
        }

        /// <summary>
        /// 打开一个界面
        /// <param name="panelType">打开的界面类型</param>
        /// <param name="direct">是否立即打开，不执行表现层</param>
        /// <param name="callBack">打开后的回调</param>
        /// <param name="args">面板起动参数</param>
        /// </summary>
        public void OpenPanel(Type panelType, bool direct = false, Action<VPanel> callBack = null, params object[] args)
        {
            // GetPanel only finds registered panels. An unregistered type logs an error and opens
            // nothing.
            VPanel panel = GetPanel(panelType);
            if (panel != null)
            {
                OpenPanel(panel, direct, callBack, args);
            }
            else
            {
                Debug.LogError(panelType + ",未注册，无法打开!");
            }
        }

        /// <summary>
        /// 打开一个界面
        /// <param name="panelType">打开的界面类型</param>
        /// <param name="direct">是否立即打开，不执行表现层</param>
        /// <param name="callBack">打开后的回调</param>
        /// <param name="args">面板起动参数</param>
        /// </summary>
        public void OpenPanel<T>(bool direct = false, Action<VPanel> callBack = null, params object[] args) where T : VPanel, new()
        {
            VPanel panel = GetPanel<T>();
            if (panel != null)
            {
                OpenPanel(panel, direct, callBack, args);
            }
            else
            {
                Debug.LogError(typeof(T) + ",未注册，无法打开!");
            }
        }

        /// <summary>
        /// 聚焦一个界面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void FocusPanel<T>() where T : VPanel, new()
        {
            // An unregistered type gives a null panel, which no list contains, so the focus
            // silently does nothing.
            FocusPanel(GetPanel<T>());
        }

        /// <summary>
        /// 聚焦一个界面
        /// </summary>
        /// <param name="t"></param>
        public void FocusPanel(Type t)
        {
            FocusPanel(GetPanel(t));
        }

        /// <summary>
        /// 关闭一个界面
        /// <param name="t">关闭的界面类型</param>
        /// <param name="direct">是否立即关闭，不执行界面表现</param>
        /// <param name="callback">关闭后的回调</param>
        /// </summary>
        public void ClosePanel(Type t, bool direct = false, Action<VPanel> callback = null)
        {
            // An unregistered type is logged, and the message names the type when one was given.
            VPanel panel = GetPanel(t);

            if (panel != null)
            {
                ClosePanel(panel, direct, callback);
            }
            else if (t != null)
            {
                Debug.LogError("关闭一个未注册的界面," + t);
            }
            else
            {
                Debug.LogError("关闭一个未注册的界面!");
            }
        }
        /// <summary>
        /// 关闭一个界面
        /// <param name="t">关闭的界面类型</param>
        /// <param name="direct">是否立即关闭，不执行界面表现</param>
        /// <param name="callback">关闭后的回调</param>
        /// </summary>
        public void ClosePanel<T>(bool direct = false, Action<VPanel> callback = null) where T : VPanel, new()
        {
            VPanel panel = GetPanel<T>();

            if (panel != null)
            {
                ClosePanel(panel, direct, callback);
            }
            else
            {
                Debug.LogError("关闭一个未注册的界面," + typeof(T));
            }
        }


        /// <summary>
        /// 关闭一组界面，除了 ex 之外
        /// </summary>
        public void ClosePanel(Type[] types, bool except = false)
        {
            // A null array counts as empty. With except false it then closes nothing; with except
            // true it closes every registered panel except the loading panels.
            if (types == null) { types = new Type[0]; }
            for (int i = 0, imax = _logicDictKeyList.Count; i < imax; i++)
            {
                // Both loading panel types and their subclasses are skipped in either mode.
                if (_logicDictKeyList[i] == typeof(VFirstLoadingPanel) || _logicDictKeyList[i].IsSubclassOf(typeof(VFirstLoadingPanel)))
                {
                    continue;
                }
                if (_logicDictKeyList[i] == typeof(VOtherLoadingPanel) || _logicDictKeyList[i].IsSubclassOf(typeof(VOtherLoadingPanel)))
                {
                    continue;
                }
                // With except false the listed types close; with except true every unlisted type
                // closes. Each of these closes is direct and has no callback.
                if (Array.IndexOf(types, _logicDictKeyList[i]) != -1)
                {
                    if (!except)
                    {
                        ClosePanel(_logicDictKeyList[i], true);
                    }
                }
                else if (except)
                {
                    ClosePanel(_logicDictKeyList[i], true);
                }
            }
        }

        /// <summary>
        /// 切换开关一个界面
        /// <param name="t">打开的界面类型</param>
        /// <param name="direct">是否立即打开，不执行表现层</param>
        /// <param name="callBack">打开后的回调</param>
        /// <param name="args">面板起动参数</param>
        /// </summary>
        public void TogglePanel<T>(bool direct = false, Action<VPanel> callBack = null, params object[] args) where T : VPanel, new()
        {
            // The choice follows list membership, not what is on screen. A panel that is still
            // preloading counts as opening, so toggling it closes it, and the callback then goes
            // into the close queue.
            if (IsPanelWillOpened<T>())
            {
                ClosePanel<T>(direct, callBack);
            }
            else
            {
                OpenPanel<T>(direct, callBack, args);
            }
        }

        /// <summary>
        /// 切换开关一个界面
        /// <param name="t">打开的界面类型</param>
        /// <param name="direct">是否立即打开，不执行表现层</param>
        /// <param name="callBack">打开后的回调</param>
        /// <param name="args">面板起动参数</param>
        /// </summary>
        public void TogglePanel(Type t, bool direct = false, Action<VPanel> callBack = null, params object[] args)
        {
            // Unlike the generic version, an unregistered type is ignored without any log.
            VPanel panel = GetPanel(t);
            if (panel != null)
            {
                if (IsPanelWillOpened(panel))
                {
                    ClosePanel(panel, direct, callBack);
                }
                else
                {
                    OpenPanel(panel, direct, callBack, args);
                }
            }
        }

        /// <summary>
        /// 获取一个界面对象
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public T GetPanel<T>() where T : VPanel, new()
        {
            return GetLogic<T>();
        }

        /// <summary>
        /// 获取一个界面对象
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public VPanel GetPanel(Type t)
        {
            return GetLogic(t) as VPanel;
        }

        /// <summary>
        /// 指定类型界面即将可见(持有)
        /// </summary>
        public bool IsPanelWillOpened<T>() where T : VPanel, new()
        {
            return IsPanelWillOpened(GetPanel<T>());
        }

        /// <summary>
        /// 指定界面即将可见(持有)
        /// </summary>
        public bool IsPanelWillOpened(VPanel target)
        {
            // Returns true from the moment OpenPanel lists the panel, before the preload or any
            // animation finishes. It stays true until ClosePanel removes the panel.
            if (_dynamicDepthPanelList.Contains(target))
            {
                return true;
            }
            if (_fixDepthPanelList.Contains(target))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 指定界面可交互(持有并可交互)
        /// </summary>
        public bool IsPanelOnTop<T>(bool containFixDepth = true) where T : VPanel, new()
        {
            return IsPanelOnTop(GetPanel<T>(), containFixDepth);
        }

        /// <summary>
        /// 指定界面可交互(持有并可交互)
        /// </summary>
        public bool IsPanelOnTop(VPanel target, bool containFixDepth = true)
        {
            // Each mode looks at one list only. With containFixDepth true, the target must be last
            // in the fixed list, so with no fixed panels listed the result is false even for the
            // top dynamic panel. With false, only the last dynamic panel counts. For dynamic [A]
            // and no fixed panels, IsPanelOnTop(A) is false and IsPanelOnTop(A, false) is true.
            if (target == null) { return false; }

            if (containFixDepth)
            {
                if (_fixDepthPanelList.Count != 0)
                {
                    return _fixDepthPanelList[_fixDepthPanelList.Count - 1] == target;
                }
            }
            else
            {
                if (_dynamicDepthPanelList.Count != 0)
                {
                    return _dynamicDepthPanelList[_dynamicDepthPanelList.Count - 1] == target;
                }
            }
            return false;
        }

        /// <summary>
        /// 检测鼠标或触摸点是否在UI上
        /// </summary>
        public bool IsTouchOrMouseOnUI(Vector2 screenPosition)
        {
            // Requires a current EventSystem. A hit from any raycaster it knows counts, not only
            // this module's canvas, and each call allocates a new result list.
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = screenPosition;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);
            return results.Count > 0;
        }

        public override void DoUpdate()
        {
            // Only loaded panels whose canvas is on the UI layer get DoUpdate, but callbacks are
            // checked for every registered panel.
            for (int i = 0, imax = _logicDictKeyList.Count; i < imax; i++)
            {
                tempPanel = _logicDict[_logicDictKeyList[i]] as VPanel;
                if (tempPanel != null)
                {
                    if (tempPanel.gameobject != null && tempPanel.canvas.gameObject.layer == VDefine.Layer_UI)
                    {
                        tempPanel.DoUpdate();
                    }

                    if (tempPanel.isOpened)
                    {
                        if (_waitOpenCallBackListDict.TryGetValue(tempPanel, out tempCallBackList))
                        {
                            // The list is removed before any callback runs. A callback that queues
                            // another one for the same panel starts a new list, which runs on a
                            // later update. Open callbacks wait for isOpened and close callbacks
                            // wait for isClosed, so a panel closed before it opened keeps its open
                            // callbacks until it opens again.
                            _waitOpenCallBackListDict.Remove(tempPanel);
                            for (int j = 0, jmax = tempCallBackList.Count; j < jmax; j++)
                            {
                                tempCallBackList[j](tempPanel);
                            }
                        }
                    }
                    else if (tempPanel.isClosed)
                    {
                        if (_waitClosedCallBackListDict.TryGetValue(tempPanel, out tempCallBackList))
                        {
                            _waitClosedCallBackListDict.Remove(tempPanel);
                            for (int j = 0, jmax = tempCallBackList.Count; j < jmax; j++)
                            {
                                tempCallBackList[j](tempPanel);
                            }
                        }
                    }
                }
            }
        }

        public override void DoLateUpdate()
        {
            // Runs for every registered panel that is not closed, including opening and closing
            // ones. Unlike DoUpdate, it has no loaded or layer check; DoOnGUI works the same way.
            for (int i = 0, imax = _logicDictKeyList.Count; i < imax; i++)
            {
                tempPanel = _logicDict[_logicDictKeyList[i]] as VPanel;
                if (tempPanel != null && !tempPanel.isClosed)
                {
                    tempPanel.DoLateUpdate();
                }
            }
        }

        public override void DoOnGUI()
        {
            for (int i = 0, imax = _logicDictKeyList.Count; i < imax; i++)
            {
                tempPanel = _logicDict[_logicDictKeyList[i]] as VPanel;
                if (tempPanel != null && !tempPanel.isClosed)
                {
                    tempPanel.DoOnGUI();
                }
            }
        }

        public void PreLoadAllPanel()
        {
            //预加载所有面板
            foreach (var iter in _logicDict.Values)
            {
                // Each panel is preloaded with a null callback, so it loads without opening or
                // joining a list.
                VPanel tempPanel = iter as VPanel;
                if (tempPanel != null)
                {
                    tempPanel.PreLoad(null, new object[0]);
                }
            }
        }

        /// <summary>
        /// 获取UI资源的路径
        /// </summary>
        public virtual string GetUIAssetShortPath(string assetName, EUIAsset assetType)
        {
            // Suppose the bundle folder is Res and the panel root is Panels: Login becomes
            // res/panels/login.prefab followed by BUNDLE_SUFFIX. The path is lowercased before the
            // suffix is added, so the suffix keeps its own case. Unknown asset types use assetName
            // alone, without .prefab.
            string path = string.Empty;

            switch (assetType)
            {
                case EUIAsset.Panel:
                    path = VDefine.project_resources_bundle_folder_name + "/" + VDefine.panel_prefab_root.ToLower() + "/" + assetName + ".prefab";
                    break;
                case EUIAsset.Component:
                    path = VDefine.project_resources_bundle_folder_name + "/" + VDefine.component_prefab_root.ToLower() + "/" + assetName + ".prefab";
                    break;
                case EUIAsset.Atlas:
                    path = VDefine.project_resources_bundle_folder_name + "/" + VDefine.atlas_prefab_root.ToLower() + "/" + assetName + ".prefab";
                    break;
                case EUIAsset.UIEffect:
                    path = VDefine.project_resources_bundle_folder_name + "/" + VDefine.effect_prefab_root.ToLower() + "/" + assetName + ".prefab";
                    break;
                default:
                    path = assetName;
                    break;
            }

            return path.ToLower() + VDefine.BUNDLE_SUFFIX;
        }
    }
}
