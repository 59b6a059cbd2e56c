/*
 * Destroys the GameObject on the Object input after TimeToWait seconds, then passes the Sync
 * signal onward.
 */
using UnityEngine;

namespace flowgraph.nodes.unity
{
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphNode("DestroyObject")]
    [FlowgraphInput("Object", AnchorType.Other)]
    [FlowgraphOutput("Sync", AnchorType.Default)]
    public class DestroyObject : Node
    {
        /// <summary>
        /// Seconds that Destroy waits before removing the object.
        /// </summary>
        public float TimeToWait = 0f;
        public DestroyObject()
        {
        }

        public void Sync ()
        {
            GameObject obj = getInputValue("Object") as GameObject;

            if(obj != null)
            {
                GameObject.Destroy(obj, TimeToWait);
            }

            // Fires even when the input is not a GameObject.
            SyncVia("Sync");
        }
    }
}
