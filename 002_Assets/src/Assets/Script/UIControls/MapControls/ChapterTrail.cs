using System.Collections.Generic;
using UnityEngine;
using AE;

/// The dotted trail on the world map from one chapter button to the next (MapChapterQuestControl).
/// The dots follow a curve from 'locationW' to 'destinationW' (world positions), 'density' dots a unit,
/// the first one 'offset' units from the start; SetSprite paints them and lets them shine towards an opened chapter.
public class ChapterTrail : MonoBehaviour
{
    public tk2dBaseSprite dotSample;

    public Vector3 locationW;
    public Vector3 destinationW;
    public float density = 1f;
    public float offset;

    /// how far the middle of the trail bends aside, as a part of its length
    public float bend = 0.15f;

    static readonly float shineTime = 0.8f;
    static readonly float shineStep = 0.1f;

    List<tk2dBaseSprite> dots = new List<tk2dBaseSprite>();
    List<Tween> shines = new List<Tween>();
    int dotsCount;

    void Awake()
    {
        dotSample.gameObject.SetActive(false);
    }

    /// lays the dots; 'bendLeft' chooses the side the trail bends to
    public void Init(bool bendLeft)
    {
        Vector3 from = locationW;
        Vector3 to = destinationW;
        to.z = from.z;

        float length = Vector3.Distance(from, to);
        dotsCount = density > 0 && length > offset ? Mathf.FloorToInt((length - offset) * density) + 1 : 0;

        Vector3 dir = to - from;
        Vector3 side = new Vector3(-dir.y, dir.x, 0f) * bend * (bendLeft ? 1f : -1f);
        Vector3 control = (from + to) * 0.5f + side;

        for (int i = 0; i < dotsCount; i++)
        {
            if (i == dots.Count)
            {
                tk2dBaseSprite sprite = (tk2dBaseSprite)Instantiate(dotSample);
                sprite.transform.parent = transform;
                dots.Add(sprite);
            }

            float t = Mathf.Clamp01((offset + i / density) / length);
            Vector3 a = Vector3.Lerp(from, control, t);
            Vector3 b = Vector3.Lerp(control, to, t);

            dots[i].gameObject.SetActive(true);
            dots[i].transform.position = Vector3.Lerp(a, b, t);
        }

        for (int i = dotsCount; i < dots.Count; i++)
            dots[i].gameObject.SetActive(false);
    }

    public void SetSprite(string spriteName, bool shine)
    {
        for (int i = 0; i < shines.Count; i++)
            shines[i].Stop();
        shines.Clear();

        for (int i = 0; i < dotsCount; i++)
        {
            tk2dBaseSprite dot = dots[i];
            dot.SetSprite(spriteName);
            dot.color = Color.white;

            if (shine)
            {
                Color dim = Color.white;
                dim.a = 0.3f;
                Tween t = Tween.Create(dot.transform, TweenParam.tk2dSpriteColor, shineTime).Range(Color.white, dim)
                                                                                             .WrapMode(TweenWrapMode.PingPong)
                                                                                             .LerpMode(TweenMode.SlowStartEnd)
                                                                                             .Delayed(i * shineStep);
                shines.Add(t);
                t.Start();
            }
        }
    }
}
