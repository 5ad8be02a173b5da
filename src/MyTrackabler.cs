/*
 * Binds one Vuforia image target to a pooled MyAI model. When the target is detected or tracked,
 * the model is parented under the target's first child, and when tracking is lost the model goes
 * back to the pool. Found targets whose name starts with 'h' are kept in GlobalVariable.dicsHero.
 * The first one found becomes the AR world center, and when that target is lost the center moves
 * to another listed hero.
 */
using UnityEngine;
using System.Collections.Generic;
using Vuforia;

public class MyTrackabler : MonoBehaviour, ITrackableEventHandler
{
    [HideInInspector]
    public TrackableBehaviour mTrackableBehaviour;
    [HideInInspector]
    public MyAI selfAI;//这里用于存放与trackablebehaviour绑定的模型
    [HideInInspector]
    public Transform targetContent;//跟随在这个物体下
    public void SetMyAI(MyAI _ai)
    {
        selfAI = _ai;selfAI.setMyTrackabler(this);
        //代入数据
        _ai.gameObject.SetActive(true);
        _ai.transform.SetParent(targetContent);
        // Scale comes from the AI's stored localscale, and position and rotation are zeroed so the
        // model sits exactly on the anchor.
        _ai.transform.localScale = new Vector3(_ai.localscale.x, _ai.localscale.y, _ai.localscale.z);
        _ai.transform.localPosition = Vector3.zero;
        _ai.transform.localEulerAngles = Vector3.zero;
    }
	// Use this for initialization
	void Start ()
    {
        // The first child is the anchor the model follows; GetChild throws if the object has no
        // children.
        targetContent = transform.GetChild(0);
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
    {
        // Any other status counts as lost.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
        newStatus == TrackableBehaviour.Status.TRACKED ||
        newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            OnTrackingLost();
        }
    }
    
    void OnTrackingFound()
    {
        //当第一次扫描的时候，让自己为世界中点，以后加入的角色都是这个根基上的
        if (GlobalVariable.dicsHero.Count == 0)
        {
            // dicsHero is still empty here, so this target becomes the world center with its
            // transform zeroed.
            transform.localPosition = Vector3.zero;transform.eulerAngles = Vector3.zero;
            VuforiaARController.Instance.SetWorldCenter(mTrackableBehaviour);
        }
        //1、加入字典以及队列
        if (name[0] == 'h' && !GlobalVariable.dicsHero.ContainsKey(name))
        {
            GlobalVariable.dicsHero.Add(name, this);
        }
        //显示target;
        targetContent.gameObject.SetActive(true);
        //2、加入队列
        if (!GlobalVariable.dicAIs.ContainsKey(name))
        {
            // The pool is used only on the first detection of this name; later detections reuse
            // the instance cached in dicAIs.
            GlobalVariable.dicAIs.Add(name, SingleFramework<C_Pool>.Instance[name].DePool().GetComponent<MyAI>());
        }
        SetMyAI(GlobalVariable.dicAIs[name]);
    }
    //卡片丢失焦点
    void OnTrackingLost()
    {
        if (selfAI != null)
        {
            // The AI is notified before it is returned to the pool, and its scale is restored
            // afterwards.
            selfAI.MyTrackableLostFoucus();//通知AI，自己被丢失了
            C_Pool.ReturnPool(selfAI.gameObject);
            selfAI.transform.localScale = selfAI.localscale;
        }
        //卡片不为敌方而且是英雄1、移除字典以及队列
        if (name[0] == 'h' && GlobalVariable.dicsHero.ContainsKey(name))
        {
            GlobalVariable.dicsHero.Remove(name);
        }
        //2、如果是英雄死亡的
        if (selfAI != null && selfAI.model.hp <= 0)
        {
            // A model whose hp reached 0 has its stats reset when its card leaves view.
            selfAI.resetModelInfo();
        }
        //3、扫描不到卡片了，则扫描中点移动到下一个角色   
        if (VuforiaARController.Instance.WorldCenter != null && VuforiaARController.Instance.WorldCenter == mTrackableBehaviour)
        {
            // The center is cleared first, then handed to the first remaining hero in enumeration
            // order; if no hero remains, it stays null.
            VuforiaARController.Instance.SetWorldCenter(null);
            //获取一个首选目标，将其作为中心
            foreach (var item in GlobalVariable.dicsHero)
            {
                VuforiaARController.Instance.SetWorldCenter(item.Value.mTrackableBehaviour);
                item.Value.transform.localPosition = Vector3.zero;item.Value.transform.eulerAngles = Vector3.zero; break;
            }
        }
    }
}
