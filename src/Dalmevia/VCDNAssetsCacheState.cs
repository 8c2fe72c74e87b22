/*
 * Asset check against the server asset root from the config. In RequestForever mode the retry cap
 * is raised so high that failing bundles keep being requested; otherwise the base cap applies.
 */
using UnityEngine;

namespace Dalmevia
{
#region CDN资产检测
    public sealed class VCDNAssetsCacheState : VAssetsCacheState
    {
        public VCDNAssetsCacheState(VGameMachine machine) : base(machine)
        {
        }
        protected override string _assets_root
        {
            get { return VEntry.instance.config.server_asset_root_path; }
        }

        protected override int _retry_max_count
        {
            get
            {
                if(VEntry.instance.config.assets_update_mode == EUpdateMode.RequestForever)
                {
                    return 999999999;
                }
                return base._retry_max_count;
            }
        }
    }
    #endregion
}
