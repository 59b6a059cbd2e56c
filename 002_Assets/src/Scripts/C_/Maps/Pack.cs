/*
 * Builds a random variant of a map piece from its child objects. On Start, Randomize visits fixed
 * child paths such as backgrounds, far/left and roads. Under each path it keeps one random child
 * active and turns its siblings off. The sprite renderers of the chosen children are gathered in
 * activeSprites, which is rebuilt on every call. Paths are walked by child name one segment at a
 * time, and helpers also offer tag-based selection, a random sprite lookup and recursive
 * sorting-order shifts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Saga;
using Saga.Database.Entities;

[RequireComponent(typeof(SpriteManager))]
public class Pack : MonoBehaviour {
    public TextAsset sceneAsset;
    public List<SpriteRenderer> activeSprites;
    [HideInInspector]public string editorOnlyPrefabName;

    /// <summary>
    /// Fetched on each access; RequireComponent keeps the component present.
    /// </summary>
    public SpriteManager spriteManager { get { return GetComponent<SpriteManager>(); } }

    private void Start()
    { 
        Randomize();
    }

    public void Randomize()
    {
        Debug.LogWarning("Randomizing a pack!");

        // A new list each time, so sprites from an earlier roll are dropped.
        activeSprites = new List<SpriteRenderer>();

        activateRandomObjectByPath("backgrounds");
        activateRandomObjectByPath("far/left");
        activateRandomObjectByPath("far/right");
        activateRandomObjectByPath("near/left");
        activateRandomObjectByPath("near/right");
        activateRandomObjectByPath("mid/left");
        activateRandomObjectByPath("mid/right");
        activateRandomObjectByPath("roads");
    }

    /// <summary>
    /// Looks only at direct children of this object, not deeper descendants.
    /// </summary>
    public List<GameObject> getObjectsWithTag(string atag)
    {
        var ret = new List<GameObject>();

        var count = this.transform.childCount;
        for (var i = 0; i < count; i++)
        {
            var trs = this.transform.GetChild(i);
            var go = trs.gameObject;
            if (go.CompareTag(atag))
            {
                ret.Add(go);
            }
        }

        return ret;
    }

    /// <summary>
    /// Checks direct children only and returns the first exact name match, or null.
    /// </summary>
    public Transform findChild(Transform parent, string aname)
    {
        foreach (Transform child in parent)
        {
            if (child.name == aname)
            {
                return child;
            }
        }
        return null;
    }

    /// <summary>
    /// Picks a random child under the path rather than the first. Returns null when the path has no
    /// children, or when the picked child has no SpriteRenderer, even if a sibling has one.
    /// </summary>
    public Sprite findFirstSpriteByPath(string apath)
    {
        var gameObjects = getObjectsWithPath(apath);
        var count = gameObjects.Count;

        if (count > 0)
        {
            int randIn = UnityEngine.Random.Range(0, count);
            var go = gameObjects[randIn];
            var sprite = go.GetComponent<SpriteRenderer>();
            if (sprite)
            {
                return sprite.sprite;
            }
        }

        return null;
    }

    public List<GameObject> getObjectsWithPath(string apath)
    {
        var ret = new List<GameObject>();

        // Empty segments are dropped, so 'far//left' and '/far/left' walk the same way as
        // 'far/left'.
        var list = apath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        var trs = this.transform;
        // The loop body is empty, and each step moves trs to the named child. For 'mid/right', trs
        // goes root, then mid, then right. If a segment is missing, trs becomes null and the
        // result stays empty. An empty path returns the root's own children.
        for (int i = 0; i < list.Length && trs != null; trs = findChild(trs, list[i]), i++) ;

        if (trs != null)
        {
            foreach (Transform t in trs)
            {
                ret.Add(t.gameObject);
            }
        }

        return ret;
    }

    private void activateRandomObjectByTag(string atag)
    {
        var gameObjects = getObjectsWithTag(atag);
        var count = gameObjects.Count;
        // With no matching children the loop does nothing, so rand is never used.
        var rand = UnityEngine.Random.Range(0, count);

        for (int i = 0; i < count; i++)
        {
            GameObject go = gameObjects[i];
            go.SetActive(i == rand);
        }
    }

    private void deactivateAllObjectWithTag(string atag)
    {
        var gameObjects = getObjectsWithTag(atag);
        foreach(var go in  gameObjects)
        {
            go.SetActive(false);
        }
    }

    private void activateRandomObjectByPath(string apath)
    {
        var gameObjects = getObjectsWithPath(apath);
        var count = gameObjects.Count;
        // The integer Random.Range excludes count, so rand is always a valid index when children
        // exist.
        var rand = UnityEngine.Random.Range(0, count);

        for (int i = 0; i < count; i++)
        {
            GameObject go = gameObjects[i];
            if (i == rand)
            {
                var renderer = go.GetComponent<SpriteRenderer>();
                // A chosen child without a SpriteRenderer is still activated but not recorded.
                if (renderer)
                {
                    this.activeSprites.Add(renderer);
                }
                go.SetActive(true);
            }
            else
            {
                go.SetActive(false);
            }
        }
    }

    private void deactivateAllObjectWithPath(string apath)
    {
        var gameObjects = getObjectsWithPath(apath);
        var count = gameObjects.Count;
        for (int i = 0; i < count; i++)
        {
            GameObject go = gameObjects[i];
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Adds delta to every Renderer in the subtree, depth first. For example, delta 10 moves order
    /// 3 to 13.
    /// </summary>
    public void shiftSortingOrder(Transform trs, int delta)
    {
        var renderer = trs.GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.sortingOrder += delta;
        }

        foreach (Transform t in trs)
        {
            shiftSortingOrder(t, delta);
        }
    }
}
