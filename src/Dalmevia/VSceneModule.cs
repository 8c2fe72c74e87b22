/*
 * Holds one current scene, passes Update, LateUpdate and OnGUI to it, and raises events on
 * entering and leaving. Entering and leaving are separate calls: EnterScene does not leave the
 * previous scene itself.
 */
using System;

namespace Dalmevia {
	public class VSceneModule : VModule {
		public VSceneModule() : base() {

		}

		private VScene _currentScene = null;

		/// <summary>
		/// 场景进入后事件
		/// </summary>
		public event Action<VScene> onEnterScene;

		/// <summary>
		/// 场景离开前事件
		/// </summary>
		public event Action<VScene> onLeaveScene;

		/// <summary>
		/// 当前场景
		/// </summary>
		public VScene currentScene { get { return _currentScene; } }

		/// <summary>
		/// 进入场景
		/// </summary>
		/// <typeparam name="T">场景类型</typeparam>
		/// <param name="loader">加载器</param>
		/// <param name="args_">参数</param>
		public bool EnterScene<T>(VSceneLoader loader, params object[] args_) where T : VScene, new() {
			return this.EnterScene(V.Scene<T>(),loader,args_);
		}

		/// <summary>
		/// 进入场景
		/// </summary>
		/// <param name="scene">场景</param>
		/// <param name="loader">加载器</param>
		/// <param name="args_">参数</param>
		public bool EnterScene(VScene scene, VSceneLoader loader, params object[] args_) {
			if (scene == null) {
				return false;
			}
			VScene __sceneInstance = V.Scene(scene.GetType());
			// Only the instance registered for the scene's type may be entered; any other instance
			// of the same type returns false.
			if (__sceneInstance != scene) {
				return false;
			}
			VScene __preScene = this._currentScene;
			// The scene is made current before Enter, so code inside Enter already sees it. A
			// failed Enter restores the previous scene and raises no event.
			_currentScene = scene;
			if (scene.Enter(loader,args_))
			{
				_currentScene = scene;
				if (onEnterScene != null) {
					onEnterScene(_currentScene);
				}
				return true;
			}
			else {
				_currentScene = __preScene;
				return false;
			}
		}

		/// <summary>
		/// 离开场景
		/// </summary>
		/// <param name="nextScene">下一个场景</param>
		/// <param name="nextLoader">下一个场景的加载器</param>
		/// <param name="nextArgs">下一个场景的参数</param>
		public void LeaveScene(VScene nextScene, VSceneLoader nextLoader, params object[] nextArgs) {
			VScene __tmpScene = this._currentScene;
			if (_currentScene != null) {
				_currentScene.Leave(nextScene, nextLoader, nextArgs);
			}
			// The current scene is cleared before onLeaveScene fires, and the event receives the
			// scene that was left. Without a current scene, no event fires.
			_currentScene = null;

			if (__tmpScene != null && onLeaveScene != null)
			{
				onLeaveScene(__tmpScene);
			}
		}

		/// <summary>
		/// 初始化
		/// </summary>
		public override void Initialize() {
			base.Initialize();

			// VSingleScene is registered as a logic, so GetScene can find it.
			AddLogic<VSingleScene>();
		}

		/// <summary>
		/// 查找场景
		/// </summary>
		/// <typeparam name="T">场景类型</typeparam>
		public T GetScene<T>() where T:VScene, new(){
			return GetLogic<T>();
		}

		/// <summary>
		/// 查找场景
		/// </summary>
		/// <param name="t">场景类型</param>
		public VScene GetScene(Type t) {
			return GetLogic(t) as VScene;
		}

		public override void DoUpdate () {

			// Only the current scene is ticked; base.DoUpdate is not called.
			if (_currentScene != null) {
				_currentScene.DoUpdate();
			}
		}

		public override void DoLateUpdate () {
			
			if (_currentScene != null) {
				_currentScene.DoLateUpdate();
			}
		}

		public override void DoOnGUI() {
			if (_currentScene != null) {
				_currentScene.DoOnGUI();
			}
		}
	}
}
