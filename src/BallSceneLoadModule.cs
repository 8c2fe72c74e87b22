/*
 * Registers the gaming and home scene loaders when the module initializes.
 */
using UnityEngine;
using Dalmevia;

public class BallSceneLoadModule : VSceneLoadModule
{
    public override void Initialize()
    {
        base.Initialize();

        AddLogic<GamingSceneLoader>();
        AddLogic<HomeSceneLoader>();
    }
}
