/*
 * Slides short messages leftward using a fixed pool of Text children. TipAddLeft puts a message on
 * an idle text or, if none is idle, holds the string. A coroutine starts one queued text every
 * interval, tweening it to the X offset. When a text arrives, it is reset and either refilled from
 * the held strings or returned to the idle queue. Once every text is idle, the coroutine stops and
 * the container hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TipLeftADDModular : SingleFramework<TipLeftADDModular>
{
    GameObject _gameobj_TipLeftADD_Modular;
    Queue<Text> queueTipLeftOns = new Queue<Text>();
    Queue<Text> queueTipLeftOffs = new Queue<Text>();
    /// <summary>
    /// Strings waiting for a free text; with three children, five quick calls leave two strings
    /// here until the first slide ends at 5 s.
    /// </summary>
    Queue<string> queueTipLeftStrings = new Queue<string>();
    bool tipAddLeftIsActivity = false;
    Coroutine coroutineAddLeft;
    int allAddLeftItemCounter;
    /// <summary>
    /// 动画移动时间
    /// </summary>
    public float moveXtime = 5f;
    /// <summary>
    /// 下一个元素时间间隔
    /// </summary>
    public float intervalLeftTime = 1.6f;
    /// <summary>
    /// X轴 x移动距离
    /// </summary>
    public float moveXDistance = -3800f;
    Color defaultColor = new Color(1, 1, 1, 1);

    public override void Init()
    {
        _gameobj_TipLeftADD_Modular = transform.GetChild(0).gameObject;
        for (int i = 0; i < _gameobj_TipLeftADD_Modular.transform.childCount; i++)
        {
            queueTipLeftOffs.Enqueue(_gameobj_TipLeftADD_Modular.transform.GetChild(i).GetComponent<Text>());
        }
        // Pool size; the idle queue reaching this count is the stop condition.
        allAddLeftItemCounter = _gameobj_TipLeftADD_Modular.transform.childCount;
    }

    bool TipAddLeftIsActivity {
        get { return tipAddLeftIsActivity; }
        set
        {
            if (value)
            {
                _gameobj_TipLeftADD_Modular.gameObject.SetActive(true);
                coroutineAddLeft = StartCoroutine(AddLeftItem());
            }
            else
            {
                // Only set to false from a tween callback, after every text is back in the idle
                // queue.
                StopCoroutine(coroutineAddLeft);
                _gameobj_TipLeftADD_Modular.gameObject.SetActive(false);
            }
            tipAddLeftIsActivity = value;
        }
    }

    IEnumerator AddLeftItem()
    {
        while (true)
        {
            yield return new WaitUntil(() => queueTipLeftOns.Count > 0);

            if (queueTipLeftOns.Count > 0)
            {
                var txt = queueTipLeftOns.Dequeue();
                txt.color = defaultColor;
                txt.gameObject.SetActive(true);
                txt.transform.DOLocalMoveX(moveXDistance, moveXtime).SetEase(Ease.Linear).OnComplete(() => {
                    txt.gameObject.SetActive(false);
                    // Reset so that the reused text starts its next slide from the origin.
                    txt.transform.localPosition = Vector3.zero;
                    if (queueTipLeftStrings.Count > 0)
                    {
                        txt.text = queueTipLeftStrings.Dequeue();
                        queueTipLeftOns.Enqueue(txt);
                    }
                    else
                    {
                        queueTipLeftOffs.Enqueue(txt);
                    }
                    if (queueTipLeftOffs.Count == allAddLeftItemCounter)
                        TipAddLeftIsActivity = false;
                });
                // With 5 s slides started every 1.6 s, starts at 0, 1.6, 3.2 and 4.8 mean at most
                // four texts move at once.
                yield return new WaitForSeconds(intervalLeftTime);
            }

        }
    }

    public void TipAddLeft(string content)
    {

        if (queueTipLeftOffs.Count > 0)
        {
            var txt = queueTipLeftOffs.Dequeue();
            txt.text = content;
            queueTipLeftOns.Enqueue(txt);
        }
        else
        {
            queueTipLeftStrings.Enqueue(content);
        }


        // The flag guard keeps a second coroutine from being started.
        if (!tipAddLeftIsActivity)
        {
            TipAddLeftIsActivity = true;
        }
    }


}
