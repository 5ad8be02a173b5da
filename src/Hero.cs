/*
 * Plain data record for one hero from the Hero JSON table; attribute picks its team buff slot.
 */
using UnityEngine;
/// <summary>
/// 英雄类
/// </summary>
public class Hero
{
    public int id;
    public string tag;
    public string teamName;
    public string name;
    public int hp;
    public int attack;
    public int defend;
    public string attackspeed;
    public int crit;
    public int miss;
    public int attribute;
    public string intro;
}
