/// <summary>
/// 事件响应接口,ED_EventManager把对应事件码的事件分发给实现者
/// </summary>
public interface ED_IEventTrigger
{
    ED_EventCode ed_EventCodeEnum { get; }
    /// <summary>
    /// Because of params, callers may pass any number of arguments, including none.
    /// </summary>
    void ResponseEvent(params object[] data);
}
