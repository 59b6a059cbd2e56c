/*
 * Holds a bool set in the inspector; getValue returns it whatever output name is asked for.
 */
using UnityEngine;

namespace flowgraph.nodes.data
{
    [FlowgraphNode("Bool")]
    [FlowgraphOutput("Value", AnchorType.Bool)]
    public class BoolMy : Node
    {
        public bool value;

        public BoolMy()
        {
        }

        public override object getValue(string name)
        {
            return value;
        }
    }
}
