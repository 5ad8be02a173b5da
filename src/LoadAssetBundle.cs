/*
 * Loads assets from bundles in the persistent data folder and looks up bundle paths in the locally
 * saved update list. The list is read and parsed on first access and then cached for the life of
 * the instance, so a list rewritten later is not seen. The lookup helpers search it by package
 * name or by asset name and return the first match, or an empty string if nothing matches.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;
using System.IO;
using LitJson;

public class LoadAssetBundle : SingleFramework<LoadAssetBundle>
{
    #region 变量
    List<AssetBundleItemInfo> _lstAssetBundleItemInfos;
    public List<AssetBundleItemInfo> lstAssetBundleItemInfos
    {
        get
        {
            // Reading throws if the list file does not exist yet, so an update must have saved it
            // first.
            if (_lstAssetBundleItemInfos == null)
            {
                string data = File.ReadAllText(GeneralVariable.PersistentDataPathFile + GeneralVariable.buildPathDir + GeneralVariable.updateListAddress);
                this._lstAssetBundleItemInfos = JsonMapper.ToObject<List<AssetBundleItemInfo>>(data);
            }
            return _lstAssetBundleItemInfos;
        }
    }
    #endregion

    #region 功能
    /// <summary>
    /// 加载资源
    /// </summary>
    /// <param name="packName">资源包的名字</param>
    /// <param name="assetName">资源名字</param>
    /// <param name="isUnload">其他包如果释放这个包的时候是否释放物体</param>
    /// <param name="isInstantiate">是否实例化物体</param>
    public T LoadAssetWithPath<T>(string packName, string assetName, bool isUnload = false, bool isInstantiate = true) where T : UnityEngine.Object
    {
        AssetBundle bundle = AssetBundle.LoadFromFile(GeneralVariable.PersistentDataPathFile + GeneralVariable.buildPathDir + packName);
        T pre = null;
        try
        {
            if (isInstantiate)
            {
                // Asset names are lowercased before lookup. With isUnload true, the finally block
                // also destroys the assets loaded from the bundle, so a result that was not
                // instantiated would be destroyed along with it.
                pre = UnityEngine.Object.Instantiate(bundle.LoadAsset<T>(assetName.ToLower()));
            }
            else
            {
                pre = bundle.LoadAsset<T>(assetName.ToLower());
            }
        }
        finally
        {
            bundle.Unload(isUnload);
        }
        return pre;
    }

    public GameObject LoadAssetGameobjectWithPool(string packName, string assetName, int preloadNum = 2, int limitNum = 20, int intervalTimeGC = 30, int oneShotGCNum = 1)
    {
        GameObject pre = null;
        // The pool settings apply only when the pool for assetName is first created; later calls
        // with other numbers reuse the existing pool.
        if (SingleFramework<C_Pool>.Instance.ContainsPool(assetName) == false)
        {
            PoolItemInfo poolItemInfo = new PoolItemInfo();
            poolItemInfo.TargetName = assetName;
            poolItemInfo.PreloadNums = preloadNum; //预加载数量
            poolItemInfo.LimitNums = limitNum;     //最大数量
            poolItemInfo.IntervalTimeGC = intervalTimeGC;      //GC间隔时间
            poolItemInfo.OneShotGCNum = oneShotGCNum;      //一次GC销毁数量
            poolItemInfo.AssetBundleDirectory = packName;
            SingleFramework<C_Pool>.Instance.Add2Pool(poolItemInfo);
        }
        pre = SingleFramework<C_Pool>.Instance.GetPoolItem(assetName).DePool();
        return pre;
    }
    /// <summary>
    /// 得到资源包全路径
    /// </summary>
    public string GetAssetPackageFullPathWithPackageName(string PackageName)
    {
        PackageName = "/" + PackageName.ToLower();
        for (int i = 0; i < lstAssetBundleItemInfos.Count; i++)
        {
            // This is a substring test on '/name', and the first entry that matches wins. Example:
            // 'UI' matches 'a/ui.ab' but also 'a/uiextra.ab', whichever comes first in the list.
            if (lstAssetBundleItemInfos[i].path.ToLower().IndexOf(PackageName) != -1)
            {
                return lstAssetBundleItemInfos[i].path;
            }
        }
        return string.Empty;
    }
    /// <summary>
    /// 得到资源包除掉自己在内的路径
    /// </summary>
    public string GetAssetPackageWithOutMePathWithPackageName(string PackageName)
    {
        string str = GetAssetPackageFullPathWithPackageName(PackageName);
        // Keeps the trailing slash, so 'a/b/c.ab' gives 'a/b/'. An empty result, or a path with no
        // slash, comes back unchanged.
        int last = str.LastIndexOf('/');
        if (last != -1)
        {
            str = str.Substring(0, last + 1);
        }
        return str;
    }
    /// <summary>
    /// 得到资源包全路径
    /// </summary>
    public string GetAssetPackageFullPathWithObjectName(string ObjectName)
    {
        // items is a '|'-separated list of names, and wrapping both sides in '|' forces whole-name
        // matches. Example: 'Hero' finds '|sword|hero|' but not '|superhero|'.
        ObjectName = "|" + ObjectName.ToLower() + "|";
        for (int i = 0; i < lstAssetBundleItemInfos.Count; i++)
        {
            if (("|" + lstAssetBundleItemInfos[i].items.ToLower() + "|").IndexOf(ObjectName) != -1)
            {
                return lstAssetBundleItemInfos[i].path;
            }
        }
        return string.Empty;
    }
    /// <summary>
    /// 得到资源包除掉自己在内的路径
    /// </summary>
    public string GetAssetPackageWithOutMePathWithObjectName(string ObjectName)
    {
        string str = GetAssetPackageFullPathWithObjectName(ObjectName);
        // Same trimming as the package-name variant.
        int last = str.LastIndexOf('/');
        if (last != -1)
        {
            str = str.Substring(0, last + 1);
        }
        return str;
    }

    #endregion
}
