// Stand-in for 2D Toolkit's UI system: tk2dUIItem (OnDown/OnUp/OnClick/OnRelease), tk2dUIManager (which raises them for a
// touch: Press, Move and Release here take the item under the touch, since nothing is ray-cast), tk2dUITouch, the
// layout (bounds and reshape), the scrollable area (content offset, lengths, scroll percent) and the mask.
using System;
using UnityEngine;

public struct tk2dUITouch
{
    public TouchPhase phase;
    public Vector2 position;

    public tk2dUITouch(TouchPhase phase, Vector2 position)
    {
        this.phase = phase;
        this.position = position;
    }
}

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnUp;
    public event Action OnClick;
    public event Action OnRelease;

    [SerializeField] tk2dUIItem parentUIItem;
    tk2dUITouch touch;
    bool isPressed;

    public tk2dUIItem ParentUIItem
    {
        get { return parentUIItem; }
        set { parentUIItem = value; }
    }

    public tk2dUITouch Touch
    {
        get { return touch; }
    }

    public bool IsPressed
    {
        get { return isPressed; }
    }

    public bool Press(tk2dUITouch touch)
    {
        if (isPressed)
            return false;
        this.touch = touch;
        isPressed = true;
        if (OnDown != null)
            OnDown();
        if (parentUIItem != null)
            parentUIItem.Press(touch);
        return true;
    }

    public void UpdateTouch(tk2dUITouch touch)
    {
        this.touch = touch;
        if (parentUIItem != null)
            parentUIItem.UpdateTouch(touch);
    }

    // the touch was let go over this item while it was still pressed
    public void UpdateClick()
    {
        if (OnClick != null)
            OnClick();
    }

    // the touch left the item: it is no longer pressed (no click will follow)
    public void Exit()
    {
        if (isPressed)
        {
            isPressed = false;
            if (OnUp != null)
                OnUp();
        }
    }

    // the touch that pressed this item ended (over it or not)
    public void Release()
    {
        if (isPressed)
        {
            isPressed = false;
            if (OnUp != null)
                OnUp();
        }
        if (OnRelease != null)
            OnRelease();
        if (parentUIItem != null)
            parentUIItem.Release();
    }

    bool IsOverMe(tk2dUIItem over)
    {
        for (tk2dUIItem i = over; i != null; i = i.parentUIItem)
            if (i == this)
                return true;
        return false;
    }

    internal void CurrentOverUIItem(tk2dUIItem over)
    {
        if (isPressed && !IsOverMe(over))
            Exit();
        if (parentUIItem != null)
            parentUIItem.CurrentOverUIItem(over);
    }
}

public class tk2dUIManager : MonoBehaviour
{
    static tk2dUIManager instance;

    public event Action OnAnyPress;

    tk2dUIItem pressedUIItem;
    tk2dUITouch touch;
    bool inputEnabled = true;

    public static tk2dUIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<tk2dUIManager>();
                if (instance == null)
                    instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            }
            return instance;
        }
    }

    public bool InputEnabled
    {
        get { return inputEnabled; }
        set
        {
            if (!value && pressedUIItem != null)
            {
                pressedUIItem.Exit();
                pressedUIItem.Release();
                pressedUIItem = null;
            }
            inputEnabled = value;
        }
    }

    public tk2dUIItem PressedUIItem
    {
        get { return pressedUIItem; }
    }

    // a touch begins over `item` at a screen position
    public void Press(tk2dUIItem item, Vector2 screenPosition)
    {
        if (!inputEnabled || pressedUIItem != null)
            return;
        touch = new tk2dUITouch(TouchPhase.Began, screenPosition);
        if (item != null && item.isActiveAndEnabled)
        {
            pressedUIItem = item;
            item.Press(touch);
        }
        if (OnAnyPress != null)
            OnAnyPress();
    }

    // the touch moves to a screen position, now over `over` (null: over no item)
    public void Move(Vector2 screenPosition, tk2dUIItem over)
    {
        touch = new tk2dUITouch(TouchPhase.Moved, screenPosition);
        if (pressedUIItem == null)
            return;
        pressedUIItem.CurrentOverUIItem(over);
        pressedUIItem.UpdateTouch(touch);
    }

    // the touch ends at a screen position, over `over`: a click if the pressed item is still under it
    public void Release(Vector2 screenPosition, tk2dUIItem over)
    {
        touch = new tk2dUITouch(TouchPhase.Ended, screenPosition);
        tk2dUIItem item = pressedUIItem;
        pressedUIItem = null;
        if (item == null)
            return;
        item.CurrentOverUIItem(over);
        item.UpdateTouch(touch);
        if (item.IsPressed)
            item.UpdateClick();
        item.Release();
    }

    public void Click(tk2dUIItem item)
    {
        Vector2 position = touch.position;
        Press(item, position);
        Release(position, item);
    }
}

