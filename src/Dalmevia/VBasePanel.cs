/*
 * Base for UI panels whose lifecycle runs on a state machine: opening, opened, closing and closed.
 * The constructor builds the machine. OnPrefabLoadBack wires in the loaded prefab, caching or
 * adding its RectTransform, hierarchy, CanvasGroup and Animator, and then calls DoStart. Node
 * lookups therefore only work after that callback. Open and Close only choose which state to
 * enter. The Update, FixedUpdate, LateUpdate and OnGUI ticks are forwarded to the machine. A panel
 * whose machine has no trunk state counts as closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Dalmevia {
	public abstract class VBasePanel : VLogic {
		private GameObject _gameobject = null;
		private RectTransform _rectTransform = null;
		private VPanelHierarchy _panelHierarchy = null;
		private Animator _animator = null;
		private CanvasGroup _canvasGroup = null;
		private VBasePanelMachine _machine = null;

		public VBasePanel() : base () {
			// CreateMachine is virtual and runs from this base constructor. An override therefore
			// executes before the derived constructor body and cannot rely on anything that body
			// assigns.
			this._machine = this.CreateMachine();

			if (this._machine != null) {
				this._machine.Initialize();
			} else {
				Debug.LogError("WBasePanel 的状态机为 null !");
			}
		}

		/// <summary>
		/// 对象
		/// </summary>
		public GameObject gameobject { get { return this._gameobject; } }

		/// <summary>
		/// 矩形变换对象
		/// </summary>
		public RectTransform rectTransform { get { return this._rectTransform; } }

		/// <summary>
		/// 面板层级
		/// </summary>
		public VPanelHierarchy panelHierarchy { get { return this._panelHierarchy; } }

		/// <summary>
		/// 是否已经打开
		/// </summary>
		public bool isOpened { get { return this._machine.trunkState != null && this._machine.isInState<VBasePanelOpenedState> (); } }

		/// <summary>
		/// 是否已经关闭
		/// </summary>
		public bool isClosed { get { return this._machine.trunkState == null || this._machine.isInState<VBasePanelClosedState> (); } }

		/// <summary>
		/// 是否正在打开
		/// </summary>
		public bool isOpening { get { return this._machine.trunkState != null && this._machine.isInState<VBasePanelOpeningState> (); } }

		/// <summary>
		/// 是否正在关闭
		/// </summary>
		public bool isClosing { get { return this._machine.trunkState != null && this._machine.isInState<VBasePanelClosingState> (); } }

		/// <summary>
		/// 动画
		/// </summary>
		public Animator animator { get { return this._animator; } }

		/// <summary>
		/// 组件组
		/// </summary>
		public CanvasGroup canvasGroup { get { return this._canvasGroup; } }

		/// <summary>
		/// 状态机
		/// </summary>
		public VBasePanelMachine machine { get { return this._machine; } }

		/// <summary>
		/// 创建状态机
		/// </summary>
		protected virtual VBasePanelMachine CreateMachine () {
			return new VBasePanelMachine (this);
		}

		/// <summary>
		/// 资源加载回调
		/// </summary>
		/// <param name="shortPath">短路径</param>
		/// <param name="asset">资源对象</param>
		/// <param name="args">参数</param>
		public virtual void OnPrefabLoadBack (string shortPath, UnityEngine.Object asset, params object[] args) {
			// Any asset that is not a GameObject leaves every cached reference null, logs an error
			// and skips DoStart.
			this._gameobject = asset as GameObject;
			if (this._gameobject != null) {
				this._rectTransform = this._gameobject.transform as RectTransform;
				this._panelHierarchy = this._gameobject.GetComponent<VPanelHierarchy> ();
				if (this._panelHierarchy == null) {
					// RecrodPanel is called only on a hierarchy added here; one already on the
					// prefab is used as it is.
					this._panelHierarchy = this._gameobject.AddComponent<VPanelHierarchy> ();

					this._panelHierarchy.RecrodPanel ();
				}

				this._canvasGroup = this._gameobject.GetComponent<CanvasGroup>();
				if (this._canvasGroup == null) {
					this._canvasGroup = this._gameobject.AddComponent<CanvasGroup>();
				}
				// A freshly loaded panel starts with input off, and its objects go to the
				// ignore-raycast layer.
				this._canvasGroup.interactable = false;
				this._canvasGroup.blocksRaycasts = false;

				VTools.SetLayer(this._gameobject, VDefine.Layer_IgnoreRaycast, true);

				this._animator = this._gameobject.GetComponent<Animator>();
				if (this._animator == null) {
					this._animator = this._gameobject.AddComponent<Animator>();
				}
				// Unscaled time lets panel animations play even while Time.timeScale is 0.
				this._animator.updateMode = AnimatorUpdateMode.UnscaledTime;
				// A prefab without its own controller uses the UI module's default controller.
				if (this._animator.runtimeAnimatorController == null) {
					this._animator.runtimeAnimatorController = V.UIModule<VUIModule> ().defaultAnimatorController;
				}
				this._animator.enabled = true;

				// DoStart runs last, so overrides can already find nodes and components.
				this.DoStart ();
			} else {
				UnityEngine.Debug.LogError ("界面"+base.GetType()+"的GameObjec不存在！");
			}
		}

		public virtual void DoStart () {

		}

		public override void DoUpdate () {
			base.DoUpdate();
			// Ticks reach the machine only if CreateMachine returned one.
			if (this._machine != null) {
				this._machine.DoUpdate();
			}
		}

		public override void DoFixedUpdate () {
			base.DoFixedUpdate();
			if (this._machine != null) {
				this._machine.DoFixedUpdate ();
			}
		}

		public override void DoLateUpdate () {
			base.DoLateUpdate ();
			if (this._machine != null) {
				this._machine.DoLateUpdate ();
			}
		}

		public override void DoOnGUI () {
			base.DoOnGUI ();
			if (this._machine != null) {
				this._machine.DoOnGUI ();
			}
		}

		/// <summary>
		/// Each call returns a new list, and VPanel appends its sub panels' paths to the returned
		/// list. Overrides should likewise return a list that can be extended.
		/// </summary>
		public virtual List<string> PreLoadTextures(params object[] args) {
			return new List<string> ();
		}

		public virtual List<string> PreLoadUIEffects(params object[] args) {
			return new List<string> ();
		}

		public virtual List<string> PreLoadComponents(params object[] args) {
			return new List<string> ();
		}

		/// <summary>
		/// 更新语言
		/// </summary>
		/// <param name="currentLanguage">当前语言</param>
		public virtual void UpdateLanguage(SystemLanguage currentLanguage = SystemLanguage.Unknown) {
		}

		/// <summary>
		/// 打开界面方法
		/// </summary>
		/// <param name="direct">直接打开(省略动画)</param>
		/// <param name="args">Arguments.</param>
		public virtual void Open (bool direct = false, params object[] args) {
			if (direct) {    //直接进入打开状态
				this._machine.Enter<VBasePanelOpenedState> ();
			} else {    //打开中状态
				this._machine.Enter<VBasePanelOpeningState> ();
			}
		}

		/// <summary>
		/// 已经打开后调用
		/// </summary>
		public virtual void Opened () {

		}

		/// <summary>
		/// 关闭方法
		/// </summary>
		/// <param name="direct">直接关闭(省略动画)</param>
		public virtual void Close (bool direct = false) {
			if (direct) {    //直接进入关闭状态
				this._machine.Enter<VBasePanelClosedState> ();
			} else {  //关闭中状态
				this._machine.Enter<VBasePanelClosingState> ();
			}
		}

		/// <summary>
		/// 已经关闭后调用
		/// </summary>
		public virtual void Closed () {

		}

		/// <summary>
		/// Returns null until OnPrefabLoadBack has set the hierarchy.
		/// </summary>
		protected Transform FindUINode (string tfName) {
			if (this._panelHierarchy != null) {
				return this._panelHierarchy.FindNode (tfName);
			}
			return null;
		}

		/// <summary>
		/// Returns null both when the node is missing and when the node has no T.
		/// </summary>
		protected T GetComponentInNode<T> (string tfName) where T : Component {
			Transform __tf = this.FindUINode (tfName);
			if (__tf != null) {
				return __tf.GetComponent<T> ();
			}
			return default (T);
		}
	}
}
