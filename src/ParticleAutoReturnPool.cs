/*
 * When isAutoReturnPool is set, each time the object is enabled a coroutine waits until none of
 * its child particle systems are playing, then passes the object to C_Pool.ReturnPool.
 */
using System.Collections;
using UnityEngine;

public class ParticleAutoReturnPool : MonoBehaviour
{
    public bool isAutoReturnPool = false;

    Coroutine corotAutoDestory;
    void OnEnable()
    {
        if (isAutoReturnPool)
            corotAutoDestory = StartCoroutine(AutoDestory());
    }
    IEnumerator AutoDestory()
    {
        // Only active children, looked up at enable time.
        ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>();
        yield return new WaitUntil(() =>
        {
             bool isStart = false;
            for (int i = 0; i < pss.Length; i++)
            {
                if (pss[i].isPlaying)
                {
                    isStart = true;
                }
            }
            // If no system is playing when first checked, the object is returned right away.
            return isStart == false;
        });
        C_Pool.ReturnPool(this.gameObject);
    }
    void OnDisable()
    {

    }
}
