/*
 * Asset check that reads from the installed package root in the config and uses the base retry
 * cap.
 */
using UnityEngine;

namespace Dalmevia
{
#region 本地安装资产检测
    /// <summary>
    /// 本地安装资产检测
    /// </summary>
    public sealed class VPackAssetsCacheState : VAssetsCacheState
    {
        public VPackAssetsCacheState(VGameMachine machine) : base(machine)
        {
        }
        protected override string _assets_root
        {
            get { return VEntry.instance.config.pack_asset_root_path; }
        }
    }
#endregion
}
