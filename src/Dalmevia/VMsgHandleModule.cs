/*
 * Creates a message handle of a given type the first time the generic getter asks for it. The Type
 * overload only looks one up and returns null when none is registered.
 */
using System;

namespace Dalmevia
{
    /// <summary>
    /// 消息处理模块, 第一次获取某类型的处理时创建它
    /// </summary>
    public class VMsgHandleModule : VModule
    {
        public T GetMsgHandle<T>() where T : VMsgHandle, new()
        {
            if (GetLogic<T>() == null)
            {
                AddLogic<T>();
            }
            return GetLogic<T>();
        }

        public VMsgHandle GetMsgHandle(Type t)
        {
            return GetLogic(t) as VMsgHandle;
        }
    }
}
