/*
 * Concrete panel type that a VPanel registers as a child and drives together with itself.
 */
namespace Dalmevia {
	public class VSubPanel : VBasePanel {
		public VSubPanel() : base () {
		}
	}
}
