/*
 * A singleton kept across scenes that plays music and sound effects by key. A table maps each key
 * to a file name and a flag choosing between the "sound" asset bundle and Resources. Clips are
 * cached in clipPool by file name, loaded on first use or ahead of time by PreloadSfx. Music runs
 * on two looping AudioSources that swap roles after each cross-fade, while effects share one
 * source through PlayOneShot. On/off switches and volumes persist in PlayerPrefs, and Awake loads
 * the bundle and creates the sources before any play call needs them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valvador;
using BRIDEREN;
using UnityEngine.SceneManagement;

public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    private const string soundTablePath = "TextAsset/soundTable";
    private const string sfxPath = "Sound/Se/";
    private const string bgmPath = "Sound/Bgm/";
    private const string soundBundleName = "sound";

    /// <summary>
    /// Cross-fade length in seconds; BgmTransition also divides by it to size each frame's volume
    /// step.
    /// </summary>
    private readonly float bgmTransitionTime = 1f;

    /// <summary>
    /// Built-in table, used until LoadSoundTable replaces it. Several keys share touch_05, and
    /// because clipPool is keyed by file name they share one cached clip.
    /// </summary>
    private Dictionary<string, SoundTableProperty> soundTableData = new Dictionary<string, SoundTableProperty>()
    {
        {"BGM_INTRO", new SoundTableProperty { filename="intro_bgm", bundle = false}},
        {"BGM_MAIN", new SoundTableProperty { filename="main_bgm", bundle = false}},
        {"TEAMCREATE_SELECT", new SoundTableProperty {filename="teamcreate_select", bundle = false} },
        {"COMMON_RADIO_BTN", new SoundTableProperty {filename="touch_08", bundle = false } },
        {"TEAMCREATE_COMPLETE", new SoundTableProperty {filename="league_01", bundle = false } },
        {"TUTORIAL_LINE", new SoundTableProperty {filename = "nationalbattle_13", bundle = false } },
        {"INGAME_SKILL", new SoundTableProperty {filename = "ingame_01", bundle = false } },
        {"COMMON_BTN_01", new SoundTableProperty {filename = "touch_01", bundle = false } },
        {"COMMON_BTN_02", new SoundTableProperty {filename = "touch_02", bundle = false } },
        { "COMMON_BTN_03", new SoundTableProperty { filename = "touch_03", bundle = false } },
        { "COMMON_BTN_04", new SoundTableProperty { filename = "touch_04", bundle = false } },
        { "COMMON_BTN_05", new SoundTableProperty {filename = "touch_05", bundle = false} },
        { "COMMON_CANCEL_BTN", new SoundTableProperty {filename = "touch_05", bundle = false} },
        { "COMMON_CLOSE_BTN", new SoundTableProperty {filename = "touch_05", bundle = false} },
    };

    /// <summary>
    /// Keyed by file name, not by table key. A bundle miss can store a null entry, which
    /// GetClipInBundle retries on the next request.
    /// </summary>
    private Dictionary<string, AudioClip> clipPool = new Dictionary<string, AudioClip>();

    private AudioListener listener = null;

    private AudioSource bgmAudioSource = null;
    private AudioSource bgmTransitionTarget = null;
    private AudioSource sfxAudioSource = null;

    /// <summary>
    /// Each volume is read from PlayerPrefs once, lazily on its first get; a set also marks it as
    /// loaded so the saved value is not read back over it.
    /// </summary>
    private bool configSELoaded = false,
        configBgmLoaded = false,
        configSfxLoaded = false;

    private float globalSEVolume = 1f,
        globalBgmVolume = 1f,
        globalSfxVolume = 1f;

    /// <summary>
    /// Number of LoadSfxAsync coroutines in flight; IsLoading is true while it is above zero.
    /// </summary>
    private int loading = 0;

    #region State
    private bool m_SEState = true;
    public bool soundSEState
    {
        get
        {
            // Reads PlayerPrefs on every get, so the field only mirrors the last read. The setter
            // stores "True" or "False" through bool.ToString, and Convert.ToBoolean accepts either
            // case; a stored string that is not a boolean makes it throw FormatException.
            m_SEState = System.Convert.ToBoolean(PlayerPrefs.GetString("SoundState", "true"));
            return m_SEState;
        }
        set
        {
            m_SEState = value;
            PlayerPrefs.SetString("SoundState", value.ToString());
        }
    }

    private bool m_BGMState = true;
    public bool soundBGMState
    {
        get
        {
            m_BGMState = System.Convert.ToBoolean(PlayerPrefs.GetString("SoundBGMState", "true"));
            return m_BGMState;
        }
        set
        {
            m_BGMState = value;
            PlayerPrefs.SetString("SoundBGMState", value.ToString());
            // Turning music off mutes the current source instead of stopping it, so the playback
            // position is kept; turning it on restores the saved level.
            if (m_BGMState)
                bgmAudioSource.volume = globalBgmVolume;
            else
                bgmAudioSource.volume = 0;
        }
    }

    private bool m_SFXState = true;
    public bool soundSFXState
    {
        get
        {
            m_SFXState = System.Convert.ToBoolean(PlayerPrefs.GetString("SoundSFXState", "true"));
            return m_SFXState;
        }
        set
        {
            m_SFXState = value;
            PlayerPrefs.SetString("SoundSFXState", value.ToString());
        }
    }

    #endregion

    #region Volume

    public float seVolume
    {
        get
        {
            // Falls back to 1.0 when no value has been saved.
            if (!configSELoaded)
            {
                configSELoaded = true;
                globalSEVolume = PlayerPrefs.GetFloat("Sound", 1.0f);
            }
            return globalSEVolume;
        }
        set
        {
            // Exact comparison, so setting the same value writes nothing to PlayerPrefs.
            if (globalSEVolume != value)
            {
                configSELoaded = true;
                globalSEVolume = value;
                PlayerPrefs.SetFloat("Sound", value);
            }
        }
    }
    public float bgmVolume
    {
        get
        {
            if (!configBgmLoaded)
            {
                configBgmLoaded = true;
                globalBgmVolume = PlayerPrefs.GetFloat("BgmSound", 1f);
            }
            return globalBgmVolume;
        }
        set
        {
            if (globalBgmVolume != value)
            {
                configBgmLoaded = true;
                globalBgmVolume = value;
                PlayerPrefs.SetFloat("BgmSound", value);
                // Applied at once to the current music source while music is on and no cross-fade
                // runs; a cross-fade already running picks up the new level on its next frame.
                if (bgmAudioSource != null && soundBGMState && (bgmTransitionTarget == null || !bgmTransitionTarget.isPlaying))
                    bgmAudioSource.volume = value;
            }
        }
    }
    public float sfxVolume
    {
        get
        {
            if (!configSfxLoaded)
            {
                configSfxLoaded = true;
                globalSfxVolume = PlayerPrefs.GetFloat("SfxSound", 1f);
            }
            return globalSfxVolume;
        }
        set
        {
            if (globalSfxVolume != value)
            {
                configSfxLoaded = true;
                globalSfxVolume = value;
                PlayerPrefs.SetFloat("SfxSound", value);
            }
        }
    }
    #endregion

    private bool BgmOn
    {
        get { return Constants.configBgm; }
    }
    private bool SfxOn
    {
        get { return Constants.configSfx; }
    }

    public bool IsLoading
    {
        get { return loading > 0; }
    }
    /// <summary>
    /// Loads the bundle before creating the sources; DontDestroyOnLoad keeps the sources, listener
    /// and clip cache alive across scene loads.
    /// </summary>
    protected override void OnAwakeSingleton()
    {
        LoadAssetBundle();
        InitializeAudioSource();

        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// 사운드 테이블 하나를 읽어들인다.
    /// </summary>
    public void LoadSoundTable()
    {
        // Replaces the whole built-in table with the parsed JSON. If the loader leaves it null,
        // GetSoundTableProperty returns null for every key and nothing plays.
        TextAssetLoader.Instance.LoadJson(soundTablePath, out soundTableData);
    }

    /// <summary>
    /// Each source is created only when missing, so a second call adds nothing. Both music sources
    /// loop and the effect source does not. Clearing currentBgmClipName makes the next PlayBgm
    /// start its music even if it names the same file.
    /// </summary>
    private void InitializeAudioSource()
    {
        if (bgmAudioSource == null)
        {
            GameObject bgmAudioSourceObj = new GameObject("bgmAudioSource");
            bgmAudioSourceObj.transform.parent = transform;
            bgmAudioSource = bgmAudioSourceObj.AddComponent<AudioSource>();

            bgmAudioSource.priority = 50;
            bgmAudioSource.pitch = 1.0f;
            bgmAudioSource.loop = true;
            bgmAudioSource.playOnAwake = false;
        }

        if (bgmTransitionTarget == null)
        {
            GameObject bgmTransitionTargetObj = new GameObject("bgmTransitionTarget");
            bgmTransitionTargetObj.transform.parent = transform;
            bgmTransitionTarget = bgmTransitionTargetObj.AddComponent<AudioSource>();

            bgmTransitionTarget.priority = 50;
            bgmTransitionTarget.pitch = 1.0f;
            bgmTransitionTarget.loop = true;
            bgmTransitionTarget.playOnAwake = false;
        }

        if (sfxAudioSource == null)
        {
            GameObject sfxAudioSourceObj = new GameObject("sfxAudioSource");
            sfxAudioSourceObj.transform.parent = transform;
            sfxAudioSource = sfxAudioSourceObj.AddComponent<AudioSource>();

            sfxAudioSource.priority = 50;
            sfxAudioSource.pitch = 1.0f;
            sfxAudioSource.loop = false;
            sfxAudioSource.playOnAwake = false;
        }

        currentBgmClipName = string.Empty;
    }

    public void SetListener()
    {


        // Only acts while no listener is held. It removes the listener from the main camera, or
        // from any camera found if there is no main one, and adds one to this object so that
        // listening survives scene changes.
        if (listener == null)
        {
            Camera cam = Camera.main;
            if (cam == null) cam = FindObjectOfType(typeof(Camera)) as Camera;
            if (cam != null && cam.GetComponent<AudioListener>() != null)
            {
                Destroy(cam.GetComponent<AudioListener>());
            }
            listener = gameObject.AddComponent<AudioListener>();
        }
    }
    string currentBgmClipName;
    string beforeBgmClipName;
    string currentBgmKey;
    string beforeBgmKey;
    /// <summary>
    /// Skips null or empty keys and keys with no clip, so a missing sound never interrupts the
    /// current music.
    /// </summary>
    public void PlayBgm(string key, bool isIgnore = false)
    {
        if (string.IsNullOrEmpty(key)) return;
        AudioClip clip = GetClipByKey(key);
        if (clip != null)
        {
            // Restarts only when the file differs, when isIgnore forces it, or when the current
            // source has no clip. Two keys that map to the same file count as the same music and
            // do not restart it.
            if (currentBgmClipName != GetSoundTableProperty(key).filename || isIgnore || bgmAudioSource.clip == null)
            {
                SetListener();

                // Remembers the previous file name, and the previous key for PlayBgmBefore.
                beforeBgmClipName = currentBgmClipName;
                beforeBgmKey = currentBgmKey;
                currentBgmKey = key;
                currentBgmClipName = GetSoundTableProperty(key).filename;
                // The new clip goes on the idle source, and BgmTransition swaps the two at the
                // end. Stopping by name works only because the coroutine is also started by name,
                // and restarting it makes a new request begin its fade from zero.
                bgmTransitionTarget.clip = clip;
                StopCoroutine("BgmTransition");
                StartCoroutine("BgmTransition");
            }
        }
    }

    /// <summary>
    /// Replays the music of the previous table key passed to PlayBgm.
    /// </summary>
    public void PlayBgmBefore()
    {
        // With no earlier key, beforeBgmKey is null and PlayBgm returns at once.
        PlayBgm(beforeBgmKey);
    }

    public void StopBgm()
    {
        bgmAudioSource.Stop();
    }
    public void PlayBgmReplay()
    {
        // Play after StopBgm starts the clip again from its beginning.
        bgmAudioSource.Play();
    }

    /// <summary>
    /// Each frame, the outgoing source drops and the incoming one rises by deltaTime /
    /// bgmTransitionTime * bgmVolume. With bgmVolume 0.8 and 0.1 s frames the step is 0.08, so
    /// after ten frames the old source is at 0 and the new one at 0.8. Time counts only while music
    /// is on; while it is off the loop waits frame by frame with the volumes unchanged. At the end
    /// the old source is deactivated and emptied, and the references swap so that bgmAudioSource
    /// always names the audible one.
    /// </summary>
    IEnumerator BgmTransition()
    {
        bgmTransitionTarget.gameObject.SetActive(true);

        bgmTransitionTarget.volume = 0.0f;
        bgmTransitionTarget.Play();

        float remainTime = bgmTransitionTime;
        while (remainTime > 0f)
        {
            if (soundBGMState)
            {
                bgmAudioSource.volume -= Time.deltaTime / bgmTransitionTime * bgmVolume;

                if (bgmTransitionTarget.volume < bgmVolume)
                {
                    bgmTransitionTarget.volume += Time.deltaTime / bgmTransitionTime * bgmVolume;
                }
                remainTime -= Time.deltaTime;
            }

            yield return null;
        }

        bgmAudioSource.gameObject.SetActive(false);
        bgmAudioSource.clip = null;
        var temp = bgmAudioSource;
        bgmAudioSource = bgmTransitionTarget;
        bgmTransitionTarget = temp;
    }

    /// <summary>
    /// Picks uniformly, since the integer Range excludes its upper bound. An empty array gives
    /// index 0, and keys[0] then throws IndexOutOfRangeException.
    /// </summary>
    public void PlayRandomSound(params string[] keys)
    {
        PlaySoundByKey(keys[UnityEngine.Random.Range(0, keys.Length)]);
    }

    public void PlaySoundByKey(string key)
    {
        PlaySoundByKey(key, 1.0f);
    }

    public void PlaySoundByKey(string key, bool isLoop, bool isSameClipLoop = false)
    {
        PlaySoundByKey(key, 1.0f, 1.0f, isLoop, isSameClipLoop);
    }

    public void PlaySoundByKey(string key, float volume)
    {
        PlaySoundByKey(key, volume, 1.0f, false);
    }
    AudioClip lastClip = null;
    float lastTimestamp = 0f;

    public void PlaySoundByKey(string key, float volume, float pitch, bool isLoop, bool isSameClipLoop = false)
    {
        // Every PlaySoundByKey overload ends here, so this single check silences all effects.
        if (!soundSEState) return;

        // These keys are dropped before any lookup, even if a loaded table defines them.
        if (key == "SHOW_LINEUP"
                || key == "SHOW_SHOP"
                || key == "SHOW_TC"
                || key == "SHOW_TF"
                || key == "SHOW_TRADE"
                || key == "SHOW_INVEN") { return; }
        AudioClip clip = GetClipByKey(key);
        if (clip == null) return;

        float now = RealTime.time;
        // The same clip played again within 0.1 s is dropped: a tap at 5.00 and another at 5.05
        // play once. Different clips are never throttled by this check.
        if ((lastClip == clip) && ((lastTimestamp + 0.1f) > now)) return; // 중복 방지

        // Recorded before the volume check below, so a call that is too quiet still starts a new
        // 0.1 s window.
        lastClip = clip;
        lastTimestamp = now;

        // Scales the caller's volume by the saved level and skips results of 0.01 or less; for
        // example, 1.0 with seVolume 0.005 plays nothing.
        volume *= seVolume;

        if (clip != null && volume > 0.01f)
        {
            SetListener();

            // Plays only when the listener is enabled and its object is active in the hierarchy.
            if (listener != null && listener.enabled && listener.gameObject.activeInHierarchy)
            {
                if (sfxAudioSource != null)
                {
                    sfxAudioSource.priority = 50;
                    sfxAudioSource.pitch = pitch;
                    sfxAudioSource.loop = isLoop;
                    sfxAudioSource.PlayOneShot(clip, volume);
                }
            }
        }
    }


    /// <summary>
    /// 클립들을 읽어들인다.
    /// </summary>
    public void PreloadSfx(params string[] keys)
    {
        // Collects only the keys whose file is not yet cached and starts a single coroutine for
        // them all. Nothing is preloaded while effects are switched off.
        if (!soundSEState) return;
        List<string> loadKeys = new List<string>();
        foreach (var key in keys)
        {
            var prop = GetSoundTableProperty(key);
            if (prop != null)
            {
                string soundName = prop.filename;
                AudioClip clip;
                if (!clipPool.TryGetValue(soundName, out clip) || clip == null)
                {
                    loadKeys.Add(key);
                }
            }
        }
        if (loadKeys.Count > 0)
        {
            StartCoroutine(LoadSfxAsync(loadKeys));
        }
    }

    /// <summary>
    /// Checks the cache again because it may have filled since PreloadSfx. Requests are keyed by
    /// file name, so keys sharing a file make one request. Requests are awaited one after another,
    /// and a failed load leaves no cache entry.
    /// </summary>
    private IEnumerator LoadSfxAsync(List<string> keys)
    {
        ++loading;
        Dictionary<string, AsyncOperation> requests = new Dictionary<string, AsyncOperation>();

        foreach (var key in keys)
        {
            var prop = GetSoundTableProperty(key);
            if (prop != null)
            {
                string soundName = prop.filename;
                AudioClip clip;
                if (!clipPool.TryGetValue(soundName, out clip) || clip == null)
                {
                    AsyncOperation req;
                    if (prop.bundle)
                    {
                        req = soundAssetBundle.LoadAssetAsync<AudioClip>(soundName);
                    }
                    else
                    {
                        req = Resources.LoadAsync<AudioClip>(sfxPath + soundName);
                    }
                    requests[soundName] = req;
                }
            }
        }
        foreach (var req in requests)
        {
            if (!req.Value.isDone)
            {
                yield return req.Value;
            }
            AudioClip clip;
            // The request type tells which source it came from: ResourceRequest for Resources,
            // otherwise the bundle request.
            if (req.Value is ResourceRequest)
            {
                clip = (req.Value as ResourceRequest).asset as AudioClip;
            }
            else
            {
                clip = (req.Value as AssetBundleRequest).asset as AudioClip;
            }
            if (clip != null)
            {
                clipPool[req.Key] = clip;
            }
        }
        --loading;
    }

    public void StopSFXSound()
    {
        if (sfxAudioSource != null)
            sfxAudioSource.Stop();
    }

    /// <summary>
    /// 리소스에서 클립을 읽고, 클립풀에 등록한다.
    /// </summary>
    public AudioClip GetClipInResources(string clipname)
    {
        AudioClip clip;
        // Tries the effects folder and then the music folder. Only clips that are found are
        // cached, so a miss is searched and logged again on every call.
        if (!clipPool.TryGetValue(clipname, out clip))
        {
            clip = Resources.Load<AudioClip>(sfxPath + clipname);
            if (clip == null)
            {
                clip = Resources.Load<AudioClip>(bgmPath + clipname);
                if (clip == null)
                    UnityEngine.Debug.LogWarning("No Clip in resources : " + clipname);
            }
            if (clip != null)
            {
                clipPool.Add(clipname, clip);
            }
        }

        return clip;
    }

    /// <summary>
    /// 번들에서 클립을 읽고, 클립풀에 등록한다.
    /// </summary>
    private AudioClip GetClipInBundle(string clipname)
    {
        AudioClip clip = null;

        // Caches the result even when it is null; a null entry is reloaded on the next request
        // instead of being returned as a hit.
        if (!clipPool.TryGetValue(clipname, out clip))
        {
            clip = LoadFromBundle(clipname);
            clipPool.Add(clipname, clip);
        }
        else if (clip == null)
        {

            clipPool[clipname] = LoadFromBundle(clipname);
            clip = clipPool[clipname];

        }

        return clip;
    }

    private AudioClip LoadFromBundle(string clipname)
    {
        // Loads the bundle on first need if it is not loaded yet.
        if (soundAssetBundle == null)
        {
            LoadAssetBundle();
        }
        AudioClip clip = null;
        clip = soundAssetBundle.LoadAsset<AudioClip>(clipname);
        if (clip == null)
            UnityEngine.Debug.LogWarning("No Clip in bundle : " + clipname);
        return clip;
    }
    private AssetBundle soundAssetBundle;

    public void LoadAssetBundle()
    {
        string bundleName = soundBundleName;
        string soundFilePath = null;
        // In the editor the bundle is read from a fixed project-relative Android build path; on
        // devices the path comes from AssetBundleInfo.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.LinuxEditor)
        {
            soundFilePath = string.Format("AssetBundles/Android/{0}.unity3d", bundleName);
        }
        else
        {
            AssetBundleInfo bundlInfo = AssetBundleInfo.Load(bundleName);
            if (bundlInfo != null) soundFilePath = bundlInfo.FilePath;
        }
        soundAssetBundle = AssetBundle.LoadFromFile(soundFilePath);
    }

    /// <summary>
    /// Chooses the bundle or Resources by the table flag. An unknown key logs a warning and returns
    /// null.
    /// </summary>
    public AudioClip GetClipByKey(string key)
    {
        SoundTableProperty prop = GetSoundTableProperty(key);
        if (prop != null)
        {
            return prop.bundle ? GetClipInBundle(prop.filename) : GetClipInResources(prop.filename);
        }
        else
        {
            return null;
        }
    }

    private SoundTableProperty GetSoundTableProperty(string key)
    {
        // A null table returns null without a warning, unlike a key that is simply missing.
        if (soundTableData == null)
        {
            return null;
        }
        SoundTableProperty result = null;
        if (!soundTableData.TryGetValue(key, out result))
        {
            UnityEngine.Debug.LogWarning("Missing Sound Clip Key : " + key);
        }
        return result;
    }

    /// <summary>
    /// Sound Instance를 깨끗하게 만든다.
    /// </summary>
    public void UnloadAudioClip()
    {
        // Empties the cache only: the bundle stays loaded, and clips already assigned to sources
        // keep playing.
        clipPool.Clear();
    }
}
