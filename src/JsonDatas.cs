/*
 * Parses the Hero and Effect JSON tables from Resources once with LitJson, then indexes heroes by
 * tag and effects by id.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class JsonDatas:SingleFramework<JsonDatas>
{
    public Dictionary<string, Hero> dicHeros = new Dictionary<string, Hero>();

    public Dictionary<int, Effect> dicEffects = new Dictionary<int, Effect>();


    /// <summary>
    /// 初始化一次Json数据放在字典里
    /// </summary>
    public override void Init()
    {
        #region 解析英雄json文件
        //方式1
        List<Hero> heros = JsonMapper.ToObject<List<Hero>>(Resources.Load<TextAsset>("Json/Hero").text);
        for (int i = 0; i < heros.Count; i++)
        {
            // Dictionary.Add throws on a repeated tag, which stops Init before effects load; a
            // repeated effect id throws in the same way.
            dicHeros.Add(heros[i].tag, heros[i]);
        }
        #endregion
        #region 解析效果json文件
        //方式2
        List<Effect> effects = JsonMapper.ToObject<List<Effect>>(Resources.Load<TextAsset>("Json/Effect").text);
        for (int i = 0; i < effects.Count; i++)
        {
            dicEffects.Add(effects[i].id, effects[i]);
        }
        #endregion
    }
}
