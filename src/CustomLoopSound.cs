/*
 * Plays a SoundManager clip whenever the object is enabled, either looping forever or replaying it
 * a fixed number of times. It can optionally be stopped after a set playing time.
 */
using System.Collections;
using Valvador;
using UnityEngine;

public class CustomLoopSound : MonoBehaviour
{
    public string key;

    /// <summary>
    /// Zero or less loops the AudioSource endlessly; a positive value plays the clip that many
    /// times back to back.
    /// </summary>
    public int loopCycle; //반복 횟수

    public float playTime; //재생 시간 체크
    private AudioSource audioSource;

    public bool isIngame = false;

    void Initialize()
    {
        // The AudioSource is created on the first OnEnable, and its volume and mute are read only
        // then.
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.loop = loopCycle <= 0;
        audioSource.priority = 50;
        audioSource.pitch = 1f;
        audioSource.playOnAwake = false;
        // In-game sounds play at a fifth of the effect volume; for example, 0.5 becomes 0.1.
        audioSource.volume = isIngame ? SoundManager.Instance.seVolume * 0.2f : SoundManager.Instance.seVolume;
        audioSource.mute = !SoundManager.Instance.soundSEState;
        if (!string.IsNullOrEmpty(key))
        {
            audioSource.clip = SoundManager.Instance.GetClipByKey(key);
        }
    }

    void OnEnable()
    {
        if (audioSource == null) Initialize();

        if (audioSource.clip != null)
        {
            // Nothing plays without a clip, but the stop timer below still starts.
            if(loopCycle > 0)
                StartCoroutine("PlayLoop");
            else
                audioSource.Play();
        }

        if(playTime > 0)
            StartCoroutine("StopTimer");
    }

    /// <summary>
    /// With loopCycle 3, it plays three times, waiting one clip length between starts.
    /// </summary>
    IEnumerator PlayLoop()
    {
        for (int i = 0;  i< loopCycle; i++)
        {
            audioSource.Play();
            yield return new WaitForSeconds(audioSource.clip.length);
        }
    }

    IEnumerator StopTimer()
    {
        yield return new WaitForSeconds(playTime);

        StopLoopSound();
    }

    /// <summary>
    /// Stops both the counted loop and any current playback; audioSource exists only after OnEnable
    /// has run.
    /// </summary>
    public void StopLoopSound()
    {
        StopCoroutine("PlayLoop");
        audioSource.Stop();
    }  
}
