/*
 * Wraps a pooled UI component instance. The constructor takes an instance from the component pool,
 * reparents it with its layer copied from the parent and resets its local transform. DoDestroy
 * returns the instance to the pool.
 */
using UnityEngine;

namespace Dalmevia {
	public class VPoolUIComponent : VUIComponent {
		private string _prefabName;

		public VPoolUIComponent(string prefabName, Transform parent) : base (V.Pool<VComponentPool>().GetInstance(V.UIModule<VUIModule>().GetUIAssetShortPath(prefabName,EUIAsset.Component))) {
			this._prefabName = prefabName;

			if (this.gameObject != null) {
				if (parent != null) {
					VTools.SetLayer (this.gameObject, parent.gameObject.layer, true);
				}

				// SetParent runs only when the parent differs, and the local transform is reset
				// afterwards either way.
				if (this.gameObject.transform.parent != parent) {
					this.gameObject.transform.SetParent (parent);
				}
			}

			// Only a RectTransform instance gets its transform reset and is activated.
			if (this.rectTf != null) {
				this.rectTf.localPosition = Vector3.zero;
				this.rectTf.localScale = Vector3.one;
				this.rectTf.localEulerAngles = Vector3.zero;

				this.gameObject.SetActive (true);
			}
		}

		public string prefabName { get { return this._prefabName; } }

		public override void DoDestroy () {
			// The instance goes back to the pool before the base class unsubscribes from language
			// changes.
			V.Pool<VComponentPool> ().RetrieveInstance (this.gameObject, false);
			base.DoDestroy ();
		}
	}
}
