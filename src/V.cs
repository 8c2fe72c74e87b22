/*
 * Static shortcuts to the entry singleton's game machine, config and modules, plus two helpers
 * that start scene loading. Every call goes through VEntry.instance at call time, so nothing is
 * cached here.
 */
using System;
using UnityEngine;
using Dalmevia;

public static class V
{
    #region GameMachine

    /// <summary>
    /// The as cast gives null instead of throwing when the current game machine is not a T;
    /// GameConfig&lt;T&gt; behaves the same way.
    /// </summary>
    public static T GameMachine<T>() where T : VGameMachine { return VEntry.instance.gameMachine as T; }

    public static VGameMachine GameMachine() { return VEntry.instance.gameMachine; }

    #endregion

    #region Config

    public static T GameConfig<T>() where T : VConfig { return VEntry.instance.config as T; }

    public static VConfig GameConfig() { return VEntry.instance.config; }

    #endregion

    #region LoadMoudle

    public static VLoadModule LoadModule() { return VEntry.instance.GetModule<VLoadModule>(); }

    #endregion

    #region CallBackMoudle

    public static VCallBackModule CallBackModule() { return VEntry.instance.GetModule<VCallBackModule>(); }

    #endregion

    #region AudioMoudle

    public static VAudioModule AudioModule() { return VEntry.instance.GetModule<VAudioModule>(); }

    #endregion

    #region PoolModule

    public static T PoolModule<T>() where T : VPoolModule, new() { return VEntry.instance.GetModule<T>(); }

    public static VPoolModule PoolModule() { return VEntry.instance.GetModule<VPoolModule>(); }

    public static T Pool<T>() where T : VNoneInstancePool, new()
    {
        return VEntry.instance.GetModule<VPoolModule>().GetPool<T>();
    }

    /// <summary>
    /// Pool(Type) and Pool&lt;T&gt; reach the same VPoolModule, one through
    /// PoolModule&lt;VPoolModule&gt; and the other directly.
    /// </summary>
    public static VNoneInstancePool Pool(Type t) { return PoolModule<VPoolModule>().GetPool(t); }

    #endregion

    #region UIModeule

    public static T UIModule<T>() where T : VUIModule, new() { return VEntry.instance.GetModule<T>(); }

    public static VUIModule UIModule() { return VEntry.instance.GetModule<VUIModule>(); }

    #endregion

    #region Panel

    public static T Panel<T>() where T : VPanel, new() { return UIModule<VUIModule>().GetPanel<T>(); }

    public static VPanel Panel(Type t) { return UIModule<VUIModule>().GetPanel(t); }

    #endregion

    #region Scene

    public static T SceneMudule<T>() where T : VSceneModule, new() { return VEntry.instance.GetModule<T>(); }

    public static VSceneModule SceneMudule() { return VEntry.instance.GetModule<VSceneModule>(); }

    public static T Scene<T>() where T : VScene, new() { return SceneMudule<VSceneModule>().GetScene<T>(); }

    public static VScene Scene(Type t) { return SceneMudule<VSceneModule>().GetScene(t); }

    #endregion

    #region SceneLoad

    public static T SceneLoaderModule<T>() where T : VSceneLoadModule, new()
    {
        return VEntry.instance.GetModule<T>();
    }

    public static VSceneLoadModule SceneLoaderModule() { return VEntry.instance.GetModule<VSceneLoadModule>(); }

    public static T SceneLoader<T>() where T : VMultBatchLoader, new()
    {
        return SceneLoaderModule<VSceneLoadModule>().GetLoader<T>();
    }

    public static VMultBatchLoader SceneLoader(Type t) { return SceneLoaderModule<VSceneLoadModule>().GetLoader(t); }

    #endregion

    #region Connect

    public static T ConnectsModule<T>() where T : VConnectModule, new() { return VEntry.instance.GetModule<T>(); }

    public static VConnectModule ConnectsModule() { return VEntry.instance.GetModule<VConnectModule>(); }

    public static T NetConnect<T>() where T : VNetConnect, new() { return ConnectsModule<VConnectModule>().GetNetConnect<T>(); }

    public static VNetConnect NetConnect(Type t) { return ConnectsModule<VConnectModule>().GetNetConnect(t); }

    #endregion

    #region Msg

    public static T MsgHandleModule<T>() where T : VMsgHandleModule, new() { return VEntry.instance.GetModule<T>(); }

    public static T MsgHandle<T>() where T : VMsgHandle, new() { return MsgHandleModule<VMsgHandleModule>().GetMsgHandle<T>(); }

    public static VMsgHandle MsgHandle(Type t) { return MsgHandleModule<VMsgHandleModule>().GetMsgHandle(t); }

    #endregion

    #region SheetData Helper
    ///<summary>
    ///获取表数据, 提供对数据的缓存
    ///</summary>
    public static T SheetData<T>(String xlsxName = "") where T : class { return Pool<VSheetDataPool>().GetSheet<T>(xlsxName); }
    #endregion

    #region Helper

    #region State Scene -> Loading Scene -> Scene
    /// <summary>
    /// Opens the loading panel first and enters the loading state only from its open callback.
    /// VUIModule.DoUpdate runs that callback after the panel reports opened, so the state change
    /// happens later and not within this call. If the loading panel is already listed, the callback
    /// is still queued and runs when the panel is next seen opened.
    /// </summary>
    public static void Loading2Scene(VSceneLoader loader, VScene scene, string sceneBundlePath, Action<bool> cb, params object[] args)
    {
        UIModule<VUIModule>().OpenPanel<VOtherLoadingPanel>(false, delegate(VPanel obj)
        {
            GameMachine<VGameMachine>().Enter<VLoadingState>(new LoadingStateArgs(loader, scene, sceneBundlePath, cb, 0, 1, args));
        });
    }
    #endregion

    #region Logo Scene -> Log Scene -> ui Scene
    public static void Launch2Scene(VSceneLoader loader, VScene scene, string sceneBundlePath, Action<bool> cb, params System.Object[] args)
    {
        // Enters the loading state directly, with no loading panel. The start value is the sum of
        // three progress totals: totals of 0.2, 0.3 and 0.1 give 0.6. That value goes where
        // Loading2Scene passes 0, and both helpers pass 1 after it.
        float start = VEntry.instance.packAssetProgressTotal + VEntry.instance.cdnAssetProgressTotal + VEntry.instance.launchLoaderProgressTotal;
        GameMachine<VGameMachine>().Enter<VLoadingState>(new LoadingStateArgs(loader, scene, sceneBundlePath, cb, start, 1, args));
    }
    #endregion

    #endregion
}
