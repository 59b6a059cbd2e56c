/*
 * Constant integer node: getValue returns the int value field, boxed, for any output name asked
 * for.
 */
using UnityEngine;

namespace flowgraph.nodes.data
{
    [FlowgraphNode("Number")]
    [FlowgraphOutput("Value", AnchorType.Integer)]
    public class Number : Node
    {
        public int value;

        public Number()
        {
        }

        public override object getValue(string name)
        {
            return value;
        }
    }
}
