/*
 * Dispatches events by code. On Awake, each MonoBehaviour returned by C_FindObjectsEX that
 * implements ED_IEventTrigger is grouped into a list under the code it reports. TriggerEvent then
 * calls ResponseEvent on each listener for that code, in the order they were found, passing the
 * data array through.
 */
using System.Collections.Generic;
using UnityEngine;


public class ED_EventManager : SingleFramework<ED_EventManager> {

    Dictionary<ED_EventCode, List<ED_IEventTrigger>> dicC_MonoBehaviours = new Dictionary<ED_EventCode, List<ED_IEventTrigger>>();

    /// <summary>
    /// Listeners are collected only here, so triggers created after Awake receive nothing.
    /// </summary>
    protected override void Awake()
    {
        List<MonoBehaviour> monoB = SingleFramework<C_FindObjectsEX>.Instance.FindMonoBehavioursInterfaceOfT<ED_IEventTrigger>();

        for (int i = 0; i < monoB.Count; i++)
        {
            ED_IEventTrigger t = (ED_IEventTrigger)monoB[i];
            if (dicC_MonoBehaviours.ContainsKey(t.ed_EventCodeEnum))
            {
                dicC_MonoBehaviours[t.ed_EventCodeEnum].Add(t);
            }
            else
            {
                List<ED_IEventTrigger> lst = new List<ED_IEventTrigger>();
                lst.Add(t);
                dicC_MonoBehaviours.Add(t.ed_EventCodeEnum, lst);
            }
        }
    }

    public void TriggerEvent(ED_EventCode code,params object[] data)
    {
        if (dicC_MonoBehaviours.ContainsKey(code))
        {
            List<ED_IEventTrigger> lst = dicC_MonoBehaviours[code];
            for (int i = 0; i < lst.Count; i++)
            {
                lst[i].ResponseEvent(data);
            }
        }
    }

}
