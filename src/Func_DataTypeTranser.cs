/*
 * Converts strings to int, float or double, each method choosing between the type's Parse and the
 * matching System.Convert call by the isForce flag.
 */
using UnityEngine;

/// <summary>
/// Func_数据类型转换器
/// </summary>
public class Func_DataTypeTranser{

    /// <summary>
    /// 将str转换为int
    /// </summary>
    /// <param name="str">准备转换的connic</param>
    /// <param name="isForce">是否用强制类型转换</param>
    /// <returns></returns>
    public static int str_2_int(string str, bool isForce = false)
    {
        // With isForce set, Convert gives 0 for a null string where Parse throws; both throw on
        // non-numeric text.
        if (!isForce)
            return int.Parse(str);
        else
            return System.Convert.ToInt32(str);
    }

    public static float str_2_float(string str, bool isForce = false)
    {
        if (!isForce)
            return float.Parse(str);
        else
            return System.Convert.ToSingle(str);
    }

    public static double str_2_double(string str, bool isForce = false)
    {
        if (!isForce)
            return double.Parse(str);
        else
            return System.Convert.ToDouble(str);
    }
}
