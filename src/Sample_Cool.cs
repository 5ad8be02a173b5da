/*
 * Loads every sprite from one bundle in the streaming assets folder into the sprite dictionary, as
 * entry 202 in AsyncLoadManager's pipeline.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using LitJson;

public class Sample_Cool : Sprites_Cool<Sample_Cool>
{
    public CoroutineInfo coroutineInfo;


    public override void Init()
    {
        // The CoroutineInfo constructor registers the entry before the coroutine starts. The
        // handle is stored so the pipeline can stop the coroutine when the batch finishes.
        this.coroutineInfo = new CoroutineInfo(202);
        this.coroutineInfo.coroutine = StartCoroutine(this.LoadAll());
    }

    IEnumerator LoadAll()
    {
        string Path = GeneralVariable.StreamingAssetsPathWWW + "ABS/sprites/uis";
        WWW www = new WWW(Path);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            AssetBundleRequest assetBundleRequest = www.assetBundle.LoadAllAssetsAsync<Sprite>();
            yield return assetBundleRequest;

            try
            {
                if (assetBundleRequest.isDone)
                {
                    for (int index = 0; index < assetBundleRequest.allAssets.Length; index++)
                    {
                        string spriteName = assetBundleRequest.allAssets[index].name;
                        _Sprite sp = new _Sprite(index, spriteName, assetBundleRequest.allAssets[index] as Sprite);
                        // Dictionary.Add throws on a repeated sprite name; the catch then shows a
                        // message, and Over is not set.
                        this.dicSprites.Add(spriteName, sp);
                    }
                    this.coroutineInfo.coroutineState = CoroutineState.Over;
                }
            }
            catch (Exception ex)
            {
                ShowTip.ShowPanelMessage_Text("error:" + ex.Message, null, "提示信息", "我知道了");
            }
        }
        else
        {
            ShowTip.ShowPanelMessage_Text("error:" + www.error, null, "提示信息", "我知道了");
            // A failed request still reports Over, so the batch count can complete.
            this.coroutineInfo.coroutineState = CoroutineState.Over;
        }
    }
}
