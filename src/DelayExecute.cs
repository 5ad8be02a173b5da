/*
 * Runs actions on timers through coroutines on the singleton instance. It supports a repeating
 * call with a start delay, a queue run one item after another, a single delayed call tracked by
 * key, and a wait until a predicate holds. The static methods forward to Instance, so the
 * singleton must exist first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DelayExecute : SingleFramework<DelayExecute>
{
    public Dictionary<int, Coroutine> dicCoroutines = new Dictionary<int, Coroutine>();

    #region 循环执行


    Coroutine coroutineCircle;
    public static void TodoCircle(Action action, float delayTime, float circleTime, int circleNum) { SingleFramework<DelayExecute>.Instance._TodoCircle(action, delayTime, circleTime, circleNum); }
    private void _TodoCircle(Action action, float delayTime, float circleTime, int circleNum)
    {
        coroutineCircle = StartCoroutine(CircleTodo(action, delayTime, circleTime, circleNum));
    }
    IEnumerator CircleTodo(Action action, float delayTime, float circleTime, int circleNum)
    {
        yield return new WaitForSeconds(delayTime);

        // A circleNum of 0 repeats forever; otherwise the action runs circleNum times. For
        // example, delay 1, period 2 and count 3 run it at 1, 3 and 5 seconds.
        if (circleNum == 0)
        {
            while (true)
            {
                if (action != null)
                {
                    action();
                }
                yield return new WaitForSeconds(circleTime);
            }
        }
        else
        {
            for (int i = 0; i < circleNum; i++)
            {
                if (action != null)
                {
                    action();
                }
                yield return new WaitForSeconds(circleTime);
            }
        }
    }

    #endregion





    #region 延迟执行队列任务


    Coroutine coroutineDelayQueues;
    /// <summary>
    /// Items run in order, and each delay is counted from the previous action: (A, 1) then (B, 2)
    /// runs A at 1 s and B at 3 s. The loop rechecks the count on every pass, so items enqueued
    /// after StartDelayQueues are still picked up while it runs.
    /// </summary>
    private Queue<DelayItem> DelayQueues = new Queue<DelayItem>();
    public static void EnQueue(Action action, float delayTime) { SingleFramework<DelayExecute>.Instance._EnQueue(new DelayItem(action, delayTime)); }
    private void _EnQueue(DelayItem item) { DelayQueues.Enqueue(item); }

    public static void StartDelayQueues() { SingleFramework<DelayExecute>.Instance._StartDelayQueues(); }
    private void _StartDelayQueues() { coroutineDelayQueues = StartCoroutine(DelayToDoQueues()); }

    private IEnumerator DelayToDoQueues()
    {
        while (DelayQueues.Count != 0)
        {
            DelayItem one_work = DelayQueues.Dequeue();
            yield return new WaitForSeconds(one_work.DelayTime);
            one_work.DelayAction();
        }

        StopDelayQueues();
    }

    public void StopDelayQueues() { StopCoroutine(coroutineDelayQueues); }
    #endregion


    #region 延迟一次执行

    public static void TodoOnceDelay(Action action, float delayTime) { SingleFramework<DelayExecute>.Instance.TodoOnceDelay(new DelayItem(action, delayTime)); }

    void TodoOnceDelay(DelayItem delayItem)
    {
        Coroutine coroutine = StartCoroutine(DelayToDo(delayItem));
        // The key comes from DelayItem's static counter, so each entry gets its own key.
        dicCoroutines.Add(delayItem.CoroutineKey, coroutine);
    }
    private IEnumerator DelayToDo(DelayItem delayItem)
    {
        yield return new WaitForSeconds(delayItem.DelayTime);

        delayItem.DelayAction();
        StopCoroutine(dicCoroutines[delayItem.CoroutineKey]);
        dicCoroutines.Remove(delayItem.CoroutineKey);
    }
    #endregion


    #region 延迟直到满足某条件执行任务

    Coroutine coroutineDelayUntil;
    /// <summary>
    /// object可以是null
    /// </summary>
    /// <param name="func"></param>
    /// <param name="parameter"></param>
    /// <param name="actionWaitOver"></param>
    public void DelayUntil(Func<object, bool> func, object parameter, Action actionWaitOver)
    {
        coroutineDelayUntil = StartCoroutine(Delay_Until(func, parameter, actionWaitOver));
    }

    IEnumerator Delay_Until(Func<object, bool> func, object parameter, Action actionWaitOver)
    {
        // The predicate is checked once per frame with the given parameter, which may be null.
        yield return new WaitUntil(() => func(parameter));

        if (actionWaitOver != null)
        {
            actionWaitOver();
        }
    }

    #endregion






    #region 类

    protected class DelayItem
    {
        public DelayItem(Action action, float time)
        {
            DelayAction = action;
            DelayTime = time;
            // IncrementKey is static, so keys keep increasing across all DelayItems.
            CoroutineKey = IncrementKey++;
        }
        private static int IncrementKey = 0;
        public Action DelayAction;//延迟执行的内容
        public float DelayTime;
        public int CoroutineKey;
    }

    #endregion
}
