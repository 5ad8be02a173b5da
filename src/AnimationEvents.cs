/*
 * Turns an integer effect id into a pooled visual effect aimed at the opposing fighter, plays its
 * sound and deals the resulting damage through the opponent's AttachModel. NewEvent places the
 * effect by its type. ShowHurt rolls damage from both fighters' stats, waits the effect's delay
 * and deals it in ticks.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class AnimationEvents : MonoBehaviour {

    [HideInInspector]
    public MyAI selfAI;

    System.Random rand = new System.Random(DateTime.Now.Millisecond);

    Coroutine coroutine;

    void Awake() {
        selfAI = GetComponent<MyAI>();
    }

    void NewEvent(int val) {
        try {
            var effect = SingleFramework<JsonDatas>.Instance.dicEffects[val];
            var effectObj = SingleFramework<C_Pool>.Instance[effect.prefabname].DePool();
            // Type 1 plays on the opponent's sufpos and type 2 at its root. Type 3 flies from
            // shotpos to the opponent. Type 4 plays at shotpos facing it. Types 1, 2 and 4 start
            // damage at once.
            if (effect.type == 1) {
                effectObj.transform.position = selfAI.enemyAI.sufpos.position;
                effectObj.GetComponentInChildren<ParticleSystem>().Play(true);
                coroutine = StartCoroutine(ShowHurt(effect));
                SingleFramework<AudioControl>.Instance.Switch_Common_Audio(val.ToString());

            }else if(effect.type == 2) {
                effectObj.transform.position = selfAI.enemyAI.transform.position;
                effectObj.GetComponentInChildren<ParticleSystem>().Play(true);
                coroutine = StartCoroutine(ShowHurt(effect));
                SingleFramework<AudioControl>.Instance.Switch_Common_Audio(val.ToString());
            }
            else if (effect.type == 3) {
                SingleFramework<AudioControl>.Instance.Switch_Common_Audio(val.ToString());
                effectObj.transform.position = selfAI.shotpos.position;
                effectObj.transform.LookAt(selfAI.enemyAI.sufpos);
                // Projectile damage comes only on arrival, and only when suf_prefabname is not
                // "0". That string is then the id of a follow-up impact effect, its pool key and
                // its sound name.
                effectObj.transform.DOMove(selfAI.enemyAI.sufpos.position, 0.3f).OnComplete(()=> {
                    C_Pool.ReturnPool(effectObj);
                    if (effect.suf_prefabname != "0" && selfAI.enemyAI != null) {
                        var effect_suf1 = SingleFramework<JsonDatas>.Instance.dicEffects[int.Parse(effect.suf_prefabname)];
                        var effectObj_suf1 = SingleFramework<C_Pool>.Instance[effect.suf_prefabname].DePool();
                        effectObj_suf1.GetComponentInChildren<ParticleSystem>().Play(true);
                        if (effect_suf1.type == 1) {
                            effectObj_suf1.transform.position = selfAI.enemyAI.sufpos.position;
                        }else if(effect_suf1.type == 2) {
                            effectObj_suf1.transform.position = selfAI.enemyAI.transform.position;
                        }

                        if (selfAI.enemyAI.gameObject.activeSelf) {
                            // Damage still uses the projectile's effect data, not the follow-up's.
                            coroutine = StartCoroutine(ShowHurt(effect));
                        }
                        SingleFramework<AudioControl>.Instance.Switch_Common_Audio(effect.suf_prefabname);

                    }
                });
            } else if (effect.type == 4) {
                effectObj.transform.position = selfAI.shotpos.position;
                effectObj.transform.LookAt(selfAI.enemyAI.sufpos);
                effectObj.GetComponentInChildren<ParticleSystem>().Play(true);
                coroutine = StartCoroutine(ShowHurt(effect));
                SingleFramework<AudioControl>.Instance.Switch_Common_Audio(val.ToString());
            }
        } catch (Exception e) { Debug.LogException(e); }
    }

    IEnumerator ShowHurt(Effect effect) {
        if (selfAI.selfTrackabler == null || selfAI.enemyAI.selfTrackabler == null) {
            yield break;
        }
        
        //暴击
        var _hurt = rand.Next(95, 106) / 100.0f * (selfAI.model.attack * (1 - selfAI.enemyAI.model.defend * 6.0f / (selfAI.enemyAI.model.defend * 6.0f + 100)));

        // Base damage is attack × (1 - 6d / (6d + 100)), scaled by a random 0.95 to 1.05. Attack
        // 100 against defend 10 gives 100 × (1 - 60/160) = 62.5 at factor 1.
        bool isCrit = false;
        bool isMiss = false;
        // crit and miss are percentages compared with a roll of 0 to 99. A crit doubles and rounds
        // up, so 62.5 gives 125, and a later miss zeroes even a crit.
        if (rand.Next(100) < selfAI.model.crit) {
            _hurt = Mathf.CeilToInt(_hurt * 2.0f);
            isCrit = true;
        }

        if (rand.Next(100) < selfAI.enemyAI.model.miss) {
            _hurt = 0;
            isMiss = true;
        }


        yield return new WaitForSeconds(effect.sufnum_delay);

        // The total is split over suf_continue ticks, each rounded up: 125 over 3 ticks gives 42.
        _hurt = Mathf.CeilToInt(_hurt * 1.0f / effect.suf_continue);

        // A GameControler crit overrides every roll, including a miss, with 99999 per tick.
        if (SingleFramework<GameControler>.Instance.IsCrit(selfAI.sideFlag)) {
            _hurt = 99999f;
            isCrit = true;
            isMiss = false;
            BasePager<MainPager>.Instance.TriggerBuffer(selfAI.sideFlag, 1);
        }

        //勇气
        if (SingleFramework<GameControler>.Instance.isCourage(selfAI.sideFlag)) {
            // Courage scales the per-tick value last, so 42 becomes 58.8 and shows as 58.
            _hurt *= 1.4f;
        }


        // Each tick lowers the opponent's hp and, when isSuckBlood holds, heals the attacker 40%
        // of it. Ticks stop once the opponent's death clears the link.
        for (int i = 0; i < effect.suf_continue; i++) {
            if (selfAI.enemyAI == null) {
                break;
            }
            if (isMiss) {
                selfAI.enemyAI.attachModel.ShowMiss();
            } else {
                if (isCrit) {
                    selfAI.enemyAI.attachModel.ShowCritNum((int)_hurt);
                    if (SingleFramework<GameControler>.Instance.isSuckBlood(selfAI.sideFlag)) {
                        selfAI.attachModel.ShowAddNum((int)(_hurt * 0.4f));
                    }
                } else {
                    selfAI.enemyAI.attachModel.ShowSubNum((int)_hurt);
                    if (SingleFramework<GameControler>.Instance.isSuckBlood(selfAI.sideFlag)) {
                        selfAI.attachModel.ShowAddNum((int)(_hurt * 0.4f));
                    }
                }
            }
            yield return new WaitForSeconds(0.2f);
        }

        StopCoroutine("ShowHurt");
    }

    /// <summary>
    /// Plays the given child of the second child and a sound named after it. Any failure is
    /// silently ignored.
    /// </summary>
    void show_dg(int index_dg) {
        try {
            var dg = transform.GetChild(1).GetChild(index_dg);
            dg.GetComponent<ParticleSystem>().Play(true);
            SingleFramework<AudioControl>.Instance.Switch_Common2_Audio(dg.name);
        } catch { }
    }
}
