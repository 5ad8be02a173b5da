/// <summary>
/// 渐变模式:Global整体渐变,Local每个字(四边形)单独渐变
/// </summary>
public enum GradientMode
{
    Global,
    Local,
}

/// <summary>
/// 渐变方向
/// </summary>
public enum GradientDir
{
    Vertical,
    Horizontal,
    DiagonalLeftToRight,
    DiagonalRightToLeft,
}
