/*
 * Plain data record for one effect entry, filled by LitJson from the Effect JSON table.
 */
using UnityEngine;
using System;
/// <summary>
/// 效果类
/// </summary>
public class Effect
{
    public int id;
    public String prefabname;
    public int type;
    public string intro;
    public String suf_prefabname;
    public float  sufnum_delay;
    public int suf_continue;

}
