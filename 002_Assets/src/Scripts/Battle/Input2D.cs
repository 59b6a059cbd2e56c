/*
 * Routes mouse or touch input to the ITouchable2D whose collider lies under the pointer.
 * Touchables register themselves in the shared touchables list. Each frame, Update converts the
 * pointer to world space through the main camera and picks a target when the button goes down. It
 * then sends moves, and finally the end, to that same target until release. Only touchables whose
 * layer number equals the top layer's index, while that layer is active, can be picked.
 */
using UnityEngine;
using System.Collections.Generic;

// Hands mouse/touch input to the ITouchable2D under it, on a stack of input layers: a pushed layer (a fade, the console)
// takes the input from the ones below until it is popped; a layer can also be switched off while it is on top.
public class Input2D : MonoBehaviour
{
    class Layer
    {
        public bool active = true;
    }

    internal static readonly List<ITouchable2D> touchables = new List<ITouchable2D>();

    static Input2D instance;

    public static Input2D Instance
    {
        get
        {
            if (instance == null)
            {
                // An Input2D already in the scene is reused before a new object is made.
                instance = FindObjectOfType<Input2D>();
                if (instance == null)
                    instance = new GameObject("Input2D").AddComponent<Input2D>();
            }
            return instance;
        }
    }

    readonly List<Layer> layers = new List<Layer> { new Layer() };
    ITouchable2D touched;

    public int LayerCount
    {
        get { return layers.Count; }
    }

    /// <summary>
    /// The name is not stored; layers match touchables only by index, so a touchable with layer 2
    /// takes input only while exactly three layers exist.
    /// </summary>
    public void Push(string name)
    {
        layers.Add(new Layer());
    }

    public void Pop()
    {
        if (layers.Count > 1)
            layers.RemoveAt(layers.Count - 1);
    }

    public void PopAll()
    {
        // Index 0 always stays; with one layer this removes nothing.
        layers.RemoveRange(1, layers.Count - 1);
    }

    public void setLayerActivity(int index, bool active)
    {
        if (index >= 0 && index < layers.Count)
            layers[index].active = active;
    }

    public void setPriority(ITouchable2D touchable, int priority)
    {
        if (touchable != null)
            touchable.priority = priority;
    }

    bool takesInput(ITouchable2D touchable)
    {
        int top = layers.Count - 1;
        return touchable.layer == top && layers[top].active && touchable.isActiveAndEnabled;
    }

    ITouchable2D findTouched(Vector2 world)
    {
        ITouchable2D best = null;
        foreach (ITouchable2D t in touchables)
        {
            Collider2D collider = t.GetComponent<Collider2D>();
            // Only a strictly higher priority replaces best, so on a tie the earliest registered
            // touchable wins.
            if (takesInput(t) && collider != null && collider.enabled && collider.OverlapPoint(world) && (best == null || t.priority > best.priority))
                best = t;
        }
        return best;
    }

    void Update()
    {
        Camera cam = Camera.main;
        if (cam == null)
            return;
        Vector2 world = cam.ScreenToWorldPoint(Input.mousePosition);
        if (Input.GetMouseButtonDown(0))
        {
            // The target is fixed at press; moves and the end go to it even if the pointer leaves
            // its collider or the layers change.
            touched = findTouched(world);
            if (touched != null)
                touched.Send("OnTouchBegan", world);
        }
        else if (touched != null && Input.GetMouseButton(0))
        {
            touched.Send("OnTouchMoved", world);
        }
        else if (touched != null && Input.GetMouseButtonUp(0))
        {
            touched.Send("OnTouchEnded", world);
            touched = null;
        }
    }

    void OnDisable()
    {
        // A release after re-enabling finds no target, so it sends no OnTouchEnded.
        touched = null;
    }
}
