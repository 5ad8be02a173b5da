/// <summary>
/// AB包信息数据结构
/// </summary>
public class AssetBundleItemInfo
{
    /// <summary>
    /// All five fields are strings that stay null until assigned.
    /// </summary>
    public string name;
    public string path;
    public string crc;
    public string hash;
    public string items;
}
