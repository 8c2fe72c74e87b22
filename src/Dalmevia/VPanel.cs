/*
 * Top-level panel that gives its prefab its own Canvas under VEntry, copying render and scaler
 * settings from the UI module's canvas. PreLoad gathers panel, component, texture and effect paths
 * from itself and its sub panels and requests each path once from the matching pool. Each pool
 * callback removes its path; when none remain, PreLoadComplete attaches the prefab and runs every
 * queued callback. Open and Close act only when VUIModule.IsPanelWillOpened agrees, and otherwise
 * pass the request to the module. Entering the opened or closed state triggers Opened or Closed,
 * and registered sub panels are cascaded through loading, language, opening, closing and ticks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevia {
	public abstract class VPanel : VBasePanel {
		private string _prefabName = string.Empty;
		private Canvas _canvas = null;
		private CanvasScaler _canvasScale = null;
		/// <summary>
		/// Int32.MinValue is the default when no depth is given; the loading panels pass 1000.
		/// </summary>
		private Int32 _fixDepth = Int32.MinValue;
		private GraphicRaycaster _graphicRaycaster = null;
		protected List<VSubPanel> _subPanels = new List<VSubPanel> (); //子界面
		/// <summary>
		/// Records, per sub panel, whether it opens together with this panel.
		/// </summary>
		private Dictionary<VSubPanel, bool> _subPanels2isDirectOpen = new Dictionary<VSubPanel, bool> ();
		/// <summary>
		/// Paths requested but not yet called back. The list also deduplicates requests, and
		/// preloading is complete when it is empty.
		/// </summary>
		private List<String> _inPreloadingAssetPathList = new List<string> ();
		private List<Action<VPanel>> _preloadCallBackList = new List<Action<VPanel>>();

		public VPanel (string prefabName,Int32 fixDepth = Int32.MinValue) : base () {
			// The machine already exists here because the base constructor built it.
			this.machine.onEnterState += this.OnMachineEnter;

			this._prefabName = prefabName;
			this._fixDepth = fixDepth;
		}

		public string prefabName {
			get {
				return this._prefabName;
			}
		}

		public Int32 fixDepth {
			get {
				return this._fixDepth;
			}
		}

		public Canvas canvas {
			get {
				return this._canvas;
			}
		}

		public CanvasScaler canvasScale {
			get {
				return this._canvasScale;
			}
		}

		private void OnMachineEnter (Type stateType) {
			if(stateType == typeof(VBasePanelOpenedState) || stateType.IsSubclassOf(typeof(VBasePanelOpenedState))) {
				this.Opened ();
			}else if (stateType == typeof(VBasePanelClosedState) || stateType.IsSubclassOf(typeof(VBasePanelClosedState))) {
				// Closed and hiding the canvas happen only while the panel object is on Layer_UI,
				// the layer Open assigns through VTools.SetLayer. Afterwards the canvas goes back
				// to Layer_IgnoreRaycast.
				if(this.gameobject.layer == VDefine.Layer_UI) {
					this.Closed ();

					this._canvas.enabled = false;
					VTools.SetLayer(this._canvas.gameObject, VDefine.Layer_IgnoreRaycast, true);
				}
			}
		}

		/// <summary>
		/// 资源加载回调
		/// </summary>
		/// <param name="shortPath">短路径</param>
		/// <param name="asset">资源对象</param>
		/// <param name="args">参数</param>
		public override void OnPrefabLoadBack(string shortPath, UnityEngine.Object asset, params object[] args) {
			GameObject __gb = asset as GameObject;
			// A missing asset is replaced by an empty object, so the panel still gets a canvas and
			// its state machine can run.
			if (__gb == null) {
				__gb = new GameObject(this.GetType().ToString()+"_FailBack");
			}

			// Renaming to prefabName lets PreLoad and PreLoadComplete find this object later at
			// prefabName_canvas/prefabName under VEntry.
			__gb.name = this.prefabName;

			if (__gb.transform.parent != null) {
				// A prefab found under an existing panel canvas reuses that Canvas instead of
				// creating a second one.
				this._canvas = __gb.transform.parent.GetComponent<Canvas> ();
			}
			if (this._canvas == null) {
				this._canvas = new GameObject(this.prefabName + "_canvas").AddComponent<Canvas>();
			}
			this._canvas.transform.SetParent (VEntry.instance.transform,false);	//强制一下
			this._canvas.renderMode = RenderMode.ScreenSpaceCamera;
			this._canvas.pixelPerfect = V.UIModule<VUIModule> ().canvas.pixelPerfect;
			this._canvas.worldCamera = V.UIModule<VUIModule> ().canvas.worldCamera;
			// The canvas and raycaster stay disabled until Open enables them.
			this._canvas.enabled = false;

			this._canvasScale = this._canvas.gameObject.GetComponent<CanvasScaler>();
			if (this._canvasScale == null) {
				this._canvasScale = this._canvas.gameObject.AddComponent<CanvasScaler>();
			}
			this._canvasScale.uiScaleMode = V.UIModule<VUIModule>().canvasScale.uiScaleMode;
			this._canvasScale.referenceResolution = V.UIModule<VUIModule>().canvasScale.referenceResolution;
			this._canvasScale.matchWidthOrHeight = V.UIModule<VUIModule>().canvasScale.matchWidthOrHeight;
			this._canvasScale.referencePixelsPerUnit = V.UIModule<VUIModule>().canvasScale.referencePixelsPerUnit;

			this._graphicRaycaster = this._canvas.gameObject.GetComponent<GraphicRaycaster>();
			if (this._graphicRaycaster == null) {
				this._graphicRaycaster = this._canvas.gameObject.AddComponent<GraphicRaycaster>();
			}
			this._graphicRaycaster.enabled = false;

			__gb.transform.SetParent (this._canvas.transform);
			__gb.gameObject.SetActive (true);

			VTools.SetLayer (this._canvas.gameObject, VDefine.Layer_IgnoreRaycast, true);

			// The base class receives the possibly replaced object, not the raw asset, and runs
			// DoStart.
			base.OnPrefabLoadBack(shortPath, __gb, args);

			if (this.panelHierarchy != null) {
				// A zero sizeDelta with anchors 0 to 1 stretches the panel to fill its canvas
				// exactly.
				RectTransform __rectTf = this.gameobject.transform as RectTransform;
				if (__rectTf != null) {
					__rectTf.anchoredPosition3D = Vector3.zero;
					__rectTf.sizeDelta = Vector2.zero;
					__rectTf.anchorMin = Vector2.zero;
					__rectTf.anchorMax = Vector2.one;
					__rectTf.pivot = Vector2.one * 0.5f;
					__rectTf.localEulerAngles = Vector3.zero;
					__rectTf.localScale = Vector3.one;
				} else {
					this.gameobject.transform.localPosition = Vector3.zero;
					this.gameobject.transform.localRotation = Quaternion.identity;
					this.gameobject.transform.localScale = Vector3.one;
				}
			}

			this.UpdateLanguage (VEntry.instance.config.currentLanguage);

			//子界面也预载资源
			for (int i = 0; i < this._subPanels.Count; i++) {
				// Sub panels receive the original asset, not the replaced object. Only sub panels
				// registered by this point take part in loading.
				this._subPanels[i].OnPrefabLoadBack (shortPath, asset, args);
			}
		}

		public override List<string> PreLoadComponents (params object[] args)
		{
			List<string> paths = base.PreLoadComponents (args);
			for (int i = 0; i < this._subPanels.Count; i++) {
				// Sub panels are queried with empty arguments. Duplicate paths are allowed here
				// because PreLoad skips paths it already tracks.
				paths.AddRange (this._subPanels [i].PreLoadComponents (new object[0]));
			}
			return paths;
		}

		public override List<string> PreLoadTextures (params object[] args)
		{
			List<string> paths = base.PreLoadTextures (args);
			for (int i = 0; i < this._subPanels.Count; i++) {
				paths.AddRange (this._subPanels [i].PreLoadTextures (new object[0]));
			}
			return paths;
		}

		public override List<string> PreLoadUIEffects (params object[] args)
		{
			List<string> paths = base.PreLoadUIEffects (args);
			for (int i = 0; i < this._subPanels.Count; i++) {
				paths.AddRange (this._subPanels [i].PreLoadUIEffects (new object[0]));
			}
			return paths;
		}

		public virtual void PreLoad (Action<VPanel> callback = null, params object[] args) {
			if (callback != null) {
				// A callback added while an earlier preload is still pending waits for that
				// preload and fires together with its callbacks.
				this._preloadCallBackList.Add (callback);
			}
			if (this.gameobject == null) {
				// A panel instance is requested only if none is attached yet and none sits under
				// VEntry at prefabName_canvas/prefabName.
				Transform __canvasTf = VEntry.instance.transform.Find (this.prefabName + "_canvas");
				Transform __gbTf = (__canvasTf != null) ? __canvasTf.Find (this.prefabName) : null;
				if (__gbTf == null) {
					String __shortPath = V.UIModule<VUIModule>().GetUIAssetShortPath(this._prefabName,EUIAsset.Panel);
					if (!this._inPreloadingAssetPathList.Contains (__shortPath)) {
						V.Pool<VPanelPool> ().PreInstances (__shortPath, 1, this.OnPreloadingCallBack);
						this._inPreloadingAssetPathList.Add (__shortPath);
					}
				}
			}

			List<String> __tmpList = this.PreLoadComponents (args);
			for (int i = 0,iMax = __tmpList.Count; i < iMax ;i++) {
				if (!this._inPreloadingAssetPathList.Contains(__tmpList[i])) {
					// Ten instances of each component are pre-created, but only one panel and one
					// instance of each effect.
					V.Pool<VComponentPool> ().PreInstances (__tmpList [i], 10, this.OnPreloadingCallBack);
					this._inPreloadingAssetPathList.Add (__tmpList[i]);
				}
			}

			__tmpList = this.PreLoadTextures (args);
			for (int i = 0,iMax = __tmpList.Count; i < iMax ;i++) {
				if (!this._inPreloadingAssetPathList.Contains(__tmpList[i])) {
					V.Pool<VTexturePool> ().LoadAsset (__tmpList [i], this.OnPreloadingCallBack);
					this._inPreloadingAssetPathList.Add (__tmpList[i]);
				}
			}

			__tmpList = this.PreLoadUIEffects (args);
			for (int i = 0,iMax = __tmpList.Count; i < iMax ;i++) {
				if (!this._inPreloadingAssetPathList.Contains(__tmpList[i])) {
					V.Pool<VUIEffectPool> ().PreInstances (__tmpList [i], 1, this.OnPreloadingCallBack);
					this._inPreloadingAssetPathList.Add (__tmpList[i]);
				}
			}

			//无效的预加载
			if (this._inPreloadingAssetPathList.Count == 0) {
				// With nothing pending, completion is deferred through the callback module rather
				// than run inside PreLoad.
				V.CallBackModule().AddCallBack(0.0f, (object[] objs)=>{
					this.PreLoadComplete();
				});
			}
		}

		private void OnPreloadingCallBack(string shortPath, object[] args) {
			// Paths this panel did not request are ignored, but the emptiness check still runs.
			if (this._inPreloadingAssetPathList.Contains (shortPath)) {
				this._inPreloadingAssetPathList.Remove (shortPath);
			}
			if (this._inPreloadingAssetPathList.Count == 0) {
				this.PreLoadComplete ();
			}
		}

		private void PreLoadComplete() {
			// Prefers an instance already placed under VEntry over taking a new one from the panel
			// pool.
			if (gameobject == null) {
				String __shortPath = V.UIModule<VUIModule>().GetUIAssetShortPath(this._prefabName,EUIAsset.Panel);
				Transform __canvasTf = VEntry.instance.transform.Find (this.prefabName + "_canvas");
				Transform __gbTf = (__canvasTf != null) ? __canvasTf.Find (this.prefabName) : null;
				if (__gbTf != null) {
					this.OnPrefabLoadBack (__shortPath, __gbTf.gameObject);
				} else {
					this.OnPrefabLoadBack (__shortPath, V.Pool<VPanelPool> ().GetInstance (__shortPath));
				}
			}

			// The callbacks are copied and the list cleared before any callback runs, so a
			// callback that calls PreLoad again queues into the cleared list.
			Action<VPanel>[] __tmpAction = new Action<VPanel>[this._preloadCallBackList.Count];
			_preloadCallBackList.CopyTo(__tmpAction);
			this._preloadCallBackList.Clear();

			foreach(Action<VPanel> action in __tmpAction) {
				action(this);
			}
		}

		public override void UpdateLanguage (SystemLanguage currentLanguage = SystemLanguage.Unknown) {
			base.UpdateLanguage (currentLanguage);

			//更新子界面的语言
			for (int i = 0; i < this._subPanels.Count; i++) {
				// Only sub panels that are opened or opening get the new language.
				if (this._subPanels [i].isOpened || this._subPanels [i].isOpening) {
					this._subPanels [i].UpdateLanguage (currentLanguage);
				}
			}
		}

		public virtual void UpdateSortingLayer(SortingLayer layer) {
			this._canvas.sortingLayerName = layer.name;

			// Passing true includes inactive children, so hidden canvases and renderers also get
			// the layer.
			Canvas[] __canvases = gameobject.GetComponentsInChildren<Canvas>(true);
			for (int i = 0, iMax = __canvases.Length; i < iMax; i++) {
				__canvases [i].sortingLayerName = layer.name;
			}

			Renderer[] __renderers = gameobject.GetComponentsInChildren<Renderer>(true);
			foreach(Renderer r in __renderers) {
				r.sortingLayerName = layer.name;
			}
		}

		/// <summary>
		/// 打开界面方法
		/// </summary>
		/// <param name="direct">直接打开(省略动画)</param>
		/// <param name="args">Arguments.</param>
		public override void Open (bool direct = false, params object[] args) {
			// A panel that is already opened or opening ignores further Open calls.
			if (!this.isOpened && !this.isOpening) {
				if(V.UIModule<VUIModule>().IsPanelWillOpened(this)) {
					this._canvas.enabled = true;
					this._graphicRaycaster.enabled = true;

					VTools.SetLayer(this._canvas.gameObject, VDefine.Layer_UI, true);

					base.Open (direct, args);

					//子界面
					for (int i = 0; i < this._subPanels.Count; i++) {
						// Only sub panels registered with isDirectOpen true open with the parent,
						// using the same direct flag and args.
						if (this._subPanels2isDirectOpen.ContainsKey (this._subPanels [i]) && this._subPanels2isDirectOpen [this._subPanels [i]]) {
							this._subPanels [i].Open (direct, args);
						}
					}
				} else {
					// The module is asked to open this panel type instead of the panel opening
					// itself.
					V.UIModule<VUIModule>().OpenPanel(this.GetType(), false, null, args);
				}
			}
		}

		/// <summary>
		/// 已经打开后调用
		/// </summary>
		public override void Opened () {
			base.Opened ();

			//子界面
			for (int i = 0; i < this._subPanels.Count; i++) {
				if (this._subPanels [i].isOpened || this._subPanels [i].isOpening) {
					this._subPanels [i].Opened ();
				}
			}
		}

		/// <summary>
		/// 关闭方法
		/// </summary>
		/// <param name="direct">直接关闭(省略动画)</param>
		public override void Close (bool direct = false) {
			if (this.isOpened || this.isOpening) {
				if(!V.UIModule<VUIModule>().IsPanelWillOpened(this)) {
					// Input stops at once, but the canvas stays visible through the closing state
					// until the closed state hides it.
					this._graphicRaycaster.enabled = false;

					base.Close (direct);

					//子界面
					for (int i = 0; i < this._subPanels.Count; i++) {
						if (this._subPanels [i].isOpened || this._subPanels [i].isOpening) {
							this._subPanels [i].Close (direct);
						}
					}
				} else {
					// While the module still expects this panel to be open, the close request goes
					// to the module.
					V.UIModule<VUIModule>().ClosePanel(this.GetType(), false, null);
				}
			}
		}

		/// <summary>
		/// 已经关闭后调用
		/// </summary>
		public override void Closed () {
			base.Closed ();

			//子界面
			for (int i = 0; i < this._subPanels.Count; i++) {
				// Sub panels that are closed or closing get Closed along with the parent.
				if (this._subPanels [i].isClosed || this._subPanels [i].isClosing) {
					this._subPanels [i].Closed ();
				}
			}
		}

		public override void DoUpdate () {
			base.DoUpdate();

			for (int i = 0; i < this._subPanels.Count; i++) {
				// Closed sub panels are not ticked.
				if (!this._subPanels[i].isClosed) {
					this._subPanels [i].DoUpdate ();
				}
			}
		}

		public override void DoOnGUI () {
			base.DoOnGUI ();

			for (int i = 0; i < this._subPanels.Count; i++) {
				if (!this._subPanels[i].isClosed) {
					this._subPanels [i].DoOnGUI ();
				}
			}
		}

		protected void AddSubDailog (VSubPanel sub, bool isDirectOpen = true) {
			// Adding the same sub panel twice keeps its first isDirectOpen value.
			if (!this._subPanels.Contains (sub)) {
				this._subPanels.Add (sub);
			}
			if (!this._subPanels2isDirectOpen.ContainsKey (sub)) {
				this._subPanels2isDirectOpen.Add (sub, isDirectOpen);
			}
		}

		public T GetSubPanel<T>() where T:VSubPanel {
			foreach (VSubPanel sub in this._subPanels) {
				// Matching is by exact type, so a subclass of T is not found. Returns null if no
				// sub panel matches.
				if (sub.GetType () == typeof(T)) {
					return sub as T;
				}
			}
			return default(T);
		}

		public bool IsSubPanelOpened<T> () where T:VSubPanel {
			foreach (VSubPanel sub in this._subPanels) {
				if (sub.GetType () == typeof(T)) {
					// A sub panel that is still opening counts as opened.
					return sub.isOpened || sub.isOpening;
				}
			}
			return false;
		}
	}
}
