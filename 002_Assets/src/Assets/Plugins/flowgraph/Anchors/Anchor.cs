using UnityEngine;
using System;

// The model class of a node's anchor: the end of a link, named by its title and owned by its parent node.
[Serializable]
public class Anchor : ScriptableObject
{
    public string title;

    [HideInInspector]
    public String Id;

    public AnchorType anchorType = AnchorType.Default;

    public Node parentNode;

    [NonSerialized]
    [HideInInspector]
    public object Value;

    public virtual void init()
    {
        name = title;
    }

    public FlowgraphOutput getFlowgraphOutput()
    {
        if (parentNode != null)
        {
            return parentNode.getOutputAttribute(title);
        }
        return null;
    }
}
