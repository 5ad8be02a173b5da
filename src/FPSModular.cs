/*
 * Shows a frame-rate counter. StartFpsCheck shows the label and starts one coroutine, which
 * averages frames over each updateInterval of real time. StopFpsCheck stops it and hides the
 * label.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FPSModular : SingleFramework<FPSModular>
{
    /// <summary>
    /// 刷新间隔
    /// </summary>
    public float updateInterval = 0.5f;
    Text _Text_Fps;
    Coroutine coroutineFps;

    public override void Init()
    {
        _Text_Fps = transform.GetChild(0).GetComponent<Text>();
    }

    public void StartFpsCheck()
    {
        // A second start while one is running does nothing, so only one coroutine writes the
        // label.
        if (coroutineFps != null) { return; }
        _Text_Fps.gameObject.SetActive(true);
        _Text_Fps.text = "FPS:";
        coroutineFps = StartCoroutine(UpdateFps());
    }

    public void StopFpsCheck()
    {
        if (coroutineFps != null) { StopCoroutine(coroutineFps); coroutineFps = null; }
        _Text_Fps.gameObject.SetActive(false);
    }

    IEnumerator UpdateFps()
    {
        int frames = 0;
        float timeCounter = 0;
        while (true)
        {
            yield return null;
            frames++;
            // Unscaled time keeps the count right when Time.timeScale changes. For example, 16
            // frames in 0.52 s shows FPS:31.
            timeCounter += Time.unscaledDeltaTime;
            if (timeCounter >= updateInterval)
            {
                _Text_Fps.text = "FPS:" + Mathf.RoundToInt(frames / timeCounter);
                frames = 0;
                timeCounter = 0;
            }
        }
    }
}
