/*
 * Loads every AudioClip under Resources/Audios into a name-keyed table and plays clips by name as
 * one-shots on either of two effect sources, the second and third children. Init must run before
 * playback.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioControl : SingleFramework<AudioControl> {

    private AudioSource audio_bg;

    private AudioSource audio_click;

    private AudioSource audio_common;

    private AudioSource audio_common2;

    private Dictionary<string, AudioClip> dicAudios = new Dictionary<string, AudioClip>();

    public override void Init() {
        AudioClip[] arrClips = Resources.LoadAll<AudioClip>("Audios");
        for (int i = 0; i < arrClips.Length; i++) {
            // Two clips with the same name make Dictionary.Add throw.
            dicAudios.Add(arrClips[i].name, arrClips[i]);
        }
        audio_bg = transform.GetChild(0).GetComponent<AudioSource>();
        audio_common = transform.GetChild(1).GetComponent<AudioSource>();
        audio_common2 = transform.GetChild(2).GetComponent<AudioSource>();
    }

    public void Switch_Common_Audio(string _strAudioType, float volumeScale = 1) {
        // Unknown names are ignored, so callers may pass any id.
        if (dicAudios.ContainsKey(_strAudioType))
            audio_common.PlayOneShot(dicAudios[_strAudioType], volumeScale);
    }

    public void Switch_Common2_Audio(string _strAudioType, float volumeScale = 1) {
        if (dicAudios.ContainsKey(_strAudioType))
            audio_common2.PlayOneShot(dicAudios[_strAudioType], volumeScale);
    }

}
