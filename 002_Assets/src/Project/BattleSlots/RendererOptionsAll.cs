using UnityEngine;

// Puts every renderer under its object at one sorting order, keeping their order among themselves.
public class RendererOptionsAll : MonoBehaviour
{
    public int sortingOrder;

    private Renderer[] renderers;
    private int[] offsets;

    public void updateOrdering()
    {
        if (renderers == null)
        {
            renderers = GetComponentsInChildren<Renderer>(true);
            offsets = new int[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
            {
                offsets[i] = renderers[i].sortingOrder;
            }
        }
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingOrder = sortingOrder + offsets[i];
        }
    }
}
