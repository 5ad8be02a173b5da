/// <summary>
/// C_EventTrigger的基础事件类型
/// </summary>
public enum C_TriggerType_Base
{
    /// <summary>
    /// Members take their values from their order, Select 0 to Cancel 4, so inserting a member
    /// shifts every later value.
    /// </summary>
    Select,
    Deselect,
    UpdateSelected,
    Submit,
    Cancel,
}

/// <summary>
/// C_EventTrigger的指针事件类型
/// </summary>
public enum C_TriggerType_Point
{
    /// <summary>
    /// By the same rule, PointerEnter is 0 and EndDrag is 10.
    /// </summary>
    PointerEnter,
    PointerExit,
    Drag,
    Drop,
    PointerDown,
    PointerUp,
    PointerClick,
    Scroll,
    InitializePotentialDrag,
    BeginDrag,
    EndDrag,
}

/// <summary>
/// C_EventTrigger的轴事件类型
/// </summary>
public enum C_TriggerType_Axis
{
    Move,
}
