/*
 * Drives one fighter. It finds an opponent near its tracked target, records its screen side, turns
 * to face the opponent and switches the animator to attack when close. The two fighters' enemyAI
 * links are set and cleared separately, so either may be null. Awake loads base stats by object
 * name, copies them for combat and installs the death handler that AttachModel calls at zero hp.
 */
using UnityEngine;
using Vuforia;

public class MyAI : MonoBehaviour {

    [HideInInspector]
    public MyTrackabler selfTrackabler;

    [HideInInspector]
    public MyAI enemyAI;

    [HideInInspector]
    public Animator targetAnimator;

    /// <summary>
    /// sideFlag is 0 until an opponent is found. It is then -1 when this fighter is left of the
    /// opponent on screen, and 1 when right.
    /// </summary>
    [HideInInspector]
    public int sideFlag = 0;

    [HideInInspector]
    public AttachModel attachModel;

    Hero modelBase;

    [HideInInspector]
    public Hero model;

    public Transform shotpos;

    public Transform sufpos;

    /// <summary>
    /// 间隔检测
    /// </summary>
    int checkfrequency = 30;

    /// <summary>
    /// 角色旋转速度
    /// </summary>
    int rotateSpeed = 6;

    /// <summary>
    /// 存储本体大小信息
    /// </summary>
    [HideInInspector]
    public Vector3 localscale;

    int counter = 0;

    Quaternion quaternionTarget;

    /// <summary>
    /// Writing _isnear directly skips the animator triggers that isnear fires.
    /// </summary>
    [HideInInspector]
    public bool _isnear;

    float angel;

    Vector3 thisScPos;
    Vector3 thatScPos;

    public void Awake() {
        localscale = transform.localScale;
        // The stats key is the name up to the first '(', so a "(Clone)" suffix is dropped.
        string m_name = name.Split('(')[0];
        modelBase = SingleFramework<JsonDatas>.Instance.dicHeros[m_name];
        attachModel = transform.GetChild(0).GetComponent<AttachModel>();
        targetAnimator = GetComponent<Animator>();
        resetModelInfo();
        if (attachModel != null) {
            attachModel.act_Die = () => {
                // A revive restores full stats instead of dying.
                if (SingleFramework<GameControler>.Instance.IsRevive(sideFlag)) {
                    setModelInfo();
                    BasePager<MainPager>.Instance.TriggerBuffer(sideFlag, 0);
                } else {
                    // This branch needs enemyAI to still be set. The opponent may heal 20% of its
                    // base hp after 0.72 s.
                    if (SingleFramework<GameControler>.Instance.IsCure(enemyAI.sideFlag)) {
                        SingleFramework<BufferEffects>.Instance.showBuffer(enemyAI.sideFlag, 2);
                        enemyAI.attachModel.ShowAddNum((int)(enemyAI.attachModel.modelBase.hp * 0.2f), 0.72f);
                    }
                    //吸血
                    if (enemyAI.model.attribute == 3) {
                        SingleFramework<GameControler>.Instance.getSuckBlood(enemyAI.sideFlag);
                    }
                    targetAnimator.SetTrigger("die");
                    enemyAI.targetAnimator.SetTrigger("reset");
                    _isnear = false;
                    enemyAI._isnear = false;
                    // The opponent's link is cleared first, since it cannot be reached afterwards.
                    enemyAI.enemyAI = null;
                    enemyAI = null;
                    SingleFramework<GameControler>.Instance.WhenHasHeroDie(sideFlag);
                }


            };
        }
    }

    public void setMyTrackabler(MyTrackabler _selfTrackabler) {
        selfTrackabler = _selfTrackabler;
    }

    public void clearAIInfo() {
        selfTrackabler = null;
        enemyAI = null;
    }

    public void setModelInfo() {
        // A new Hero is filled field by field, so combat never changes the dicHeros entry.
        model = new Hero();
        model.attack = modelBase.attack;
        model.attackspeed = modelBase.attackspeed;
        model.attribute = modelBase.attribute;
        model.crit = modelBase.crit;
        model.defend = modelBase.defend;
        model.hp = modelBase.hp;
        model.id = modelBase.id;
        model.intro = modelBase.intro;
        model.miss = modelBase.miss;
        model.name = modelBase.name;
        model.tag = modelBase.tag;
        attachModel.InitModelInfo(modelBase, model);
    }

    public void resetModelInfo() {
        setModelInfo();
        // isnear fires only on a change, so reset is also triggered directly.
        isnear = false;
        targetAnimator.SetTrigger("reset");
    }

