// Stand-in for 2D Toolkit's sprite animation (tk2dSpriteAnimator, tk2dSpriteAnimation, tk2dSpriteAnimationClip): the
// animator plays a clip by name over frames, shows each frame's sprite on its tk2dBaseSprite and raises
// AnimationCompleted at the end of a clip that plays once. No art is served, so a library knows every clip name asked
// of it (a blank clip of one frame at 30 fps, played once).
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimationFrame
{
    public tk2dSpriteCollectionData spriteCollection;
    public int spriteId;
}

public class tk2dSpriteAnimationClip
{
    public enum WrapMode { Loop, Once }

    public string name;
    public float fps = 30f;
    public WrapMode wrapMode = WrapMode.Once;
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[] { new tk2dSpriteAnimationFrame() };
}

public class tk2dSpriteAnimation : MonoBehaviour
{
    public List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        tk2dSpriteAnimationClip clip = clips.Find(c => c.name == name);
        if (clip == null)
        {
            clip = new tk2dSpriteAnimationClip { name = name };
            clips.Add(clip);
        }
        return clip;
    }
}

[RequireComponent(typeof(tk2dSprite))]
public class tk2dSpriteAnimator : MonoBehaviour
{
    public tk2dSpriteAnimation Library;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    tk2dSpriteAnimationClip currentClip;
    float clipTime;
    bool playing;

    public tk2dBaseSprite Sprite
    {
        get { return GetComponent<tk2dBaseSprite>(); }
    }

    public bool Playing
    {
        get { return playing; }
    }

    public void Play(string name)
    {
        if (Library == null)
            Library = gameObject.AddComponent<tk2dSpriteAnimation>();
        currentClip = Library.GetClipByName(name);
        clipTime = 0f;
        playing = true;
        ShowFrame(0);
    }

    void Update()
    {
        if (!playing)
            return;
        clipTime += Time.deltaTime;
        int frame = (int)(clipTime * currentClip.fps);
        if (frame >= currentClip.frames.Length)
        {
            if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop)
            {
                frame %= currentClip.frames.Length;
            }
            else
            {
                playing = false;
                ShowFrame(currentClip.frames.Length - 1);
                if (AnimationCompleted != null)
                    AnimationCompleted(this, currentClip);
                return;
            }
        }
        ShowFrame(frame);
    }

    void ShowFrame(int frame)
    {
        tk2dSpriteAnimationFrame f = currentClip.frames[frame];
        if (f.spriteCollection != null)
            Sprite.SetSprite(f.spriteCollection, f.spriteId);
    }
}
