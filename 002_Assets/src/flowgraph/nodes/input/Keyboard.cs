/*
 * Starts itself when the graph starts. On each update while running, it fires OnKeyDown or OnKeyUp
 * when Key was pressed or released in that frame. GetProgress reports negative infinity.
 */
using UnityEngine;

namespace flowgraph.nodes.input
{
	[FlowgraphNode("Keyboard")]
	[FlowgraphOutput("OnKeyDown", AnchorType.Event)]
	[FlowgraphOutput("OnKeyUp", AnchorType.Event)]
	public class Keyboard : Node
	{
		public KeyCode Key;

		public Keyboard()
		{
		}

		public override void OnStarted ()
		{
			base.OnStarted ();
			start ();
		}

		public override void update (float dt)
		{
			base.update (dt);

			if(isRunning)
			{
				if(Input.GetKeyDown(Key))
					SyncVia("OnKeyDown");

				if(Input.GetKeyUp(Key))
					SyncVia("OnKeyUp");
			}
		}
		public override float GetProgress ()
		{
			return float.NegativeInfinity;
		}
	}
}
