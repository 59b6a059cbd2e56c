using UnityEngine;

// Puts the renderer of its object at a sorting order (a monster skin, by the slot it stands in).
public class RendererOptions : MonoBehaviour
{
    public int sortingOrder;

    public void updateOrdering()
    {
        Renderer r = GetComponent<Renderer>();
        if (r != null)
        {
            r.sortingOrder = sortingOrder;
        }
    }
}
