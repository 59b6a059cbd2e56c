using UnityEngine;

// Keeps its object on a point of a renderer's bounds: pivot (0..1 on each axis, from the bounds' min corner) plus offset.
public class StickToRenderer : MonoBehaviour
{
    public Renderer target;
    public Vector3 pivot = new Vector3(0.5f, 0.5f, 0.5f);
    public Vector3 offset;

    void LateUpdate()
    {
        if (target == null)
            return;
        Bounds bounds = target.bounds;
        transform.position = bounds.min + Vector3.Scale(bounds.size, pivot) + offset;
    }
}