    public bool isnear {
        get { return _isnear; }
        set {
            // Checking for a change keeps repeated assignments from Update from firing the trigger
            // again.
            if (_isnear != value) {
                if (value) {
                    targetAnimator.SetTrigger("attack");
                } else {
                    targetAnimator.SetTrigger("reset");
                }
                _isnear = value;
            }
        }
    }

    #region AI算法

    void Update() {
        if (counter++ % checkfrequency == 0) {
            CheckTarget();
            counter = 0;
        }

        if (counter % 4 == 0) {
            //开始搜索敌方并转向和靠近
            if (enemyAI != null && enemyAI.transform.parent.gameObject.activeInHierarchy) {
                // Within 1.5 of the opponent's trackable, the fighter aims at it. Within 1.1
                // between the two trackables, it attacks. Beyond 1.5, the link is dropped.
                if (Vector3.Distance(enemyAI.selfTrackabler.transform.position, transform.position) < 1.5f) {
                    quaternionTarget = Quaternion.LookRotation(enemyAI.selfTrackabler.targetContent.position -
                        selfTrackabler.targetContent.position);


                    if (Vector3.Distance(enemyAI.selfTrackabler.transform.position, selfTrackabler.transform.position) < 1.1f) {
                        isnear = true;
                    } else {
                        isnear = false;
                    }


                } else {
                    LostedEnemy();
                }
            } else {

                //被打死时 转向背面（新增处理）
                isnear = false;
                // With no opponent, or an inactive one, the fighter stops attacking and faces
                // opposite its content's forward.
                quaternionTarget = Quaternion.LookRotation(-selfTrackabler.targetContent.transform.forward);
            }

            //平滑过渡到朝向
            transform.rotation = Quaternion.Slerp(transform.rotation, quaternionTarget,
            Time.deltaTime * rotateSpeed);
        }
    }

    public void MyTrackableLostFoucus() {
        // Only a mutual link is cleared. A one-sided link stays.
        if (enemyAI != null) {
            if (enemyAI.enemyAI != null) {
                isnear = false;
                enemyAI.isnear = false;
                enemyAI.enemyAI = null;
                enemyAI = null;
            }
        }
    }

    void CheckTarget() {
        // The search runs only while the target is tracked, unlinked and alive, and takes the
        // first living, differently named hero within 1.5.
        if (selfTrackabler.mTrackableBehaviour.CurrentStatus == TrackableBehaviour.Status.TRACKED && enemyAI == null && model.hp > 0) {
            foreach (var item in GlobalVariable.dicsHero) {
                if (item.Value.name != name && item.Value.selfAI.model.hp > 0) {
                    if (Vector3.Distance(item.Value.transform.position, transform.position) < 1.5f) {
                        // Because Vector3.Angle returns 0 to 180, this keeps offsets within 15° of
                        // the world x axis. An offset of (1, 0, 0.2) is about 11° off it, scores
                        // 79 and passes.
                        angel = Mathf.Abs(Vector3.Angle(item.Value.transform.position - transform.position, Vector3.right) - 90);
                        if (Mathf.Abs(angel) > 75f) {
                            thisScPos = GameControler.arCamera.WorldToScreenPoint(transform.position);
                            thatScPos = GameControler.arCamera.WorldToScreenPoint(item.Value.transform.position);
                            // Screen x decides the side, and the model is registered with
                            // GameControler for that side.
                            if (thisScPos.x < thatScPos.x) {
                                sideFlag = -1;
                                SingleFramework<GameControler>.Instance.Add2Left(model);
                            } else {
                                sideFlag = 1;
                                SingleFramework<GameControler>.Instance.Add2Right(model);
                            }


                            // Only this fighter's link is set here. The opponent links back in its
                            // own search.
                            FindedEnemy(item.Value.selfAI);
                            break;

                            //旋转模块放到了     update里
                        }
                    }
                }
            }

            //AI探索结束 资源重置
            if (!targetAnimator.GetCurrentAnimatorStateInfo(0).IsName("idle")) {
                // Any state other than idle, die or die1 is sent back through reset. _isnear is
                // cleared directly so that no second trigger fires.
                if (!targetAnimator.GetCurrentAnimatorStateInfo(0).IsName("die")) {
                    if (!targetAnimator.GetCurrentAnimatorStateInfo(0).IsName("die1")) {
                        targetAnimator.SetTrigger("reset");
                        _isnear = false;
                    }
                }
            }
        }
    }

    void FindedEnemy(MyAI e_ai) {
        BasePager<MainPager>.Instance.StopCorou();
        enemyAI = e_ai;
    }

    void LostedEnemy() {
        isnear = false;
        // Only this side's link is cleared, unlike MyTrackableLostFoucus.
        enemyAI = null;
    }

    #endregion

}
