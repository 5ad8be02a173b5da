/*
 * Drives every ParticleSystem and legacy Animation under this object, inactive children included,
 * as one effect that can loop, play once or stop. The component arrays are looked up on first use
 * and then cached.
 */
using UnityEngine;

/// <summary>
/// 脚本用于单一的特效播放 这样集成在一起 使用跟方便
/// </summary>
public class ParticleAndAnimation : MonoBehaviour
{

    ParticleSystem[] _pss;
    ParticleSystem[] pss
    {
        get
        {
            // Fetched once; children added later are not picked up.
            if(_pss == null)
            {
                _pss = GetComponentsInChildren<ParticleSystem>(true);
            }
            return _pss;
        }
    }

    Animation[] _anis;
    Animation[] anis
    {
        get
        {
            if (_anis == null)
            {
                _anis = GetComponentsInChildren<Animation>(true);
            }
            return _anis;
        }
    }

    /// <summary>
    /// 播放特效 循环
    /// </summary>
    public void PlayLoop()
    {
        foreach (var item in pss)
        {
            // The main module is a handle, so setting loop on this local still changes the
            // particle system.
            var main = item.main;
            main.loop = true;
            item.Play();
        }
        foreach (var item in anis)
        {
            // Set before Play so the default clip uses this wrap mode.
            item.wrapMode = WrapMode.Loop;
            item.Play();
        }
    }

    /// <summary>
    /// 播放特效 一次
    /// </summary>
    public void PlayOnce()
    {
        foreach (var item in pss)
        {
            var main = item.main;
            main.loop = false;
            item.Play();
        }
        foreach (var item in anis)
        {
            item.wrapMode = WrapMode.Once;
            item.Play();
        }
    }
    /// <summary>
    /// 停止特效播放
    /// </summary>
    public void StopPlay()
    {
        foreach (var item in pss)
        {
            var main = item.main;
            // Looping is cleared before Stop, which by default stops emission and lets existing
            // particles finish.
            main.loop = false;
            
            item.Stop();
        }
        foreach (var item in anis)
        {
            item.Stop();
        }
    }
}
