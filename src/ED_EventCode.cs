/// <summary>
/// 事件码,由使用者按需添加
/// </summary>
public enum ED_EventCode
{
    None = 0,
}
