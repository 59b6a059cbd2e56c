using UnityEngine;
using System.Collections.Generic;
using TMPro;
using AE;

// The red badge with a count (new equipment, new seekers, notifications), found by its id.
public class RedNotifier : MonoBehaviour
{
    public string id;
    public TextMeshPro label;

    static List<RedNotifier> list = new List<RedNotifier>();

    public static RedNotifier FindByID(string id)
    {
        return list.Find(r => r.id == id);
    }

    void Awake()
    {
        if (label == null)
            label = GetComponentInChildren<TextMeshPro>(true);
        list.Add(this);
    }

    void OnDestroy()
    {
        list.Remove(this);
    }

    // shows the badge with the number and a small pop
    public void AnimateNumber(int number)
    {
        gameObject.SetActive(true);
        label.text = number.ToString();
        Tween.Create(transform, TweenParam.Scale, 0.3f)
            .Range(Vector3.zero, Vector3.one)
            .LerpMode(TweenMode.Bounce)
            .Start();
    }
}
