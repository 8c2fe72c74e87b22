/*
 * Registers the gaming and home scenes when the module initializes.
 */
using UnityEngine;
using Dalmevia;

public class BallSceneModule : VSceneModule
{
    public override void Initialize()
    {
        base.Initialize();

        AddLogic<NormalGamingScene>();
        AddLogic<HomeScene>();
    }
}
