/*
 * UI component logic bound to one GameObject. It finds nodes through a VPanelHierarchy, adding one
 * when missing, and listens for language changes until DoDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevia {
	public class VUIComponent : VLogic {
		private GameObject _gameObject = null;
		private RectTransform _rectTf = null;
		private VPanelHierarchy _panelHierarchy = null;

		/// <summary>
		/// A null object leaves the hierarchy and rectTf null, so every lookup returns null, but
		/// the language subscription still happens.
		/// </summary>
		public VUIComponent(GameObject gb) : base () {
			this._gameObject = gb;
			if (this._gameObject != null) {
				this._panelHierarchy = this._gameObject.GetComponent<VPanelHierarchy> ();
				if (this._panelHierarchy == null) {
					this._panelHierarchy = this._gameObject.AddComponent<VPanelHierarchy> ();

					this._panelHierarchy.RecrodPanel ();
				}

				// rectTf stays null for an object without a RectTransform.
				this._rectTf = this._gameObject.transform as RectTransform;
			}

			// The language handler is subscribed here and removed in DoDestroy.
			VEntry.instance.config.onLanguageChange += this.UpdateLanguage;
		}

		public GameObject gameObject { get { return this._gameObject; } }
		public RectTransform rectTf { get { return this._rectTf; } }

		~VUIComponent() {
			VEntry.instance.config.onLanguageChange -= this.UpdateLanguage;
		}

		public override void DoDestroy () {
			// Call DoDestroy to detach the handler, because the config event keeps a reference to
			// this object while it is subscribed.
			VEntry.instance.config.onLanguageChange -= this.UpdateLanguage;
			base.DoDestroy ();
		}

		/// <summary>
		/// 更新语言
		/// </summary>
		/// <param name="currentLanguage">当前语言</param>
		public virtual void UpdateLanguage(SystemLanguage currentLanguage = SystemLanguage.Unknown) {
		}

		public Transform FindComponentNode (string tfName) {
			if (this._panelHierarchy != null) {
				return this._panelHierarchy.FindNode (tfName);
			}
			return null;
		}

		/// <summary>
		/// Returns null both for a missing node and for a node without a T.
		/// </summary>
		public T GetComponentInNode<T> (string tfName) where T : Component {
			Transform __tf = this.FindComponentNode (tfName);
			if (__tf != null) {
				return __tf.GetComponent<T> ();
			}
			return default(T);
		}
	}
}
