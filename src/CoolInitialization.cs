/*
 * Preloads the object pool from every GameObject under the Resources folders Effects and Prefabs,
 * registering each one under its asset name.
 */
using UnityEngine;
/// <summary>
/// 冷启动方式
/// </summary>
public class CoolInitialization : SingleFramework<CoolInitialization>
{
    public override void Init()
    {
        #region 冷启动
        //1、预加载对象池
        GameObject[] res = Resources.LoadAll<GameObject>("Effects");
        for (int i = 0; i < res.Length; i++)
        {
            PoolItemInfo info = new PoolItemInfo();
            info.Target = res[i];
            info.TargetName = res[i].name;
            // Effects are registered with PreloadNums 1 and LimitNums 2, while prefabs in the loop
            // below get 0 and 1.
            info.PreloadNums = 1;
            info.LimitNums = 2;
            SingleFramework<C_Pool>.Instance.Add2Pool(info);
        }
        res = Resources.LoadAll<GameObject>("Prefabs");
        for (int i = 0; i < res.Length; i++)
        {
            PoolItemInfo info = new PoolItemInfo();
            info.Target = res[i];
            info.TargetName = res[i].name;
            info.PreloadNums = 0;
            info.LimitNums = 1;
            SingleFramework<C_Pool>.Instance.Add2Pool(info);
        }
        #endregion
    }
}
