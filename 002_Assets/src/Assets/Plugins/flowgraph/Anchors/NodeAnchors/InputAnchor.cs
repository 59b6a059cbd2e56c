using UnityEngine;
using System;

// The anchor a link ends at: a sync arriving through it runs its node, and it reads its value from the linked output.
[Serializable]
public class InputAnchor : Anchor
{
    public OutputAnchor linkedOutput;

    void OnEnable()
    {
        init();
    }

    public override void init()
    {
        base.init();
        FlowgraphInput fg = parentNode != null ? parentNode.getInputAttribute(title) : null;
        anchorType = fg != null ? fg.Type : AnchorType.Default;
    }

    // a sync arriving through this input runs the parent node's method named after it
    public void Sync()
    {
        if (parentNode != null)
        {
            parentNode.SyncFrom(title);
        }
        else
        {
            Debug.LogWarning(string.Format("Input {0} has no node to sync.", title));
        }
    }

    // the value of the linked output; an input without a link holds its own value
    public object getValue()
    {
        if (linkedOutput != null)
        {
            return linkedOutput.getValue();
        }
        return Value;
    }
}