public class tk2dUILayout : MonoBehaviour
{
    // corners of the layout's box, local to its transform
    public Vector3 bMin = new Vector3(0, -1, 0);
    public Vector3 bMax = new Vector3(1, 0, 0);

    // raised with how far the min and max corners moved (local units)
    public event Action<Vector3, Vector3> OnReshape;

    public Vector3 GetMinBounds()
    {
        return Vector3.Min(transform.TransformPoint(bMin), transform.TransformPoint(bMax));
    }

    public Vector3 GetMaxBounds()
    {
        return Vector3.Max(transform.TransformPoint(bMin), transform.TransformPoint(bMax));
    }

    // takes world-space corners
    public void SetBounds(Vector3 pMin, Vector3 pMax)
    {
        Reshape(transform.InverseTransformPoint(pMin) - bMin, transform.InverseTransformPoint(pMax) - bMax);
    }

    public void Reshape(Vector3 dMin, Vector3 dMax)
    {
        bMin += dMin;
        bMax += dMax;
        if (OnReshape != null)
            OnReshape(dMin, dMax);
    }

    public void Refresh()
    {
        Reshape(Vector3.zero, Vector3.zero);
    }
}

public class tk2dUILayoutContainerSizer : tk2dUILayout
{
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    public enum Axes { XAxis, YAxis }

    public Axes scrollAxes = Axes.YAxis;
    public GameObject contentContainer;
    public tk2dUIItem backgroundUIItem;
    public bool smoothScroll { get; set; } = true;
    public float ContentLength { get; set; }
    public float VisibleAreaLength { get; set; }

    // the content moves left as the offset grows along x, up along y
    public Vector3 ContentContainerOffset
    {
        get { return Vector3.Scale(new Vector3(-1, 1, 1), contentContainer.transform.localPosition); }
        set { contentContainer.transform.localPosition = Vector3.Scale(new Vector3(-1, 1, 1), value); }
    }

    public void SetScrollPercentWithoutEvent(float percent)
    {
        float pos = Mathf.Clamp01(percent) * Mathf.Max(0f, ContentLength - VisibleAreaLength);
        Vector3 offset = ContentContainerOffset;
        if (scrollAxes == Axes.XAxis)
            offset.x = pos;
        else
            offset.y = pos;
        ContentContainerOffset = offset;
    }
}

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class tk2dUIMask : MonoBehaviour
{
    public Vector2 size = new Vector2(1, 1);
    public float depth = 1f;

    // rebuilds the mask's quad (centred) from its size
    public void Build()
    {
        float x = size.x * 0.5f, y = size.y * 0.5f;
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.vertices = new Vector3[] { new Vector3(-x, -y, depth), new Vector3(-x, y, depth), new Vector3(x, y, depth), new Vector3(x, -y, depth) };
        mesh.triangles = new int[] { 0, 1, 2, 2, 3, 0 };
    }
}
