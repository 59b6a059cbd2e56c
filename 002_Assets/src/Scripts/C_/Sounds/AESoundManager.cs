using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's sound player: effects by name and the background music by number ("music_&lt;n&gt;"), loaded from the
/// audio resources and played on its own sources, as the player's settings R.Sfx and R.Music allow.
/// </summary>
public class AESoundManager : MonoBehaviour
{
    private static AESoundManager instance;

    private readonly Dictionary<string, AudioSource> effects = new Dictionary<string, AudioSource>();
    private AudioSource music;

    public int CurrentMusic { get; private set; }

    public static AESoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("_ae-sound-manager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AESoundManager>();
            }
            return instance;
        }
    }

    public static void Destroy()
    {
        if (instance != null)
        {
            Destroy(instance.gameObject);
            instance = null;
        }
    }

    void Awake()
    {
        CurrentMusic = -1;
        music = gameObject.AddComponent<AudioSource>();
        music.loop = true;
    }

    // the source playing the effect (a looping one is stopped through it), or null
    public AudioSource PlaySFX(string name, bool loop = false, float delay = 0f)
    {
        if (!R.Sfx)
            return null;
        AudioSource source;
        if (!effects.TryGetValue(name, out source))
        {
            var clip = ResourcesLoader.Load<AudioClip>(name, ResourcesLoaderType.Audio);
            if (clip == null)
            {
                Debug.LogWarning("AESoundManager: no sound '" + name + "'");
                return null;
            }
            source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            effects[name] = source;
        }
        source.loop = loop;
        source.volume = SoundManager.sharedManager.sfx.volume;
        if (delay > 0f)
            StartCoroutine(coPlay(source, delay));
        else
            source.Play();
        return source;
    }

    IEnumerator coPlay(AudioSource source, float delay)
    {
        yield return new WaitForSeconds(delay);
        source.Play();
    }

    // keepIfPlaying: a chamber entered with the music already playing leaves it running
    public void PlayMusic(int index, bool keepIfPlaying = false)
    {
        if (keepIfPlaying && index == CurrentMusic && music.isPlaying)
            return;
        CurrentMusic = index;
        music.Stop();
        music.clip = ResourcesLoader.Load<AudioClip>("music_" + index, ResourcesLoaderType.Audio);
        music.volume = SoundManager.sharedManager.music.volume;
        if (R.Music)
            music.Play();
    }

    public void PauseMusic(bool pause)
    {
        if (pause)
            music.Stop();
        else if (R.Music && CurrentMusic >= 0)
            music.Play();
    }

    public void StopMusic()
    {
        music.Stop();
        CurrentMusic = -1;
    }
}

/// <summary>
/// The battle's music: the battle theme while a battle runs.
/// </summary>
public static class BackgroundMusic
{
    public const int BattleMusic = 1;

    public static void Play()
    {
        AESoundManager.Instance.PlayMusic(BattleMusic, true);
    }

    public static void Destroy()
    {
        AESoundManager.Instance.StopMusic();
    }
}
