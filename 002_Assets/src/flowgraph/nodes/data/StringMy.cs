/*
 * String constant node. getValue returns value for any name, and setValue overwrites it, storing
 * null when the given value is not a string.
 */
using UnityEngine;
using System;

namespace flowgraph.nodes.data
{
    [FlowgraphNode("String")]
    [FlowgraphOutput("Value", AnchorType.String)]
    public class StringMy : Node
    {
        public string value;

        public StringMy()
        {
        }

        public override object getValue(string name)
        {
            return value;
        }

        public override void setValue (string outputTitle, object value)
        {
            this.value = value as string;
        }
    }
}
