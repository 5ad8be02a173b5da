/// <summary>
/// 异步加载协程状态
/// </summary>
public enum CoroutineState
{
    None,
    Over,
}
