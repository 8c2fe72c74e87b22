/*
 * Loading panel that uses the VDefine.OTHER_LOADING_PANEL prefab, otherwise unchanged.
 */
namespace Dalmevia {
	public class VOtherLoadingPanel : VBaseLoadingPanel {
		public VOtherLoadingPanel() : base(VDefine.OTHER_LOADING_PANEL) {
		}
	}
}
