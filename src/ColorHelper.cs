using UnityEngine;

/// <summary>
/// Both methods sum squared per-channel differences. For example, r 0.5 against 0.2 gives 0.09.
/// </summary>
public class ColorHelper
{
    #region 计算颜色差异值——用于对比颜色相似度
    /// <summary>
    /// 计算颜色差异 （四元数(x,y,z,w)）对应(r,g,b,a)
    /// </summary>
    /// <param name="c1"></param>
    /// <param name="c2"></param>
    /// <returns></returns>
    public static Quaternion CalcColorDifference4Weight(Color c1, Color c2)
    {
        // The Quaternion only carries the four values: x, y, z and w hold the r, g, b and a terms.
        // It is not a rotation.
        return new Quaternion(Mathf.Pow((c1.r - c2.r), 2), Mathf.Pow((c1.g - c2.g), 2), Mathf.Pow((c1.b - c2.b), 2), Mathf.Pow((c1.a - c2.a), 2));
    }

    /// <summary>
    /// 计算颜色差异 （实数）不考虑权重的情况
    /// </summary>
    /// <param name="c1"></param>
    /// <param name="c2"></param>
    /// <returns></returns>
    public static float CalcColorDifference(Color c1, Color c2)
    {
        // Alpha is ignored, and 0 means identical RGB. The largest value is 3 for colours in the
        // 0..1 range.
        return Mathf.Pow((c1.r - c2.r), 2) + Mathf.Pow((c1.g - c2.g), 2) + Mathf.Pow((c1.b - c2.b), 2);
    }
    #endregion
}
