/*
 * init sets acceptsEvents, and OnStarted starts the node as soon as the graph starts. Its outputs
 * are named after Unity lifecycle events.
 */
using UnityEngine;

namespace flowgraph.nodes.unity
{
	[FlowgraphNode("ComponentListener")]
	[FlowgraphOutput("OnEnable", AnchorType.Default)]
	[FlowgraphOutput("OnPause", AnchorType.Default)]
	[FlowgraphOutput("OnDisable", AnchorType.Default)]
	[FlowgraphOutput("OnQuit", AnchorType.Default)]
	[FlowgraphOutput("OnResume", AnchorType.Default)]
	public class ComponentListener : Node
	{
		public float TimeToWait = 0f;

		public ComponentListener()
		{
		}

		public override void init ()
		{
			base.init ();
			acceptsEvents = true;
		}

		public override void OnStarted ()
		{
			base.OnStarted ();
			start ();
		}
	}
}
