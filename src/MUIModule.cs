/*
 * Registers eight panel types with the UI module after the base initialization; panels opened
 * elsewhere through OpenPanel, such as ShopPanel and RateThanksPanel, are in this list.
 */
using Dalmevia;

public class MUIModule : VUIModule {
    public MUIModule() {
    }

    public override void Initialize() {
        base.Initialize();

        this.AddLogic<MGamingPanel>();
        this.AddLogic<HomePanel>();
        this.AddLogic<ContinuePanel>();
        this.AddLogic<GameOverPanel>();
        this.AddLogic<PausePanel>();
        this.AddLogic<RatePanel>();
        this.AddLogic<ShopPanel>();
        this.AddLogic<RateThanksPanel>();
    }
}
