/*
 * Buffers items and hands them out one at a time. Each Sync enqueues the Item input; if the node
 * was idle, the first item leaves on the Sync output at once, and later items leave only when
 * Increment is called. Increment on an empty queue ends the node, so the next Sync starts delivery
 * again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace flowgraph.nodes.common
{
    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphInput("Increment", AnchorType.Function)]
    [FlowgraphInput("Item", AnchorType.Array)]
    [FlowgraphOutput("Sync", AnchorType.Default)]
    [FlowgraphOutput("Item", AnchorType.Other)]
    [FlowgraphNode("Queue")]
    public class Queue : Node
    {
        Queue<System.Object> queue = new Queue<object>();
        public void Sync()
        {
            Debug.Log("USER JOINED");
            object o = getInputValue("Item", null);
            // Null inputs are queued as well.
            queue.Enqueue(o);
            if (!isRunning)
            {
                start();
                // This delivers at once; downstream must call Increment to receive each later
                // item.
                Increment();
            }
        }

        public void Increment()
        {
            if (queue.Count > 0)
            {
                object o = queue.Dequeue();
                setValue("Item", o);
                SyncVia("Sync");
            }
            else
            {
                end();
            }
        }
    }
}
