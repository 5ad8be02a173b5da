/*
 * Keeps named pools of reusable GameObject instances. Init creates a "Pools" root object and
 * starts a loop that, every 300 seconds, unloads unused assets and forces a garbage collection. It
 * then registers each configured PoolItemInfo as a PoolItem, which loads its template and preloads
 * inactive copies. Callers take instances with DePool on the PoolItem looked up by name and give
 * them back with ReturnPool. Creating an instance can start a per-pool coroutine that destroys
 * inactive instances in batches. Init must run before anything is pooled, because instances are
 * parented under the root it creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class C_Pool : SingleFramework<C_Pool>
{
    public PoolItemInfo[] Pools;

    /// <summary>
    /// 绑定init
    /// </summary>
    private Dictionary<string, PoolItem> dicPoolItems = new Dictionary<string, PoolItem>();
    /// <summary>
    /// Parent of every pooled instance, whether in use or returned. It is null until Init runs, so
    /// ReturnPool and instantiation fail before then.
    /// </summary>
    [HideInInspector]
    public GameObject gameObjectPools;

    public PoolItem this[string indexString]
    {
        get
        {
            return GetPoolItem(indexString);
        }
    }


    #region 创建池子

    public override void Init()
    {
        gameObjectPools = new GameObject("Pools");
        StartCoroutine(GCTimerStart());

        if (Pools != null)
        {
            for (int i = 0; i < Pools.Length; i++)
            {
                Add2Pool(Pools[i]);
            }
        }
    }

    #endregion


    #region 操作池子
    /// <summary>
    /// 还池子
    /// </summary>
    /// <param name="target"></param>
    internal static void ReturnPool(GameObject target)
    {
        // Only the active flag and the parent change. The object keeps its place in its PoolItem's
        // LstOffs, so DePool reuses it once it reaches the head of that list. While it stays
        // inactive, the cleanup coroutine may destroy it.
        target.gameObject.SetActive(false);
        target.transform.SetParent(SingleFramework<C_Pool>.Instance.gameObjectPools.transform);
    }
    /// <summary>
    /// 添加池
    /// </summary>
    /// <param name="poolItemInfo"></param>
    public void Add2Pool(PoolItemInfo poolItemInfo)
    {
        // All three checks throw before any PoolItem is built or loaded, so a rejected entry
        // leaves the dictionary unchanged.
        if (string.IsNullOrEmpty(poolItemInfo.TargetName))
        {
            throw new Exception("Pool池中不允许存在TargetName为空的项...");
        }

        if (poolItemInfo.Target == null && string.IsNullOrEmpty(poolItemInfo.ResourcesDirectory) && string.IsNullOrEmpty(poolItemInfo.AssetBundleDirectory))
        {
            throw new Exception(poolItemInfo.TargetName + "未绑定任何创建方式...");
        }

        if (dicPoolItems.ContainsKey(poolItemInfo.TargetName))
        {
            throw new Exception("CPool中元素" + poolItemInfo.TargetName + "池中已经存在了!");
        }

        PoolItem poolItem = new PoolItem();
        poolItem.poolItemInfo = poolItemInfo;
        // Preload runs before the item is added, so if loading the template throws, the name is
        // never registered.
        poolItem.Preload();//预加载对应实例化数量的物体

        dicPoolItems.Add(poolItemInfo.TargetName, poolItem);

    }

    public PoolItem GetPoolItem(string prefabKey)
    {
        if (dicPoolItems.ContainsKey(prefabKey))
        {
            return dicPoolItems[prefabKey];
        }
        else
        {
            throw new Exception("池中不存在" + prefabKey + "物体");
        }
    }
    public bool ContainsPool(string PoolName)
    {
        if (dicPoolItems.ContainsKey(PoolName))
        {
            return true;
        }
        return false;
    }
    #endregion

    public class PoolItem
    {
        public PoolItemInfo poolItemInfo;
        /// <summary>
        /// Holds every instance this item has created, active or not, in rotation order. DePool
        /// moves a reused instance to the end, and the cleanup coroutine removes the instances it
        /// destroys.
        /// </summary>
        public List<GameObject> LstOffs = new List<GameObject>();

        /// <summary>
        /// 池子垃圾回收协程
        /// </summary>
        public Coroutine coroutine;
        private bool isGCCoroutining;
        public bool IsGCCoroutining
        {
            get
            {
                return isGCCoroutining;
            }
            set
            {
                if (value != isGCCoroutining)
                {
                    isGCCoroutining = value;
                }
            }
        }

        /// <summary>
        /// 出池子
        /// </summary>
        /// <returns></returns>
        public GameObject DePool()
        {
            GameObject go = null;

            // Reuses the head of LstOffs when the pool has reached LimitNums (0 means no cap) or
            // when the head is inactive; otherwise it creates a new instance. With LimitNums 2 and
            // [A, B] both active, A is handed out again and the list becomes [B, A]. With
            // LimitNums 0 and [A active, B inactive], only the head is checked, so a new C is
            // made.
            if ((poolItemInfo.LimitNums != 0 && LstOffs.Count >= poolItemInfo.LimitNums) ||
                (LstOffs.Count > 0 && !LstOffs[0].activeSelf))
            {
                //循环队列 启用队头元素
                go = LstOffs[0];
                LstOffs.RemoveAt(0);
                LstOffs.Add(go);
            }
            else
            {
                if (poolItemInfo.Target == null)
                {
                    LoadTargetInMemory();
                }
                go = InstantiateTarget();
            }

            go.SetActive(true);

            return go;
        }

        /// <summary>
        /// 预加载对应数量的物体
        /// </summary>
        public void Preload()
        {
            if (poolItemInfo.Target == null)
            {
                LoadTargetInMemory();
            }

            for (int i = 0; i < poolItemInfo.PreloadNums; i++)
            {
                GameObject go = InstantiateTarget();

                go.SetActive(false);
            }
        }
        /// <summary>
        /// DePool中调用
        /// </summary>
        private void LoadTargetInMemory()
        {
            // The Resources path joins ResourcesDirectory and TargetName with no separator, so the
            // directory needs its own trailing slash, e.g. "Prefabs/" + "Bullet" gives
            // "Prefabs/Bullet". A null result becomes an exception so that the catch reports the
            // missing name.
            if (!string.IsNullOrEmpty(poolItemInfo.ResourcesDirectory))
            {
                try
                {
                    poolItemInfo.Target = Resources.Load<GameObject>(poolItemInfo.ResourcesDirectory + poolItemInfo.TargetName);
                    if (poolItemInfo.Target == null) throw new NullReferenceException();
                }
                catch
                {
                    throw new Exception(poolItemInfo.TargetName + "在Resources下不存在");
                }
            }
            // When both directories are set, this load runs after the Resources load and replaces
            // that template.
            if (!string.IsNullOrEmpty(poolItemInfo.AssetBundleDirectory))
            {
                try
                {
                    AssetBundle assetBundle = AssetBundle.LoadFromFile(GeneralVariable.PersistentDataPathFile + GeneralVariable.buildPathDir + poolItemInfo.AssetBundleDirectory);
                    // The asset is looked up by the lower-cased TargetName. Unload(false) closes
                    // the bundle but keeps the loaded template in memory.
                    poolItemInfo.Target = assetBundle.LoadAsset<GameObject>(poolItemInfo.TargetName.ToLower());
                    assetBundle.Unload(false);
                }
                catch
                {
                    throw new Exception(poolItemInfo.TargetName + "在AssetBundle下不存在");
                }
            }
        }
        /// <summary>
        /// DePool中调用
        /// </summary>
        /// <returns></returns>
        private GameObject InstantiateTarget()
        {
            GameObject newCacheObj = GameObject.Instantiate(poolItemInfo.Target);
            newCacheObj.name = poolItemInfo.TargetName;
            newCacheObj.transform.SetParent(SingleFramework<C_Pool>.Instance.gameObjectPools.transform);
            LstOffs.Add(newCacheObj);

            // StartPoolItemCoroutine may decline when cleanup is disabled and leave the flag
            // false, so each later instantiation asks again.
            if (!IsGCCoroutining)
            {
                SingleFramework<C_Pool>.Instance.StartPoolItemCoroutine(this);
            }

            return newCacheObj;
        }
    }



    #region 池子物体列表的回收协程

    private IEnumerator GCTimerStart()
    {
        while (true)
        {
            //每五分钟垃圾回收内存一次
            yield return new WaitForSeconds(300);
            Resources.UnloadUnusedAssets();//释放掉当前 场景 或 游戏对象上 没有任何引用的对象
            GC.Collect();
        }
    }

    public void StartPoolItemCoroutine(PoolItem poolItem)
    {
        // A zero IntervalTimeGC or OneShotGCNum disables cleanup for this pool.
        if (poolItem.poolItemInfo.IntervalTimeGC != 0 && poolItem.poolItemInfo.OneShotGCNum != 0)
        {
            poolItem.coroutine = StartCoroutine(PoolItemCoroutine(poolItem));
            poolItem.IsGCCoroutining = true;
        }
    }
    public void StopPoolItemCoroutine(PoolItem poolItem)
    {
        StopCoroutine(poolItem.coroutine);
        poolItem.IsGCCoroutining = false;
    }
    /// <summary>
    /// After one frame, this repeats while the pool holds more than StayNums instances. Each round
    /// waits IntervalTimeGC seconds, then destroys inactive instances from the front of LstOffs
    /// until OneShotGCNum are gone or the count reaches StayNums. With StayNums 1, OneShotGCNum 1
    /// and four inactive instances, one is destroyed per interval and the loop ends after three
    /// rounds.
    /// </summary>
    private IEnumerator PoolItemCoroutine(PoolItem poolItem)
    {
        yield return new WaitForEndOfFrame();

        while (poolItem.LstOffs.Count > 0 && poolItem.LstOffs.Count > poolItem.poolItemInfo.StayNums)
        {
            yield return new WaitForSeconds(poolItem.poolItemInfo.IntervalTimeGC);

            int GCNum = 0;
            for (int i = 0; i < poolItem.LstOffs.Count; i++)
            {
                if (!poolItem.LstOffs[i].gameObject.activeSelf)
                {
                    Destroy(poolItem.LstOffs[i].gameObject);
                    // Stepping i back keeps the loop on the element that moved into the removed
                    // slot.
                    poolItem.LstOffs.RemoveAt(i--);
                    GCNum++;
                    if (GCNum == poolItem.poolItemInfo.OneShotGCNum || poolItem.LstOffs.Count <= poolItem.poolItemInfo.StayNums)
                    {
                        break;
                    }
                }
            }
        }

        StopPoolItemCoroutine(poolItem);

    }

    #endregion
}
[Serializable]
public class PoolItemInfo
{
    public string TargetName;
    /// <summary>
    /// Target不为空时从内存中实例化物体
    /// </summary>
    public GameObject Target;
    public string ResourcesDirectory;
    public string AssetBundleDirectory;
    public int LimitNums;
    public int PreloadNums = 1;
    public int StayNums = 1;
    public int OneShotGCNum = 1;
    public float IntervalTimeGC = 60;
}
