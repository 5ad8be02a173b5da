/*
 * In Awake, gathers the IExecOrder components on the MonoBehaviours that C_FindObjectsEX reports
 * and keeps the first of each concrete type name. It then sorts them by ExecuteOrderNum ascending
 * and calls OrderInit on each in that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExecutionPipeline : SingleFramework<ExecutionPipeline>
{
    public List<IExecOrder> lstExecuteOrders = new List<IExecOrder>();

    protected override void Awake()
    {
        GetPipelineLstInfo();

        ExecutingPipeline();//执行

    }

    private void GetPipelineLstInfo()
    {
        List<MonoBehaviour> lstBehaviour = SingleFramework<C_FindObjectsEX>.Instance.FindMonoBehavioursInterfaceOfT<IExecOrder>();

        for (int i = 0; i < lstBehaviour.Count; i++)
        {
            IExecOrder[] IExecOrders = lstBehaviour[i].GetComponents<IExecOrder>();
            for (int j = 0; j < IExecOrders.Length; j++)
            {
                // Components whose type name is already listed are skipped.
                if (!lstExecuteOrders.Exists(X=>X.GetType().Name== IExecOrders[j].GetType().Name))
                {
                    lstExecuteOrders.Add(IExecOrders[j]);
                }
            }
        }


   
    }

    public void ExecutingPipeline()
    {
        lstExecuteOrders.Sort((x, y) => x.ExecuteOrderNum - y.ExecuteOrderNum);
 
        lstExecuteOrders.ForEach(X => { X.OrderInit(); });
    }
}
