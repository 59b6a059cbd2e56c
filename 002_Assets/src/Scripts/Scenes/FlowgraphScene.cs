/*
 * A scene that runs a Graph: it starts the graph at its Sync event after delayed init, advances it
 * on each update, and stops it on dealloc.
 */
using UnityEngine;

public class FlowgraphScene : IScene {

	public Graph graph;
	
	public override void dealloc ()
	{
		if (graph != null && graph.isRunning) {
			graph.Stop();
		}
		base.dealloc ();
	}
	
	public override void initDelayed ()
	{
		base.initDelayed ();
		//init the main event of the graph: Sync
		graph.startGraph ("Sync");
	}
	
	public override void update ()
	{
		base.update ();
		if (graph != null && graph.isRunning) {
			graph.update(Time.deltaTime);
		}
	}
}
