/*
 * Node with no anchors or behaviour that holds a description, a closed flag and a list of grouped
 * nodes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace flowgraph.nodes.common
{
    [System.Serializable]
    [FlowgraphNode("Group")]
    public class Group : Node
    {
        public string description;
        public bool isClosed;

        public List<Node> nodes;
    }
}
