/*
 * Boots the game from one persistent MonoBehaviour: Awake keeps a single instance, Start loads the
 * local config file, then the server config when server assets are allowed, and Initialize
 * registers modules, builds the game machine and opens the first loading panel. Startup then
 * chains game-machine states through callbacks: pack-asset caching, CDN caching when server assets
 * are allowed, then the launch loader, each given a slice of a progress bar whose default slices
 * sum to 1.0. Every Unity frame callback forwards to the game machine and then to each module in
 * registration order, but only once Initialize has created the machine.
 */
using Dalmevia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Dalmevia
{
    public class VEntry : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; any later VEntry is destroyed, so instance stays unique.
        /// </summary>
        private static VEntry _instance;
        private VGameMachine _gameMachine;
        private VConfig _config;
        private VAssetsVersionInfo _gameVersionInfo;
        /// <summary>
        /// Modules keyed by their own type; _typesList holds the same keys in insertion order,
        /// which fixes both the per-frame update order and the order GetModule searches.
        /// </summary>
        private Dictionary<System.Type, VModule> _type2ModuleDict = new Dictionary<System.Type, VModule>();
        private List<System.Type> _typesList = new List<System.Type>();

        public static VEntry instance
        {
            get { return _instance; }
        }

        public VGameMachine gameMachine
        {
            get { return _gameMachine; }
        }

        public VConfig config
        {
            get
            {
                // Built lazily: CreateConfig is tried first and a plain VConfig is the fallback if
                // an override returns null, so this getter never returns null.
                if (_config == null)
                {
                    _config = CreateConfig();
                }
                if (_config == null)
                {
                    _config = new VConfig();
                }
                return _config;
            }
        }

        /// <summary>
        /// Share of the progress bar for caching packaged assets; with the CDN and launch shares
        /// the defaults are 0.3 + 0.3 + 0.4 = 1.0.
        /// </summary>
        public virtual float packAssetProgressTotal
        {
            get { return 0.3f; }
        }

        public virtual float cdnAssetProgressTotal
        {
            get { return 0.3f; }
        }

        public virtual float launchLoaderProgressTotal
        {
            get { return 0.4f; }
        }

        public VAssetsVersionInfo gameVersionInfo
        {
            get { return _gameVersionInfo; }
        }

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                // Version info starts with its minimum supported version set to the app's own
                // version string.
                _gameVersionInfo = ScriptableObject.CreateInstance<VAssetsVersionInfo>();
                _gameVersionInfo.supportMinVersionCode = Application.version;
                _instance = this;
                DontDestroyOnLoad(gameObject);

            }
            else if (_instance.gameObject == gameObject)
            {
                DestroyImmediate(this);
                Debug.LogWarning("只允许挂载一个 " + GetType());
            }
            else
            {
                // A VEntry on another GameObject: that whole object is destroyed.
                DestroyImmediate(gameObject);
                Debug.LogWarning("只允许存在一个 " + GetType());
            }
        }

        protected virtual void Start()
        {
            StartCoroutine(LoadLocalConfig());
        }

        protected virtual void Update()
        {
            // The machine exists only after Initialize, which runs after the config downloads
            // finish, so early frames skip all updates.
            if (_gameMachine != null)
            {
                _gameMachine.DoUpdate();
                // Iterates the ordered list rather than the dictionary so modules update in the
                // order AddModule registered them.
                for (int i = 0, imax = _typesList.Count; i < imax; i++)
                {
                    _type2ModuleDict[_typesList[i]].DoUpdate();
                }
            }
        }

        protected virtual void FixedUpdate()
        {
            if (_gameMachine != null)
            {
                _gameMachine.DoFixedUpdate();
                for (int i = 0, imax = _typesList.Count; i < imax; i++)
                {
                    _type2ModuleDict[_typesList[i]].DoFixedUpdate();
                }
            }
        }

        protected virtual void LateUpdate()
        {
            if (_gameMachine != null)
            {
                _gameMachine.DoLateUpdate();
                for (int i = 0, imax = _typesList.Count; i < imax; i++)
                {
                    _type2ModuleDict[_typesList[i]].DoLateUpdate();
                }
            }
        }

        protected virtual void OnGUI()
        {
            // show_gui gates every debug GUI call, for the machine and all modules alike.
            if (config.show_gui && _gameMachine != null)
            {
                _gameMachine.DoOnGUI();
                for (int i = 0, imax = _typesList.Count; i < imax; i++)
                {
                    _type2ModuleDict[_typesList[i]].DoOnGUI();
                }
            }
        }

        private IEnumerator LoadLocalConfig()
        {
            string url = config.local_config_file_path;
            UnityWebRequest www = UnityWebRequest.Get(url);
            yield return www.Send();
            if (string.IsNullOrEmpty(www.error))
            {
                // false marks these as local settings; the server config is later attached with
                // true.
                config.AttachConfigs(www.downloadHandler.text, false);
            }
            else
            {
                Debug.LogError("本地配置文件 " + url + " 加载失败,error " + www.error);
            }
            www.Dispose();
            www = null;


            // First run of this app version, detected by the absence of a PlayerPrefs key named
            // after it: store a marker and clear Unity's download cache; later launches of the
            // same version skip this.
            if (!PlayerPrefs.HasKey(Application.version))
            {
                PlayerPrefs.SetString(Application.version, "标记这个版本是否运行过");
                Caching.ClearCache();
            }

            // The server config is fetched only when server assets are allowed; otherwise startup
            // goes straight to Initialize.
            if (config.canGetServerAssets)
            {
                StartCoroutine(LoadServerConfig());
            }
            else
            {
                Initialize();
            }
        }

        IEnumerator LoadServerConfig()
        {
            UnityWebRequest www = UnityWebRequest.Get(config.server_config_file_path);
            // Two-second timeout so an unreachable server cannot hold up startup for long.
            www.timeout = 2;
            yield return www.Send();
            if (string.IsNullOrEmpty(www.error))
            {
                config.AttachConfigs(www.downloadHandler.text, true);
            }
            else
            {
                // On failure an empty string is still attached as server config, and Initialize
                // runs either way.
                config.AttachConfigs(string.Empty, true);
                Debug.LogError("服务器配置文件 " + config.server_config_file_path + " 加载失败,error " + www.error);
            }
            www.Dispose();
            www = null;

            Initialize();

        }


        protected virtual void AddAllModules()
        {
            AddModule<VLoadModule>();
            AddModule<VCallBackModule>();
            AddModule<VPoolModule>();
            AddModule<VAudioModule>();
            AddModule<VUIModule>();
            AddModule<VSceneLoadModule>();
            AddModule<VSceneModule>();
        }

        protected virtual VConfig CreateConfig()
        {
            return new VConfig();
        }

        protected virtual VGameMachine CreateGameMachine()
        {
            return new VGameMachine();
        }

        protected virtual void Initialize()
        {
            // clean_cache removes the stored version and manifest markers, this version's
            // first-run key, then saves and clears the download cache.
            if (config.clean_cache)
            {
                PlayerPrefs.DeleteKey(EPlayerPrefs.Pre_version_info_version_code.ToString());
                PlayerPrefs.DeleteKey(EPlayerPrefs.Pre_manifest_version_code.ToString());
                PlayerPrefs.DeleteKey(EPlayerPrefs.Valid_full_manifest_version_code.ToString());

                PlayerPrefs.DeleteKey(EPlayerPrefs.Valid_full_asset_from_remote.ToString());
                PlayerPrefs.DeleteKey(Application.version);

                PlayerPrefs.Save();
                Caching.ClearCache();
            }
            // Modules are added and initialised before the game machine exists, and the first
            // panel is opened through VUIModule, so VUIModule must be registered by AddAllModules.
            AddAllModules();
            // 调用所有模块初始化方法
            foreach (VModule module in _type2ModuleDict.Values)
            {
                module.Initialize();
            }
            _gameMachine = CreateGameMachine();
            _gameMachine.Initialize();

            Debug.Log("系统语言 " + Application.systemLanguage);
            Debug.Log("游戏语言 " + config.currentLanguage);

            // When show_log is false, logging turns off only after the two language lines above
            // are printed.
            Debug.unityLogger.logEnabled = config.show_log;

            // 加载第一个界面
            GetModule<VUIModule>().OpenPanel<VFirstLoadingPanel>(false, obj =>
            {
                // Pack stage progress range: 0 to 0.3 when CDN caching follows, or 0 to 0.6 when
                // it is skipped, so the bar still meets the launch stage's start at 0.6.
                gameMachine.Enter<VPackAssetsCacheState>(new VGameStateArgs(OnPackAssetCachedComplete, 0, config.canGetServerAssets ? packAssetProgressTotal : packAssetProgressTotal + cdnAssetProgressTotal));
            });
        }

        /// <summary>
        /// Registers one module instance per type. If the new type derives from an already
        /// registered type, that older module is destroyed and removed first, so a subclass added
        /// after its base wins; only the first such match is replaced. Adding a base after its
        /// subclass is not detected and registers both; adding the same type twice logs an error
        /// and keeps the first.
        /// </summary>
        protected void AddModule<T>() where T : VModule, new()
        {
            System.Type type = typeof(T);
            System.Type findType = null;
            for (int i = 0, imax = _typesList.Count; i < imax; i++)
            {
                findType = _typesList[i];
                // 如果新加入的类型是一个已经加入的类型的子类的话,移除那个老的
                // 举个例子，子类继承父类，先加父类然后加子类，结果是只加入了子类
                if (type.IsSubclassOf(findType))
                {
                    _type2ModuleDict[findType].DoDestroy();
                    _type2ModuleDict.Remove(findType);
                    _typesList.Remove(findType);
                    Debug.Log("使用 " + type + " 替换 " + findType);
                    break;
                }
            }
            if (!_type2ModuleDict.ContainsKey(type))
            {
                _type2ModuleDict.Add(type, new T());
                _typesList.Add(type);
            }
            else
            {
                Debug.LogError("重复添加" + type + "!");
            }
        }

        /// <summary>
        /// Returns the first registered module whose type is T or derives from T, so a replacing
        /// subclass is still found by its base type; returns null when none matches, including
        /// before Initialize.
        /// </summary>
        public T GetModule<T>() where T : VModule, new()
        {
            System.Type type = typeof(T);
            for (int i = 0, imax = _typesList.Count; i < imax; i++)
            {
                if (type == _typesList[i] || _typesList[i].IsSubclassOf(type))
                {
                    return _type2ModuleDict[_typesList[i]] as T;
                }
            }
            return null;
        }

        private void OnPackAssetCachedComplete(bool complete)
        {
            // A failed pack cache is only logged; startup still continues to the next stage.
            if (!complete)
            {
                Debug.LogError("缓存安装包游戏资源失败，无法进行游戏……");
                System.Console.WriteLine("缓存安装包游戏资源失败，无法进行游戏……");
            }
            if (config.canGetServerAssets)
            {
                // CDN stage progress range: 0.3 to 0.6 with the default shares.
                gameMachine.Enter<VCDNAssetsCacheState>(new VGameStateArgs(OnCDNAssetCachedComplete, packAssetProgressTotal, packAssetProgressTotal + cdnAssetProgressTotal));
            }
            else
            {
                OnAssetsUpdateComplete();
            }
        }

        /// <summary>
        /// 缓存CDN服上的游戏资源
        /// </summary>
        /// <param name="complete"></param>
        private void OnCDNAssetCachedComplete(bool complete)
        {
            if (!complete)
            {
                Debug.LogError("缓存和更新CDN资源失败,无法进行游戏……");
                System.Console.WriteLine("缓存和更新CDN资源失败,无法进行游戏……");
            }
            OnAssetsUpdateComplete();
        }

        /// <summary>
        /// Logs whether a full manifest version was recorded during caching, then enters the
        /// loading state with the launch loader, covering 0.6 to 1.0 with the default shares.
        /// </summary>
        private void OnAssetsUpdateComplete()
        {
            // 检查完整的资源包是否处理
            if (!PlayerPrefs.HasKey(EPlayerPrefs.Valid_full_manifest_version_code.ToString()))
            {
                Debug.LogError("资源热更新阶段没有保证本地拥有一套完整资源,游戏过程中可能会按需下载游戏资源……");
                System.Console.WriteLine("资源热更新阶段没有保证本地拥有一套完整资源,游戏过程中可能会按需下载游戏资源……");
            }
            else
            {
                Debug.Log("游戏使用的有效资源本本号," +
                    PlayerPrefs.GetInt(EPlayerPrefs.Valid_full_manifest_version_code.ToString()) + ",是服务器资源吗? " + VAssetsCacheState.fullRemoteAssets);
                System.Console.WriteLine("游戏使用的有效资源本本号," +
                    PlayerPrefs.GetInt(EPlayerPrefs.Valid_full_manifest_version_code.ToString()));
            }

            // 进入加载第一个界面的状态
            gameMachine.Enter<VLoadingState>(new LoadingStateArgs(V.SceneLoader<VLaunchLoader>(), _LaunchComplete, packAssetProgressTotal + cdnAssetProgressTotal, packAssetProgressTotal + cdnAssetProgressTotal + launchLoaderProgressTotal));
        }

        /// <summary>
        /// Only a successful launch reaches LaunchComplete; a failed one ends the chain without
        /// further action.
        /// </summary>
        private void _LaunchComplete(bool complete)
        {
            if (complete)
            {
                LaunchComplete();
            }
        }

        /// <summary>
        /// Hook for subclasses to continue after launch; empty here.
        /// </summary>
        protected virtual void LaunchComplete()
        {

        }
    }
}
