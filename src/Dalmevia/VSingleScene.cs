/*
 * Scene that enters only with a VSingleSceneLoader and returns false for any other loader.
 */
namespace Dalmevia {
	public class VSingleScene : VScene {

		public VSingleScene():base() {

		}

		public override bool Enter (VSceneLoader loader, params object[] args_)
		{
			// A failed Enter makes VSceneModule restore its previous scene.
			if (loader is VSingleSceneLoader) {
				return base.Enter (loader, args_);
			}
			return false;
		}
	}
}
