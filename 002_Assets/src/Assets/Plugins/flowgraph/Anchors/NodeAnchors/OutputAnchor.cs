/*
 * Keeps the links from one node output to the inputs it feeds. Sync fires each linked input in the
 * order the links were added. getValue reads the value that the parent node stores under this
 * anchor's title.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class OutputAnchor : Anchor
{
    public InputAnchor[] linkedInputs;

    void OnEnable()
    {
        init();
    }

    public override void init()
    {
        base.init();
        if (linkedInputs == null)
        {
            linkedInputs = new InputAnchor[0];
        }
        FlowgraphOutput fg = this.getFlowgraphOutput();
        anchorType = fg != null ? fg.Type : AnchorType.Default;
    }

    public void Sync()
    {
        foreach (InputAnchor input in linkedInputs)
        {
            input.Sync();
        }
    }

    public void addInput(InputAnchor i)
    {
        // The array is rebuilt through a list, so links can be added without a size limit; adding
        // the same input twice makes Sync fire it twice.
        List<InputAnchor> list = new List<InputAnchor>(linkedInputs);
        list.Add(i);
        linkedInputs = list.ToArray();
    }

    public void removeInput(InputAnchor i)
    {
        List<InputAnchor> list = new List<InputAnchor>(linkedInputs);
        // List.Remove drops only the first matching entry, so a duplicate link needs one removal
        // per copy.
        list.Remove(i);
        linkedInputs = list.ToArray();
    }

    /// <summary>
    /// With no parent node there is nowhere to store a value, so null is returned.
    /// </summary>
    public object getValue()
    {
        if (parentNode != null)
        {
            return parentNode.getValue(title);
        }
        else
        {
            return null;
        }
    }
}
