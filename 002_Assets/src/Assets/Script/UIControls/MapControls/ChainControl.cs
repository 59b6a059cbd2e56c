/*
 * Init places count link sprites evenly along the straight line between the two anchored points,
 * all turned to lie along it, and makes new sprites from linkSample only when the pool is short.
 * Break tweens each visible link down and to transparent, then after breakTime calls Clear, which
 * stops the tweens and hides and resets every pooled link so that Init can reuse them.
 */
using System.Collections.Generic;
using UnityEngine;
using AE;

/// The chain that ties a side quest button to the main quest of its chapter (MapChapterQuestControl).
/// Init lays 'count' links from this transform (moved by 'anchor') to 'lastPoint' (moved by 'connectedAnchor');
/// Break lets the links fall and fade away once the side quest is complete.
public class ChainControl : MonoBehaviour
{
    public tk2dBaseSprite linkSample;

    public Vector2 anchor;
    public Vector2 connectedAnchor;
    public int count;
    public Vector3 lastPoint;

    static readonly float breakTime = 0.6f;
    static readonly float fallDistance = 1.5f;

    List<tk2dBaseSprite> links = new List<tk2dBaseSprite>();
    List<Tween> anims = new List<Tween>();

    void Awake()
    {
        linkSample.gameObject.SetActive(false);
    }

    public void Init()
    {
        Clear();

        Vector3 start = transform.position + (Vector3)anchor;
        Vector3 end = lastPoint + (Vector3)connectedAnchor;
        // z is copied from start so that the direction and angle are measured in the x-y plane
        // only.
        end.z = start.z;
        Vector3 dir = end - start;
        // Atan2 gives the line's angle from the x axis; minus 90 degrees turns the sprite's y axis
        // onto the line, e.g. a line straight up (90 degrees) gives rotation 0.
        float angle = (float)System.Math.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90f;

        for (int i = 0; i < count; i++)
        {
            if (i == links.Count)
            {
                tk2dBaseSprite sprite = (tk2dBaseSprite)Instantiate(linkSample);
                sprite.transform.parent = transform;
                links.Add(sprite);
            }

            tk2dBaseSprite link = links[i];
            link.gameObject.SetActive(true);
            // Links sit at the middles of count equal segments: with count 4, at 1/8, 3/8, 5/8 and
            // 7/8 of the way.
            link.transform.position = Vector3.Lerp(start, end, (i + 0.5f) / count);
            link.transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }
    }

    /// hides every link and stops what Break started
    public void Clear()
    {
        for (int i = 0; i < anims.Count; i++)
            anims[i].Stop();
        anims.Clear();

        for (int i = 0; i < links.Count; i++)
        {
            links[i].color = Color.white;
            links[i].gameObject.SetActive(false);
        }
    }

    public void Break()
    {
        for (int i = 0; i < links.Count; i++)
        {
            tk2dBaseSprite link = links[i];
            if (!link.gameObject.activeSelf)
                continue;

            Color faded = link.color;
            faded.a = 0f;
            Vector3 fallen = link.transform.localPosition + new Vector3(Random.Range(-0.3f, 0.3f), -fallDistance, 0f);

            Tween fall = Tween.Create(link.transform, TweenParam.Position, breakTime).RangeEnd(fallen).LerpMode(TweenMode.SlowStart);
            Tween fade = Tween.Create(link.transform, TweenParam.tk2dSpriteColor, breakTime).RangeEnd(faded).LerpMode(TweenMode.Smooth);
            anims.Add(fall);
            anims.Add(fade);
            fall.Start();
            fade.Start();
        }

        TweenEngine.Instance.InvokeDelayed(() =>
        {
            // Unity's null check skips Clear when this control was destroyed during the delay.
            if (this != null)
                Clear();
            return false;
        }, breakTime);
    }
}
