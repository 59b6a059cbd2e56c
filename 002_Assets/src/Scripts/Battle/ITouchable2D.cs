using UnityEngine;

// A 2D object that takes touches through Input2D (by its Collider2D). Its receiver (this object when unset) gets
// OnTouchBegan, OnTouchMoved and OnTouchEnded with the touch's world position. Only touchables on Input2D's top layer,
// while that layer is active, get touches; among those under the touch the highest priority wins.
public class ITouchable2D : MonoBehaviour
{
    public GameObject receiver;
    public int layer;
    public int priority;

    void OnEnable()
    {
        Input2D.touchables.Add(this);
    }

    void OnDisable()
    {
        Input2D.touchables.Remove(this);
    }

    public void Send(string message, Vector2 worldPosition)
    {
        (receiver != null ? receiver : gameObject).SendMessage(message, worldPosition);
    }
}
