/*
 * Plays a "show" animation, restarted from its start, on one of twelve child Animators chosen by
 * side and index.
 */
using System.Collections.Generic;
using UnityEngine;

public class BufferEffects : SingleFramework<BufferEffects> {
    Dictionary<int, Animator> dics=new Dictionary<int, Animator>();
    public override void Init() {
        // Children alternate sides: child 2k is keyed -(k+1), and child 2k+1 is keyed k+1.
        dics.Add(-1,transform.GetChild(0).GetComponent<Animator>());
        dics.Add(1,transform.GetChild(1).GetComponent<Animator>());
        dics.Add(-2,transform.GetChild(2).GetComponent<Animator>());
        dics.Add(2,transform.GetChild(3).GetComponent<Animator>());
        dics.Add(-3,transform.GetChild(4).GetComponent<Animator>());
        dics.Add(3,transform.GetChild(5).GetComponent<Animator>());
        dics.Add(-4,transform.GetChild(6).GetComponent<Animator>());
        dics.Add(4,transform.GetChild(7).GetComponent<Animator>());
        dics.Add(-5,transform.GetChild(8).GetComponent<Animator>());
        dics.Add(5,transform.GetChild(9).GetComponent<Animator>());
        dics.Add(-6,transform.GetChild(10).GetComponent<Animator>());
        dics.Add(6,transform.GetChild(11).GetComponent<Animator>());
    }

    public void showBuffer(int sideFlag,int index) {
        try {
            if (sideFlag ==-1|| sideFlag == 1) {
                // The key is (1 + index) × sideFlag, so side -1 with index 2 plays child 4.
                // Indexes outside 0 to 5 miss the table, and the exception is swallowed.
                dics[(1+index) * sideFlag].Play("show", 0, 0);
            }
        }catch {

        }
    }
}
