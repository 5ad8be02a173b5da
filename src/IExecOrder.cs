/// <summary>
/// 执行顺序接口,ExecutionPipeline按ExecuteOrderNum从小到大调用OrderInit
/// </summary>
public interface IExecOrder
{
    /// <summary>
    /// An implementer returning 1 has OrderInit called before one returning 5.
    /// </summary>
    int ExecuteOrderNum { get; }
    void OrderInit();
}
