/*
 * Hierarchical state machine. Each FSMCtrl keeps its states by name in one dictionary and links
 * them into a tree under a root state. Each State knows its parent, its children and its
 * slash-separated path. StartState ends states up to the deepest ancestor shared with the target
 * and starts those below it. State.start activates inactive ancestors first, and State.over ends
 * children before the state itself. Every controller registers itself by name in the static
 * FSMCtrlBags, so controller names must be unique.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region 树形结构状态机
public class FSMCtrl
{
    public State rootState;
    public State currentState;
    string rootStateName = "root";
    public string ctrlName;
    public Dictionary<string, State> dicALLStates;
    public UnityEngine.Object attachInfo;

    public FSMCtrl(string name)
    {
        ctrlName = name;
        dicALLStates = new Dictionary<string, State>();
        rootState = new State(rootStateName);

        // The dictionary is new, so the root is always stored, keyed by the controller name rather
        // than by "root".
        if (!dicALLStates.ContainsKey(name))
        {
            rootState.fsmCtrl = this;
            dicALLStates.Add(name, rootState);
        }

        // Registration throws for a controller name already in FSMCtrlBags.
        FSMCtrlBags.AddFsmc(this);
    }

    /// <summary>
    /// 添加状态
    /// </summary>
    /// <param name="stateName">状态名</param>
    /// <param name="_act_start">进入状态开始方法</param>
    /// <param name="_act_over">状态结束方法</param>
    /// <param name="parentStateName">父状态名</param>
    public void AddState(string stateName, Action _act_start = null, Action _act_over = null, string parentStateName = "root")
    {
        State currentState = null;

        // An existing name reuses that State, keeping its original start and over actions, and
        // moves it under the new parent.
        if (dicALLStates.ContainsKey(stateName))
        {
            currentState = dicALLStates[stateName];
        }
        else
        {
            currentState = new State(stateName, _act_start, _act_over);
        }

        State parentState = rootState;
        // An unknown parent throws before any dictionary changes.
        if (parentStateName != rootStateName)
        {
            if (dicALLStates.ContainsKey(parentStateName))
            {
                parentState = dicALLStates[parentStateName];
            }
            else
            {
                throw new Exception("名为:" + ctrlName + "的状态控制器不存在" + parentStateName + "索引");
            }
        }

        if (parentState.dicChilds == null)
        {
            parentState.dicChilds = new Dictionary<string, State>();
        }

        //让该状态城儿子离家创业去当爹
        if (currentState.StateFather != null && currentState.StateFather.dicChilds != null && currentState.StateFather.dicChilds.ContainsKey(stateName))
        {
            currentState.StateFather.dicChilds.Remove(stateName);
        }

        currentState.StateFather = parentState;
        parentState.dicChilds.Add(currentState.StateName, currentState);
        // Paths extend the parent's path: AddState("Move") gives "root/Move", then AddState("Run",
        // parentStateName: "Move") gives "root/Move/Run".
        currentState.path = parentState.path + "/" + currentState.StateName;

        if (!dicALLStates.ContainsKey(stateName))
        {
            currentState.fsmCtrl = this;
            dicALLStates.Add(stateName, currentState);
        }
    }




    public void RemoveState(string stateName)
    {
        if (dicALLStates.ContainsKey(stateName))
        {
            State s = dicALLStates[stateName];

            // An active state is ended first, which also ends its children, and then the whole
            // subtree is removed. An unknown name is ignored.
            if (s.isActivity)
            {
                s.over();
            }

            RecursionStop(s);
        }
    }

    public void StartState(string stateName)
    {
        if (dicALLStates.ContainsKey(stateName))
        {
            State s = dicALLStates[stateName];

            if (currentState != null)//在root处currentState为空
            {
                // Siblings switch directly: the current one ends and the target starts.
                if (s.StateFather != null && s.StateFather == currentState.StateFather)
                {
                    currentState.over();
                    s.start();
                }
                else
                {
                    // Example: current "root/Move/Run" and target "root/Idle" share only "root",
                    // so Run and then Move are ended and Idle is started.
                    string[] curData = currentState.path.Split(new char[] { '/' });
                    string[] sData = s.path.Split(new char[] { '/' });

                    int minLenth = Math.Min(curData.Length, sData.Length);
                    string lastCommonKey = string.Empty;
                    // Finds the last path segment the two paths share by position, which gives the
                    // deepest common ancestor.
                    for (int j = 0; j < minLenth; j++)
                    {
                        if (curData[j] == sData[j])
                        {
                            lastCommonKey = curData[j];
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Ends states from the deepest one upward and stops at the common ancestor,
                    // which stays active.
                    for (int i = curData.Length - 1; i >= 0; i--)
                    {
                        if (curData[i] != lastCommonKey)
                        {
                            dicALLStates[curData[i]].over();
                        }
                        else
                        {
                            break;
                        }
                    }

                    bool passedCommonKey = false;
                    // Starts only the segments after the common ancestor, top down, so parents
                    // start before their children.
                    for (int i = 0; i < sData.Length; i++)
                    {
                        if (lastCommonKey == sData[i])
                        {
                            passedCommonKey = true;
                        }
                        else if (passedCommonKey)
                        {
                            dicALLStates[sData[i]].start();
                        }
                    }

                }
            }
            else
            {
                // With no current state, the target starts directly, and State.start brings up its
                // inactive ancestors.
                s.start();
            }

            currentState = s;
        }
        else
        {
            throw new Exception(ctrlName + "状态机字典中不存在对应的的状态" + stateName);
        }
    }

    public void StopState(string stateName)
    {
        if (dicALLStates.ContainsKey(stateName))
        {
            State s = dicALLStates[stateName];
            // over also ends the children and, if this state was current, moves currentState to
            // its parent. An unknown name is ignored.
            s.over();
        }
    }


    void RecursionStop(State state)
    {
        //递归
        if (state.dicChilds != null)
        {
            // Children are copied into a list first, because each recursive call removes itself
            // from this dictionary, which would break the enumeration.
            List<State> lss = new List<State>();
            foreach (var item in state.dicChilds)
            {
                lss.Add(item.Value);
            }

            for (int i = 0; i < lss.Count; i++)
            {
                RecursionStop(lss[i]);
            }
        }

        #region 删除数据

        if (state.StateFather != null)
        {
            state.StateFather.dicChilds.Remove(state.StateName);
        }

        if (dicALLStates.ContainsKey(state.StateName))
        {
            dicALLStates.Remove(state.StateName);
        }

        state.dicChilds = null;
        state.path = null;
        state.StateFather = null;
        state.StateName = string.Empty;

    }

    #endregion
}
public class State
{
    #region 状态对象

    /// <summary>
    /// True from start until over. Both methods return early based on this flag, so repeated calls
    /// do nothing.
    /// </summary>
    public bool isActivity;
    public string StateName;
    public State StateFather;
    public Dictionary<string, State> dicChilds;
    public string path;

    public Action act_start;
    public Action act_over;

    public FSMCtrl fsmCtrl;

    public State(string stateName, Action _act_start = null, Action _act_over = null)
    {
        StateName = stateName;
        act_start = _act_start;
        act_over = _act_over;
        path = StateName;
    }

    #endregion

    #region 两侧无法保证瞬间同步 设置 双向同步
    /// <summary>
    /// 开始
    /// </summary>
    public void start(bool forceStart = false)
    {
        //只要进入的状态 并且父级处于激活状态 就无需向下层查找
        if (isActivity && !forceStart)
        {
            return;
        }

        // A state first starts its inactive parent, recursively, so ancestors' start actions run
        // before this one's.
        if (StateFather != null && !StateFather.isActivity)
        {
            StateFather.start();
        }

        isActivity = true;
        // Each start sets the controller's current state, so once the ancestor chain has started,
        // the innermost state is current.
        fsmCtrl.currentState = this;

        if (act_start != null) { act_start(); }

    }

    /// <summary>
    /// 结束
    /// </summary>
    public void over()
    {
        if (!isActivity)
        {
            return;
        }

        // Children end first, so their over actions run before this state's.
        if (dicChilds != null)
        {
            foreach (var item in dicChilds)
            {
                item.Value.over();
            }
        }

        isActivity = false;

        if (fsmCtrl.currentState != null && fsmCtrl.currentState == this)
        {
            fsmCtrl.currentState = StateFather;
        }

        if (act_over != null) { act_over(); }
    }
    #endregion
}
#endregion


#region FSM集合管理

public class FSMCtrlBags
{
    static Dictionary<string, FSMCtrl> dicFsmcs = new Dictionary<string, FSMCtrl>();

    /// <summary>
    /// This instance indexer reads the static dictionary, so any FSMCtrlBags object sees every
    /// controller. An unknown name throws.
    /// </summary>
    public FSMCtrl this[string indexStr]
    {
        get
        {
            FSMCtrl value = null;

            if (dicFsmcs.ContainsKey(indexStr))
            {
                value = dicFsmcs[indexStr];
            }
            else
            {
                throw new Exception("FSMCtrlBags不存在指定的索引" + indexStr);
            }

            return value;
        }
    }


    public static void AddFsmc(FSMCtrl fsmc)
    {
        if (!dicFsmcs.ContainsKey(fsmc.ctrlName))
        {
            dicFsmcs.Add(fsmc.ctrlName, fsmc);
        }
        else
        {
            throw new Exception("FSMCtrlBags已存在key:" + fsmc.ctrlName);
        }
    }

}
#endregion
