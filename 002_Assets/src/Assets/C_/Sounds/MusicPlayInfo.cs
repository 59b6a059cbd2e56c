/*
 * Plays music clips on its AudioSource with a fade-in and a fade-out. Unless paused, it then waits
 * waitTimeTotal seconds and starts a random clip from clips, and keeps cycling that way. setClip
 * lays out the fade windows from the clip length, and play starts the source. Update moves the
 * volume through fade-in, full volume and fade-out, each scaled by the SoundManager music volume.
 * stop and pause jump to the fade-out and halt the cycle, and resume lets it go on after the
 * current clip ends.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class MusicPlayInfo : MonoBehaviour {

    [HideInInspector]
    public float playTimeTotal;
    public List<AudioClip> clips;

    private float waitTimeElapsed;
    public float fadeDeltaTime = 1.0f;
    public float waitTimeTotal = 1.0f;

    private float playTimeElapsed;
    private float fadeTimeStartBegin;
    private float fadeTimeStartEnd;
    private float fadeTimeFinishBegin;
    private float fadeTimeFinishEnd;

    public bool playOnAwake;
    private bool audioisPlaying;
    private bool isPaused;

    /// <summary>
    /// Needs a non-empty clips list, since the integer Random.Range excludes its upper bound.
    /// </summary>
    private AudioClip getRandomClip()
    {
        return clips[Random.Range(0, clips.Count)];
    }

    public void setClip(AudioClip clip)
    {
        GetComponent<AudioSource>().clip = clip;
        waitTimeElapsed = 0.0f;
        // With a 60 s clip and fadeDeltaTime 1, the fade-in runs from 0 to 1 s and the fade-out
        // from 59 to 60 s.
        playTimeTotal = clip.length;

        playTimeElapsed = 0.0f;
        fadeTimeStartBegin = 0.0f;
        fadeTimeStartEnd = fadeTimeStartBegin + fadeDeltaTime;
        fadeTimeFinishEnd = playTimeTotal;
        fadeTimeFinishBegin = fadeTimeFinishEnd - fadeDeltaTime;

        // A list is created here only when clips is null. Otherwise the clip is not added to
        // clips.
        if (clips == null)
        {
            clips = new List<AudioClip>();
            clips.Add(clip);
        }

    }

    public void addClip(AudioClip clip)
    {
        clips.Add(clip);
    }

    void Awake()
    {
        // With playOnAwake, the AudioSource's own clip, if set, defines the fade windows.
        // Otherwise the component stays paused until play is called.
        if (playOnAwake)
        {
            AudioClip clip = GetComponent<AudioSource>().clip;
            if (clip != null)
            {
                setClip(clip);
            }
            play();
        }
        else
        {
            audioisPlaying = false;
            isPaused = true;
        }
    }

	public void play () {
        GetComponent<AudioSource>().Play();
        audioisPlaying = true;
        isPaused = false;
    }

    public void stop()
    {
        if (audioisPlaying)
        {
            // Jumping to the start of the fade-out makes the music fade over fadeDeltaTime instead
            // of cutting off. A clip already fading keeps its place.
            if (playTimeElapsed < fadeTimeFinishBegin)
            {
                playTimeElapsed = fadeTimeFinishBegin;
            }
        }

        // Being paused stops the next random clip from starting once the fade ends.
        isPaused = true;
    }

    public void pause()
    {
        isPaused = true;
        stop();
    }

    public void resume()
    {
        isPaused = false;
    }

    void Update () {

        if (audioisPlaying)
        {
            playTimeElapsed += Time.unscaledDeltaTime;

            if (playTimeElapsed <= fadeTimeStartEnd)
            {
                GetComponent<AudioSource>().volume =  SoundManager.sharedManager.music.volume*Mathf.Clamp01(playTimeElapsed / fadeDeltaTime);
                 
            }
            else if (playTimeElapsed > fadeTimeStartEnd && playTimeElapsed < fadeTimeFinishBegin)
            {
                GetComponent<AudioSource>().volume =  SoundManager.sharedManager.music.volume; 
            }
            else if (playTimeElapsed >= fadeTimeFinishBegin && playTimeElapsed <= fadeTimeFinishEnd)
            {
                // Halfway through the fade-out, for example at 59.5 s of a 60 s clip with a 1 s
                // fade, the volume is half the music volume.
                GetComponent<AudioSource>().volume = SoundManager.sharedManager.music.volume * (1.0f - Mathf.Clamp01((playTimeElapsed - fadeTimeFinishBegin) / fadeDeltaTime));
            }
            else
            {
                // Past the clip length only the flag changes. setClip already zeroed the wait
                // counter, so the gap starts from 0.
                audioisPlaying = false;
            }

        }
        else if (!isPaused)
        {
            waitTimeElapsed += Time.unscaledDeltaTime;


            // setClip resets the wait counter, so each gap between clips lasts waitTimeTotal.
            if (waitTimeElapsed >= waitTimeTotal)
            {
                setClip(getRandomClip());
                play();
            }
        }

	}

}
