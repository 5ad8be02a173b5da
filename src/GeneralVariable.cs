using UnityEngine;

/// <summary>
/// 资源路径及更新服务器地址
/// </summary>
public class GeneralVariable
{
    /// <summary>
    /// WWW读取StreamingAssets用的路径,以"/"结尾
    /// </summary>
    public static string StreamingAssetsPathWWW
    {
        get { return "file://" + Application.streamingAssetsPath + "/"; }
    }

    /// <summary>
    /// 本地可写目录
    /// </summary>
    public static string PersistentDataPathFile
    {
        get { return Application.persistentDataPath; }
    }

    /// <summary>
    /// 资源包目录,前后都带"/",更新列表中的path都以它开头
    /// </summary>
    public static string buildPathDir = "/ABS/";

    /// <summary>
    /// 更新列表文件名
    /// </summary>
    public static string updateListAddress = "updatelist.json";

    /// <summary>
    /// 资源服务器地址,结尾不带"/"
    /// </summary>
    public static string serverHostAddress = "http://127.0.0.1:8000";
}
