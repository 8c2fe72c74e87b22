using UnityEngine;
using Dalmevia;

public class HomeScene : VScene
{
    public override bool Enter(VSceneLoader loader, params object[] args_)
    {
        bool can = base.Enter(loader, args_);

        if (can)
        {
            MagicSDKUtil.MagicHideBanner();
            // Args, when given, must be the bool exit flag, then the coins before the run and the
            // coins earned; a shorter array throws here.
            if (args_.Length != 0)
            {
                var isExit = (bool)args_[0];
                var originalCoin = (int)args_[1];
                var toAddCoin = (int)args_[2];
                V.UIModule<MUIModule>().OpenPanel<HomePanel>(args: new object[] { isExit, originalCoin, toAddCoin});//进入主界面
            }
            else {
                V.UIModule<MUIModule>().OpenPanel<HomePanel>();
            }
        }

        return can;
    }
}
