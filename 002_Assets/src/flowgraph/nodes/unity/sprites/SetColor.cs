/*
 * Sync sets color on the SpriteRenderer of the GameObject from the SpriteRenderer input. It logs a
 * warning if the object or the renderer is missing.
 */
using UnityEngine;

namespace flowgraph.nodes.unity.sprites
{
	[FlowgraphNode("SetColor")]
	[FlowgraphOutput("Sync", AnchorType.Default)]
	[FlowgraphInput("Sync", AnchorType.Default)]
	[FlowgraphInput("SpriteRenderer", AnchorType.Other)]
	public class SetColor : Node
	{
		public Color color;

		public SetColor()
		{
		}

		public void Sync()
		{
			GameObject obj = this.getInputValue ("SpriteRenderer") as GameObject;

			if (obj != null) {
				SpriteRenderer comp = obj.GetComponent<SpriteRenderer> ();
                if(comp != null)
				    comp.color = color;
                else
                    Debug.LogWarning("Node SetColor didn't find your renderer!");
            }else
            {
                Debug.LogWarning("Node SetColor didn't find your gameObject!");
            }

			// The flow continues through Sync even when nothing was colored.
			SyncVia("Sync");
		}
	}
}
