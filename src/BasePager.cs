/*
 * Pages in a Unity scene share a static name-to-page dictionary and a history list of shown page
 * names. Each generic subclass is a singleton found in the scene the first time Instance, Show, or
 * Awake with isInitOnAwake asks for it. On that first access it checks its object layout, runs
 * InitComponent and BindingEvent, registers itself by type name, then calls Init. Show activates
 * the page's single child container and records it in history, and Back2LastPager pops the current
 * entry, hides this page and shows the previous one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 所有页面共用的页面字典及历史记录
/// </summary>
public abstract class BasePager : MonoBehaviour
{
    /// <summary>
    /// Keyed by typeof(T).Name; each page adds itself once during initialization, and a second page
    /// with the same type name throws.
    /// </summary>
    public static Dictionary<string, BasePager> dicPagersALL = new Dictionary<string, BasePager>();
    /// <summary>
    /// Names of shown pages in order, so the last entry is the current page; the same name is never
    /// added twice in a row.
    /// </summary>
    public static List<string> lstPagersHistory = new List<string>();
    public abstract void Show();
}

public abstract class BasePager<T>:BasePager,IExecOrder where T:BasePager<T>
{
    public bool isInitOnAwake;
    bool isInited;
    /// <summary>
    /// 是否激活
    /// </summary>
    public bool isActive
    {
        get
        {
            // False before initialization, because the container is only assigned by CheckNorm.
            if (MainContainerPage != null && MainContainerPage.activeSelf)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// 自己名
    /// </summary>
    public string pagerName
    {
        get
        {
            return typeof(T).Name;
        }
    }

    static T instance;
    public virtual    int ExecuteOrderNum
    {
        get
        {
            return 0;
        }
    }
    public static T Instance
    {
        get
        {
            if (instance != null)
                return instance;
            return GetInstance();
        }
    }


    GameObject MainContainerPage; //具体页面的主容器 持有需要要的组件什么的



    /// <summary>
    /// 单例模式帮助新 总之 判断实例如果为空
    /// 反射 加载游戏场景中的物体(要求 当前场景的物体名字 必须和  添加的脚本同名)
    /// 并且 挂好脚本的物体 只能有 一个
    /// </summary>
    /// <returns></returns>
    static T GetInstance()
    {
        if (instance == null)
        {
            //获取当前场景中挂载有该脚本的物体
            //检测当前场景中有没有挂载该脚本的物体
            T[] objs = GameObject.FindObjectsOfType<T>();
            //检测当前场景中挂载指定脚本(控制功能脚本)的物体不允许有多个
            if (objs.Length > 1)
            {
                // The scene must hold exactly one object with this script; zero or several both
                // throw. This overload of FindObjectsOfType skips inactive objects, so the host
                // object must be active.
                throw new Exception(typeof(T).Name + "单例物体不允许存在多个~~~");
            }
            if (objs.Length <= 0)
            {
                throw new Exception(typeof(T).Name + "场景中不存在物体");
            }
            instance = objs[0];

        }
        // Guards against running setup twice when Show or Awake reach here after the page is
        // already initialized.
        if (instance.isInited == false)//只在初始化没有进行过的情况下 才会初始化
            instance.InitALL();

        return instance;

    }
    private void InitALL()
    {
        // Must come first: it assigns MainContainerPage, which Show, Hide and isActive read.
        CheckNorm();

        InitComponent();
        BindingEvent();

        Add2DicPagersCool();

        Init();
        // Set last, so isInited is true only after every step above has finished.
        isInited = true;
    }
    public abstract void InitComponent();
    public abstract void BindingEvent();

    public void Back2LastPager()
    {
        // Needs the current page plus one before it. With history [A,B,C], tmpName is B, C is
        // removed to leave [A,B], this page hides, and B's Show finds B already last and adds
        // nothing.
        if (lstPagersHistory.Count >= 2)
        {
            var tmpName = lstPagersHistory[lstPagersHistory.Count - 2];
            lstPagersHistory.RemoveAt(lstPagersHistory.Count - 1);
            Hide();
            if (dicPagersALL.ContainsKey(tmpName))
            {
                dicPagersALL[tmpName].Show();
            }
        }
    }

    void Add2LstHistory(string _pagerName)
    {
        if (lstPagersHistory.Count > 0)
        {
            // Only consecutive repeats are skipped, so showing A, B, A gives [A,B,A].
            if (lstPagersHistory[lstPagersHistory.Count - 1] != _pagerName)
            {
                lstPagersHistory.Add(_pagerName);
            }
        }
        else
        {
            lstPagersHistory.Add(_pagerName);
        }
    }
    public override void Show()
    {
        GetInstance();
        // An already visible page runs no hooks and adds no history entry.
        if (MainContainerPage.activeSelf == false)
        {
            BeforeShow();
            MainContainerPage.SetActive(true);
         
            Add2LstHistory(typeof(T).Name);
            AfterShow();
        }
    }
    public virtual void Hide()
    {
        // Hiding leaves the history list unchanged.
        if (MainContainerPage.activeSelf == true)
        {
            BeforeHide();
            MainContainerPage.SetActive(false);
            AfterHide();
        }
    }


    //检测规范
    public void CheckNorm()
    {
            // The name rule is only enforced when the type name contains "Pager".
            if (gameObject.name != typeof(T).Name &&typeof(T).Name.Contains("Pager"))
            {
                throw new Exception("请确保" + typeof(T).Name + "脚本和被挂载物体同名切以Pager结尾...");
            }


        if (transform.childCount != 1)
        {
            throw new Exception("请确保" + typeof(T).Name + "下有且仅有一个物体作为Pager主容器");
        }
        // The child's name plus 'r' must equal the type name, e.g. a LoginPager needs a child
        // named LoginPage.
        if (transform.GetChild(0).name + 'r' != typeof(T).Name)
        {
                throw new Exception("为了规范请使" + typeof(T).Name + "下有的子物体以" + typeof(T).Name.TrimEnd(new char[] { 'r' }) + "命名");
        }
        MainContainerPage = transform.GetChild(0).gameObject;
    }

    public virtual void BeforeShow()
    {

    }
    public virtual void AfterShow()
    {

    }
    public virtual void BeforeHide()
    {

    }
    public virtual void AfterHide()
    {

    }

    void Add2DicPagersCool()
    {
        if (dicPagersALL.ContainsKey(typeof(T).Name))
            throw new Exception(typeof(T).Name + " 页面名称 " + typeof(T).Name + " 冲突了...名称已被占用");

        dicPagersALL.Add(typeof(T).Name, instance);
    }
    void RemoveFromDicPagersCool()
    {
        if (dicPagersALL.ContainsKey(typeof(T).Name))
        {
            dicPagersALL.Remove(typeof(T).Name);
        }
    }

    void Awake()
    {
        if (isInitOnAwake && isInited == false)
        {
            GetInstance();
        }
    }


    /// <summary>
    ///自己用
    /// </summary>
    public virtual void Init()
    {

    }

    public virtual void OrderInit()
    {

    }

}
