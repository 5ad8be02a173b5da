/*
 * Generic base that gives a MonoBehaviour subclass one lazily found or created instance. Instance
 * returns the cached object or calls GetInstance. GetInstance adopts the single scene object of
 * type T, creates a new GameObject when none exists, and throws when several exist. It then
 * optionally keeps the object across scene loads and runs Init once. Awake triggers the same
 * lookup when isInitOnAwake is set.
 */
using System;
using UnityEngine;

public abstract class SingleFramework<T> : MonoBehaviour,IExecOrder where T : SingleFramework<T>
{
    public bool isSetDontDestoryOnLoad;
    public bool isInitOnAwake = true;
    public bool isNeedPrefab=false;
    private bool isInited = false;
    private static T instance;
    protected SingleFramework() { }

    public static T Instance 
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }
            else
            {
               return  GetInstance();
            }
        }
    }
    public virtual int ExecuteOrderNum { get {  return 0; } }

    private static T GetInstance()
    {
        string tname= typeof(T).Name;
        // By default FindObjectsOfType counts only active objects, so an inactive existing object
        // leads to a new one being created.
        T[] t_array = FindObjectsOfType<T>();
        if (t_array.Length == 1)
        {
            instance = t_array[0];
        }
        else if (t_array.Length == 0)
        {
            GameObject obj = new GameObject(tname);
            instance = obj.AddComponent<T>();
            // The check runs after the component is created, so the new GameObject is destroyed
            // and the cache cleared before the exception is thrown: every later call throws too.
            if (instance.isNeedPrefab)
            {
                DestroyImmediate(obj);
                instance = null;
                throw new System.Exception("不存在名为" + typeof(T).Name + "的预制");
            }
        }
        else if (t_array.Length > 1)
        {
            throw new System.Exception(tname + "不允许存在多个...");
        }
        if (instance.isSetDontDestoryOnLoad)
        {
            DontDestroyOnLoad(instance.gameObject);
            // The flag is cleared so that DontDestroyOnLoad is applied only once.
            instance.isSetDontDestoryOnLoad = false;
        }
        if (!instance.isInited)
        {
            instance.Init();
            instance.isInited = true;
        }
        return instance;
    }
    protected virtual void Awake()
    {
        // Once instance is cached, Awake on any further copy skips the lookup.
        if (isInitOnAwake && instance == null)
        {
            GetInstance();
        }
    }
    protected virtual void Destroy()
    {
        instance = null;
    }
    public virtual void Init() { }
    public virtual void OrderInit() { }
    public void ManualInit() { }
}
