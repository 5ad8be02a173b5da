/*
 * Floats messages upward using a pool of Text children. Each message takes an idle text or waits
 * as a string. A coroutine releases one ready text every interval to rise linearly while it fades.
 * Each finished text is reset and either refilled from the waiting strings or returned to the idle
 * queue; when all texts are idle, the coroutine stops and the container hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TipUpADDModular : SingleFramework<TipUpADDModular>
{
    GameObject _gameobj_TipUpADD_Modular;
    /// <summary>
    /// Texts that already hold a message, in the order they will rise.
    /// </summary>
    Queue<Text> queueTipUpOns = new Queue<Text>();
    Queue<Text> queueTipUpOffs = new Queue<Text>();
    /// <summary>
    /// Overflow messages, consumed only when a rise finishes.
    /// </summary>
    Queue<string> queueTipUpStrings = new Queue<string>();
    bool tipAddUpIsActivity = false;
    Coroutine coroutineAddUp;
    int allAddUpItemCounter;
    /// <summary>
    /// 动画移动时间
    /// </summary>
    public float moveYtime = 2.5f;
    /// <summary>
    /// 下一个元素时间间隔
    /// </summary>
    public float intervalUpTime = 0.75f;
    /// <summary>
    /// y轴y移动距离
    /// </summary>
    public float noveYDistance = 360;

    Color defaultColor = new Color(1, 1, 1, 1);

    public override void Init()
    {
        _gameobj_TipUpADD_Modular = transform.GetChild(0).gameObject;
        for (int i = 0; i < _gameobj_TipUpADD_Modular.transform.childCount; i++)
        {
            queueTipUpOffs.Enqueue(_gameobj_TipUpADD_Modular.transform.GetChild(i).GetComponent<Text>());
        }
        // Pool size; the idle queue matching this count means nothing is showing.
        allAddUpItemCounter = _gameobj_TipUpADD_Modular.transform.childCount;
    }
    bool TipAddUpIsActivity {
        get { return tipAddUpIsActivity; }
        set
        {
            if (value)
            {
                _gameobj_TipUpADD_Modular.gameObject.SetActive(true);
                coroutineAddUp = StartCoroutine(AddUpItem());
            }
            else
            {
                // Reached only from a finished tween, once every text is idle.
                StopCoroutine(coroutineAddUp);
                _gameobj_TipUpADD_Modular.gameObject.SetActive(false);
            }
            tipAddUpIsActivity = value;
        }
    }

    IEnumerator AddUpItem()
    {
        while (true)
        {
            yield return new WaitUntil(() => queueTipUpOns.Count > 0);

            if (queueTipUpOns.Count > 0)
            {
                var txt = queueTipUpOns.Dequeue();
                txt.color = defaultColor;
                txt.gameObject.SetActive(true);

                // This 3 s fade outlasts the 2.5 s rise, so a text is hidden before it reaches
                // full transparency.
                txt.DOFade(0,3);
                
                txt.transform.DOLocalMoveY(noveYDistance, moveYtime).SetEase(Ease.Linear).OnComplete(() => {
                    txt.gameObject.SetActive(false);
                    // Back to the origin so that the next rise starts from the same spot.
                    txt.transform.localPosition = Vector3.zero;
                    if (queueTipUpStrings.Count > 0)
                    {
                        txt.text = queueTipUpStrings.Dequeue();
                        queueTipUpOns.Enqueue(txt);
                    }
                    else
                    {
                        queueTipUpOffs.Enqueue(txt);
                    }
                    if (queueTipUpOffs.Count == allAddUpItemCounter)
                        TipAddUpIsActivity = false;
                });
                // Rises of 2.5 s started every 0.75 s overlap at most four at a time, at 0, 0.75,
                // 1.5 and 2.25 s.
                yield return new WaitForSeconds(intervalUpTime);
            }

        }
    }

    public void TipAddUp(string content)
    {
        if (queueTipUpOffs.Count > 0)
        {
            var txt =queueTipUpOffs.Dequeue();
            txt.text = content;
            queueTipUpOns.Enqueue(txt);
        }
        else
        {
            queueTipUpStrings.Enqueue(content);
        }

        if (!tipAddUpIsActivity) { TipAddUpIsActivity = true; }
    }

}
