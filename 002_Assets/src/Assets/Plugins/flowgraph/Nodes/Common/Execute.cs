/*
 * Node that runs a nested graph. An input name starts the child graph at the matching entry, the
 * child graph is updated from this node's update, and End nodes inside it call back to end this
 * node through a named output. The child graph's parentNode is pointed here both in init and on
 * each start, and End relies on that link.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace flowgraph.nodes.common
{
    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphOutput("Sync", AnchorType.Default)]
    [FlowgraphNode("Graph")]
    public class Execute : Node
    {
        public Graph childGraph;
        public Execute()
        {

        }
        /// <summary>
        /// Collects End nodes with SyncNode on and a non-empty SyncName; these are the Ends whose
        /// name picks an output of this node.
        /// </summary>
        public List<End> findAllEnds()
        {
            List<End> r = new List<End>();
            if (childGraph != null)
            {
                foreach (Node n in childGraph.nodes)
                {
                    if (n is End)
                    {
                        End e = n as End;
                        if (e.SyncNode && e.SyncName != null && e.SyncName != string.Empty)
                        {
                            r.Add(e);
                        }
                    }
                }
            }
            return r;
        }
        public override void init()
        {
            base.init();
            if (childGraph != null)
            {
                childGraph.parentNode = this;
            }
            this.acceptsEvents = true;
        }
        /// <summary>
        /// Replaces reflection dispatch: any input name, not only a method name, starts the child
        /// graph at the entry with that name.
        /// </summary>
        public override void SyncFrom(string func)
        {
            start(func);
        }
        public void start(string inputName)
        {
            base.start();
            if (childGraph != null)
            {
                // Set again here in case childGraph was assigned after init ran.
                childGraph.parentNode = this;
                GameConsole.Log("Executing child graph " + childGraph.name + " parent = " + childGraph.parentNode.Title);
                childGraph.startGraph(inputName);
            }
            else
            {
                GameConsole.LogError("This graph node has no child graph!");
            }
        }
        /// <summary>
        /// Called by End with its SyncName; the named output must exist, or SyncVia only logs a
        /// warning and control stops here.
        /// </summary>
        public void end(String via)
        {
            base.end();
            if (childGraph != null)
            {
                childGraph.Stop();
                SyncVia(via);
            }
            else
            {
                GameConsole.LogError("This graph node has no child graph!");
            }
        }
        /// <summary>
        /// The parameterless end always leaves through Sync after stopping the child graph.
        /// </summary>
        public override void end()
        {
            base.end();
            if (childGraph != null)
            {
                GameConsole.Log("Finished executing child graph " + childGraph.name);
                childGraph.Stop();
                SyncVia("Sync");
            }
            else
            {
                GameConsole.LogError("This graph node has no child graph!");
            }
        }

        /// <summary>
        /// Stops the child graph without calling base.end or firing any output, so isRunning stays
        /// unchanged.
        /// </summary>
        public override void forceEnd()
        {
            childGraph.Stop();
        }

        /// <summary>
        /// The child graph is updated on every call, whether or not this node is running.
        /// </summary>
        public override void update(float dt)
        {
            base.update(dt);
            if (childGraph != null)
            {
                childGraph.update(dt);
            }
        }
    }
}
