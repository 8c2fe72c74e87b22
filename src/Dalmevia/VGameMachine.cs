/*
 * Top-level state machine that registers the installed-pack asset check, the CDN asset check and
 * the loading state when it initializes.
 */
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 一级状态机：整个工程唯一状态机，管理如下状态：
    /// 检测本地安装资源状态、检测CDN资源状态、Loading状态
    /// </summary>
    public class VGameMachine : VStateMachine
    {
        public VGameMachine()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            this.RegistState(new VPackAssetsCacheState(this));
            this.RegistState(new VCDNAssetsCacheState(this));
            this.RegistState(new VLoadingState(this));
        }
    }
}
