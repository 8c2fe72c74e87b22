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
            // Args, when given, must be a bool restore flag, then a stage id, then a level id; a
            // shorter array throws here.
            if (args_.Length != 0)
            {
                var needResoreGuan = (bool)args_[0];
                var stageId = (int)args_[1];
                var levelId = (int)args_[2];
                V.UIModule<MUIModule>().OpenPanel<HomePanel>(args: new object[] { needResoreGuan, stageId, levelId});//进入主界面
            }
            else {
                V.UIModule<MUIModule>().OpenPanel<HomePanel>();
            }
        }

        return can;
    }
}
