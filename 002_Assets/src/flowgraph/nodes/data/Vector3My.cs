/*
 * Vector3 constant node with one output for the whole vector and one output for each component.
 */
using UnityEngine;

namespace flowgraph.nodes.data
{
    [FlowgraphNode("Vector3")]
    [FlowgraphOutput("Z", AnchorType.Other)]
    [FlowgraphOutput("Y", AnchorType.Other)]
    [FlowgraphOutput("Value", AnchorType.Other)]
    [FlowgraphOutput("X", AnchorType.Other)]
    public class Vector3My : Node
    {
        public Vector3 value = new Vector3(0, 0, 0);
        public Vector3My()
        {
        }

        public override object getValue(string name)
        {
            // The names "X", "Y" and "Z" return that float component. Any other name, "Value"
            // included, returns the whole Vector3.
            if (name == "X")
            {
                return value.x;
            }
            else if (name == "Y")
            {
                return value.y;
            }
            else if (name == "Z")
            {
                return value.z;
            }
            return value;
        }
    }
}
