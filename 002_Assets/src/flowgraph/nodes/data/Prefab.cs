/*
 * Exposes a GameObject reference set in the inspector; getValue returns it, possibly null, for any
 * output name.
 */
using UnityEngine;
using flowgraph;

namespace flowgraph.nodes.data
{
    [FlowgraphNode("Prefab")]
    [FlowgraphOutput("Value", AnchorType.Other)]
    public class Prefab : Node
    {
        public GameObject value;
        public Prefab()
        {
        }

        public override object getValue(string name)
        {
            return value;
        }
    }
}
