namespace Dalmevia
{
    /// <summary>
    /// 消息处理基类, 由 VMsgHandleModule 按类型保存
    /// </summary>
    public class VMsgHandle : VLogic
    {
    }
}
