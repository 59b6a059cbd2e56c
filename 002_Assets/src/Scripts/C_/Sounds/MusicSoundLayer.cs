/*
 * Manages music playback as pools of MusicPlayInfo objects keyed by clip name, with clips looked
 * up through the inherited find. create gets or makes the list for a name, then starts an entry
 * from it. It reuses an entry whose AudioSource is not playing, or adds a new child object while
 * the list is below maxCount. Volume, pitch, pause and resume calls fan out to every pooled entry,
 * and reset drops the whole pool.
 */
using System.Collections.Generic;
using UnityEngine;

using Saga;

public class MusicSoundLayer : DbContainer<AudioClip>
{
    public SoundLayers LayerId;
    /// <summary>
    /// Upper bound on instances per clip name. While all of them are playing, further create calls
    /// return null.
    /// </summary>
    public int maxCount = 1;

    protected MusicSourceCache pool = new MusicSourceCache();

    protected MusicPlayInfo createANewInstance(string aName)
    {
        // A name with no matching clip yields null and creates no object.
        var clip = find(aName);
        if (clip != null)
        {
            var newObject = new GameObject();
            // New sources are children of the layer, so they are destroyed along with it.
            newObject.transform.parent = transform;
            newObject.name = aName;

            var audioSource = newObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            audioSource.loop = false;
            // When the object is active, MusicPlayInfo's Awake runs inside AddComponent. With
            // playOnAwake false it stays paused until create calls play.
            var info = newObject.AddComponent<MusicPlayInfo>();

            info.setClip(clip);

            return info;
        }
        return null;
    }

    protected MusicSourceList listWithName(string aName)
    {
        MusicSourceList list = null;
        if (aName != null)
        {
            // A list is created on the first request for a name and kept, even if no instance is
            // ever added.
            if (!pool.ContainsKey(aName))
            {
                list = new MusicSourceList(aName);
                pool.Add(aName, list);
            }
            else
            {
                list = pool[aName];
            }
        }
        else
        {
            Debug.LogWarning("Trying to look for a null sound!");
        }
        return list;
    }

    protected MusicPlayInfo objectFromListWithName(MusicSourceList list, string aName)
    {
        // Reuse comes first. A new instance is made only when none is idle and the list is below
        // maxCount.
        var someItem = list.FirstInactiveGameObjectOrNull;
        if (someItem == null)
        {
            if (list.Count < maxCount)
            {
                someItem = createANewInstance(aName);
                if (someItem != null)
                {
                    list.Add(someItem);
                }
                else
                {
                    Debug.LogWarning("Couldn't create music: '" + aName + "'! No such sound exists!");
                    return null;
                }
            } else {
                Debug.LogWarning("Pool '" + aName + "' isFull with active gameObjects!");
                return null;
            }
            
        }

        return someItem;
    }

    public MusicPlayInfo create(string aName)
    {

        var list = listWithName(aName);
        if (list != null)
        {
            var someItem = objectFromListWithName(list, aName);

            if (someItem != null)
            {
                // A reused entry is played without setClip, so it keeps the clip and timing state
                // it already has.
                someItem.play();
            }

            return someItem;
        }

        return null;
    }

    public void setVolume(float volume)
    {
        // Sets the AudioSource volume directly. A MusicPlayInfo in its playing phase rewrites the
        // volume from the SoundManager music volume on its next Update.
        foreach (var list in pool.Values)
        {
            list.setVolume(volume);
        }
    }

    public void setPitch(float pitch)
    {
        foreach (var list in pool.Values)
        {
            list.setPitch(pitch);
        }
    }

    public void reset()
    {
        // The inherited removeAllObjects runs first, then the name lists are replaced by an empty
        // cache.
        removeAllObjects();

        pool = new MusicSourceCache();
    }

    public void pause()
    {
        foreach (var list in pool.Values)
        {
            list.pause();
        }
    }

    public void resume()
    {
        foreach (var list in pool.Values)
        {
            list.resume();
        }
    }

}

/// <summary>
/// Maps a clip name to its pool of players.
/// </summary>
public class MusicSourceCache : Dictionary<string, MusicSourceList>
{

}

/// <summary>
/// Pool for one clip name; listName appears in the error logs.
/// </summary>
public class MusicSourceList : List<MusicPlayInfo>
{
    public string listName;
    public float lastTimeMark;

    public MusicSourceList(string aName)
    {
        listName = aName;
    }

    public MusicPlayInfo FirstInactiveGameObjectOrNull
    {
        get
        {
            foreach (var info in this)
            {
                // Destroyed entries compare equal to null, so they are skipped with an error log
                // instead of being returned.
                if (info == null)
                {
                    Debug.LogError("An object of type: " + listName + " was somewhat removed!");
                    continue;
                }

                if (!info.GetComponent<AudioSource>().isPlaying)
                {
                    return info;
                }
            }
            return null;
        }
    }

    public MusicPlayInfo FirstInactiveGameObjectOrAny
    {
        get
        {
            foreach (var info in this)
            {
                if (info == null)
                {
                    Debug.LogError("An object of type: " + listName + " was somewhat removed!");
                    continue;
                }

                if (!info.GetComponent<AudioSource>().isPlaying)
                {
                    return info;
                }
            }

            // With nothing idle it falls back to the first entry, which may be playing, or null
            // for an empty list.
            return First;
        }
    }

    public MusicPlayInfo First
    {
        get
        {
            if (this.Count > 0)
            {
                return this[0];
            }
            else
            {
                return null;
            }
        }
    }

    public void setVolume(float volume)
    {
        foreach (var itemInfo in this)
        {
            itemInfo.GetComponent<AudioSource>().volume = volume;
        }
    }

    public void setPitch(float pitch)
    {
        foreach (var itemInfo in this)
        {
            itemInfo.GetComponent<AudioSource>().pitch = pitch;
        }
    }

    public void pause()
    {
        foreach (var itemInfo in this)
        {
            // pause starts each entry's fade-out, while resume only re-enables the clip cycle.
            itemInfo.pause();
        }
    }

    public void resume()
    {
        foreach (var itemInfo in this)
        {
            itemInfo.resume();
        }
    }

}
