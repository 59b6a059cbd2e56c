/*
 * Plays short sounds and reaches the music player through one lazily made shared instance. Each
 * registered clip is kept under its layer and its own clip name. playSound looks a name up there
 * first and, if it is not found, loads the clip from the audio resources. Each play adds a new
 * AudioSource to one holder object that survives scene loads. That source removes itself once its
 * clip has had time to finish.
 */
using System.Collections.Generic;
using UnityEngine;

public enum SoundLayers
{
    UserInterface,
    Effects,
    BattleSfx,
}

/// <summary>
/// The sound channels of the older scenes: effects registered by layer and played by name on the effects channel,
/// and the music channel whose volume MusicPlayInfo follows.
/// </summary>
public class SoundManager
{
    private static SoundManager _instance;

    public static SoundManager sharedManager
    {
        get
        {
            if (_instance == null)
                _instance = new SoundManager();
            return _instance;
        }
    }

    public readonly SfxChannel sfx = new SfxChannel();
    public readonly MusicChannel music = new MusicChannel();

    public class SfxChannel
    {
        private readonly Dictionary<SoundLayers, Dictionary<string, AudioClip>> layers = new Dictionary<SoundLayers, Dictionary<string, AudioClip>>();
        private GameObject holder;

        public float volume = 1.0f;

        public void registerSound(SoundLayers layer, AudioClip clip)
        {
            if (clip == null)
                return;
            if (!layers.ContainsKey(layer))
                layers[layer] = new Dictionary<string, AudioClip>();
            // Registering a second clip with the same name on a layer replaces the first.
            layers[layer][clip.name] = clip;
        }

        public AudioSource playSound(SoundLayers layer, string aName, float aVolume)
        {
            AudioClip clip = null;
            Dictionary<string, AudioClip> clips;
            if (layers.TryGetValue(layer, out clips))
                clips.TryGetValue(aName, out clip);
            if (clip == null)
                clip = ResourcesLoader.Load<AudioClip>(aName, ResourcesLoaderType.Audio);
            // Nothing plays, and null is returned, when no clip was found or R.Sfx is false.
            if (clip == null || !R.Sfx)
                return null;
            if (holder == null)
            {
                holder = new GameObject("_sfx");
                Object.DontDestroyOnLoad(holder);
            }
            var source = holder.AddComponent<AudioSource>();
            source.clip = clip;
            // The channel volume scales the call's own volume: 0.5 × 0.8 plays at 0.4.
            source.volume = volume * aVolume;
            source.Play();
            // Destroying only the component keeps the holder for later plays.
            Object.Destroy(source, clip.length);
            return source;
        }
    }

    public class MusicChannel
    {
        public float volume = 1.0f;

        public void pause()
        {
            AESoundManager.Instance.PauseMusic(true);
        }
    }
}
