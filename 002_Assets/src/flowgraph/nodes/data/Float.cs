/*
 * Constant float node: getValue returns the value field whatever output name is passed.
 */
using flowgraph;

using flowgraph.nodes.common;

namespace flowgraph.nodes.data
{
    [FlowgraphNode("Float")]
    [FlowgraphOutput("Value", AnchorType.Float)]
    public class Float : Node
    {
        public float value;
        public Float()
        {
        }

        public override object getValue(string name)
        {
            return value;
        }
    }
}
