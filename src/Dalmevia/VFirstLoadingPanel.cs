/*
 * Loading panel that uses the VDefine.FIRST_LOADING_PANEL prefab, otherwise unchanged.
 */
namespace Dalmevia {
	public class VFirstLoadingPanel : VBaseLoadingPanel {
		public VFirstLoadingPanel() : base (VDefine.FIRST_LOADING_PANEL) {
		}
	}
}
